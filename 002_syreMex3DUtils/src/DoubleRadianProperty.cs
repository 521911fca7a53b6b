/*
 * Stores an angle as a whole rotation count and a double remainder in degrees. Value joins them
 * into one total, and its setter splits a total back into the two parts.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 回転数と角度 (度、double) で表す角度。合計の角度は Rotate * 360 + Angle です。
    /// </summary>
    [Serializable]
    public class DoubleRadianProperty : IEffectProperty
    {
        private string n;
        private int r;
        private double a;

        public DoubleRadianProperty(string name, int rotate, double angle)
        {
            this.n = name;
            this.r = rotate;
            this.a = angle;
        }

        public string PropertyName
        {
            get { return this.n; }
        }

        /// <summary>
        /// 合計の角度 (度)。設定すると回転数と角度に分けます。
        /// </summary>
        public object Value
        {
            get { return r * 360 + a; }
            set
            {
                double d = (double)value;
                // The cast binds before the division, so the total is cut to an int first. For
                // example, 725.5 gives r 2 and a 5.5, and -370.25 gives r -1 and a -10.25.
                r = (int)d / 360;
                a = d - r * 360;
            }
        }

        public int Rotate
        {
            get { return r; }
        }

        public double Angle
        {
            get { return a; }
        }
    }
}
