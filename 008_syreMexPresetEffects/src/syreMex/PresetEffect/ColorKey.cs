/*
 * Keys out a chosen color: pixels whose red, green and blue each fall inside a band around that
 * color become transparent in a new 32-bit ARGB copy of the image. ProcessingImage reads the
 * color, threshold and enable flag by property name and builds the band from the threshold. It
 * then draws the input through the ImageAttributes created in Initialize, so Initialize must run
 * first, and Dispose releases those attributes.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace syreMex.PresetEffect
{
    public class ColorKey : IEffect
    {
        public string PluginName
        {
            get { return "カラーキー"; }
        }

        /// <summary>
        /// Created once in Initialize and reused for every frame. Its color key is reset on each
        /// call.
        /// </summary>
        private ImageAttributes ia;

        public string Category
        {
            get { return "キーイング"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image | MediaType.Video; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ia = new ImageAttributes();
        }

        public IPropertyEditControl[] GetControls()
        {
            return
                new IPropertyEditControl[] {
                    new ColorEditControl("色") ,
                    new SingleEditControl("閾値") ,
                    new BooleanEditControl("実行")
                };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return
                new IEffectProperty[] {
                    new ColorProperty("色",Color.Black) ,
                    new SingleProperty("閾値",0,100,0) ,
                    new BooleanProperty("実行",true)
                };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // These are the fallbacks when a property is missing: a default Color with all
            // channels 0, threshold 0, and the effect enabled.
            Color color = new Color();
            float th = 0;
            bool run = true;
            // Properties are matched by name, so their order in the array does not matter, and
            // unknown names are ignored.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "色":
                        color = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "閾値":
                        th = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "実行":
                        run = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                }
            }
            if (run)
            {
                // Each channel's band half-width is its value times th / 200, so the band scales
                // with that channel. For example, th 100 and red 200 give 100, a band of 100 to
                // 300 clamped to 255. A channel of 0 has zero width at any threshold.
                double ar = th / 200;
                double r = color.R * ar;
                double g = color.G * ar;
                double b = color.B * ar;
                int rr = (int)Math.Round(color.R + r, 0, MidpointRounding.ToEven);
                int gg = (int)Math.Round(color.G + g, 0, MidpointRounding.ToEven);
                int bb = (int)Math.Round(color.B + b, 0, MidpointRounding.ToEven);
                // Upper bounds are clamped to 255 and, below, lower bounds to 0, because
                // Color.FromArgb accepts only 0 to 255 per channel.
                if (rr > 255)
                {
                    rr = 255;
                }
                if (gg > 255)
                {
                    gg = 255;
                }
                if (bb > 255)
                {
                    bb = 255;
                }
                Color high = Color.FromArgb(rr, gg, bb);
                rr = (int)Math.Round(color.R - r, 0, MidpointRounding.ToEven);
                gg = (int)Math.Round(color.G - g, 0, MidpointRounding.ToEven);
                bb = (int)Math.Round(color.B - b, 0, MidpointRounding.ToEven);
                if (rr < 0)
                {
                    rr = 0;
                }
                if (gg < 0)
                {
                    gg = 0;
                }
                if (bb < 0)
                {
                    bb = 0;
                }
                Color low = Color.FromArgb(rr, gg, bb);
                Bitmap bmp = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                Graphics g1 = Graphics.FromImage(bmp);
                // Resets the shared attributes before the new band is set.
                ia.ClearColorKey();
                ia.SetColorKey(low, high, ColorAdjustType.Bitmap);
                // Drawing into a fresh, fully transparent bitmap with the key applied leaves keyed
                // pixels transparent. The input bitmap is not modified, and the new bitmap goes to
                // the caller.
                g1.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
                g1.Dispose();
                return bmp;
            }
            // With the effect disabled, the input image is returned as is.
            return image;
        }

        public void Dispose()
        {
            if (ia != null)
            {
                ia.Dispose();
            }
        }
    }
}
