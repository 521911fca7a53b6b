/*
 * Applies WPF's BevelBitmapEffect to an image or video frame. Initialize caches the EdgeProfile
 * names, and GetDefaultProperty and ProcessingImage index into them. ProcessingImage locks the
 * GDI+ bitmap and hands its pixels to WPF as a BitmapSource. It renders that source through the
 * bevel into a RenderTargetBitmap, then copies the result back over the same bitmap, which it
 * returns.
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
    //ベベル
    public class WpfBevelEffect : IEffect, IDisposable
    {
        private System.Drawing.Size mediaSize;
        /// <summary>
        /// EdgeProfile member names as Enum.GetNames returns them, ordered by underlying value. The
        /// selectable property stores an index into this array, so Initialize must run before
        /// GetDefaultProperty or ProcessingImage.
        /// </summary>
        private string[] edgeProfileNameList;

        public void Initialize(IHost host, MediaInfo info)
        {
            mediaSize = info.Size;
            edgeProfileNameList = Enum.GetNames(typeof(EdgeProfile));
        }

        public string Category
        {
            get { return "スタイライズ"; }
        }

        public string PluginName
        {
            get { return "ベベル(WPF)"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image | MediaType.Video; }
        }

        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] result = new IPropertyEditControl[6];
            result[0] = new BooleanEditControl("有効");
            result[1] = new SingleEditControl("幅");
            result[2] = new SelectableEditControl("エッジタイプ");
            result[3] = new RadianFEditControl("ライト角度");
            result[4] = new SingleEditControl("レリーフ量");
            result[5] = new SingleEditControl("影の滑らかさ");
            return result;
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] result = new IEffectProperty[6];
            result[0] = new BooleanProperty("有効", true);
            result[1] = new SingleProperty("幅", 20, 100, 0);
            result[2] = new SelectableProperty("エッジタイプ", edgeProfileNameList, 0);
            result[3] = new RadianFProperty("ライト角度", 0, 135);
            result[4] = new SingleProperty("レリーフ量", 30, 100, 0);
            result[5] = new SingleProperty("影の滑らかさ", 20, 100, 0);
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
            // Maps each property name to its index so values are read by name, not position. A
            // repeated name keeps its last index, and a name missing here makes the lookups below
            // throw KeyNotFoundException.
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            for (int i = 0; i < property.Length; i++)
            {
                dictionary[property[i].PropertyName] = i;
            }
            // Each cast expects the property type built in GetDefaultProperty; any other type
            // throws InvalidCastException.
            bool propOn = ((BooleanProperty)property[dictionary["有効"]]).TypeSafeValue;
            float propWidth = ((SingleProperty)property[dictionary["幅"]]).TypeSafeValue;
            int propEdgeType = ((SelectableProperty)property[dictionary["エッジタイプ"]]).TypeSafeValue;
            float propLightAngle = ((RadianFProperty)property[dictionary["ライト角度"]]).Angle;
            float propRelief = ((SingleProperty)property[dictionary["レリーフ量"]]).TypeSafeValue;
            float propSoftness = ((SingleProperty)property[dictionary["影の滑らかさ"]]).TypeSafeValue;
            // If the effect is off, or width or relief is zero, the bitmap comes back untouched.
            if (propOn && propWidth != 0 && propRelief != 0)
            {
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
                // Locking as 32bpp premultiplied ARGB lays bytes out as B, G, R, A, the same as
                // WPF's Pbgra32 used next, so the locked memory is read without conversion.
                BitmapData data = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                CachedBitmap cb = (CachedBitmap)System.Windows.Media.Imaging.BitmapSource.Create(image.Width, image.Height, g.DpiX, g.DpiY, System.Windows.Media.PixelFormats.Pbgra32, null, data.Scan0, image.Width * image.Height * 4, data.Stride);
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                BevelBitmapEffect bbe = new BevelBitmapEffect();
                bbe.BevelWidth = propWidth;
                // The stored index is turned back into a name and parsed; for example, index 0
                // picks the first entry of edgeProfileNameList.
                bbe.EdgeProfile = (EdgeProfile)Enum.Parse(typeof(EdgeProfile), edgeProfileNameList[propEdgeType]);
                bbe.LightAngle = propLightAngle;
                // Relief and smoothness are divided by 100 into fractions, so the default relief
                // 30 becomes 0.3 and the default smoothness 20 becomes 0.2.
                bbe.Relief = propRelief / 100d;
                bbe.Smoothness = propSoftness / 100d;
                dc.PushEffect(bbe, null);
                dc.DrawImage(cb, new Rect(0d, 0d, image.Width, image.Height));
                dc.Close();
                // At 96 DPI one device-independent unit is one pixel, so the Width by Height
                // rectangle drawn above fills the target exactly, whatever DPI the source reports.
                RenderTargetBitmap rtb = new RenderTargetBitmap(image.Width, image.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(dv);
                IntPtr imagePtr = data.Scan0;
                int stride = data.Stride;
                int dataLen = image.Width * image.Height * 4;
                byte[] imageBuf = new byte[dataLen];
                // The rendered pixels are copied out packed at Width*4 bytes per row, then written
                // over the locked bits in one block, replacing the image in place.
                rtb.CopyPixels(imageBuf, rtb.PixelWidth * 4, 0);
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
