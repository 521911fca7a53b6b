/*
 * Holds three classes: GDI material data with point, size, radian and anchor keyframes; an element
 * class holding the same four arrays without a base; and a composition material combining a GDI
 * element and an audio element. Explicit operators map each one to the same-named syreMex.Data
 * type, sharing the keyframe arrays and converting nested elements through their own operators.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    /// <summary>
    /// GDIのオブジェクトクラスの保存用クラスです。
    /// </summary>
    [Serializable()]
    public class GDIMaterialData : MaterialData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;
        /// <summary>
        /// Takes Parent, EnableExpression and the same Expression object from data; the four
        /// keyframe arrays stay null.
        /// </summary>
        public GDIMaterialData(MaterialData data)
        {
            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }


        public static explicit operator syreMex.Data.GDIMaterialData(GDIMaterialData data)
        {
            // The inner cast makes MaterialData's operator convert the base fields. That result is
            // passed to the target constructor before the arrays are assigned.
            syreMex.Data.GDIMaterialData output = new syreMex.Data.GDIMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;
            output.Anchor = data.Anchor;
            return output;
        }

    }
    [Serializable()]
    public class GDIMaterialElementData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        public static explicit operator syreMex.Data.GDIMaterialElementData(GDIMaterialElementData data)
        {
            syreMex.Data.GDIMaterialElementData output = new syreMex.Data.GDIMaterialElementData();

            output.Anchor = data.Anchor;
            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;


            return output;
        }
    }
    [Serializable()]
    public class GDICompositionMaterialData : MaterialData
    {
        public GDIMaterialElementData GDIData;
        public AudioMaterialElementData AudioData;


        /// <summary>
        /// Copies the base fields only; GDIData and AudioData are left null.
        /// </summary>
        public GDICompositionMaterialData(MaterialData data)
        {

            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.GDICompositionMaterialData(GDICompositionMaterialData data)
        {
            syreMex.Data.GDICompositionMaterialData output = new syreMex.Data.GDICompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            // Each nested element goes through its own operator, which reads its arrays, so
            // GDIData and AudioData must both be non-null.
            output.GDIData = (syreMex.Data.GDIMaterialElementData)data.GDIData;
            output.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return output;
        }
    }
}
