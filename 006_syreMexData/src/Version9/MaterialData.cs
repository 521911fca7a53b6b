/*
 * Serializable material, expression, renderer-setting and text records, each with an explicit
 * operator that builds the matching syreMex.Data object. The material subclasses carry keyframe
 * arrays for one renderer family (GDI, Ex2D or OpenGL) or for audio. The composition variants
 * bundle an element record with an AudioMaterialElementData. Every subclass conversion first
 * upcasts to MaterialData to convert the shared Parent, EnableExpression and Expression fields. It
 * then hands that base object to the target constructor and copies its own arrays. Keyframe arrays
 * and property dictionaries pass by reference, so converted objects share them with their source.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version9
{

    [System.Serializable]
    public class ExpressionData
    {
        public string Main = "";
        public string Method = "";
        public string UsingNamespace = "";
        public string Reference = "";

        /// <summary>
        /// Stores the four strings exactly as given. Nulls are kept and only matter to the flag
        /// computed during conversion.
        /// </summary>
        public ExpressionData(string main,
            string method, string usingNamespace,
            string reference)
        {
            this.Main = main;
            this.Method = method;
            this.UsingNamespace = usingNamespace;
            this.Reference = reference;
        }

        /// <summary>
        /// The final flag is true when at least one of Method, Reference or UsingNamespace is
        /// non-null and non-empty. Main never affects it. For example, only Reference set gives
        /// true, and all three null gives false.
        /// </summary>
        public static explicit operator Data.ExpressionData(ExpressionData data)
        {
            return new Data.ExpressionData(
                data.Main,
                data.Method,
                data.UsingNamespace,
                data.Reference,
                (string.IsNullOrEmpty(data.Method) == false ||
                string.IsNullOrEmpty(data.Reference) == false ||
                string.IsNullOrEmpty(data.UsingNamespace) == false));
        }
    }

    [System.Serializable]
    public class MaterialData
    {
        public int Parent = -1;
        public bool EnableExpression = false;
        public ExpressionData Expression;

        /// <summary>
        /// Expression goes through its own operator, which reads its fields, so it must be
        /// non-null. The subclass operators reach this operator by upcasting to MaterialData.
        /// </summary>
        public static explicit operator Data.MaterialData(MaterialData data)
        {
            Data.MaterialData material = new Data.MaterialData();
            material.Parent = data.Parent;
            material.EnableExpression = data.EnableExpression;
            material.Expression = (Data.ExpressionData)data.Expression;
            return material;
        }
    }

    [System.Serializable]
    public class RendererSetting
    {
        public Color BackColor = default(Color);

        public RendererSetting(Color backColor) { this.BackColor = backColor; }

        /// <summary>
        /// Returns a new base setting with the same BackColor. Each subclass overrides it so that
        /// copies keep their runtime type and extra fields.
        /// </summary>
        public virtual RendererSetting Copy()
        {
            return new RendererSetting(this.BackColor);
        }

        public static explicit operator Data.RendererSetting(RendererSetting setting)
        {
            return new Data.RendererSetting(setting.BackColor);
        }
    }

    [System.Serializable]
    public class Ex2DRendererSetting : RendererSetting
    {
        /// <summary>
        /// SmoothInterpolation is set here and carried through both Copy and the conversion to the
        /// target constructor.
        /// </summary>
        public Ex2DRendererSetting(Color backColor, bool smooth)
            : base(backColor)
        {
            this.SmoothInterpolation = smooth;
        }

        public bool SmoothInterpolation;

        public override RendererSetting Copy()
        {
            return new Ex2DRendererSetting(this.BackColor, this.SmoothInterpolation);
        }

        public static explicit operator Data.Ex2DRendererSetting(Ex2DRendererSetting setting)
        {
            return new Data.Ex2DRendererSetting(setting.BackColor, setting.SmoothInterpolation);
        }
    }

    [System.Serializable]
    public class GDIRendererSetting : RendererSetting
    {
        public bool VibrationSuppression = false;

        /// <summary>
        /// VibrationSuppression is set here and passed on unchanged by Copy and by the conversion.
        /// </summary>
        public GDIRendererSetting(Color backColor, bool vibrationSuppression)
            : base(backColor)
        {
            this.VibrationSuppression = vibrationSuppression;
        }

        public override RendererSetting Copy()
        {
            return new GDIRendererSetting(this.BackColor, this.VibrationSuppression);
        }

        public static explicit operator Data.GDIRendererSetting(GDIRendererSetting setting)
        {
            return new Data.GDIRendererSetting(setting.BackColor, setting.VibrationSuppression);
        }
    }

    [System.Serializable]
    public class OpenGLRendererSetting : RendererSetting
    {
        public double PolygonSize = 1.0;
        public bool CompulsionSizeFit = false;
        public bool UseProgrammableShader = false;
        public bool AntiAlias = false;

        /// <summary>
        /// The parameter order differs from the field order: polygon size and size-fit come before
        /// the base back color, then the shader and anti-alias flags. Copy passes the fields back
        /// in this same order, so reordering the parameters without updating Copy would swap the
        /// values of two same-typed arguments.
        /// </summary>
        public OpenGLRendererSetting(double polygonSize, bool csf, Color backColor, bool shader, bool anti)
            : base(backColor)
        {
            this.PolygonSize = polygonSize;
            this.CompulsionSizeFit = csf;
            this.UseProgrammableShader = shader;
            this.AntiAlias = anti;
        }

        public override RendererSetting Copy()
        {
            return new OpenGLRendererSetting(this.PolygonSize, this.CompulsionSizeFit, this.BackColor, this.UseProgrammableShader, this.AntiAlias);
        }

        public static explicit operator Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
        {
            return new Data.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader, setting.AntiAlias);
        }
    }

    [System.Serializable]
    public class GDIMaterialData : MaterialData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        /// <summary>
        /// Copies only the three shared base fields and leaves the keyframe arrays null until the
        /// caller assigns them. Expression is shared, not cloned.
        /// </summary>
        public GDIMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator Data.GDIMaterialData(GDIMaterialData data)
        {
            // The upcast to MaterialData selects the base operator, which converts Parent,
            // EnableExpression and Expression. The four arrays are then shared by reference.
            Data.GDIMaterialData material = new Data.GDIMaterialData((Data.MaterialData)(MaterialData)data);
            material.Point = data.Point;
            material.Size = data.Size;
            material.Radian = data.Radian;
            material.Anchor = data.Anchor;
            return material;
        }
    }

    /// <summary>
    /// The same four keyframe arrays as GDIMaterialData, without the base material fields.
    /// GDICompositionMaterialData holds it as its GDI part.
    /// </summary>
    [System.Serializable]
    public class GDIMaterialElementData
    {
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;

        public static explicit operator Data.GDIMaterialElementData(GDIMaterialElementData data)
        {
            Data.GDIMaterialElementData element = new Data.GDIMaterialElementData();
            element.Anchor = data.Anchor;
            element.Point = data.Point;
            element.Size = data.Size;
            element.Radian = data.Radian;
            return element;
        }
    }

    [System.Serializable]
    public class GDICompositionMaterialData : MaterialData
    {
        public GDIMaterialElementData GDIData;
        public AudioMaterialElementData AudioData;

        /// <summary>
        /// Like the other subclass constructors, copies only the shared base fields and leaves
        /// GDIData and AudioData null.
        /// </summary>
        public GDICompositionMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Both element records go through their own operators, which read their arrays, so GDIData
        /// and AudioData must be non-null.
        /// </summary>
        public static explicit operator Data.GDICompositionMaterialData(GDICompositionMaterialData data)
        {
            Data.GDICompositionMaterialData material = new Data.GDICompositionMaterialData((Data.MaterialData)(MaterialData)data);
            material.GDIData = (Data.GDIMaterialElementData)data.GDIData;
            material.AudioData = (Data.AudioMaterialElementData)data.AudioData;
            return material;
        }
    }

    [System.Serializable]
    public class Ex2DMaterialData : MaterialData
    {
        /// <summary>
        /// Adds Blend and Interpolation arrays to the four positional arrays also found on the GDI
        /// material.
        /// </summary>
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

        public static explicit operator Data.Ex2DMaterialData(Ex2DMaterialData data)
        {
            // The shared fields convert through the base operator. All six arrays are then
            // assigned by reference.
            Data.Ex2DMaterialData material = new Data.Ex2DMaterialData((Data.MaterialData)(MaterialData)data);
            material.Blend = data.Blend;
            material.Point = data.Point;
            material.Size = data.Size;
            material.Radian = data.Radian;
            material.Anchor = data.Anchor;
            material.Interpolation = data.Interpolation;
            return material;
        }
    }

    /// <summary>
    /// The element form of the six Ex2D arrays, without base material fields.
    /// Ex2DCompositionMaterialData holds it.
    /// </summary>
    [System.Serializable]
    public class Ex2DMaterialElementData
    {
        public KeyFrame[] Blend;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;
        public KeyFrame[] Anchor;
        public KeyFrame[] Interpolation;

        public static explicit operator Data.Ex2DMaterialElementData(Ex2DMaterialElementData data)
        {
            Data.Ex2DMaterialElementData element = new Data.Ex2DMaterialElementData();
            element.Blend = data.Blend;
            element.Point = data.Point;
            element.Size = data.Size;
            element.Radian = data.Radian;
            element.Anchor = data.Anchor;
            element.Interpolation = data.Interpolation;
            return element;
        }
    }

    [System.Serializable]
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

        /// <summary>
        /// Ex2DData and AudioData are each converted through their own operator, so both must be
        /// non-null.
        /// </summary>
        public static explicit operator Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
        {
            Data.Ex2DCompositionMaterialData material = new Data.Ex2DCompositionMaterialData((Data.MaterialData)(MaterialData)data);
            material.Ex2DData = (Data.Ex2DMaterialElementData)data.Ex2DData;
            material.AudioData = (Data.AudioMaterialElementData)data.AudioData;
            return material;
        }
    }

    [System.Serializable]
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

        /// <summary>
        /// The base fields convert first, then the four arrays are shared with the result.
        /// </summary>
        public static explicit operator Data.OpenGLMaterialData(OpenGLMaterialData data)
        {
            Data.OpenGLMaterialData material = new Data.OpenGLMaterialData((Data.MaterialData)(MaterialData)data);
            material.Anchor = data.Anchor;
            material.Point = data.Point;
            material.Size = data.Size;
            material.Radian = data.Radian;
            return material;
        }
    }

    [System.Serializable]
    public class OpenGLMaterialElementData
    {
        public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;

        /// <summary>
        /// Copies the four array references into a new element without converting the keyframes
        /// themselves.
        /// </summary>
        public static explicit operator Data.OpenGLMaterialElementData(OpenGLMaterialElementData data)
        {
            Data.OpenGLMaterialElementData element = new Data.OpenGLMaterialElementData();
            element.Anchor = data.Anchor;
            element.Point = data.Point;
            element.Size = data.Size;
            element.Radian = data.Radian;
            return element;
        }
    }

    [System.Serializable]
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

        /// <summary>
        /// OpenGLData and AudioData must be non-null, because each is converted through its
        /// operator.
        /// </summary>
        public static explicit operator Data.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
        {
            Data.OpenGLCompositionMaterialData material = new Data.OpenGLCompositionMaterialData((Data.MaterialData)(MaterialData)data);
            material.OpenGLData = (Data.OpenGLMaterialElementData)data.OpenGLData;
            material.AudioData = (Data.AudioMaterialElementData)data.AudioData;
            return material;
        }
    }

    /// <summary>
    /// Carries Target and Option arrays alongside Point, Radian and Size, and has no Anchor array.
    /// </summary>
    [System.Serializable]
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

        public static explicit operator Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
        {
            Data.OpenGLCameraMaterialData material = new Data.OpenGLCameraMaterialData((Data.MaterialData)(MaterialData)data);
            material.Point = data.Point;
            material.Target = data.Target;
            material.Radian = data.Radian;
            material.Option = data.Option;
            material.Size = data.Size;
            return material;
        }
    }

    /// <summary>
    /// Holds Right and Left keyframe arrays. The timeline conversion falls back to this class for
    /// any material it does not otherwise match.
    /// </summary>
    [System.Serializable]
    public class AudioMaterialData : MaterialData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        public AudioMaterialData(MaterialData data)
        {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator Data.AudioMaterialData(AudioMaterialData data)
        {
            Data.AudioMaterialData material = new Data.AudioMaterialData((Data.MaterialData)(MaterialData)data);
            material.Right = data.Right;
            material.Left = data.Left;
            return material;
        }
    }

    /// <summary>
    /// The audio arrays without base material fields. Every composition material variant holds one
    /// as AudioData.
    /// </summary>
    [System.Serializable]
    public class AudioMaterialElementData
    {
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        public static explicit operator Data.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Data.AudioMaterialElementData element = new Data.AudioMaterialElementData();
            element.Left = data.Left;
            element.Right = data.Right;
            return element;
        }
    }

    [Serializable]
    public class TextMaterialData
    {
        public bool EnableExpression = false;
        public ExpressionData Expression = null;
        public System.Collections.Generic.Dictionary<string, KeyFrame[]> Property = null;
        public TextAnimatorData[] Animator = null;

        /// <summary>
        /// Animator must be non-null, and an empty array gives no animators. Each animator converts
        /// through the TextAnimatorData operator. Expression goes through the ExpressionData
        /// operator, which reads its fields, so it must be set before conversion. Property is
        /// passed by reference.
        /// </summary>
        public static explicit operator Data.TextMaterialData(TextMaterialData data)
        {
            Data.TextAnimatorData[] animators = new Data.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i] = (Data.TextAnimatorData)data.Animator[i];
            }
            return new Data.TextMaterialData(
                data.EnableExpression,
                (Data.ExpressionData)data.Expression,
                data.Property,
                animators);
        }
    }

    [Serializable]
    public class TextAnimatorData
    {
        public string AnimatorName = "";
        public bool Enable = true;
        public System.Collections.Generic.Dictionary<string, KeyFrame[]> Property = null;
        public int Turn = 0;
        public int AnimatorCode = 0;
        public ExpressionData Expression = null;
        public bool EnableExpression = false;
        public int BaseMode = 0;

        /// <summary>
        /// Copies the animator fields one to one. Property is shared by reference, and Expression
        /// is converted, so it must be non-null.
        /// </summary>
        public static explicit operator Data.TextAnimatorData(TextAnimatorData data)
        {
            Data.TextAnimatorData animator = new Data.TextAnimatorData();
            animator.AnimatorName = data.AnimatorName;
            animator.AnimatorCode = data.AnimatorCode;
            animator.BaseMode = data.BaseMode;
            animator.Enable = data.Enable;
            animator.EnableExpression = data.EnableExpression;
            animator.Expression = (Data.ExpressionData)data.Expression;
            animator.Property = data.Property;
            animator.Turn = data.Turn;
            return animator;
        }
    }
}
