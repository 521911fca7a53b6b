/*
 * Holds three classes: Ex2D material data with keyframe arrays for blend, point, size, radian,
 * anchor and interpolation; an element class with the same arrays and no base; and a composition
 * material pairing an Ex2D element with an audio element. Each explicit operator builds the
 * same-named syreMex.Data type. Keyframe arrays are shared, and nested element objects are
 * converted through their own operators.
 */
using System;
using syreMex.Plugin.Utils;


namespace syreMex.Data.Version2
{
    /// <summary>
    /// 拡張2Dのオブジェクトクラスの保存用クラスです。
    /// </summary>
    [Serializable()]
    public class Ex2DMaterialData : MaterialData
    {
        public KeyFrame[] Blend;

        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        public KeyFrame[] Interpolation;
        /// <summary>
        /// Copies only Parent, EnableExpression and Expression from the base data; the keyframe
        /// arrays are left null.
        /// </summary>
        public Ex2DMaterialData(MaterialData data)
        {
            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }
        public static explicit operator syreMex.Data.Ex2DMaterialData(Ex2DMaterialData data)
        {
            // Casting to MaterialData first makes the base operator convert the shared fields, and
            // its result seeds the target constructor; the arrays below are then assigned by
            // reference.
            syreMex.Data.Ex2DMaterialData output = new syreMex.Data.Ex2DMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            output.Blend = data.Blend;

            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;
            output.Anchor = data.Anchor;

            output.Interpolation = data.Interpolation;

            return output;
        }

    }
    [Serializable()]
    public class Ex2DMaterialElementData
    {
        public KeyFrame[] Blend;

        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        public KeyFrame[] Interpolation;

        public static explicit operator syreMex.Data.Ex2DMaterialElementData(Ex2DMaterialElementData data)
        {
            syreMex.Data.Ex2DMaterialElementData output = new syreMex.Data.Ex2DMaterialElementData();

            output.Blend = data.Blend;
            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;
            output.Anchor = data.Anchor;
            output.Interpolation = data.Interpolation;


            return output;
        }
    }
    [Serializable()]
    public class Ex2DCompositionMaterialData : MaterialData
    {
        public Ex2DMaterialElementData Ex2DData;
        public AudioMaterialElementData AudioData;


        /// <summary>
        /// Copies the base fields in the same way as the other material constructors; Ex2DData and
        /// AudioData stay null.
        /// </summary>
        public Ex2DCompositionMaterialData(MaterialData data)
        {

            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }
        public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
        {
            syreMex.Data.Ex2DCompositionMaterialData output = new syreMex.Data.Ex2DCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            // Both nested elements are converted through their own operators, which read their
            // fields, so neither may be null.
            output.Ex2DData = (syreMex.Data.Ex2DMaterialElementData)data.Ex2DData;
            output.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return output;
        }
    }
}
