/*
 * Draws a text string onto the image in place, with a chosen font, colour, position, rotation
 * about that position, opacity and an optional black outline. ProcessingImage gathers the seven
 * properties by name and returns early on empty text or non-positive opacity. It then folds the
 * opacity into the colour's alpha. Finally it either draws the string directly or builds a path
 * from it and fills and strokes that path. Initialize must run before GetDefaultProperty, because
 * that method reads the stored media size.
 */
using System;
using syreMex.Plugin.Interface;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    public class ExDrawText : IEffect
    {
        private IHost ho;
        MediaInfo inf = new MediaInfo();
        public string PluginName
        {
            get { return "テキスト(拡張)"; }
        }

        public string Category
        {
            get { return "テキスト"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
            this.inf = info;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new StringEditControl("テキスト"),
                new FontEditControl("フォント"),
                new ColorEditControl("色"),
                new SizeFOrPointFEditControl("位置",SoPEditType.Point),
                new RadianFEditControl("回転"),
                new BooleanEditControl("縁取り"),
                new SingleEditControl("不透明度")
            };
        }

        /// <summary>
        /// The default position uses integer division before conversion to float, so a 641x481
        /// frame gives (320, 240).
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new StringProperty("テキスト","Text"),
                new FontProperty("フォント",new Font("MS UI Gothic",9,FontStyle.Regular,GraphicsUnit.Point,128)),
                new ColorProperty("色",Color.Black),
                new PointFProperty("位置",new PointF(inf.Size.Width/2,inf.Size.Height/2)),
                new RadianFProperty("回転"),
                new BooleanProperty("縁取り",false),
                new SingleProperty("不透明度",100,100,0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            string text = "";
            Font font = null;
            Color color = new Color();
            PointF ps = new PointF();
            float angle = 0;
            float oppa = 100;
            bool stroke = false;
            // Properties are matched by name. A missing "フォント" entry leaves font null, and a
            // missing "不透明度" entry leaves opacity at 100.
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
                    case "位置":
                        ps = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "回転":
                        angle = ((RadianFProperty)property[i]).Angle;
                        break;
                    case "縁取り":
                        stroke = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "不透明度":
                        oppa = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                }
            }
            // Empty text, or opacity at or below 0, returns the input untouched before any
            // Graphics object is created.
            if ((String.IsNullOrEmpty(text)) || (oppa <= 0))
            {
                return image;
            }
            // Opacity 0-100 maps to alpha 0-255 with banker's rounding: 100 gives 255, and 50
            // gives 127.5, which rounds to 128. The chosen RGB is kept. Opacity is expected to
            // stay at or below 100, because Color.FromArgb throws for alpha above 255.
            color = Color.FromArgb((int)Math.Round(((double)oppa * 2.55), 0, MidpointRounding.ToEven), color);
            // Drawing goes straight onto the caller's bitmap, which is also the return value.
            using (Graphics g = Graphics.FromImage(image))
            using(Brush b = new SolidBrush(color))
            {
                // The three transforms apply in sequence: move ps to the origin, rotate by angle
                // degrees, then move back, so the text turns about its position. Only positive
                // angles are applied.
                if (angle > 0)
                {
                    g.TranslateTransform(-ps.X, -ps.Y, MatrixOrder.Prepend);
                    g.RotateTransform(angle, MatrixOrder.Append);
                    g.TranslateTransform(ps.X, ps.Y, MatrixOrder.Append);
                }
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                if (!stroke)
                {
                    g.DrawString(text, font, b, ps);
                }
                else
                {
                    using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
                    {
                        using (StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox))
                        {
                            // AddString takes the em size in pixels, so a point-sized font is
                            // scaled by DpiY/72; a 9-point font at 96 dpi becomes 12 pixels.
                            path.AddString(text, font.FontFamily, (int)font.Style, font.Size * (g.DpiY / 72), ps, format);
                            g.FillPath(b, path);
                            // The fill uses the opacity-adjusted colour, while the outline is
                            // always an opaque black pen one pixel wide.
                            g.DrawPath(Pens.Black, path);
                        }
                    }
                }
            }
            
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
