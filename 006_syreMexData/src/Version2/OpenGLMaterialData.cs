/*
 * Holds four classes: OpenGL material data with anchor, point, size and radian keyframes; an
 * element class with those arrays and no base; a composition material pairing an OpenGL element
 * with an audio element; and a camera material with point, target, radian, option and size
 * keyframes. Each explicit operator creates the same-named syreMex.Data type. The three
 * MaterialData subclasses first convert their base part through MaterialData's operator. Keyframe
 * arrays are shared by reference, and nested elements are converted through their own operators.
 */
using System;

using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    /// <summary>
    /// OpenGLのオブジェクトクラスの保存用クラスです。
    /// </summary>
    [Serializable()]
    public class OpenGLMaterialData : MaterialData
    {
        public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        /// <summary>
        /// Copies Parent, EnableExpression and the same Expression object; the keyframe arrays stay
        /// null.
        /// </summary>
        public OpenGLMaterialData(MaterialData data)
        {
            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.OpenGLMaterialData(OpenGLMaterialData data)
        {
            // The inner cast fixes the source as MaterialData, so only the base fields are
            // converted for the target constructor.
            syreMex.Data.OpenGLMaterialData output = new syreMex.Data.OpenGLMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            output.Anchor = data.Anchor;
            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;
            return output;
        }
    }
    [Serializable()]
    public class OpenGLMaterialElementData
    {
        public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;

        public static explicit operator syreMex.Data.OpenGLMaterialElementData(OpenGLMaterialElementData data)
        {
            syreMex.Data.OpenGLMaterialElementData output = new syreMex.Data.OpenGLMaterialElementData();

            output.Anchor = data.Anchor;
            output.Point = data.Point;
            output.Size = data.Size;
            output.Radian = data.Radian;


            return output;
        }
    }
    [Serializable()]
    public class OpenGLCompositionMaterialData : MaterialData
    {

        public OpenGLMaterialElementData OpenGLData;
        public AudioMaterialElementData AudioData;


        /// <summary>
        /// Copies the base fields only; OpenGLData and AudioData start null.
        /// </summary>
        public OpenGLCompositionMaterialData(MaterialData data)
        {

            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }
        public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
        {
            syreMex.Data.OpenGLCompositionMaterialData output = new syreMex.Data.OpenGLCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);

            // Both element operators read their arguments' fields, so OpenGLData and AudioData
            // must be non-null.
            output.OpenGLData = (syreMex.Data.OpenGLMaterialElementData)data.OpenGLData;
            output.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return output;
        }
    }
    [Serializable()]
    public class OpenGLCameraMaterialData : MaterialData
    {

        public KeyFrame[] Point;
        public KeyFrame[] Target;
        public KeyFrame[] Radian;
        public KeyFrame[] Option;
        public KeyFrame[] Size;


        /// <summary>
        /// Copies the base fields only; all five camera keyframe arrays start null.
        /// </summary>
        public OpenGLCameraMaterialData(MaterialData data)
        {

            Parent = data.Parent;
            EnableExpression = data.EnableExpression;
            Expression = data.Expression;
        }
        public static explicit operator syreMex.Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
        {
            // The base conversion runs first, then the five arrays are assigned by reference, so
            // later edits to a source array also show in the output.
            syreMex.Data.OpenGLCameraMaterialData output = new syreMex.Data.OpenGLCameraMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            output.Point = data.Point;
            output.Target = data.Target;
            output.Radian = data.Radian;
            output.Option = data.Option;
            output.Size = data.Size;
            return output;
        }
    }
}
