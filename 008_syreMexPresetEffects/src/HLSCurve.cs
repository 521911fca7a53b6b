/*
 * Implements a tone-curve effect that remaps each pixel's hue, lightness and saturation through
 * three user-edited spline curves. GetControls and GetDefaultProperty declare three named point
 * lists ("色相" on a 0–360 scale, "明度" and "彩度" on 0–255), each starting as a straight diagonal.
 * ProcessingImage collects the lists by name, trims and checks them with ColorCurveUtils, builds
 * one Spline per channel, and rewrites the locked 32bpp pixel buffer in place. The host passed to
 * Initialize decides whether the per-pixel loop runs through the plugin Parallel helper or a plain
 * loop, so Initialize must be called before ProcessingImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Interface;
using syreMex._2DUtils;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using syreMex.Plugin.Threading;

namespace syreMex.PresetEffects
{
    public class HLSCurve : IEffect, IDisposable
    {
        #region IPlugin メンバ

        /// <summary>
        /// Host stored by Initialize. ProcessingImage reads its MultiThread flag, so it must be set
        /// before the first image call.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "トーンカーブ(HLS)"; }
        }

        public string Category
        {
            get { return "色調変換"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.All; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }

        /// <summary>
        /// The upper bounds (360 for hue, 255 for the other two) match the ranges used in
        /// ProcessingImage when each list is trimmed.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return (new IPropertyEditControl[] { 
                new ColorCurveListEditControl("色相", 360f, 0f), 
                new ColorCurveListEditControl("明度", 255f, 0f), 
                new ColorCurveListEditControl("彩度", 255f, 0f) 
            });
        }

        /// <summary>
        /// Each default list has four points with equal input and output, evenly spaced inside its
        /// range (72-step for hue, 51-step for the others), so each default curve maps a value to
        /// itself.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            ColorCurveProperty[] curveProperty1 = { 
                new ColorCurveProperty("ポイント1", 72f, 72f, false), 
                new ColorCurveProperty("ポイント2", 144f, 144f, false), 
                new ColorCurveProperty("ポイント3", 216f, 216f, false), 
                new ColorCurveProperty("ポイント4", 288f, 288f, false) 
            };
            ColorCurveProperty[] curveProperty2 = { 
                new ColorCurveProperty("ポイント1", 51f, 51f, false), 
                new ColorCurveProperty("ポイント2", 102f, 102f, false), 
                new ColorCurveProperty("ポイント3", 153f, 153f, false), 
                new ColorCurveProperty("ポイント4", 204f, 204f, false) 
            };
            ColorCurveProperty[] curveProperty3 = { 
                new ColorCurveProperty("ポイント1", 51f, 51f, false), 
                new ColorCurveProperty("ポイント2", 102f, 102f, false), 
                new ColorCurveProperty("ポイント3", 153f, 153f, false), 
                new ColorCurveProperty("ポイント4", 204f, 204f, false) 
            };

            return (new IEffectProperty[] { 
                new PropertyListProperty<ColorCurveProperty>("色相", curveProperty1), 
                new PropertyListProperty<ColorCurveProperty>("明度", curveProperty2), 
                new PropertyListProperty<ColorCurveProperty>("彩度", curveProperty3) 
            });
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Lists are matched by property name. After trimming, the pixel pass runs only if at least
        /// one channel passes ColorCurveUtils.CheckProperty; otherwise the bitmap is returned as
        /// is.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            ColorCurveProperty[] hProperty = null;
            ColorCurveProperty[] lProperty = null;
            ColorCurveProperty[] sProperty = null;

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "色相":
                        hProperty = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "明度":
                        lProperty = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "彩度":
                        sProperty = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                }
            }

            // The trim ranges match the scales the splines are evaluated on below: raw hue, and
            // lightness and saturation scaled by 255.
            hProperty = ColorCurveUtils.TrimProperty(hProperty, 360f, 0f);
            lProperty = ColorCurveUtils.TrimProperty(lProperty, 255f, 0f);
            sProperty = ColorCurveUtils.TrimProperty(sProperty, 255f, 0f);
            if (ColorCurveUtils.CheckProperty(hProperty) ||
                ColorCurveUtils.CheckProperty(lProperty) ||
                ColorCurveUtils.CheckProperty(sProperty))
            {
                int width = image.Width;
                int height = image.Height;
                // Four bytes per pixel, matching Format32bppArgb. The buffer is copied as one
                // block, so rows are treated as tightly packed.
                byte[] indata = new byte[width * height * 4];

                Spline hSpline = CreateSpline(hProperty);
                Spline lSpline = CreateSpline(lProperty);
                Spline sSpline = CreateSpline(sProperty);

                // In Format32bppArgb memory, each pixel is stored as B, G, R, A, which is why the
                // HLS constructor receives index i+2, i+1, i.
                BitmapData indat = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(indat.Scan0, indata, 0, indata.Length);
                
                if (ho.MultiThread)
                {
                    // The first delegate processes one pixel starting at byte index i. The second
                    // delegate returns i + 4, which matches the four-byte stride of the sequential
                    // loop, so every index handed to the body is the start of a pixel.
                    Parallel.For(0, indata.Length, delegate(int i)
                    {
                        HLS hls = new HLS(indata[i + 2], indata[i + 1], indata[i]);
                        hls.H = hSpline.Interpolation(hls.H);
                        // HLS holds lightness and saturation in 0–1 but the curves use 0–255, so
                        // the value is scaled up, interpolated, and scaled back. For example, L
                        // 0.5 becomes 127.5 on the curve, and an output of 153 becomes 0.6.
                        hls.L = lSpline.Interpolation(hls.L * 255f) / 255f;
                        hls.S = sSpline.Interpolation(hls.S * 255f) / 255f;
                        // Only B, G and R are written back, so the alpha byte at i+3 keeps its
                        // original value.
                        Color c = hls.ToRgb();
                        indata[i] = c.B;
                        indata[i + 1] = c.G;
                        indata[i + 2] = c.R;
                    }, delegate(int i) {
                        return i + 4;
                    });
                }
                else
                {
                    for (int i = 0; i < indata.Length; i += 4)
                    {
                        HLS hls = new HLS(indata[i + 2], indata[i + 1], indata[i]);
                        hls.H = hSpline.Interpolation(hls.H);
                        hls.L = lSpline.Interpolation(hls.L * 255f) / 255f;
                        hls.S = sSpline.Interpolation(hls.S * 255f) / 255f;
                        Color c = hls.ToRgb();
                        indata[i] = c.B;
                        indata[i + 1] = c.G;
                        indata[i + 2] = c.R;
                    }
                }
                // The edited buffer must be copied back before UnlockBits, or the changes never
                // reach the bitmap.
                Marshal.Copy(indata, 0, indat.Scan0, indata.Length);
                image.UnlockBits(indat);
            }

            return image;
        }

        /// <summary>
        /// Turns a point list into parallel input and output arrays. The first argument passed to
        /// Spline is the point count minus one, for example 3 for the four default points.
        /// </summary>
        private Spline CreateSpline(ColorCurveProperty[] property)
        {
            float[] x = new float[property.Length];
            float[] y = new float[x.Length];
            for (int i = 0; i < property.Length; i++)
            {
                x[i] = property[i].Input;
                y[i] = property[i].Output;
            }
            return new Spline(property.Length - 1, x, y);
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion
    }
}
