/*
 * Keeps an editable list of BarrageElement entries as an effect property under the fixed name
 * 弾幕リスト. Each entry pairs a string and a BarrageType with a color and a font. The font is stored
 * as separate fields: family name, size, four style flags, unit and GDI charset. A new Font is
 * built from those fields on every read, so callers get a fresh object they must dispose.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    [Serializable]
    class BarrageProperty : IEffectProperty
    {
        /// <summary>
        /// Starts empty. Value and TypeSafeValue both hand out this same list instance, so edits
        /// made through either one change the property directly.
        /// </summary>
        private List<BarrageElement> elements = new List<BarrageElement>();

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return "弾幕リスト"; }
        }

        public object Value
        {
            get { return elements; }
            // The as cast leaves elements null when the value is not a List<BarrageElement>.
            set { elements = value as List<BarrageElement>; }
        }

        public List<BarrageElement> TypeSafeValue
        {
            get { return elements; }
            set { elements = value; }
        }

        #endregion
    }


    [Serializable]
    class BarrageElement
    {
        public string Barrage;
        public BarrageType Type;
        public Color Color;
        private string fontfamily;
        private float size;
        private bool Bold;
        private bool Italic;
        private bool Strikeout;
        private bool Underline;
        private GraphicsUnit unit;
        private byte charset;

        public BarrageElement(string barrage, BarrageType type, Font font, Color color)
        {
            this.Barrage = barrage;
            Type = type;
            // Only the family name is kept, so the Font getter looks the family up by name again.
            fontfamily = font.FontFamily.Name;
            size = font.Size;
            Bold = font.Bold;
            Italic = font.Italic;
            Strikeout = font.Strikeout;
            Underline = font.Underline;
            unit = font.Unit;
            charset = font.GdiCharSet;
            Color = color;
        }

        public Font Font
        {
            get 
            {
                // Rebuilds the style flags from the four booleans; for example, Bold and Underline
                // set give Bold | Underline.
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
    }
}
