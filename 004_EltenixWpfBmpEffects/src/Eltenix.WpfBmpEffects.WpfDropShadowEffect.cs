/*
 * Casts a WPF drop shadow from an image or video frame, with the option to scale the picture about
 * an anchor point and mark that point. ProcessingImage first clears the color bytes of fully
 * transparent pixels in the locked GDI+ bitmap, if asked to. It then draws the pixels through a
 * scale and a DropShadowBitmapEffect into a RenderTargetBitmap. Push order decides whether the
 * shadow is cast before or after the scaling. The result is copied back in place, and the anchor
 * marker is drawn on top with GDI+ afterwards.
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

using DP = System.Drawing.PointF;
using DS = System.Drawing.SizeF;
using DR = System.Drawing.RectangleF;

namespace Eltenix.WpfBmpEffects
{
    //ドロップシャドウ
    public class WpfDropShadowEffect : IEffect, IDisposable
    {
        /// <summary>
        /// Frame size saved by Initialize; GetDefaultProperty centres the default anchor on it, so
        /// Initialize must be called first.
        /// </summary>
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
            get { return "ドロップシャドウ(WPF)"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image | MediaType.Video; }
        }

        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] result = new IPropertyEditControl[12];
            result[0] = new BooleanEditControl("有効");
            result[1] = new BooleanEditControl("透明部のRGB値をゼロクリア");
            result[2] = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point);
            result[3] = new SizeFOrPointFEditControl("スケール", SoPEditType.Size);
            result[4] = new ReverseEditControl("アンカーマーカー表示");
            result[5] = new ColorEditControl("色");
            result[6] = new SingleEditControl("不透明度");
            result[7] = new RadianFEditControl("方向");
            result[8] = new SingleEditControl("距離");
            result[9] = new SingleEditControl("ノイズ");
            result[10] = new SingleEditControl("ぼかし");
            result[11] = new BooleanEditControl("縮小前に影を落とす");
            return result;
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] result = new IEffectProperty[12];
            result[0] = new BooleanProperty("有効", true);
            result[1] = new BooleanProperty("透明部のRGB値をゼロクリア", false);
            // The default anchor is the frame centre; for example, a 1920x1080 frame gives (960,
            // 540).
            result[2] = new PointFProperty("アンカーポイント", new DP(mediaSize.Width / 2f, mediaSize.Height / 2f), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
            result[3] = new SizeFProperty("スケール", new DS(80f, 80f), 100, 0, 100, 0);
            result[4] = new BooleanProperty("アンカーマーカー表示", false);
            result[5] = new ColorProperty("色", System.Drawing.Color.FromArgb(255, 192, 192, 192));
            result[6] = new SingleProperty("不透明度", 100, 100, 0);
            result[7] = new RadianFProperty("方向", 0, 315);
            result[8] = new SingleProperty("距離", 15, 300, 0);
            result[9] = new SingleProperty("ノイズ", 0, 100, 0);
            result[10] = new SingleProperty("ぼかし", 50, 100, 0);
            result[11] = new BooleanProperty("縮小前に影を落とす", false);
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
            // Maps each property name to its index so values are read by name. A repeated name
            // keeps its last index, and a missing name makes the lookups below throw
            // KeyNotFoundException.
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            for (int i = 0; i < property.Length; i++)
            {
                dictionary[property[i].PropertyName] = i;
            }
            bool propOn = ((BooleanProperty)property[dictionary["有効"]]).TypeSafeValue;
            bool propZeroClear = ((BooleanProperty)property[dictionary["透明部のRGB値をゼロクリア"]]).TypeSafeValue;
            float pointX = ((PointFProperty)property[dictionary["アンカーポイント"]]).X;
            float pointY = ((PointFProperty)property[dictionary["アンカーポイント"]]).Y;
            float scaleX = ((SizeFProperty)property[dictionary["スケール"]]).Width;
            float scaleY = ((SizeFProperty)property[dictionary["スケール"]]).Height;
            bool showMarker = ((BooleanProperty)property[dictionary["アンカーマーカー表示"]]).TypeSafeValue;
            System.Drawing.Color col = ((ColorProperty)property[dictionary["色"]]).TypeSafeValue;
            float opacity = ((SingleProperty)property[dictionary["不透明度"]]).TypeSafeValue;
            float dir = ((RadianFProperty)property[dictionary["方向"]]).Angle;
            float dis = ((SingleProperty)property[dictionary["距離"]]).TypeSafeValue;
            float noise = ((SingleProperty)property[dictionary["ノイズ"]]).TypeSafeValue;
            float blur = ((SingleProperty)property[dictionary["ぼかし"]]).TypeSafeValue;
            bool isFore = ((BooleanProperty)property[dictionary["縮小前に影を落とす"]]).TypeSafeValue;
            // When disabled, the bitmap is returned untouched and no marker is drawn either.
            if (propOn)
            {
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
                // Premultiplied 32bpp ARGB gives B, G, R, A byte order, matching the Pbgra32
                // source created below, so the alpha byte sits at offset 3 of each pixel.
                BitmapData data = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                // Sized for packed rows of Width*4 bytes. It is reused for both the zero-clear
                // pass and the rendered result.
                byte[] dstbuf = new byte[image.Width * image.Height * 4];
                // Zeroes B, G and R wherever alpha is 0, so bytes (40, 80, 120, 0) become (0, 0,
                // 0, 0) while any pixel with nonzero alpha is kept. The buffer is written back
                // before WPF reads the locked memory.
                if (propZeroClear)
                {
                    Marshal.Copy(data.Scan0, dstbuf, 0, dstbuf.Length);
                    for (int i = 0; i < dstbuf.Length; i += 4)
                    {
                        if (dstbuf[i + 3] == 0)
                        {
                            dstbuf[i + 0] = dstbuf[i + 1] = dstbuf[i + 2] = (byte)0;
                        }
                    }
                    Marshal.Copy(dstbuf, 0, data.Scan0, dstbuf.Length);
                }
                CachedBitmap cb = (CachedBitmap)System.Windows.Media.Imaging.BitmapSource.Create(image.Width, image.Height, g.DpiX, g.DpiY, System.Windows.Media.PixelFormats.Pbgra32, null, data.Scan0, image.Width * image.Height * 4, data.Stride);
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                dc.DrawRectangle(null, null, new Rect(0d, 0d, image.Width, image.Height));
                // Pushes nest, with the first one outermost. When isFore is set, the scale wraps
                // the effect: the shadow is cast on the full-size image and then shrunk with it,
                // so scale 80 and distance 15 give an offset of about 12 pixels. Otherwise the
                // image is shrunk first and the shadow keeps the full 15.
                if (isFore)
                {
                    // Scale percentages become factors around the anchor; the default 80 becomes
                    // 0.8, which keeps the anchor fixed while the rest of the image moves toward
                    // it.
                    dc.PushTransform(new ScaleTransform(scaleX / 100d, scaleY / 100d, pointX, pointY));
                    DropShadowBitmapEffect dsbe = new DropShadowBitmapEffect();
                    // Alpha is forced to 255, so the color property's own alpha is ignored and
                    // only Opacity sets the shadow's transparency.
                    dsbe.Color = System.Windows.Media.Color.FromArgb(255, col.R, col.G, col.B);
                    dsbe.Direction = dir;
                    // Noise, opacity and blur are divided by 100 into fractions; for example, the
                    // default blur 50 gives Softness 0.5. ShadowDepth takes the distance
                    // unchanged.
                    dsbe.Noise = noise / 100f;
                    dsbe.Opacity = opacity / 100f;
                    dsbe.ShadowDepth = dis;
                    dsbe.Softness = blur / 100f;
                    dc.PushEffect(dsbe, null);
                }
                else
                {
                    DropShadowBitmapEffect dsbe = new DropShadowBitmapEffect();
                    dsbe.Color = System.Windows.Media.Color.FromArgb(255, col.R, col.G, col.B);
                    dsbe.Direction = dir;
                    dsbe.Noise = noise / 100f;
                    dsbe.Opacity = opacity / 100f;
                    dsbe.ShadowDepth = dis;
                    dsbe.Softness = blur / 100f;
                    dc.PushEffect(dsbe, null);
                    dc.PushTransform(new ScaleTransform(scaleX / 100d, scaleY / 100d, pointX, pointY));
                }
                dc.DrawImage(cb, new Rect(0d, 0d, image.Width, image.Height));
                dc.Close();
                // At 96 DPI one device-independent unit equals one pixel, so the drawn rectangle
                // maps onto the target pixel for pixel whatever DPI the source reports.
                RenderTargetBitmap rtb = new RenderTargetBitmap(image.Width, image.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(dv);
                // The render is copied packed at Width*4 bytes per row and written back over the
                // locked bits in one block.
                rtb.CopyPixels(dstbuf, rtb.PixelWidth * 4, 0);
                Marshal.Copy(dstbuf, 0, data.Scan0, dstbuf.Length);
                image.UnlockBits(data);
                // The marker is drawn through g only after UnlockBits, so it lands on top of the
                // rendered result, unscaled and unshadowed, at the anchor's untransformed
                // coordinates.
                if (showMarker)
                {
                    System.Drawing.Pen p2 = new System.Drawing.Pen(System.Drawing.Color.Yellow, 5), p3 = new System.Drawing.Pen(System.Drawing.Color.Blue, 1);
                    // White and black rings of radius 9 and 7 surround the anchor. Next comes a
                    // 50-pixel cross, stroked first in 5-pixel yellow and then in 1-pixel blue on
                    // top.
                    g.DrawEllipse(System.Drawing.Pens.White, new DR(pointX - 9, pointY - 9, 18, 18));
                    g.DrawEllipse(System.Drawing.Pens.Black, new DR(pointX - 7, pointY - 7, 14, 14));
                    g.DrawLine(p2, pointX - 25, pointY, pointX + 25, pointY);
                    g.DrawLine(p2, pointX, pointY - 25, pointX, pointY + 25);
                    g.DrawLine(p3, pointX - 25, pointY, pointX + 25, pointY);
                    g.DrawLine(p3, pointX, pointY - 25, pointX, pointY + 25);
                    // Only the two pens created here are disposed; the stock white and black pens
                    // are shared.
                    p2.Dispose(); p3.Dispose();
                }
                g.Dispose();
            }
            return image;
        }

        public void Dispose()
        {
        }
    }
}
