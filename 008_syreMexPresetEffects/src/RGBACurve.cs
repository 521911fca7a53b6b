/*
 * Applies five tone curves to an image: one for each colour channel, one for alpha, and an "RGB"
 * curve applied on top of each colour channel's result. Each curve's point list is trimmed and
 * checked with ColorCurveUtils, then turned into a 256-entry lookup table by CreateTable. The
 * tables are applied to every pixel in place, with Parallel.For or a plain loop depending on the
 * host's MultiThread flag. If no list passes CheckProperty, the bitmap is returned untouched.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class RGBACurve : IEffect
    {
        /// <summary>
        /// Set by Initialize and read by ProcessingImage to choose the parallel loop.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "トーンカーブ(RGBA)"; }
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
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            // Each editor is bounded to 0..255, the same limits that TrimProperty receives below.
            return new IPropertyEditControl[]{
                    new ColorCurveListEditControl("RGB",255,0),
                    new ColorCurveListEditControl("赤",255,0),
                    new ColorCurveListEditControl("緑",255,0),
                    new ColorCurveListEditControl("青",255,0),
                    new ColorCurveListEditControl("アルファ",255,0),
                };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The default points lie on the identity line and start disabled. The same array
            // instance is handed to all five lists.
            ColorCurveProperty[] curvePoints = new ColorCurveProperty[]{
                new ColorCurveProperty("ポイント1",51,51,false),
                new ColorCurveProperty("ポイント2",102,102,false),
                new ColorCurveProperty("ポイント3",153,153,false),
                new ColorCurveProperty("ポイント4",204,204,false),
            };

            return new IEffectProperty[]{
                new PropertyListProperty<ColorCurveProperty>("RGB",curvePoints),
                new PropertyListProperty<ColorCurveProperty>("赤",curvePoints),
                new PropertyListProperty<ColorCurveProperty>("緑",curvePoints),
                new PropertyListProperty<ColorCurveProperty>("青",curvePoints),
                new PropertyListProperty<ColorCurveProperty>("アルファ",curvePoints),
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Curves are matched by name, and a name missing from the property array leaves its
            // variable null when it reaches TrimProperty.
            ColorCurveProperty[] total = null, red = null, green = null, blue = null, alpha = null;

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "RGB":
                        total = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "赤":
                        red = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "緑":
                        green = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "青":
                        blue = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                    case "アルファ":
                        alpha = ((PropertyListProperty<ColorCurveProperty>)property[i]).ToArray();
                        break;
                }
            }

            total = ColorCurveUtils.TrimProperty(total, 255, 0);
            red = ColorCurveUtils.TrimProperty(red, 255, 0);
            green = ColorCurveUtils.TrimProperty(green, 255, 0);
            blue = ColorCurveUtils.TrimProperty(blue, 255, 0);
            alpha = ColorCurveUtils.TrimProperty(alpha, 255, 0);

            // If any one curve passes CheckProperty, every pixel goes through all five tables,
            // including those of unchanged curves.
            if (ColorCurveUtils.CheckProperty(total) || ColorCurveUtils.CheckProperty(red) || ColorCurveUtils.CheckProperty(green) || ColorCurveUtils.CheckProperty(blue) || ColorCurveUtils.CheckProperty(alpha))
            {
                Action<int> act=null;
                {
                    int imgWidth = image.Width, imgHeight = image.Height;

                    byte[] data = new byte[imgWidth * imgHeight * 4];
                    // Each table is built once per call as 256 bytes, so the per-pixel work
                    // reduces to array lookups.
                    byte[] rgbTable = CreateTable(total);
                    byte[] rTable = CreateTable(red);
                    byte[] gTable = CreateTable(green);
                    byte[] bTable = CreateTable(blue);
                    byte[] aTable = CreateTable(alpha);

                    BitmapData bitmapData = image.LockBits(new Rectangle(new Point(), image.Size),
                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                    // A Format32bppArgb lock gives B, G, R, A per pixel with rows of exactly width
                    // × 4 bytes, so one copy of this size covers the whole image.
                    Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

                    if (ho.MultiThread)
                    {
                        // The body reads and writes bytes i to i + 3, so every index it receives
                        // must start a pixel. The last argument, i => i + 4, gives the same stride
                        // as the sequential loop's i += 4, and distinct pixels share no bytes.
                        Parallel.For(0, data.Length, act?? (act = i =>
                        {
                            // Colour bytes pass through their own channel table first and then the
                            // RGB table. For example, if bTable maps 100 to 120 and rgbTable maps
                            // 120 to 130, a blue byte of 100 becomes 130. Alpha uses only aTable.
                            data[i] = rgbTable[bTable[data[i]]];//blue
                            data[i + 1] = rgbTable[gTable[data[i + 1]]];//green
                            data[i + 2] = rgbTable[rTable[data[i + 2]]];//red
                            data[i + 3] = aTable[data[i + 3]];//alpha
                        }), i => i + 4);
                    }
                    else
                    {
                        for (int i = 0; i < data.Length; i += 4)
                        {
                            data[i] = rgbTable[bTable[data[i]]];//blue
                            data[i + 1] = rgbTable[gTable[data[i + 1]]];//green
                            data[i + 2] = rgbTable[rTable[data[i + 2]]];//red
                            data[i + 3] = aTable[data[i + 3]];//alpha
                        }
                    }

                    Marshal.Copy(data, 0, bitmapData.Scan0, data.Length);

                    image.UnlockBits(bitmapData);
                }
            }

            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Turns a curve's points into a byte lookup table. The inputs and outputs go into parallel
        /// arrays, and a Spline is built from them with property.Length - 1 as its first argument.
        /// The spline is sampled at every integer from 0 to 255, and each sample is rounded with
        /// RoundToEven to a byte.
        /// </summary>
        private byte[] CreateTable(ColorCurveProperty[] property)
        {
            byte[] tmp = new byte[256];

            float[] input = new float[property.Length];
            float[] output = new float[input.Length];

            for (int i = 0; i < property.Length; i++)
            {
                input[i] = property[i].Input;
                output[i] = property[i].Output;
            }

            Spline sp = new Spline(property.Length - 1, input, output);

            for (int i = 0; i < 256; i++)
            {
                tmp[i] = sp.Interpolation(i).RoundToEven();
            }

            return tmp;
        }
    }
}
