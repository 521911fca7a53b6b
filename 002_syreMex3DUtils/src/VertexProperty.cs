/*
 * Holds a named Vertex value with a per-axis maximum and minimum that are stored but not applied.
 * The constructors cover three cases: every setting given, an unbounded property at the origin, or
 * another property's name and range with a new value. Getters expose each axis of the value and of
 * both limits.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 軸ごとの最大値と最小値を持つ Vertex の値。
    /// </summary>
    [Serializable]
    public class VertexProperty : IEffectProperty
    {
        private string n;
        private Vertex v;
        private Vertex max;
        private Vertex min;

        /// <summary>
        /// Max comes before min in the parameters.
        /// </summary>
        public VertexProperty(string name, Vertex value, Vertex max, Vertex min)
        {
            this.n = name;
            this.v = value;
            this.max = max;
            this.min = min;
        }

        /// <summary>
        /// 値は原点、範囲は制限なしで作成します
        /// </summary>
        public VertexProperty(string name)
            : this(name, new Vertex(), new Vertex(double.MaxValue, double.MaxValue, double.MaxValue), new Vertex(double.MinValue, double.MinValue, double.MinValue))
        {
        }

        /// <summary>
        /// template の名前と範囲で、値だけを value にして作成します
        /// </summary>
        public VertexProperty(VertexProperty template, Vertex value)
            : this(template.n, value, template.max, template.min)
        {
        }

        public string PropertyName
        {
            get { return this.n; }
        }

        public object Value
        {
            get { return v; }
            // The setter needs a boxed Vertex.
            set { v = (Vertex)value; }
        }

        public Vertex TypeSafeValue
        {
            // This returns a copy of the struct, so Add or Subtract on the result leaves the
            // property unchanged.
            get { return v; }
        }

        public double X { get { return v.X; } }
        public double Y { get { return v.Y; } }
        public double Z { get { return v.Z; } }
        public double XMax { get { return max.X; } }
        public double YMax { get { return max.Y; } }
        public double ZMax { get { return max.Z; } }
        public double XMin { get { return min.X; } }
        public double YMin { get { return min.Y; } }
        public double ZMin { get { return min.Z; } }
    }
}
