/*
 * Makes pixels transparent when their brightness falls inside a window around a chosen level. The
 * image's pixel bytes are copied out, tested and written back in place, so the same bitmap object
 * is returned. When the effect is turned off, the image is returned untouched.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    public class LuminousKey : IEffect, IDisposable
    {

        #region IEffect メンバ

        public string PluginName
        {
            get
            {
                return "ルミナンスキー";
            }
        }

        public string Category
        {
            get
            {
                return "キーイング";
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
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new Int32EditControl("明るさ"),
                new Int32EditControl("閾値"),
                new BooleanEditControl("有効")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { 
                new Int32Property("明るさ", 100, 255, 0), 
                new Int32Property("閾値", 0, 100, 0), 
                new BooleanProperty("有効", true)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Defaults match GetDefaultProperty, so a missing property behaves like its default.
            int light = 100, th = 0;
            bool enabled = true;
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "明るさ":
                        light = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "閾値":
                        th = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "有効":
                        enabled = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            if (enabled)
            {
                // One byte per channel, four per pixel; for 32bpp ARGB each row is exactly width
                // times 4 bytes, so the buffer covers the locked area with no padding.
                var bits = new byte[image.Width * image.Height * 4];
                var bi = image.LockBits(new System.Drawing.Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(bi.Scan0, bits, 0, bits.Length);

                double avg = 0.0;
                // The window is centred on the brightness with the threshold as its full width,
                // e.g. brightness 100 and threshold 20 key luminance from 90 to 110; with
                // threshold 0 only luminance exactly 100 is keyed.
                double th1 = light + th / 2.0, th2 = light - th / 2.0;

                for (int i = 0; i < bits.Length; i += 4)
                {
                    // In memory each 32bpp ARGB pixel is laid out blue, green, red, alpha, so
                    // these weights apply to B, G and R; they sum to about 1, keeping the result
                    // in 0 to 255.
                    avg = (bits[i]) * 0.114478 + (bits[i + 1]) * 0.586611 + (bits[i + 2]) * 0.298912;

                    // Only alpha is zeroed, so keyed pixels keep their colour bytes.
                    if (avg <= th1 && avg >= th2)
                        bits[i + 3] = 0;
                }

                Marshal.Copy(bits, 0, bi.Scan0, bits.Length);
                image.UnlockBits(bi);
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
