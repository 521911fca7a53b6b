/*
 * Defines the Version5 material, renderer-setting and material-element types, and converts each
 * into its syreMex.Data counterpart through explicit cast operators. Every material subclass
 * copies the three base fields in its constructor. To convert, it first casts itself to the
 * Version5 MaterialData, which converts those base fields including the expression. It passes that
 * result to the target subclass constructor and then assigns its own keyframe arrays. Composition
 * materials also convert their nested element objects, and renderer settings are rebuilt from
 * their colour and options.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version5
{
    //パラメータ類
    [Serializable]
    public class MaterialData
    {
        /// <summary>
        /// Starts at -1 until assigned and is passed through unchanged by every material
        /// conversion.
        /// </summary>
        public int Parent = -1;
        public bool EnableExpression;
        /// <summary>
        /// Must be non-null before conversion, because the ExpressionData cast reads its fields.
        /// </summary>
        public ExpressionData Expression;

        public static explicit operator syreMex.Data.MaterialData(MaterialData data)
        {
            var returnValue = new syreMex.Data.MaterialData();
            returnValue.Parent = data.Parent;
            returnValue.EnableExpression = data.EnableExpression;
            // Expression becomes a new syreMex.Data object here. The subclass constructors in this
            // file instead keep the very same Version5 instance.
            returnValue.Expression = (syreMex.Data.ExpressionData)data.Expression;
            return returnValue;
        }
    }

    [Serializable]
    public class RendererSetting
    {
        public System.Drawing.Color BackColor = default(System.Drawing.Color);

        public RendererSetting(System.Drawing.Color backColor)
        {
            this.BackColor = backColor;
        }

        /// <summary>
        /// Virtual so that each subclass returns a copy of its own runtime type rather than a plain
        /// RendererSetting.
        /// </summary>
        public virtual RendererSetting Copy()
        {
            return new RendererSetting(this.BackColor);
        }

        public static explicit operator syreMex.Data.RendererSetting(RendererSetting setting)
        {
            // The compiler binds this operator only when the static type is the base
            // RendererSetting; it carries over the back colour alone.
            return new syreMex.Data.RendererSetting(setting.BackColor);
        }
    }
    [Serializable]
    public class GDIRendererSetting : RendererSetting
    {
        public GDIRendererSetting(System.Drawing.Color backColor)
            : base(backColor)
        {
        }

        public override RendererSetting Copy()
        {
            return new GDIRendererSetting(this.BackColor);
        }

        public static explicit operator syreMex.Data.GDIRendererSetting(GDIRendererSetting setting)
        {
            // The target constructor takes an extra boolean, always passed as false here.
            return new syreMex.Data.GDIRendererSetting(setting.BackColor,false);
        }
    }

    [Serializable]
    public class OpenGLRendererSetting : RendererSetting
    {
        /// <summary>
        /// The constructor always overwrites the 1.0 initializer, so every instance holds the value
        /// passed in.
        /// </summary>
        public double PolygonSize = 1.0;
        public bool CompulsionSizeFit;

        public OpenGLRendererSetting(double polygonSize, bool csf, System.Drawing.Color backColor)
            : base(backColor)
        {
            this.PolygonSize = polygonSize;
            this.CompulsionSizeFit = csf;
        }

        public override RendererSetting Copy()
        {
            return new OpenGLRendererSetting(this.PolygonSize, this.CompulsionSizeFit, this.BackColor);
        }

        public static explicit operator syreMex.Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
        {
            // The two trailing boolean arguments of the target constructor are always passed as
            // false.
            return new syreMex.Data.OpenGLRendererSetting(setting.PolygonSize,setting.CompulsionSizeFit,setting.BackColor,false,false);
        }
    }

    //マテリアル
    [Serializable]
    public class GDIMaterialData:MaterialData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        /// <summary>
        /// Copies only the base fields; Expression is the same object as the source's, and the
        /// keyframe arrays start out null.
        /// </summary>
        public GDIMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.GDIMaterialData(GDIMaterialData data)
        {
            // The inner cast to the Version5 MaterialData makes the compiler use the base
            // operator. That operator converts Parent, EnableExpression and Expression, and the
            // current GDIMaterialData constructor then receives the converted base.
            var returnValue = new syreMex.Data.GDIMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            // Keyframe arrays are assigned by reference, so the result and the source share the
            // same arrays.
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            returnValue.Anchor = data.Anchor;
            return returnValue;
        }
    }
    /// <summary>
    /// Carries the same four keyframe arrays as GDIMaterialData but none of the base material
    /// fields; GDICompositionMaterialData holds one as its GDIData part.
    /// </summary>
    [Serializable]
    public class GDIMaterialElementData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        public static explicit operator syreMex.Data.GDIMaterialElementData(GDIMaterialElementData data)
        {
            var returnValue = new syreMex.Data.GDIMaterialElementData();
            returnValue.Anchor = data.Anchor;
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            return returnValue;
        }
    }
    [Serializable]
    public class GDICompositionMaterialData : MaterialData
    {
        public GDIMaterialElementData GDIData;
        public AudioMaterialElementData AudioData;

        /// <summary>
        /// Like the other material constructors, it takes only the base fields; both nested parts
        /// stay null until assigned.
        /// </summary>
        public GDICompositionMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.GDICompositionMaterialData(GDICompositionMaterialData data)
        {
            var returnValue = new syreMex.Data.GDICompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            // Both nested parts are converted by their own operators, which read their fields, so
            // GDIData and AudioData must be non-null.
            returnValue.GDIData = (syreMex.Data.GDIMaterialElementData)data.GDIData;
            returnValue.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return returnValue;
        }
    }

    [Serializable]
    public class Ex2DMaterialData : MaterialData
    {
        public KeyFrame[] Blend;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;
        public KeyFrame[] Interpolation;

        public Ex2DMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        //キャストオペレータ
        public static explicit operator syreMex.Data.Ex2DMaterialData(Ex2DMaterialData data)
        {
            // Same pattern as the GDI conversion, with Blend and Interpolation as two further
            // shared keyframe arrays.
            var returnValue = new syreMex.Data.Ex2DMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            returnValue.Blend = data.Blend;
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            returnValue.Anchor = data.Anchor;
            returnValue.Interpolation = data.Interpolation;
            return returnValue;
        }
    }

    /// <summary>
    /// Holds the same six arrays as Ex2DMaterialData without the base fields, for use inside
    /// Ex2DCompositionMaterialData.
    /// </summary>
    [Serializable]
    public class Ex2DMaterialElementData
    {
        public KeyFrame[] Blend;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;
        public KeyFrame[] Interpolation;

        //キャストオペレータ
        public static explicit operator syreMex.Data.Ex2DMaterialElementData(Ex2DMaterialElementData data)
        {
            var returnValue = new syreMex.Data.Ex2DMaterialElementData();
            returnValue.Blend = data.Blend;
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            returnValue.Anchor = data.Anchor;
            returnValue.Interpolation = data.Interpolation;
            return returnValue;
        }
    }

    [Serializable]
    public class Ex2DCompositionMaterialData : MaterialData
    {
        public Ex2DMaterialElementData Ex2DData;
        public AudioMaterialElementData AudioData;

        public Ex2DCompositionMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        //キャストオペレータ
        public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
        {
            var returnValue = new syreMex.Data.Ex2DCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            // Ex2DData and AudioData are each converted by their own operator and must both be
            // set.
            returnValue.Ex2DData = (syreMex.Data.Ex2DMaterialElementData)data.Ex2DData;
            returnValue.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return returnValue;
        }
    }
    [Serializable]
    public class OpenGLMaterialData : MaterialData
    {
        public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;

        public OpenGLMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.OpenGLMaterialData(OpenGLMaterialData data)
        {
            // Same base-first pattern; Anchor, Point, Size and Radian are shared with the source.
            var returnValue = new syreMex.Data.OpenGLMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            returnValue.Anchor = data.Anchor;
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            return returnValue;
        }
    }

    /// <summary>
    /// The OpenGL element part has the four arrays of OpenGLMaterialData without the base fields.
    /// </summary>
    [Serializable]
    public class OpenGLMaterialElementData
    {
        public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;

        public static explicit operator syreMex.Data.OpenGLMaterialElementData(OpenGLMaterialElementData data)
        {
            var returnValue = new syreMex.Data.OpenGLMaterialElementData();
            returnValue.Anchor = data.Anchor;
            returnValue.Point = data.Point;
            returnValue.Size = data.Size;
            returnValue.Radian = data.Radian;
            return returnValue;
        }
    }

    [Serializable]
    public class OpenGLCompositionMaterialData : MaterialData
    {
        public OpenGLMaterialElementData OpenGLData;
        public AudioMaterialElementData AudioData;

        public OpenGLCompositionMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
        {
            var returnValue = new syreMex.Data.OpenGLCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            // Both nested parts must be non-null, since their operators read their fields.
            returnValue.OpenGLData = (syreMex.Data.OpenGLMaterialElementData)data.OpenGLData;
            returnValue.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return returnValue;
        }
    }

    [Serializable]
    public class OpenGLCameraMaterialData : MaterialData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Target;
        public KeyFrame[] Radian;
        public KeyFrame[] Option;
        public KeyFrame[] Size;

        public OpenGLCameraMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
        {
            // Besides Point, Radian and Size, the camera material carries Target and Option, all
            // assigned by reference.
            var returnValue = new syreMex.Data.OpenGLCameraMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            returnValue.Point = data.Point;
            returnValue.Target = data.Target;
            returnValue.Radian = data.Radian;
            returnValue.Option = data.Option;
            returnValue.Size = data.Size;
            return returnValue;
        }
    }

	[Serializable]
	public class AudioMaterialData:MaterialData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        public AudioMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.AudioMaterialData(AudioMaterialData data)
        {
            // Only the Right and Left keyframe arrays are added to the converted base.
            var returnValue = new syreMex.Data.AudioMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            returnValue.Right = data.Right;
            returnValue.Left = data.Left;
            return returnValue;
        }
    }
    /// <summary>
    /// Holds the two channel arrays without base fields; each of the three composition materials
    /// carries one as AudioData.
    /// </summary>
    [Serializable]
    public class AudioMaterialElementData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        public static explicit operator syreMex.Data.AudioMaterialElementData(AudioMaterialElementData data)
        {
            var returnValue = new syreMex.Data.AudioMaterialElementData();
            // The two assignments are independent, and both arrays end up shared with the source.
            returnValue.Left = data.Left;
            returnValue.Right = data.Right;
            return returnValue;
        }
    }
}
