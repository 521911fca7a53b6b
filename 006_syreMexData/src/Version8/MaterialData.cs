/*
 * Serializable expression, material and renderer-setting records, each with an explicit operator
 * that builds the matching syreMex.Data object. Converting a material routes its expression
 * through the ExpressionData operator. Each renderer setting passes its own fields to the target
 * constructor. The renderer classes form a small hierarchy whose virtual Copy returns a new object
 * of the same runtime type.
 */
using System;
using System.Drawing;

namespace syreMex.Data.Version8
{
    [Serializable]
    public class ExpressionData
    {
        public string Main = "";
        public string Method = "";
        public string UsingNamespace = "";
        public string Reference = "";

        public ExpressionData(string main,
            string method, string usingNamespace,
            string reference)
        {
            this.Main = main;
            this.Method = method;
            this.UsingNamespace = usingNamespace;
            this.Reference = reference;
        }

        public static explicit operator Data.ExpressionData(ExpressionData data)
        {
            // The fifth argument is computed, not stored: it is true when any of Method, Reference
            // or UsingNamespace is non-null and non-empty, and Main is not checked. For example,
            // with only UsingNamespace set the result is true. With all three empty it is false,
            // even if Main has text.
            return new syreMex.Data.ExpressionData(
                data.Main,
                data.Method,
                data.UsingNamespace,
                data.Reference,
                (string.IsNullOrEmpty(data.Method) == false ||
                string.IsNullOrEmpty(data.Reference) == false ||
                string.IsNullOrEmpty(data.UsingNamespace) == false));
        }
    }

    [Serializable]
    public class MaterialData
    {
        public int Parent = -1;
        public bool EnableExpression = false;
        public ExpressionData Expression;

        public static explicit operator Data.MaterialData(MaterialData data)
        {
            Data.MaterialData material = new Data.MaterialData();
            material.Parent = data.Parent;
            material.EnableExpression = data.EnableExpression;
            // Expression must be set, since its conversion reads its strings. Parent and
            // EnableExpression are copied as they are.
            material.Expression = (Data.ExpressionData)data.Expression;
            return material;
        }
    }

    [Serializable]
    public class RendererSetting
    {
        public Color BackColor = default(Color);

        public RendererSetting(Color backColor) { this.BackColor = backColor; }

        /// <summary>
        /// Subclasses override Copy so that a copy keeps its runtime type and any extra fields.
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

    [Serializable]
    public class Ex2DRendererSetting : RendererSetting
    {
        public Ex2DRendererSetting(Color backColor)
            : base(backColor)
        {
        }

        public override RendererSetting Copy()
        {
            return new Ex2DRendererSetting(this.BackColor);
        }

        public static explicit operator Data.Ex2DRendererSetting(Ex2DRendererSetting setting)
        {
            // This class holds no value for the target constructor's second bool argument, so
            // false is always passed.
            return new Data.Ex2DRendererSetting(setting.BackColor, false);
        }
    }

    [Serializable]
    public class GDIRendererSetting : RendererSetting
    {
        public bool VibrationSuppression = false;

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
}
