/*
 * Applies a WPF outer glow to a GDI+ frame bitmap for a plugin host, editing the bitmap in place
 * and returning it. ProcessingImage reads its settings by property name, locks the pixels as
 * premultiplied 32-bit BGRA and can zero the colour of fully transparent pixels. It then wraps
 * those pixels in a WPF BitmapSource, draws them into a DrawingVisual under a scale transform
 * about the anchor and an OuterGlowBitmapEffect, and renders the result back into the locked
 * pixels. Initialize must run before GetDefaultProperty, because the default anchor is taken from
 * the stored media size.
 */
using System;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
namespace Eltenix.WpfBmpEffects
{
    public class WpfOuterGlowEffect : IEffect
    {
        /// <summary>
        /// Set by Initialize and read only to centre the default anchor point.
        /// </summary>
        Size mediaSize;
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
            get { return "アウターグロー(WPF)"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image | MediaType.Video; }
        }

        /// <summary>
        /// Each control name equals a property name in GetDefaultProperty, and ProcessingImage
        /// looks values up by those same strings, so a rename must be made in all three places.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            List<IPropertyEditControl> properties = new List<IPropertyEditControl>();
            properties.Add(new BooleanEditControl("有効"));
            properties.Add(new BooleanEditControl("透明部のRGB値をゼロクリア"));
            properties.Add(new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point));
            properties.Add(new SizeFOrPointFEditControl("スケール", SoPEditType.Size));
            properties.Add(new ReverseEditControl("アンカーマーカー表示"));
            properties.Add(new SingleEditControl("サイズ"));
            properties.Add(new ColorEditControl("色"));
            properties.Add(new SingleEditControl("不透明度"));
            properties.Add(new SingleEditControl("ノイズ"));
            properties.Add(new BooleanEditControl("縮小前にグロー"));
            return properties.ToArray();
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            List<IEffectProperty> properties = new List<IEffectProperty>();
            properties.Add(new BooleanProperty("有効", true));
            properties.Add(new BooleanProperty("透明部のRGB値をゼロクリア", false));
            // The default anchor is the frame centre by integer division, so a 1920x1080 frame
            // gives (960, 540). The limits passed are the float extremes.
            properties.Add(new PointFProperty("アンカーポイント", new PointF(mediaSize.Width/2, mediaSize.Height/2), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue));
            // Scale is a percentage per axis, defaulting to 80. ProcessingImage divides it by 100
            // for ScaleTransform, so 80 becomes 0.8.
            properties.Add(new SizeFProperty("スケール", new SizeF(80, 80), 100, 0, 100, 0));
            properties.Add(new BooleanProperty("アンカーマーカー表示", false));
            // Glow size defaults to 20 within 1 to 199 and is passed unchanged to GlowSize.
            properties.Add(new SingleProperty("サイズ", 20, 199, 1));
            properties.Add(new ColorProperty("色", Color.Yellow));
            // Opacity and noise are percentages that ProcessingImage divides by 100, so 100
            // becomes 1.0.
            properties.Add(new SingleProperty("不透明度", 100, 100, 0));
            properties.Add(new SingleProperty("ノイズ", 0, 100, 0));
            properties.Add(new BooleanProperty("縮小前にグロー", false));
            return properties.ToArray();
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

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Maps each property name to its array index. With duplicate names the last index
            // wins, and a missing name throws KeyNotFoundException at lookup.
            Dictionary<string, int> i = new Dictionary<string, int>();
            for (int p = 0; p < property.Length; p++)
            {
                i[property[p].PropertyName] = p;
            }
            bool enabled = ((BooleanProperty)property[i["有効"]]).TypeSafeValue;
            bool zeroClearTransparentRgb = ((BooleanProperty)property[i["透明部のRGB値をゼロクリア"]]).TypeSafeValue;
            float anchorPointX = ((PointFProperty)property[i["アンカーポイント"]]).X;
            float anchorPointY = ((PointFProperty)property[i["アンカーポイント"]]).Y;
            float scaleX = ((SizeFProperty)property[i["スケール"]]).Width;
            float scaleY = ((SizeFProperty)property[i["スケール"]]).Height;
            bool showMarker = ((BooleanProperty)property[i["アンカーマーカー表示"]]).TypeSafeValue;
            float size = ((SingleProperty)property[i["サイズ"]]).TypeSafeValue;
            Color color = ((ColorProperty)property[i["色"]]).TypeSafeValue;
            float opacity = ((SingleProperty)property[i["不透明度"]]).TypeSafeValue;
            float noise = ((SingleProperty)property[i["ノイズ"]]).TypeSafeValue;
            bool glowsBeforeScaling = ((BooleanProperty)property[i["縮小前にグロー"]]).TypeSafeValue;

            //WPF
            if (enabled)
            {
                Graphics g = Graphics.FromImage(image);
                // The whole bitmap stays locked until the rendered result has been copied back.
                // The byte buffer holds width*height*4 bytes, for example 20000 for 100x50.
                var bitmapData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
                var pixels = new byte[image.Width * image.Height * 4];

                if (zeroClearTransparentRgb)
                {
                    Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
                    // Pixels are stored as B, G, R, A, so offset 3 is alpha. For example, bytes
                    // (10, 20, 30, 0) become (0, 0, 0, 0).
                    for (int i2 = 0; i2 < pixels.Length; i2 += 4)
                    {
                        if (pixels[i2 + 3] == 0)
                        {
                            pixels[i2] = pixels[i2 + 1] = pixels[i2 + 2] = 0;
                        }
                    }
                    // The cleared bytes are written back so that BitmapSource.Create reads them
                    // from Scan0.
                    Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
                }

                // Pbgra32 matches the locked Format32bppPArgb layout, so the bytes are read
                // without conversion.
                CachedBitmap originalCachedBitmap = (CachedBitmap)BitmapSource.Create(image.Width, image.Height, g.DpiX, g.DpiY, System.Windows.Media.PixelFormats.Pbgra32, null, bitmapData.Scan0, image.Width * image.Height * 4, bitmapData.Stride);

                DrawingVisual drawing = new DrawingVisual();
                DrawingContext dc = drawing.RenderOpen();
                // With no brush and no pen, this rectangle draws nothing visible.
                dc.DrawRectangle(null,null,new Rect(0, 0, image.Width, image.Height));

                // Pushes nest, so the first push applies outermost. Here the transform is
                // outermost and the glow is scaled along with the image: at 50% scale, a size-20
                // glow spans about 10 pixels. In the other branch the effect is outermost, so the
                // glow is added after scaling and keeps its full size.
                if (glowsBeforeScaling)
                {
                    dc.PushTransform(new System.Windows.Media.ScaleTransform(scaleX / 100d, scaleY / 100d, anchorPointX, anchorPointY));
                    OuterGlowBitmapEffect outerGlow = new OuterGlowBitmapEffect();
                    // Alpha is forced to 255, so the glow's transparency comes only from Opacity.
                    outerGlow.GlowColor = System.Windows.Media.Color.FromArgb(255, color.R, color.G, color.B);
                    outerGlow.GlowSize = size;
                    outerGlow.Noise = noise/100d;
                    outerGlow.Opacity = opacity/100d;
                    dc.PushEffect(outerGlow, null);
                    dc.DrawImage(originalCachedBitmap, new Rect(0, 0, image.Width, image.Height));
                }
                else
                {
                    OuterGlowBitmapEffect outerGlow = new OuterGlowBitmapEffect();
                    outerGlow.GlowColor = System.Windows.Media.Color.FromArgb(255, color.R, color.G, color.B);
                    outerGlow.GlowSize = size;
                    outerGlow.Noise = noise/100d;
                    outerGlow.Opacity = opacity/100d;
                    dc.PushEffect(outerGlow, null);
                    dc.PushTransform(new System.Windows.Media.ScaleTransform(scaleX / 100d, scaleY / 100d, anchorPointX, anchorPointY));
                    dc.DrawImage(originalCachedBitmap, new Rect(0, 0, image.Width, image.Height));
                }
 
                // Closing ends the recording, which must happen before the visual is rendered.
                dc.Close();
                
                // At 96 DPI one device-independent unit is one pixel, so the width-by-height
                // drawing rectangle fills the target exactly.
                RenderTargetBitmap targetBitmap = new RenderTargetBitmap(image.Width, image.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                targetBitmap.Render(drawing);
                // A stride of width*4 fills the same buffer with the rendered frame, glow
                // included, and it is then copied over the locked pixels.
                targetBitmap.CopyPixels(pixels, targetBitmap.PixelWidth * 4, 0);
                Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
                // The bits are unlocked before the marker is drawn through g.
                image.UnlockBits(bitmapData);
                
                // The marker is centred on the anchor: a white ring of radius 9, a black ring of
                // radius 7, and a 50-pixel cross drawn 5 pixels wide in yellow with a 1-pixel blue
                // line on top. It is drawn after rendering, so it is neither scaled nor glowing.
                if (showMarker)
                {
                    Pen p1 = new Pen(Color.Yellow,5);
                    Pen p2 = new Pen(Color.Blue, 1);
                    g.DrawEllipse(Pens.White, new RectangleF(anchorPointX - 9, anchorPointY - 9, 18, 18));
                    g.DrawEllipse(Pens.Black, new RectangleF(anchorPointX - 7, anchorPointY - 7, 14, 14));
                    g.DrawLine(p1, anchorPointX - 25, anchorPointY, anchorPointX + 25, anchorPointY);
                    g.DrawLine(p1, anchorPointX, anchorPointY - 25, anchorPointX, anchorPointY + 25);
                    g.DrawLine(p2, anchorPointX - 25, anchorPointY, anchorPointX + 25, anchorPointY);
                    g.DrawLine(p2, anchorPointX, anchorPointY - 25, anchorPointX, anchorPointY + 25);
                    p1.Dispose();
                    p2.Dispose();
                }
                g.Dispose();
            }
            // When the effect is disabled, the same bitmap comes back untouched. Otherwise it is
            // this same instance with its pixels rewritten.
            return image;
        }

        public void Dispose()
        {
        }
    }
}
