/*
 * Holds the serializable record types of an older stored layout and converts each one, through
 * explicit cast operators, into its counterpart in the enclosing syreMex.Data namespace. Each
 * operator builds a new target object and copies fields one by one. Nested members are converted
 * by casting them in turn, so converting an EffectData or MaterialData also converts its
 * ExpressionData, and a DirectoryData converts its whole child tree. Derived materials first
 * upcast to MaterialData, so their shared fields pass through the MaterialData operator before
 * their own keyframe arrays are copied. The renderer setting types also offer a virtual Copy that
 * keeps the runtime subtype.
 */
using System;

namespace syreMex.Data.Version7 {
    /// <summary>
    /// Effect entry as stored in this layout; the conversion below moves the Propertys dictionary
    /// into the target's Property member.
    /// </summary>
    [Serializable]
    public class EffectData {
        public string EffectName = "";

        public bool Enable = true;
        public System.Collections.Generic.Dictionary<string, Plugin.Utils.KeyFrame[]> Propertys;
        public int Turn;
        public int EffectCode;
        public ExpressionData Expression;
        public bool EnableExpression;

        public static explicit operator syreMex.Data.EffectData(Version7.EffectData data) {
            syreMex.Data.EffectData ed = new Data.EffectData();
            ed.EffectName = data.EffectName;
            ed.Enable = data.Enable;
            ed.Property = data.Propertys;
            ed.Turn = data.Turn;
            ed.EffectCode = data.EffectCode;
            // Expression must be non-null here, because the ExpressionData operator reads its
            // fields; a null Expression throws NullReferenceException and the whole effect
            // conversion fails.
            ed.Expression = (syreMex.Data.ExpressionData)data.Expression;
            ed.EnableExpression = data.EnableExpression;
            return ed;
        }
    }

    [Serializable]
    public class DirectoryData {
        public string Name = "";
        public int Depth;
        public int Turn;

        public DirectoryData[] Children;

        /// <summary>
        /// Converts a directory tree depth-first: each child is cast with this same operator, so
        /// every node at every level is rebuilt as a target DirectoryData.
        /// </summary>
        public static explicit operator syreMex.Data.DirectoryData(Version7.DirectoryData data) {
            syreMex.Data.DirectoryData dd = new Data.DirectoryData();
            // This layout keeps a single name, so it seeds both Name and BaseName of the target.
            dd.Name = dd.BaseName = data.Name;
            dd.Depth = data.Depth;
            dd.Turn = data.Turn;
            // Children must be an array at every node, an empty one for leaves, because a null
            // Children throws when Length is read. Child order is kept, so children [a, b] become
            // converted [a', b'].
            dd.Children = new Data.DirectoryData[data.Children.Length];
            for (int i = 0; i < dd.Children.Length; i++) {
                dd.Children[i] = (syreMex.Data.DirectoryData)data.Children[i];
            }
            return dd;
        }
    }

    [Serializable]
    public class InputData {
        public string Filename = "";
        public string PluginName = "";
        public System.Collections.Generic.List<InputChildData> ChildrenData;

        public static explicit operator syreMex.Data.InputData(Version7.InputData data) {
            syreMex.Data.InputData d = new Data.InputData();
            d.Filename = data.Filename;
            d.PluginName = data.PluginName;
            // A new list is built because its element type differs from the source list's. Each
            // InputChildData is converted in order by its own operator, and ChildrenData must be
            // non-null.
            d.ChildrenData = new System.Collections.Generic.List<syreMex.Data.InputChildData>();
            for (int i = 0; i < data.ChildrenData.Count; i++) {
                d.ChildrenData.Add((syreMex.Data.InputChildData)data.ChildrenData[i]);
            }
            return d;
        }
    }

    [Serializable]
    public class InputChildData {
        public string PluginName = "";
        public long InputCode;
        public Plugin.Utils.MediaType Type;
        public string ItemName = "";
        public string ItemDir = "";
        public int Turn;
        public int Depth;

        /// <summary>
        /// Field-for-field copy; Type is assigned directly because both sides hold a
        /// Plugin.Utils.MediaType.
        /// </summary>
        public static explicit operator syreMex.Data.InputChildData(Version7.InputChildData data) {
            syreMex.Data.InputChildData d = new Data.InputChildData();
            d.PluginName = data.PluginName;
            d.InputCode = data.InputCode;
            d.Type = data.Type;
            d.ItemName = data.ItemName;
            d.ItemDir = data.ItemDir;
            d.Turn = data.Turn;
            d.Depth = data.Depth;
            return d;
        }
    }

    [Serializable]
    public class ExpressionData {
        public string Main = "";
        public string Method = "";
        public string UsingNamespace = "";
        public string Reference = "";

        public ExpressionData(string main, string method, string usingNamespace, string reference) {
            this.Main = main;
            this.Method = method;
            this.UsingNamespace = usingNamespace;
            this.Reference = reference;
        }

        /// <summary>
        /// The target constructor takes a fifth boolean that is derived here rather than stored. It
        /// is true when any of Method, Reference or UsingNamespace is non-empty, and Main is not
        /// consulted. For example, Main "x" with the other three empty gives false, while Method
        /// "m" alone gives true. Null strings count as empty.
        /// </summary>
        public static explicit operator syreMex.Data.ExpressionData(Version7.ExpressionData data) {
            return new Data.ExpressionData(data.Main,
                data.Method,
                data.UsingNamespace,
                data.Reference,
                (!string.IsNullOrEmpty(data.Method) || !string.IsNullOrEmpty(data.Reference) || !string.IsNullOrEmpty(data.UsingNamespace)));
        }
    }

    [Serializable]
    public class MaterialData {
        /// <summary>
        /// Parent starts at -1 for instances created with new.
        /// </summary>
        public int Parent = -1;
        public bool EnableExpression;
        public ExpressionData Expression;

        /// <summary>
        /// Converts only the fields that every material shares. The derived material operators
        /// below reuse it through an upcast, so a change here reaches all of them.
        /// </summary>
        public static explicit operator syreMex.Data.MaterialData(Version7.MaterialData data) {
            syreMex.Data.MaterialData md = new Data.MaterialData();
            md.Parent = data.Parent;
            md.EnableExpression = data.EnableExpression;
            // Same rule as for effects: a null Expression throws inside the ExpressionData
            // operator.
            md.Expression = (syreMex.Data.ExpressionData)data.Expression;
            return md;
        }
    }

    [Serializable]
    public class RendererSetting {
        /// <summary>
        /// new Color() is only a starting value; the sole constructor replaces it.
        /// </summary>
        public System.Drawing.Color BackColor = new System.Drawing.Color();

        public RendererSetting(System.Drawing.Color backColor) {
            this.BackColor = backColor;
        }

        /// <summary>
        /// Virtual so that a copy made through a RendererSetting reference keeps the runtime
        /// subtype; each subclass overrides it to rebuild itself with all of its own fields.
        /// </summary>
        public virtual RendererSetting Copy() {
            return new RendererSetting(this.BackColor);
        }

        /// <summary>
        /// Operators are chosen by static type, so a subclass instance held as RendererSetting
        /// converts through this operator and yields a plain target RendererSetting that carries
        /// only the background colour.
        /// </summary>
        public static explicit operator syreMex.Data.RendererSetting(RendererSetting setting) {
            return new Data.RendererSetting(setting.BackColor);
        }
    }

    [Serializable]
    public class GDIRendererSetting : RendererSetting {
        public GDIRendererSetting(System.Drawing.Color backColor)
            : base(backColor) {
        }

        public override RendererSetting Copy() {
            return new GDIRendererSetting(this.BackColor);
        }

        /// <summary>
        /// This layout stores no value for the target constructor's extra boolean, so false is
        /// always passed.
        /// </summary>
        public static explicit operator syreMex.Data.GDIRendererSetting(GDIRendererSetting setting) {
            return new Data.GDIRendererSetting(setting.BackColor, false);
        }
    }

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

        public override RendererSetting Copy() {
            return new OpenGLRendererSetting(this.PolygonSize, this.CompulsionSizeFit, this.BackColor, this.UseProgrammableShader);
        }

        public static explicit operator syreMex.Data.OpenGLRendererSetting(OpenGLRendererSetting setting) {
            // The four stored values are passed in constructor order, followed by the extra
            // boolean, always false.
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
        /// Copies Parent, EnableExpression and Expression from an existing material and keeps the
        /// same Expression object without converting it; the keyframe arrays stay null until they
        /// are assigned.
        /// </summary>
        public GDIMaterialData(MaterialData data) {
            this.Parent = data.Parent;
            this.EnableExpression = data.EnableExpression;
            this.Expression = data.Expression;
        }

        public static explicit operator syreMex.Data.GDIMaterialData(Version7.GDIMaterialData data) {
            // (MaterialData)data upcasts, so the MaterialData operator runs first and converts
            // Parent, EnableExpression and Expression. Its result feeds the target constructor,
            // and only then are the four keyframe arrays assigned.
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
        public static explicit operator syreMex.Data.GDIMaterialElementData(Version7.GDIMaterialElementData data) {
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

        public static explicit operator syreMex.Data.GDICompositionMaterialData(Version7.GDICompositionMaterialData data) {
            // Base fields go through the MaterialData operator as in GDIMaterialData. GDIData must
            // be non-null, because its operator reads the source fields.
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
        public static explicit operator syreMex.Data.Ex2DMaterialData(Version7.Ex2DMaterialData data) {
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

        /// <summary>
        /// Keyframes only; a fresh target receives all six arrays.
        /// </summary>
        public static explicit operator syreMex.Data.Ex2DMaterialElementData(Version7.Ex2DMaterialElementData data) {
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
}
