/*
 * Stores a named font as an effect property, keeping the family name, size, style flags, unit and
 * GDI charset as plain fields. A new Font is rebuilt each time TypeSafeValue or Value is read.
 * Writing a Font copies those parts into the fields, so the property does not hold the Font object
 * it was given.
 */
using System;
using syreMex.Plugin.Interface;
using System.Drawing;

namespace syreMex.PresetEffects
{
    [Serializable]
    public class FontProperty : IEffectProperty
    {
        #region Field
        private string n;
        private string fontfamily;
        private float size;
        private bool Bold;
        private bool Italic;
        private bool Strikeout;
        private bool Underline;
        private GraphicsUnit unit;
        private byte charset;
        #endregion

        public FontProperty(string name, Font defaultProp)
        {
            this.n = name;
            fontfamily = defaultProp.FontFamily.Name;
            size = defaultProp.Size;
            Bold = defaultProp.Bold;
            Italic = defaultProp.Italic;
            Strikeout = defaultProp.Strikeout;
            Underline = defaultProp.Underline;
            unit = defaultProp.Unit;
            charset = defaultProp.GdiCharSet;
        }

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return TypeSafeValue;
            }
            set
            {
                // The as cast turns a non-Font value into null. The TypeSafeValue setter then
                // throws a NullReferenceException when it reads FontFamily.
                TypeSafeValue = value as Font;
            }
        }

        public Font TypeSafeValue
        {
            get
            {
                // Style flags are rebuilt from the four booleans; for example, Italic and
                // Strikeout give Italic | Strikeout.
                FontStyle style = FontStyle.Regular;

                if (Bold)
                {
                    style |= FontStyle.Bold;
                }
                if (Italic)
                {
                    style |= FontStyle.Italic;
                }
                if (Strikeout)
                {
                    style |= FontStyle.Strikeout;
                }
                if (Underline)
                {
                    style |= FontStyle.Underline;
                }
                
                // Each read returns a new Font that the caller owns and should dispose.
                return new Font(fontfamily, size, style, unit, charset);
            }
            set
            {
                fontfamily = value.FontFamily.Name;
                size = value.Size;
                Bold = value.Bold;
                Italic = value.Italic;
                Strikeout = value.Strikeout;
                Underline = value.Underline;
                unit = value.Unit;
                charset = value.GdiCharSet;
            }
        }
        #endregion
    }
}
