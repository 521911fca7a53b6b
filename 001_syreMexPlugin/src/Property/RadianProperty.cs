/*
 * 角度のプロパティです。Rotate は回転数、Angle は 0 以上 360 未満の角度 (度) で、全体の角度は
 * Rotate * 360 + Angle です。Value はこの全体の角度です。RadianFProperty から RadianProperty への
 * 変換は角度の小数点以下を切り捨てます。
 */
using System;

using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
    [Serializable]
    public class RadianProperty : IEffectProperty {
        private string n;
        private int rotate;
        private int angle;

        public RadianProperty(string name, int rotate, int angle) {
            this.n = name;
            this.rotate = rotate;
            this.angle = angle;
        }

        public string PropertyName { get { return n; } }
        public object Value {
            // Value joins both parts into one boxed int. For example, Rotate 2 and Angle 5 give
            // 725.
            get { return rotate * 360 + angle; }
            // The setter needs a boxed int. Division and % cut toward zero, so 725 splits into 2
            // and 5. A total of -370 splits into -1 and -10, which leaves Angle negative.
            set { rotate = (int)value / 360; angle = (int)value % 360; }
        }
        public int Rotate { get { return rotate; } }
        public int Angle { get { return angle; } }

        public static explicit operator RadianProperty(RadianFProperty p) {
            // The float angle is cut toward zero, so 45.9 becomes 45. Rotate is kept as it is.
            return new RadianProperty(p.PropertyName, p.Rotate, (int)p.Angle);
        }
    }

    [Serializable]
    public class RadianFProperty : IEffectProperty {
        private string n;
        private int rotate;
        private float angle;

        public RadianFProperty(string name, int rotate = 0, float angle = 0) {
            this.n = name;
            this.rotate = rotate;
            this.angle = angle;
        }

        public string PropertyName { get { return n; } }
        public object Value {
            get { return rotate * 360 + angle; }
            // The setter needs a boxed float. The rotation count is the quotient cut toward zero,
            // and Angle keeps the float rest, so 400.5 gives 1 and 40.5.
            set { rotate = (int)((float)value / 360); angle = (float)value - rotate * 360; }
        }
        public int Rotate { get { return rotate; } }
        public float Angle { get { return angle; } }

        public static explicit operator RadianFProperty(RadianProperty p) {
            return new RadianFProperty(p.PropertyName, p.Rotate, p.Angle);
        }
    }
}
