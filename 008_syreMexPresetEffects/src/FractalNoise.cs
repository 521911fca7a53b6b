/*
 * Renders a grayscale turbulence texture and blends it with the input bitmap. ProcessingImage
 * reads the properties by name and samples a Perlin-noise turbulence into a square grid whose side
 * grows with the image size. It stretches the samples to 0–255, applies a threshold and uploads
 * them into a bitmap. That texture is scaled onto an image-sized layer placed above or below the
 * input, and one of nineteen BitmapBlend modes merges the two. The noise generator is kept between
 * calls and rebuilt only when the seed changes, so Initialize must run before the first frame.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class FractalNoise : IEffect
    {
        /// <summary>
        /// Generator shared across calls. Initialize creates it with seed 0, and ProcessingImage
        /// replaces it when the seed property differs.
        /// </summary>
        private PerlinNoise noize;

        public string PluginName
        {
            get { return "フラクタルノイズ"; }
        }

        public string Category
        {
            get { return "ノイズ"; }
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
            this.noize = new PerlinNoise(0);
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]{ 
                new Int32EditControl("ランダムシード"),
                new Int32EditControl("複雑度"),
                new Int32EditControl("サイズ"),
                new RadianFEditControl("展開"),
                new SingleEditControl("振幅調整"),
                new SingleEditControl("閾値"),
                new SelectableEditControl("ブレンドモード"),
                new SelectableEditControl("重ね順"),
                new SingleEditControl("ブレンド率"),
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // Property names must match the case labels in ProcessingImage. The position of each
            // entry in the blend-mode list is the index that selects a BitmapBlend method there,
            // so adding or reordering entries needs the switch changed to match.
            return new IEffectProperty[]{ 
                new Int32Property("ランダムシード", 0, int.MaxValue, int.MinValue),
                new Int32Property("複雑度", 6, 20, 1),
                new Int32Property("サイズ", 16, 128, 1),
                new RadianFProperty("展開", 0, 0),
                new SingleProperty("振幅調整", 0.50f, 2, 0.001f),
                new SingleProperty("閾値", 0.00f, 255, 0.000f),
                new SelectableProperty("ブレンドモード", new string[] {
                    "通常","加算","減算","乗算","スクリーン","オーバーレイ",
                    "ハードライト","ソフトライト","ビビッドライト","リニアライト","ピンライト",
                    "覆い焼き(カラー)","覆い焼き(リニア)","焼き込み(カラー)","焼き込み(リニア)",
                    "比較(暗)","比較(明)","差の絶対値","除外"
                },0),
                new SelectableProperty("重ね順", new string[] { "前", "後ろ"}, 0),
                new SingleProperty("ブレンド率", 100, 100, 0.00f),
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Fallback values used when a property is missing from the array. The seed falls back
            // to the current generator's seed.
            int seed = this.noize.Seed;
            int innterNum = 10;
            int zoom = 16;
            float radian = 0;
            float zoomValue = 0.5f;
            float border = 0;

            int mode = 0;
            int order = 0;
            float blend = 0;


            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "ランダムシード":
                        seed = ((Int32Property)property[i]).TypeSafeValue;
                        // Rebuilding only on a changed seed reuses the generator across frames.
                        // The field itself is replaced, so later calls also see the new seed.
                        if (noize.Seed != seed) noize = new PerlinNoise(seed);
                        break;
                    case "複雑度":
                        innterNum = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "サイズ":
                        zoom = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "展開":
                        radian = ((RadianFProperty)property[i]).Angle;
                        break;
                    case "振幅調整":
                        zoomValue = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "閾値":
                        border = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "ブレンドモード":
                        mode = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "重ね順":
                        order = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "ブレンド率":
                        blend = ((SingleProperty)property[i]).TypeSafeValue;
                        break;

                }
            }
            // The texture side is the integer part of log2 of the larger image side, times the
            // size property; the cast truncates the logarithm before multiplying. For 1920x1080
            // and size 16, log2(1920) is about 10.9, truncated to 10, giving a 160x160 texture.
            int juice = (int)Math.Log(Math.Max(image.Width, image.Height), 2) * zoom;
            byte[] textureData = new byte[juice * juice * 4];
            // One float sample per texel, while textureData holds four bytes per texel.
            float[] n = new float[textureData.Length / 4];

            for (int yy = 0; yy < juice; yy++)
            {
                for (int xx = 0; xx < juice; xx++)
                {
                    int pointNum = yy * juice + xx;
                    // Samples are spaced 0.1 apart starting at 0.1. The angle property enters as
                    // the third coordinate, and innterNum and zoomValue are passed on to
                    // Turbulence.
                    n[pointNum] = noize.Turbulence((xx + 1) * 0.1f, (yy + 1) * 0.1f, radian, innterNum, zoomValue) + 1;

                }
            }

            // Finds the sample range so the next loop can stretch it to the full 0–255 span.
            float max = float.MinValue;
            float min = float.MaxValue;
            for (int i = 0; i < n.Length; i++)
            {
                max = Math.Max(max, n[i]);
                min = Math.Min(min, n[i]);
            }

            float rat = 255f / (max - min);
            for (int i = 0; i < n.Length; i++)
            {
                int pointNum = i * 4;
                // Linear map of min to 0 and max to 255, truncated to a byte. A sample halfway
                // between min and max gives 127.5, which becomes 127.
                float value = (byte)((n[i] - min) * rat);
                // The threshold is on the 0–255 scale. With a threshold of 64, a value of 63
                // becomes black while 64 is kept.
                if (value < border)
                    value = 0;
                // Writing the same value into the three colour bytes gives gray, and setting the
                // fourth byte to 255 makes every texel opaque.
                textureData[pointNum] =
                textureData[pointNum + 1] =
                textureData[pointNum + 2] = (byte)value;
                textureData[pointNum + 3] = 255;
            }

            Bitmap topImage = null, bottomImage = null;
            using (Bitmap noizeImage = new Bitmap(juice, juice, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                System.Drawing.Imaging.BitmapData image1Data = noizeImage.LockBits(new Rectangle(new Point(), noizeImage.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // A 32bpp row is width times 4 bytes with no padding, so the whole buffer can be
                // copied to Scan0 in one call.
                System.Runtime.InteropServices.Marshal.Copy(textureData, 0, image1Data.Scan0, textureData.Length);
                noizeImage.UnlockBits(image1Data);

                // max is reused as the largest image side. The texture is drawn into a square of
                // that size at the origin, so it covers the whole image and the part beyond the
                // shorter side is clipped. For example, a 1920x1920 square is drawn onto a
                // 1920x1080 layer.
                max = Math.Max(image.Width, image.Height);

                // Order 0 keeps the input image as the top layer over the noise. Any other value
                // puts the noise on top of the input.
                if (order == 0)
                {
                    topImage = image;
                    bottomImage = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (Graphics g2 = Graphics.FromImage(bottomImage))
                    {
                        g2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
                        g2.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g2.DrawImage(noizeImage, new RectangleF(0, 0, max, max),
                            new RectangleF(new PointF(), noizeImage.Size), GraphicsUnit.Pixel);
                    }
                }
                else
                {
                    topImage = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    bottomImage = image;
                    using (Graphics g2 = Graphics.FromImage(topImage))
                    {
                        g2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
                        g2.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g2.DrawImage(noizeImage, new RectangleF(0, 0, max, max),
                            new RectangleF(new PointF(), noizeImage.Size), GraphicsUnit.Pixel);
                    }
                }
            }


            // Case numbers are the indices of the blend-mode list in GetDefaultProperty. blend is
            // passed to each method unscaled.
            switch (mode)
            {
                case 0:
                    image = BitmapBlend.Normal(topImage, bottomImage, blend);
                    break;
                case 1:
                    image = BitmapBlend.Add(topImage, bottomImage, blend);
                    break;
                case 2:
                    image = BitmapBlend.Subtract(topImage, bottomImage, blend);
                    break;
                case 3:
                    image = BitmapBlend.Multiply(topImage, bottomImage, blend);
                    break;
                case 4:
                    image = BitmapBlend.Screen(topImage, bottomImage, blend);
                    break;
                case 5:
                    image = BitmapBlend.Overlay(topImage, bottomImage, blend);
                    break;
                case 6:
                    image = BitmapBlend.HardLight(topImage, bottomImage, blend);
                    break;
                case 7:
                    image = BitmapBlend.SoftLight(topImage, bottomImage, blend);
                    break;
                case 8:
                    image = BitmapBlend.VividLight(topImage, bottomImage, blend);
                    break;
                case 9:
                    image = BitmapBlend.LinearLight(topImage, bottomImage, blend);
                    break;
                case 10:
                    image = BitmapBlend.PinLight(topImage, bottomImage, blend);
                    break;
                case 11:
                    image = BitmapBlend.ColorDodge(topImage, bottomImage, blend);
                    break;
                case 12:
                    image = BitmapBlend.LinearDodge(topImage, bottomImage, blend);
                    break;
                case 13:
                    image = BitmapBlend.ColorBurn(topImage, bottomImage, blend);
                    break;
                case 14:
                    image = BitmapBlend.LinearBurn(topImage, bottomImage, blend);
                    break;
                case 15:
                    image = BitmapBlend.Darken(topImage, bottomImage, blend);
                    break;
                case 16:
                    image = BitmapBlend.Lighten(topImage, bottomImage, blend);
                    break;
                case 17:
                    image = BitmapBlend.Difference(topImage, bottomImage, blend);
                    break;
                case 18:
                    image = BitmapBlend.Exclusion(topImage, bottomImage, blend);
                    break;
            }
            // The bottom layer is disposed after blending. When order is not 0, this is the input
            // bitmap passed in by the caller.
            bottomImage.Dispose();
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {

        }
    }
}
