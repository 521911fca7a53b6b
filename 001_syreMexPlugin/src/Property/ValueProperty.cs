/*
 * 1 つの値を持つプロパティです。上限・下限は編集コントロールが値を制限するための情報で、このクラスは
 * 値を制限しません。Int32Property と SingleProperty は明示的に相互変換でき、float から int へは
 * 小数点以下を切り捨て、int の範囲を超える値は int の最大値・最小値に合わせます。
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
    [Serializable]
    public class BooleanProperty : IEffectProperty {
        private string n;
        private bool value;

        public BooleanProperty(string name, bool value) {
            this.n = name;
            this.value = value;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// The setter unboxes, so it needs a boxed bool. Any other type throws
        /// InvalidCastException.
        /// </summary>
        public object Value { get { return value; } set { this.value = (bool)value; } }
        public bool TypeSafeValue { get { return value; } }
    }

    [Serializable]
    public class Int32Property : IEffectProperty {
        private string n;
        private int value;
        private int max;
        private int min;

        /// <summary>
        /// Max comes before min in the parameters, and min defaults to 0. Nothing here checks that
        /// value lies between them.
        /// </summary>
        public Int32Property(string name, int value, int max, int min = 0) {
            this.n = name;
            this.value = value;
            this.max = max;
            this.min = min;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// The setter stores the int as given, even when it is outside Max and Min.
        /// </summary>
        public object Value { get { return value; } set { this.value = (int)value; } }
        public int TypeSafeValue { get { return value; } }
        public int Max { get { return max; } }
        public int Min { get { return min; } }

        /// <summary>小数点以下を切り捨てます。int の範囲外は最大値・最小値になります</summary>
        internal static int Truncate(float value) {
            // Out-of-range values are caught before the cast, because casting a float beyond the
            // int range gives an unspecified value. float rounds int.MaxValue up to 2147483648, so
            // both 3e9 and 2147483648 return int.MaxValue.
            if (value >= int.MaxValue) {
                return int.MaxValue;
            }
            if (value <= int.MinValue) {
                return int.MinValue;
            }
            // The cast cuts toward zero, so -7.8 gives -7, not -8.
            return (int)value;
        }

        public static explicit operator Int32Property(SingleProperty p) {
            // Max and Min go through the same clamp, so the SingleProperty default max of
            // float.MaxValue becomes int.MaxValue.
            return new Int32Property(p.PropertyName, Truncate(p.TypeSafeValue), Truncate(p.Max), Truncate(p.Min));
        }
    }

    [Serializable]
    public class SingleProperty : IEffectProperty {
        private string n;
        private float value;
        private float max;
        private float min;

        /// <summary>
        /// Max defaults to float.MaxValue, which leaves the upper end open in practice, and min
        /// defaults to 0.
        /// </summary>
        public SingleProperty(string name, float value, float max = float.MaxValue, float min = 0) {
            this.n = name;
            this.value = value;
            this.max = max;
            this.min = min;
        }

        public string PropertyName { get { return n; } }
        public object Value { get { return value; } set { this.value = (float)value; } }
        public float TypeSafeValue { get { return value; } }
        public float Max { get { return max; } }
        public float Min { get { return min; } }

        public static explicit operator SingleProperty(Int32Property p) {
            // Each int widens to float, which keeps 24 bits of precision, so values above 16777216
            // may round. For example, int.MaxValue becomes 2147483648.
            return new SingleProperty(p.PropertyName, p.TypeSafeValue, p.Max, p.Min);
        }
    }

    /// <summary>項目のどれか 1 つを選ぶプロパティです。値は選択された項目の番号です</summary>
    [Serializable]
    public class SelectableProperty : IEffectProperty {
        private string n;
        private string[] items;
        private int index;

        public SelectableProperty(string name, string[] items, int selectedIndex = 0) {
            this.n = name;
            // The array reference is kept as given, so changes made through it, or through Items,
            // show up in this property.
            this.items = items;
            this.index = selectedIndex;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// The setter stores any int. It is not compared with the length of Items.
        /// </summary>
        public object Value { get { return index; } set { this.index = (int)value; } }
        public int TypeSafeValue { get { return index; } }
        public string[] Items { get { return items; } }
    }

    [Serializable]
    public class StringProperty : IEffectProperty {
        private string n;
        private string value;

        public StringProperty(string name, string value) {
            this.n = name;
            this.value = value;
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// A null string can be set, since casting null to string succeeds.
        /// </summary>
        public object Value { get { return value; } set { this.value = (string)value; } }
        public string TypeSafeValue { get { return value; } }
    }

    /// <summary>色のプロパティです。名前付きの色も ARGB 値として保持し、比較します</summary>
    [Serializable]
    public class ColorProperty : IEffectProperty {
        private string n;
        private int argb;

        public ColorProperty(string name, Color value) {
            this.n = name;
            // Only the ARGB int is kept, so a named color loses its name. TypeSafeValue builds an
            // unnamed Color on each read, which == does not treat as equal to the named one.
            this.argb = value.ToArgb();
        }

        public string PropertyName { get { return n; } }
        /// <summary>
        /// The setter needs a boxed Color.
        /// </summary>
        public object Value { get { return TypeSafeValue; } set { this.argb = ((Color)value).ToArgb(); } }
        public Color TypeSafeValue { get { return Color.FromArgb(argb); } }
    }
}
