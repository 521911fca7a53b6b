/*
 * 位置と大きさのプロパティです。int 版と float 版は明示的に相互変換でき、float から int へは
 * 小数点以下を切り捨て、int の範囲を超える上限・下限は int の最大値・最小値に合わせます。
 * float 版の上限・下限を省くと、どの値も許します。
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
    /// <summary>
    /// The fields are a string, numbers and a System.Drawing struct, so they serialize with no
    /// extra handling.
    /// </summary>
    [Serializable]
    public class PointProperty : IEffectProperty {
        private string n;
        private Point value;
        /// <summary>
        /// Bounds are only carried: neither the constructor nor Value checks the value against
        /// them, so Point(150, 0) with xMax 100 is kept as 150.
        /// </summary>
        private int xMax, xMin, yMax, yMin;

        public PointProperty(string name, Point value, int xMax, int xMin, int yMax, int yMin) {
            this.n = name;
            this.value = value;
            this.xMax = xMax;
            this.xMin = xMin;
            this.yMax = yMax;
            this.yMin = yMin;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// The setter unboxes, so it needs exactly a boxed Point; a boxed PointF throws
        /// InvalidCastException. Point is a struct, so the stored value is a copy.
        /// </summary>
        public object Value { get { return value; } set { this.value = (Point)value; } }
        public Point TypeSafeValue { get { return value; } }
        public int X { get { return value.X; } }
        public int Y { get { return value.Y; } }
        public int XMax { get { return xMax; } }
        public int XMin { get { return xMin; } }
        public int YMax { get { return yMax; } }
        public int YMin { get { return yMin; } }

        /// <summary>
        /// Every component and bound goes through Int32Property.Truncate, e.g. X 3.7 and Y 12.2
        /// become 3 and 12, and float.MaxValue bounds from the PointFProperty defaults become
        /// int.MaxValue.
        /// </summary>
        public static explicit operator PointProperty(PointFProperty p) {
            return new PointProperty(p.PropertyName, new Point(Int32Property.Truncate(p.X), Int32Property.Truncate(p.Y)),
                Int32Property.Truncate(p.XMax), Int32Property.Truncate(p.XMin), Int32Property.Truncate(p.YMax), Int32Property.Truncate(p.YMin));
        }
    }

    [Serializable]
    public class PointFProperty : IEffectProperty {
        private string n;
        private PointF value;
        private float xMax, xMin, yMax, yMin;

        /// <summary>
        /// The defaults span all finite floats, with float.MinValue as the most negative.
        /// </summary>
        public PointFProperty(string name, PointF value, float xMax = float.MaxValue, float xMin = float.MinValue, float yMax = float.MaxValue, float yMin = float.MinValue) {
            this.n = name;
            this.value = value;
            this.xMax = xMax;
            this.xMin = xMin;
            this.yMax = yMax;
            this.yMin = yMin;
        }

        public string PropertyName { get { return n; } }
        public object Value { get { return value; } set { this.value = (PointF)value; } }
        public PointF TypeSafeValue { get { return value; } }
        public float X { get { return value.X; } }
        public float Y { get { return value.Y; } }
        public float XMax { get { return xMax; } }
        public float XMin { get { return xMin; } }
        public float YMax { get { return yMax; } }
        public float YMin { get { return yMin; } }

        public static explicit operator PointFProperty(PointProperty p) {
            // Point converts to PointF and each int bound to float implicitly; a float keeps 24
            // bits, so large bounds round, e.g. int.MaxValue becomes 2147483648f, which the
            // reverse cast brings back to int.MaxValue.
            return new PointFProperty(p.PropertyName, p.TypeSafeValue, p.XMax, p.XMin, p.YMax, p.YMin);
        }
    }

    [Serializable]
    public class SizeProperty : IEffectProperty {
        private string n;
        private Size value;
        /// <summary>
        /// As with the point bounds, these are stored but not applied to value.
        /// </summary>
        private int widthMax, widthMin, heightMax, heightMin;

        public SizeProperty(string name, Size value, int widthMax, int widthMin, int heightMax, int heightMin) {
            this.n = name;
            this.value = value;
            this.widthMax = widthMax;
            this.widthMin = widthMin;
            this.heightMax = heightMax;
            this.heightMin = heightMin;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// Needs exactly a boxed Size, as in PointProperty.Value.
        /// </summary>
        public object Value { get { return value; } set { this.value = (Size)value; } }
        public Size TypeSafeValue { get { return value; } }
        public int Width { get { return value.Width; } }
        public int Height { get { return value.Height; } }
        public int WidthMax { get { return widthMax; } }
        public int WidthMin { get { return widthMin; } }
        public int HeightMax { get { return heightMax; } }
        public int HeightMin { get { return heightMin; } }

        public static explicit operator SizeProperty(SizeFProperty p) {
            // Width and Height are truncated like PointProperty's X and Y, e.g. SizeF(640.9,
            // 360.5) gives Size(640, 360).
            return new SizeProperty(p.PropertyName, new Size(Int32Property.Truncate(p.Width), Int32Property.Truncate(p.Height)),
                Int32Property.Truncate(p.WidthMax), Int32Property.Truncate(p.WidthMin), Int32Property.Truncate(p.HeightMax), Int32Property.Truncate(p.HeightMin));
        }
    }

    [Serializable]
    public class SizeFProperty : IEffectProperty {
        private string n;
        private SizeF value;
        private float widthMax, widthMin, heightMax, heightMin;

        /// <summary>
        /// Unlike PointFProperty, all four bounds must be given; there are no defaults.
        /// </summary>
        public SizeFProperty(string name, SizeF value, float widthMax, float widthMin, float heightMax, float heightMin) {
            this.n = name;
            this.value = value;
            this.widthMax = widthMax;
            this.widthMin = widthMin;
            this.heightMax = heightMax;
            this.heightMin = heightMin;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// Needs a boxed SizeF; a boxed Size throws InvalidCastException even though Size converts
        /// to SizeF, since unboxing allows no conversion.
        /// </summary>
        public object Value { get { return value; } set { this.value = (SizeF)value; } }
        public SizeF TypeSafeValue { get { return value; } }
        public float Width { get { return value.Width; } }
        public float Height { get { return value.Height; } }
        public float WidthMax { get { return widthMax; } }
        public float WidthMin { get { return widthMin; } }
        public float HeightMax { get { return heightMax; } }
        public float HeightMin { get { return heightMin; } }

        public static explicit operator SizeFProperty(SizeProperty p) {
            // Size converts to SizeF implicitly; int bounds above 16777216 may round, e.g.
            // 16777217 becomes 16777216f.
            return new SizeFProperty(p.PropertyName, p.TypeSafeValue, p.WidthMax, p.WidthMin, p.HeightMax, p.HeightMin);
        }
    }
}
