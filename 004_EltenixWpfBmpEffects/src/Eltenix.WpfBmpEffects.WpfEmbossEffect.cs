/*
 * Applies WPF's EmbossBitmapEffect to an image or video frame, set by light angle and relief.
 * ProcessingImage locks the GDI+ bitmap and wraps its pixels in a BitmapSource. It renders the
 * source through the emboss into a RenderTargetBitmap and copies the pixels out. If "色変化を打ち消す" is
 * set, it scales the color channels up before writing them back in place, and it returns the same
 * bitmap.
 */
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Eltenix.WpfBmpEffects
{
    //エンボス
    public class WpfEmbossEffect : IEffect, IDisposable
    {
        private System.Drawing.Size mediaSize;

        public void Initialize(IHost host, MediaInfo info)
        {
            mediaSize = info.Size;
        }

        public string Category
        {
            get { return "スタイライズ"; }
        }

        public string PluginName
        {
            get { return "エンボス(WPF)"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image | MediaType.Video; }
        }

        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] result = new IPropertyEditControl[4];
            result[0] = new BooleanEditControl("有効");
            result[1] = new RadianFEditControl("ライト角度");
            result[2] = new SingleEditControl("レリーフ量");
            result[3] = new BooleanEditControl("色変化を打ち消す");
            return result;
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] result = new IEffectProperty[4];
            result[0] = new BooleanProperty("有効", true);
            result[1] = new RadianFProperty("ライト角度", 0, 45);
            result[2] = new SingleProperty("レリーフ量", 95, 100, 0);
            result[3] = new BooleanProperty("色変化を打ち消す", true);
            return result;
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException("//GetPresetProperty");
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException("//ProcessingAudio");
        }

        public System.Drawing.Bitmap ProcessingImage(System.Drawing.Bitmap image, IEffectProperty[] property)
        {
            // Maps each property name to its index so the values below are read by name. A
            // repeated name keeps its last index, and a missing one makes the lookups throw
            // KeyNotFoundException.
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            for (int i = 0; i < property.Length; i++)
            {
                dictionary[property[i].PropertyName] = i;
            }
            // Each cast expects the type built in GetDefaultProperty; any other type throws
            // InvalidCastException.
            bool propOn = ((BooleanProperty)property[dictionary["有効"]]).TypeSafeValue;
            float propLightAngle = ((RadianFProperty)property[dictionary["ライト角度"]]).Angle;
            float propRelief = ((SingleProperty)property[dictionary["レリーフ量"]]).TypeSafeValue;
            bool propFCDis = ((BooleanProperty)property[dictionary["色変化を打ち消す"]]).TypeSafeValue;
            // When disabled, the bitmap is returned untouched.
            if (propOn)
            {
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
                // Premultiplied 32bpp ARGB stores B, G, R, A per pixel, matching WPF's Pbgra32, so
                // the locked memory serves directly as the BitmapSource's pixels.
                BitmapData data = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                CachedBitmap cb = (CachedBitmap)System.Windows.Media.Imaging.BitmapSource.Create(image.Width, image.Height, g.DpiX, g.DpiY, System.Windows.Media.PixelFormats.Pbgra32, null, data.Scan0, image.Width * image.Height * 4, data.Stride);
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                EmbossBitmapEffect ebe = new EmbossBitmapEffect();
                // Relief is divided by 100 into a fraction, so the default 95 becomes 0.95; the
                // light angle is passed unchanged.
                ebe.Relief = propRelief / 100d;
                ebe.LightAngle = propLightAngle;
                dc.PushEffect(ebe, null);
                dc.DrawImage(cb, new Rect(0d, 0d, image.Width, image.Height));
                dc.Close();
                // At 96 DPI one device-independent unit is one pixel, so the Width by Height
                // rectangle covers the target exactly, regardless of the source's DPI.
                RenderTargetBitmap rtb = new RenderTargetBitmap(image.Width, image.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(dv);
                IntPtr imagePtr = data.Scan0;
                int stride = data.Stride;
                int dataLen = image.Width * image.Height * 4;
                byte[] imageBuf = new byte[dataLen];
                // Pixels are copied out packed at Width*4 bytes per row, matching dataLen for the
                // single write-back below.
                rtb.CopyPixels(imageBuf, rtb.PixelWidth * 4, 0);
                // Multiplies each B, G and R byte by 255/180, rounds it and caps it at 255,
                // leaving the alpha byte at offset 3 alone. For example, 90 gives 127.5, which
                // Math.Round's default round-to-even makes 128. An input of 180 reaches 255, and
                // 200 gives 283, clamped to 255.
                if (propFCDis)
                {
                    double brightness = 0d;
                    for (int i4 = 0; i4 < imageBuf.Length; i4 += 4)
                    {
                        brightness = Math.Round(imageBuf[i4 + 0] * 255d / 180d);
                        if (brightness > 255d) { brightness = 255d; }
                        imageBuf[i4 + 0] = (byte)brightness;

                        brightness = Math.Round(imageBuf[i4 + 1] * 255d / 180d);
                        if (brightness > 255d) { brightness = 255d; }
                        imageBuf[i4 + 1] = (byte)brightness;

                        brightness = Math.Round(imageBuf[i4 + 2] * 255d / 180d);
                        if (brightness > 255d) { brightness = 255d; }
                        imageBuf[i4 + 2] = (byte)brightness;
                    }
                }
                // Overwrites the locked bits in one block with the rendered and possibly scaled
                // pixels, so the input bitmap itself holds the result.
                Marshal.Copy(imageBuf, 0, imagePtr, dataLen);
                image.UnlockBits(data);
                g.Dispose();
            }
            return image;
        }

        public void Dispose()
        {
        }
    }
}
