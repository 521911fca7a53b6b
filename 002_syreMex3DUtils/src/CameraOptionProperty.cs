/*
 * Holds a camera's vertical field of view and aspect ratio as one effect property. The constructor
 * sets the CameraOption struct field by field. Value hands it out boxed, and TypeSafeValue returns
 * a copy.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils
{
    /// <summary>
    /// カメラの縦視野角とアスペクト比
    /// </summary>
    [Serializable]
    public struct CameraOption
    {
        public double Fov;
        public double Aspect;
    }

    [Serializable]
    public class CameraOptionProperty : IEffectProperty
    {
        private string n;
        private CameraOption v;

        public CameraOptionProperty(string name, double fov, double aspect)
        {
            this.n = name;
            this.v.Fov = fov;
            this.v.Aspect = aspect;
        }

        public string PropertyName
        {
            get { return this.n; }
        }

        public object Value
        {
            get { return v; }
            // The setter needs a boxed CameraOption.
            set { v = (CameraOption)value; }
        }

        public CameraOption TypeSafeValue
        {
            get { return v; }
        }
    }
}
