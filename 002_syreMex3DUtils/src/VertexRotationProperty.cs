/*
 * Keeps a rotation count and a degree angle for each of three axes in public settable properties.
 * TypeSafeValue joins each pair into a total angle inside a VertexRotation. The Value setter
 * splits such totals back into the six properties.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 軸ごとに回転数と角度 (度) を持つ 3 軸の回転。
    /// </summary>
    [Serializable]
    public class VertexRotationProperty : IEffectProperty
    {
        private string n;

        public VertexRotationProperty(string name, int xRotate, double xAngle, int yRotate, double yAngle, int zRotate, double zAngle)
        {
            this.n = name;
            XRotate = xRotate;
            XAngle = xAngle;
            YRotate = yRotate;
            YAngle = yAngle;
            ZRotate = zRotate;
            ZAngle = zAngle;
        }

        public string PropertyName
        {
            get { return this.n; }
        }

        public object Value
        {
            get { return TypeSafeValue; }
            set
            {
                VertexRotation r = (VertexRotation)value;
                // Each total is cut to an int before dividing by 360, and the angle keeps the rest
                // with its fraction. For example, 400.5 gives 1 and 40.5, and -400.5 gives -1 and
                // -40.5.
                XRotate = (int)r.XAngle / 360;
                XAngle = r.XAngle - XRotate * 360;
                YRotate = (int)r.YAngle / 360;
                YAngle = r.YAngle - YRotate * 360;
                ZRotate = (int)r.ZAngle / 360;
                ZAngle = r.ZAngle - ZRotate * 360;
            }
        }

        /// <summary>
        /// 軸ごとの合計の角度 (回転数 * 360 + 角度)
        /// </summary>
        public VertexRotation TypeSafeValue
        {
            get { return new VertexRotation(XRotate * 360 + XAngle, YRotate * 360 + YAngle, ZRotate * 360 + ZAngle); }
        }

        public int XRotate { get; set; }
        /// <summary>
        /// The setters accept any angle, including 360 or more, and TypeSafeValue still adds Rotate
        /// * 360 to it.
        /// </summary>
        public double XAngle { get; set; }
        public int YRotate { get; set; }
        public double YAngle { get; set; }
        public int ZRotate { get; set; }
        public double ZAngle { get; set; }
    }
}
