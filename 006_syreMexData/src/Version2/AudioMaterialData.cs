/*
 * Audio material data with Right and Left keyframe arrays, plus a base-less element class holding
 * the same two arrays. Each class has an explicit operator into the same-named syreMex.Data type,
 * and both operators share the keyframe arrays by reference.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    /// <summary>
    /// Audioのオブジェクトクラスの保存用クラスです。
    /// </summary>
    [Serializable()]
    public class AudioMaterialData : MaterialData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        /// <summary>
        /// Copies only the base fields from data; Expression is shared rather than cloned, and
        /// Right and Left stay null.
        /// </summary>
        public AudioMaterialData(MaterialData data)
        {
            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.AudioMaterialData(AudioMaterialData data)
        {
            // The inner cast fixes the source type at MaterialData, so the base operator converts
            // only the shared fields before the audio arrays are set.
            syreMex.Data.AudioMaterialData output = new syreMex.Data.AudioMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            output.Right = data.Right;
            output.Left = data.Left;
            return output;
        }
    }
    [Serializable()]
    public class AudioMaterialElementData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        public static explicit operator syreMex.Data.AudioMaterialElementData(AudioMaterialElementData data)
        {
            syreMex.Data.AudioMaterialElementData output = new syreMex.Data.AudioMaterialElementData();
            output.Left = data.Left;
            output.Right = data.Right;

            return output;
        }
    }

}
