/*
 * Holds a named double with a maximum and a minimum that are only stored, not applied. Value
 * passes the number boxed, and TypeSafeValue passes it unboxed.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 最大値と最小値を持つ double の値。範囲に合わせるのは編集コントロールの役目です。
    /// </summary>
    [Serializable]
    public class DoubleProperty : IEffectProperty
    {
        private string n;
        private double v;
        private double max;
        private double min;

        /// <summary>
        /// Max comes before min in the parameters.
        /// </summary>
        public DoubleProperty(string name, double value, double max, double min)
        {
            this.n = name;
            this.v = value;
            this.max = max;
            this.min = min;
        }

        public string PropertyName
        {
            get { return this.n; }
        }

        public object Value
        {
            get { return v; }
            // The setter unboxes, so it needs a boxed double. A boxed int or float throws
            // InvalidCastException.
            set { v = (double)value; }
        }

        public double TypeSafeValue
        {
            get { return v; }
        }

        public double Max
        {
            get { return max; }
        }

        public double Min
        {
            get { return min; }
        }
    }
}
