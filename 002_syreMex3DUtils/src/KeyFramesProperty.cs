/*
 * Wraps a value of any type as an effect property, so that per-axis KeyFrame arrays can travel as
 * one value. XYZKeyFrames holds the arrays for X, Y and Z, and CameraKeyFrame holds those for the
 * field of view and the aspect ratio. Value casts to T on set, and TypeSafeValue returns the
 * stored value.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 子コントロールのキーフレームをまとめて 1 つのキーフレームに入れるためのプロパティ。名前は使われないので空です。
    /// </summary>
    [Serializable]
    public class KeyFramesProperty<T> : IEffectProperty
    {
        private T v;

        public KeyFramesProperty(T value)
        {
            this.v = value;
        }

        public string PropertyName
        {
            get { return ""; }
        }

        public object Value
        {
            get { return v; }
            // The cast throws InvalidCastException when the value is not a T.
            set { v = (T)value; }
        }

        public T TypeSafeValue
        {
            get { return v; }
        }
    }

    /// <summary>
    /// X, Y, Z の子コントロールのキーフレーム
    /// </summary>
    [Serializable]
    public class XYZKeyFrames
    {
        public KeyFrame[] X { get; set; }
        public KeyFrame[] Y { get; set; }
        public KeyFrame[] Z { get; set; }
    }

    /// <summary>
    /// 縦視野角とアスペクト比の子コントロールのキーフレーム
    /// </summary>
    [Serializable]
    public class CameraKeyFrame
    {
        public KeyFrame[] Fov { get; set; }
        public KeyFrame[] Aspect { get; set; }
    }
}
