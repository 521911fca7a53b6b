/*
 * Holds the serializable record types of another stored layout and converts them, through explicit
 * cast operators, into the matching types of the enclosing syreMex.Data namespace. Conversion runs
 * top-down: a ProjectData casts its compositions, inputs and directory; each CompositionData casts
 * its timelines and setting; and each TimeLineData converts its special data, material, effects
 * and interpolation. Members typed as a base class are dispatched with is checks to the operator
 * of their runtime subtype, because operators are bound to the static type. Arrays are rebuilt
 * element by element in source order, so each array that is rebuilt must be non-null.
 */
using System;

namespace syreMex.Data.Version8 {
    /// <summary>
    /// OpenGL renderer settings of this layout. The conversion below carries PolygonSize,
    /// CompulsionSizeFit, BackColor and UseProgrammableShader over and fills the target's extra
    /// boolean with false.
    /// </summary>
    [Serializable]
    public class OpenGLRendererSetting : RendererSetting {
        public double PolygonSize = 1.0;
        public bool CompulsionSizeFit = false;

        public bool UseProgrammableShader = false;

        /// <summary>
        /// Arguments arrive as polygonSize, csf, backColor, shader, which differs from the field
        /// order. csf sets CompulsionSizeFit, and backColor goes to the base constructor.
        /// </summary>
        public OpenGLRendererSetting(double polygonSize, bool csf, System.Drawing.Color backColor, bool shader)
            : base(backColor) {
            this.PolygonSize = polygonSize;
            this.CompulsionSizeFit = csf;
            this.UseProgrammableShader = shader;
        }

        /// <summary>
        /// Overrides the base Copy so that a copy made through a RendererSetting reference is still
        /// an OpenGLRendererSetting with all four values; CompositionSetting.Copy depends on this.
        /// </summary>
        public override RendererSetting Copy() {
            return new OpenGLRendererSetting(this.PolygonSize, this.CompulsionSizeFit, this.BackColor, this.UseProgrammableShader);
        }

        /// <summary>
        /// This layout stores no value for the target constructor's last boolean, so false is
        /// always passed. A null setting throws here because PolygonSize is read.
        /// </summary>
        public static explicit operator syreMex.Data.OpenGLRendererSetting(Version8.OpenGLRendererSetting setting) {
            return new Data.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader, false);
        }
    }

    [Serializable]
    public class GDIMaterialData : MaterialData {
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;
        public Plugin.Utils.KeyFrame[] Anchor;

        /// <summary>
        /// Copies Parent, EnableExpression and Expression from an existing material. Every
        /// MaterialData subclass in this file repeats these three steps, and the keyframe arrays
        /// stay null until they are assigned.
        /// </summary>
        public GDIMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.GDIMaterialData(Version8.GDIMaterialData data) {
            // Casts to MaterialData and then to syreMex.Data.MaterialData to obtain the shared
            // base fields for the target constructor; the four keyframe arrays are assigned
            // afterwards.
            syreMex.Data.GDIMaterialData md = new Data.GDIMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            md.Anchor = data.Anchor;
            return md;
        }
    }

    [Serializable]
    public class GDIMaterialElementData {
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;
        public Plugin.Utils.KeyFrame[] Anchor;

        /// <summary>
        /// Element data has no Parent or expression, so a fresh target is filled with just the four
        /// keyframe arrays.
        /// </summary>
        public static explicit operator syreMex.Data.GDIMaterialElementData(Version8.GDIMaterialElementData data) {
            syreMex.Data.GDIMaterialElementData md = new Data.GDIMaterialElementData();
            md.Anchor = data.Anchor;
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            return md;
        }
    }

    [Serializable]
    public class GDICompositionMaterialData : MaterialData {
        public GDIMaterialElementData GDIData;
        public AudioMaterialElementData AudioData;

        public GDICompositionMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Pairs a GDI element with an audio element. Both are converted by the element operators
        /// in this file, which read their source fields, so GDIData and AudioData must be non-null.
        /// </summary>
        public static explicit operator syreMex.Data.GDICompositionMaterialData(Version8.GDICompositionMaterialData data) {
            syreMex.Data.GDICompositionMaterialData mcd = new Data.GDICompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            mcd.GDIData = (syreMex.Data.GDIMaterialElementData)data.GDIData;
            mcd.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return mcd;
        }
    }

    [Serializable]
    public class Ex2DMaterialData : MaterialData {
        public Plugin.Utils.KeyFrame[] Blend;
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;
        public Plugin.Utils.KeyFrame[] Anchor;
        public Plugin.Utils.KeyFrame[] Interpolation;

        public Ex2DMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Same steps as GDIMaterialData, with Blend and Interpolation keyframes copied alongside
        /// Point, Size, Radian and Anchor.
        /// </summary>
        public static explicit operator syreMex.Data.Ex2DMaterialData(Version8.Ex2DMaterialData data) {
            syreMex.Data.Ex2DMaterialData md = new Data.Ex2DMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            md.Blend = data.Blend;
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            md.Anchor = data.Anchor;
            md.Interpolation = data.Interpolation;
            return md;
        }
    }

    [Serializable]
    public class Ex2DMaterialElementData {
        public Plugin.Utils.KeyFrame[] Blend;
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;
        public Plugin.Utils.KeyFrame[] Anchor;
        public Plugin.Utils.KeyFrame[] Interpolation;

        public static explicit operator syreMex.Data.Ex2DMaterialElementData(Version8.Ex2DMaterialElementData data) {
            // Keyframes only; a fresh target receives all six arrays, Blend and Interpolation
            // included.
            syreMex.Data.Ex2DMaterialElementData md = new Data.Ex2DMaterialElementData();
            md.Blend = data.Blend;
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            md.Anchor = data.Anchor;
            md.Interpolation = data.Interpolation;
            return md;
        }
    }

    [Serializable]
    public class Ex2DCompositionMaterialData : MaterialData {
        public Ex2DMaterialElementData Ex2DData;
        public AudioMaterialElementData AudioData;

        public Ex2DCompositionMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Like GDICompositionMaterialData but with an Ex2D element. Ex2DData and AudioData must be
        /// non-null, because both element operators read their source fields.
        /// </summary>
        public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(Version8.Ex2DCompositionMaterialData data) {
            syreMex.Data.Ex2DCompositionMaterialData mcd = new Data.Ex2DCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            mcd.Ex2DData = (syreMex.Data.Ex2DMaterialElementData)data.Ex2DData;
            mcd.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return mcd;
        }
    }

    [Serializable]
    public class OpenGLMaterialData : MaterialData {
        public Plugin.Utils.KeyFrame[] Anchor;
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;

        public OpenGLMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Shared base fields go through the same two casts as the other materials; Anchor, Point,
        /// Size and Radian are then assigned.
        /// </summary>
        public static explicit operator syreMex.Data.OpenGLMaterialData(Version8.OpenGLMaterialData data) {
            syreMex.Data.OpenGLMaterialData md = new Data.OpenGLMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            md.Anchor = data.Anchor;
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            return md;
        }
    }

    [Serializable]
    public class OpenGLMaterialElementData {
        public Plugin.Utils.KeyFrame[] Anchor;
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Size;
        public Plugin.Utils.KeyFrame[] Radian;

        /// <summary>
        /// Keyframes only, so the four arrays are all that is carried over.
        /// </summary>
        public static explicit operator syreMex.Data.OpenGLMaterialElementData(Version8.OpenGLMaterialElementData data) {
            syreMex.Data.OpenGLMaterialElementData md = new Data.OpenGLMaterialElementData();
            md.Anchor = data.Anchor;
            md.Point = data.Point;
            md.Size = data.Size;
            md.Radian = data.Radian;
            return md;
        }
    }

    [Serializable]
    public class OpenGLCompositionMaterialData : MaterialData {
        public OpenGLMaterialElementData OpenGLData;
        public AudioMaterialElementData AudioData;

        public OpenGLCompositionMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(Version8.OpenGLCompositionMaterialData data) {
            syreMex.Data.OpenGLCompositionMaterialData mcd = new Data.OpenGLCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            // OpenGLData and AudioData must be non-null, as both element operators read their
            // source fields.
            mcd.OpenGLData = (syreMex.Data.OpenGLMaterialElementData)data.OpenGLData;
            mcd.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
            return mcd;
        }
    }

    [Serializable]
    public class OpenGLCameraMaterialData : MaterialData {
        public Plugin.Utils.KeyFrame[] Point;
        public Plugin.Utils.KeyFrame[] Target;
        public Plugin.Utils.KeyFrame[] Radian;
        public Plugin.Utils.KeyFrame[] Option;
        public Plugin.Utils.KeyFrame[] Size;

        public OpenGLCameraMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        /// <summary>
        /// Camera materials add Target and Option keyframes to Point, Radian and Size and have no
        /// Anchor; all five arrays are assigned after the base fields.
        /// </summary>
        public static explicit operator syreMex.Data.OpenGLCameraMaterialData(Version8.OpenGLCameraMaterialData data) {
            syreMex.Data.OpenGLCameraMaterialData md = new Data.OpenGLCameraMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            md.Point = data.Point;
            md.Target = data.Target;
            md.Radian = data.Radian;
            md.Option = data.Option;
            md.Size = data.Size;
            return md;
        }
    }

    [Serializable]
    public class AudioMaterialData : MaterialData {
        public Plugin.Utils.KeyFrame[] Right;
        public Plugin.Utils.KeyFrame[] Left;

        public AudioMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.AudioMaterialData(Version8.AudioMaterialData data) {
            // Audio carries only Right and Left keyframe arrays beyond the shared base fields.
            syreMex.Data.AudioMaterialData md = new Data.AudioMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
            md.Right = data.Right;
            md.Left = data.Left;
            return md;
        }
    }

    [Serializable]
    public class AudioMaterialElementData {
        public Plugin.Utils.KeyFrame[] Right;
        public Plugin.Utils.KeyFrame[] Left;

        /// <summary>
        /// Fresh target with Left and Right assigned; it has no base fields to convert.
        /// </summary>
        public static explicit operator syreMex.Data.AudioMaterialElementData(Version8.AudioMaterialElementData data) {
            syreMex.Data.AudioMaterialElementData md = new Data.AudioMaterialElementData();
            md.Left = data.Left;
            md.Right = data.Right;
            return md;
        }
    }

    [Serializable]
    public class TextMaterialData {
        public bool EnableExpression;
        public ExpressionData Expression;
        public System.Collections.Generic.Dictionary<string, Plugin.Utils.KeyFrame[]> Property;
        public TextAnimatorData[] Animator;

        /// <summary>
        /// Not a MaterialData subtype: TimeLineData reaches it only as a SpecialData value, through
        /// ConvertSpecialData. Animators are converted first, in order, into an array of the same
        /// length, so Animator must be non-null and an empty one gives an empty array. The result
        /// is then built through the four-argument target constructor.
        /// </summary>
        public static explicit operator syreMex.Data.TextMaterialData(Version8.TextMaterialData data) {
            syreMex.Data.TextAnimatorData[] ad = new Data.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < ad.Length; i++) {
                ad[i] = (syreMex.Data.TextAnimatorData)data.Animator[i];
            }
            return new Data.TextMaterialData(data.EnableExpression, (syreMex.Data.ExpressionData)data.Expression, (data.Property), ad);
        }
    }

    [Serializable]
    public class TextAnimatorData {
        public System.Collections.Generic.Dictionary<string, Plugin.Utils.KeyFrame[]> Property;
        public int Turn;
        public int AnimatorCode;
        public string AnimatorName = "";
        public bool Enable = true;
        public ExpressionData Expression;
        public bool EnableExpression;
        public int BaseMode;

        /// <summary>
        /// Field-by-field copy; Expression goes through an explicit cast to the target
        /// ExpressionData, and Property is passed on as it is.
        /// </summary>
        public static explicit operator syreMex.Data.TextAnimatorData(Version8.TextAnimatorData data) {
            syreMex.Data.TextAnimatorData ad = new syreMex.Data.TextAnimatorData();
            ad.AnimatorName = data.AnimatorName;
            ad.AnimatorCode = data.AnimatorCode;
            ad.BaseMode = data.BaseMode;
            ad.Enable = data.Enable;
            ad.EnableExpression = data.EnableExpression;
            ad.Expression = (syreMex.Data.ExpressionData)data.Expression;
            ad.Property = (data.Property);
            ad.Turn = data.Turn;
            return ad;
        }
    }

    [Serializable]
    public class TimeLineData {
        /// <summary>
        /// Keyed values of any type. During conversion only TextMaterialData values are rewritten;
        /// all others pass through as the same objects.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> SpecialData;
        public MaterialData Material;
        public EffectData[] Effects;
        public FrameInterpolation Interpolation;
        public string ParentFilename = "";
        public string ParentPluginName = "";
        public string Filename = "";
        public string PluginName = "";
        public string TimelineName = "";
        public long InputCode;
        public int MediaPosition;
        public int StartPosition;
        public int EndPosition;
        public int Duration;
        public int Turn;
        public int TimelineCode;
        public bool Enable = true;
        public bool Reverse, Shy, FixPoint, SlipPoint;

        /// <summary>
        /// Converts one timeline in a fixed order: special data, then material, effects,
        /// interpolation, and finally the plain fields.
        /// </summary>
        public static explicit operator syreMex.Data.TimeLineData(Version8.TimeLineData data) {
            Data.TimeLineData td = new Data.TimeLineData();

            System.Collections.Generic.Dictionary<string, object> sd = new System.Collections.Generic.Dictionary<string, object>();

            // A new dictionary is filled because its values may change type. Add cannot meet a
            // duplicate, since the source keys are already unique. SpecialData must be non-null.
            foreach (string k in data.SpecialData.Keys) {
                sd.Add(k, ConvertSpecialData((data.SpecialData[k])));
            }

            td.SpecialData = sd;

            // Picks the subtype operator by runtime type. The seven listed types each derive
            // directly from MaterialData, so the order of the checks does not change which branch
            // matches. Anything else falls through to the AudioMaterialData cast, which throws
            // InvalidCastException for a non-null material of another type.
            if (data.Material is GDIMaterialData) {
                td.Material = (syreMex.Data.GDIMaterialData)(GDIMaterialData)data.Material;
            } else if (data.Material is GDICompositionMaterialData) {
                td.Material = (syreMex.Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
            } else if (data.Material is Ex2DMaterialData) {
                td.Material = (syreMex.Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
            } else if (data.Material is Ex2DCompositionMaterialData) {
                td.Material = (syreMex.Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
            } else if (data.Material is OpenGLMaterialData) {
                td.Material = (syreMex.Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
            } else if (data.Material is OpenGLCompositionMaterialData) {
                td.Material = (syreMex.Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
            } else if (data.Material is OpenGLCameraMaterialData) {
                td.Material = (syreMex.Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
            } else {
                td.Material = (syreMex.Data.AudioMaterialData)(AudioMaterialData)data.Material;
            }

            {
                // Effects is rebuilt index by index through an explicit cast. A null Effects
                // throws on Length, and an empty array yields an empty array.
                syreMex.Data.EffectData[] ed = new Data.EffectData[data.Effects.Length];
                for (int i = 0; i < ed.Length; i++) {
                    ed[i] = (syreMex.Data.EffectData)data.Effects[i];
                }
                td.Effects = ed;
            }

            td.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;
            // The remaining names, codes, positions and flags are copied unchanged.
            td.ParentFilename = data.ParentFilename;
            td.ParentPluginName = data.ParentPluginName;
            td.Filename = data.Filename;
            td.PluginName = data.PluginName;
            td.TimelineName = data.TimelineName;
            td.InputCode = data.InputCode;
            td.MediaPosition = data.MediaPosition;
            td.StartPosition = data.StartPosition;
            td.EndPosition = data.EndPosition;
            td.Duration = data.Duration;
            td.Turn = data.Turn;
            td.TimelineCode = data.TimelineCode;
            td.Enable = data.Enable;
            td.Reverse = data.Reverse;
            td.Shy = data.Shy;
            td.FixPoint = data.FixPoint;
            td.SlipPoint = data.SlipPoint;

            return td;
        }

        /// <summary>
        /// Only TextMaterialData values are converted; any other value, including null, is returned
        /// as the same object.
        /// </summary>
        private static object ConvertSpecialData(object data) {
            if (data is TextMaterialData) {
                return (syreMex.Data.TextMaterialData)(TextMaterialData)data;
            }

            return data;
        }
    }

    [Serializable]
    public class ProjectData {
        public string ProjectName = "";
        public string ProjectPath = "";
        public InputData[] Inputs;
        public CompositionData[] Compositions;
        public DirectoryData Directory;
        public System.Collections.Generic.KeyValuePair<long, int>[] TabTurn;
        public long ProjectCode;

        public static explicit operator syreMex.Data.ProjectData(Version8.ProjectData data) {
            syreMex.Data.ProjectData pd = new Data.ProjectData();

            // Both target arrays are sized from their sources up front, so Compositions and Inputs
            // must be non-null. Each element is converted into the same index.
            syreMex.Data.CompositionData[] cd = new Data.CompositionData[data.Compositions.Length];
            syreMex.Data.InputData[] d = new Data.InputData[data.Inputs.Length];

            for (int i = 0; i < cd.Length; i++) {
                cd[i] = (syreMex.Data.CompositionData)data.Compositions[i];
            }
            for (int i = 0; i < d.Length; i++) {
                d[i] = (syreMex.Data.InputData)data.Inputs[i];
            }

            pd.Compositions = cd;
            pd.Inputs = d;
            // The directory tree goes through its DirectoryData operator, while TabTurn is
            // assigned as it is, without conversion.
            pd.Directory = (syreMex.Data.DirectoryData)data.Directory;
            pd.TabTurn = data.TabTurn;
            pd.ProjectName = data.ProjectName;
            pd.ProjectPath = data.ProjectPath;
            pd.ProjectCode = data.ProjectCode;

            return pd;
        }
    }

    [Serializable]
    public class CompositionData {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;
        /// <summary>
        /// TimelineScale starts at 1 for instances created with new.
        /// </summary>
        public int TimelineScale = 1;
        public bool Shy;

        public static explicit operator syreMex.Data.CompositionData(Version8.CompositionData data) {
            // Timelines are converted in source order into an array of the same length, so
            // Timelines must be non-null. Setting then goes through the CompositionSetting
            // operator below.
            syreMex.Data.CompositionData cd = new Data.CompositionData();

            syreMex.Data.TimeLineData[] d = new Data.TimeLineData[data.Timelines.Length];

            for (int i = 0; i < d.Length; i++) {
                d[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
            }

            cd.Timelines = d;
            cd.Setting = (syreMex.Data.CompositionSetting)data.Setting;
            cd.TimelineScale = data.TimelineScale;
            cd.Shy = data.Shy;

            return cd;
        }
    }

    [Serializable]
    public class CompositionSetting {
        public SelectedRenderer Renderer;
        public System.Drawing.Size CompositionSize = new System.Drawing.Size();
        public string CompositionName = "";
        public int Length;
        public long CompositionCode;
        public double FrameRate;
        public RendererSetting RendererSetting;

        /// <summary>
        /// Builds a new setting with the same values. CompositionSize is a struct, so it is copied
        /// by value, and RendererSetting is copied through its virtual Copy, which keeps the
        /// subtype; for example, an OpenGLRendererSetting stays OpenGL with its polygon size.
        /// RendererSetting must be non-null here.
        /// </summary>
        public CompositionSetting Copy() {
            Version8.CompositionSetting cs = new CompositionSetting();
            cs.CompositionCode = this.CompositionCode;
            cs.CompositionName = this.CompositionName;
            cs.CompositionSize = this.CompositionSize;
            cs.FrameRate = this.FrameRate;
            cs.Renderer = this.Renderer;
            cs.RendererSetting = this.RendererSetting.Copy();
            cs.Length = this.Length;
            return cs;
        }

        /// <summary>
        /// Copies the plain values first, then picks the renderer setting operator by runtime type.
        /// </summary>
        public static explicit operator syreMex.Data.CompositionSetting(Version8.CompositionSetting setting) {
            syreMex.Data.CompositionSetting cs = new Data.CompositionSetting();
            cs.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
            cs.CompositionSize = setting.CompositionSize;
            cs.CompositionName = setting.CompositionName;
            cs.Length = setting.Length;
            cs.CompositionCode = setting.CompositionCode;
            cs.FrameRate = setting.FrameRate;

            // GDI and Ex2D settings get their own operators, and everything else is cast to
            // OpenGLRendererSetting. Another non-null type throws InvalidCastException, and a null
            // RendererSetting reaches the OpenGL operator and throws NullReferenceException there.
            if (setting.RendererSetting is GDIRendererSetting) {
                cs.RendererSetting = (syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            } else if (setting.RendererSetting is Ex2DRendererSetting) {
                cs.RendererSetting = (syreMex.Data.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            } else {
                cs.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }

            return cs;
        }
    }
}
