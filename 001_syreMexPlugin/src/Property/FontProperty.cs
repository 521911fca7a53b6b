/*
 * Stores a font as plain fields (family name, size, style flags, unit, charset and vertical flag)
 * under a fixed property name, so the object can be serialized without holding a Font. The
 * constructor and the TypeSafeValue setter split a Font into those fields. The getter builds a new
 * Font from them on each read, and the per-field properties change single attributes in between.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using System.Drawing.Design;

namespace syreMex.Plugin.Property { 
    [Serializable]
    public class FontProperty : IEffectProperty {
        /// <summary>
        /// Set once from the constructor and returned by PropertyName; no setter here changes it.
        /// </summary>
        private string n;
        private string fontfamily;
        private float size;
        private bool bold;
        private bool italic;
        private bool strikeout;
        private bool underline;
        private GraphicsUnit unit;
        private byte charset;
        private bool vertical;

        /// <summary>
        /// Only the attributes of defaultProp are copied, not the Font itself; a null defaultProp
        /// throws NullReferenceException.
        /// </summary>
        public FontProperty(string name, Font defaultProp) {
            this.n = name;
            this.fontfamily = defaultProp.FontFamily.Name;
            this.size = defaultProp.Size;
            this.bold = defaultProp.Bold;
            this.italic = defaultProp.Italic;
            this.strikeout = defaultProp.Strikeout;
            this.underline = defaultProp.Underline;
            this.unit = defaultProp.Unit;
            this.charset = defaultProp.GdiCharSet;
            this.vertical = defaultProp.GdiVerticalFont;
        }

        public string PropertyName {
            get { return this.n; }
        }

        /// <summary>
        /// A non-Font value becomes null through the cast, so the TypeSafeValue setter then throws
        /// NullReferenceException.
        /// </summary>
        public object Value {
            get { return TypeSafeValue; }
            set { TypeSafeValue = value as Font; }
        }

        public Font TypeSafeValue {
            get {
                // The four booleans are merged into one flag set; for example, bold and underline
                // set gives FontStyle.Bold | FontStyle.Underline.
                FontStyle yes = FontStyle.Regular;
                if (this.bold) {
                    yes |= FontStyle.Bold;
                }
                if (this.italic) {
                    yes |= FontStyle.Italic;
                }
                if (this.strikeout) {
                    yes |= FontStyle.Strikeout;
                }
                if (this.underline) {
                    yes |= FontStyle.Underline;
                }

                return new Font(this.fontfamily, this.size, yes,
                    this.unit, this.charset, this.vertical);
            }
            // Overwrites every font field but leaves the property name as it was.
            set {
                this.fontfamily = value.FontFamily.Name;
                this.size = value.Size;
                this.bold = value.Bold;
                this.italic = value.Italic;
                this.strikeout = value.Strikeout;
                this.underline = value.Underline;
                this.unit = value.Unit;
                this.charset = value.GdiCharSet;
                this.vertical = value.GdiVerticalFont;
            }
        }

        /// <summary>
        /// Changes made through these properties show up in the next Font built by TypeSafeValue.
        /// </summary>
        public string Fontfamily { get { return this.fontfamily; } set { this.fontfamily = value; } }
        public float Size { get { return this.size; } set { this.size = value; } }
        public bool Bold { get { return this.bold; } set { this.bold = value; } }
        public bool Italic { get { return this.italic; } set { this.italic = value; } }
        public bool Strikeout { get { return this.strikeout; } set { this.strikeout = value; } }
        public bool Underline { get { return this.underline; } set { this.underline = value; } }
        public GraphicsUnit Unit { get { return this.unit; } set { this.unit = value; } }
        public byte Charset { get { return this.charset; } set { this.charset = value; } }
        public bool Vertical { get { return this.vertical; } set { this.vertical = value; } }
    }
}
