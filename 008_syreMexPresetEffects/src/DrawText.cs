/*
 * Draws one string onto the frame at a chosen vertical and horizontal alignment. ProcessingImage
 * reads the properties by name and turns opacity into the brush's alpha. It measures the text and
 * places it against the clip size from Initialize, then draws directly on the incoming bitmap and
 * returns that same object.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    public class DrawText : IEffect, IDisposable
    {
        MediaInfo inf;
        private IHost ho;
        #region IEffect メンバ

        public string PluginName
        {
            get
            {
                return "テキスト(基本)";
            }
        }

        public string Category
        {
            get
            {
                return "テキスト";
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

        public MediaType CorrespondingType
        {
            get
            {
                return global::syreMex.Plugin.Utils.MediaType.VideoImage;
            }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
            inf = info;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new StringEditControl("テキスト"),
                new FontEditControl("フォント"),
                new ColorEditControl("色"),
                new SelectableEditControl("縦"),
                new SelectableEditControl("横"),
                new Int32EditControl("不透明度")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { 
                new StringProperty("テキスト", "Text"), 
                new FontProperty("フォント",new Font(
                    "MS UI Gothic", 9, FontStyle.Regular, GraphicsUnit.Point,
                    128)), 
                new ColorProperty("色", Color.Black), 
                new SelectableProperty("縦",new string[] { "上", "中心", "下" }, 1),
                new SelectableProperty("横",new string[] { "左", "中心", "右" }, 1),
                new Int32Property("不透明度", 100, 100, 0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            int v=0;
            int h=0;
            int per=0;
            // Empty text, or opacity left at 0, skips drawing entirely.
            string text = "";
            Font font=null;
            Color color = new Color();
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "テキスト":
                        text = ((StringProperty)property[i]).TypeSafeValue;
                        break;
                    case "フォント":
                        font = ((FontProperty)property[i]).TypeSafeValue;
                        break;
                    case "色":
                        color = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "縦":
                        v = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "横":
                        h = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "不透明度":
                        per = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                }
            }

            if (!string.IsNullOrEmpty(text) && per != 0)
            {
                // Opacity 0 to 100 is scaled to alpha 0 to 255 with banker's rounding, e.g. 100
                // gives 255, 50 gives 127.5 which rounds to 128, 1 gives 2.55 which rounds to 3;
                // the colour's RGB is kept.
                color = Color.FromArgb((int)Math.Round(per * 2.55
                    , 0, MidpointRounding.ToEven), color);
                using (var g = Graphics.FromImage(image))
                using (var b = new SolidBrush(color))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    // Measured on the same Graphics after its quality settings, so the size
                    // reflects how this Graphics will draw the text.
                    SizeF size = g.MeasureString(text, font);
                    PointF pos = new PointF();
                    // Index 0 is top and 2 is bottom; any other value, including the default 1,
                    // centres, e.g. a 360-high clip and 20-high text give Y = 170.
                    switch (v)
                    {
                        case 0:
                            pos.Y = 0;
                            break;
                        case 2:
                            // Alignment uses the clip size from Initialize, not the bitmap's size,
                            // so the two are expected to agree.
                            pos.Y = inf.Size.Height - size.Height;
                            break;
                        default:
                            pos.Y = inf.Size.Height / 2f - size.Height / 2f;
                            break;
                    }
                    
                    // Same rule horizontally: 0 is left, 2 is right, anything else centres, e.g. a
                    // 640-wide clip and 100-wide text give X = 270.
                    switch (h)
                    {
                        case 0:
                            pos.X = 0;
                            break;
                        case 2:
                            pos.X = inf.Size.Width - size.Width;
                            break;
                        default:
                            pos.X = inf.Size.Width / 2f - size.Width / 2f;
                            break;
                    }
                    
                    g.DrawString(text, font, b, pos);
                }
            }
            return image;
        }

        public Byte[] ProcessingAudio(Byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
