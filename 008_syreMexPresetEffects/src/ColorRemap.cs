/*
 * Recolours an image by turning one chosen channel of each pixel into an angle from 0 to 360 and
 * looking that angle up on a circular gradient of colour stops. ProcessingImage reads the settings
 * and normalises every angle with Rotate. It then sorts and deduplicates the enabled stops and
 * adds wrap-around copies at both ends. GetPhase or GetPhaseMT fills one angle per pixel, and
 * GetColor blends between the two stops that bracket it. With input mode 8 the whole image is
 * cleared to the single colour found at the start phase, and nothing changes when no stop is
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Utils;
using syreMex._2DUtils;

namespace syreMex.PresetEffects
{
    public class ColorRemap : IEffect
    {
        /// <summary>
        /// Set by Initialize. Its MultiThread flag picks the parallel or the sequential pixel loop.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "カラーリマップ"; }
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
            return new IPropertyEditControl[] { new SelectableEditControl("入力"), new SingleEditControl("初期位相"), new ColorRemapListEditControl("出力") 
                };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The order of the "入力" strings fixes the mode numbers. Index 0 is case 0 ("lum") in
            // GetPhase, 1 to 4 are single byte channels, 5 to 7 are HLS components, and 8 ("ゼロ")
            // is the single-colour fill. The nine default stops are 40 degrees apart, from 0 to
            // 320.
            return new IEffectProperty[] { 
                new SelectableProperty("入力", new string[] { "ルミナンス", "赤", "緑", "青", "アルファ", "色相", "彩度", "明度", "ゼロ" }, 0),
                new SingleProperty("初期位相",0,float.MaxValue,float.MinValue),
                new PropertyListProperty<ColorRamapProperty>("出力",
                new ColorRamapProperty[] { 
                    new ColorRamapProperty("カラー1",Color.Red,100,0,true),
                    new ColorRamapProperty("カラー2",Color.FromArgb(255,170,0),100,40,true),
                    new ColorRamapProperty("カラー3",Color.FromArgb(170,255,0),100,80,true),
                    new ColorRamapProperty("カラー4",Color.Green,100,120,true),
                    new ColorRamapProperty("カラー5",Color.FromArgb(0,255,170),100,160,true),
                    new ColorRamapProperty("カラー6",Color.FromArgb(0,170,255),100,200,true),
                    new ColorRamapProperty("カラー7",Color.Blue,100,240,true),
                    new ColorRamapProperty("カラー8",Color.FromArgb(170,0,255),100,280,true),
                    new ColorRamapProperty("カラー9",Color.FromArgb(255,0,170),100,320,true),
                }) 
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // The enabled check below reads remap.Length, so the property array must contain a
            // "出力" entry.
            int mode = 0;
            float phase = 0f;
            ColorRamapProperty[] remap = null;

            #region プロパティー

            for (int i = 0; i < property.Length; i++ )
            {
                switch (property[i].PropertyName)
                {
                    case "入力":
                        mode = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "初期位相":
                        // The start offset is folded into 0..360 by Rotate. For example, -30
                        // becomes 330 and 370 becomes 10.
                        phase = Rotate(((SingleProperty)property[i]).TypeSafeValue);
                        break;
                    case "出力":
                        remap = ((PropertyListProperty<ColorRamapProperty>)property[i]).ToArray();
                        break;
                }
            }

            #endregion
            
            #region プロパティーチェック
            
            // At least one enabled stop is required, otherwise the image is returned as is. This
            // check also guarantees that tmp below is not empty when its first and last entries
            // are read.
            bool enable = false;

            for (int i = 0; i < remap.Length; i++)
            {
                if (remap[i].Enable)
                {
                    enable = true;
                    break;
                }
            }

            #endregion
            
            if (enable)
            {
                #region 回転

                for (int i = 0; i < remap.Length; i++)
                {
                    if (remap[i].Enable)
                    {
                        // Stop angles are normalised the same way as the start offset, so sorting
                        // and lookup compare values in one range. The result is written back into
                        // remap's elements.
                        remap[i].Phase = Rotate(remap[i].Phase);
                    }
                }

                #endregion

                #region ソート

                // PropertySorter places disabled stops first and enabled ones after them in
                // ascending phase. The loop below therefore collects the enabled stops already in
                // order.
                Array.Sort(remap, PropertySorter);
                List<ColorRamapProperty> tmp = new List<ColorRamapProperty>();

                for (int i = 0; i < remap.Length; i++)
                {
                    float now = remap[i].Phase;
                    // Only the first enabled stop at a given phase is kept. No two adjacent stops
                    // then share a phase, so GetColor never divides by a zero span between them.
                    if (remap[i].Enable && !tmp.Exists(x => now == x.Phase))
                    {
                        tmp.Add(remap[i]);
                    }
                }

                // Adds wrap-around stops: a copy of the last stop 360 degrees lower goes in front,
                // and a copy of the first real stop (now tmp[1]) 360 degrees higher goes at the
                // end. With the defaults the list runs -40, 0, 40, …, 320, 360. A pixel at 340
                // then blends between the 320 stop and red at 360.
                tmp.Insert(0, new ColorRamapProperty("Start Property", tmp[tmp.Count - 1].Color, tmp[tmp.Count - 1].Alpha, tmp[tmp.Count - 1].Phase - float.Epsilon - 360f, true));
                tmp.Add(new ColorRamapProperty("End of Property", tmp[1].Color, tmp[1].Alpha, 360 + tmp[1].Phase + float.Epsilon, true));

                remap = tmp.ToArray();
                
                #endregion
                #region 色の置き換え

                Action<int> act = null;

                // Reaching here means at least one enabled stop plus the two wrap-around stops, so
                // remap holds three or more entries and mode decides the branch.
                if (mode != 8 && remap.Length > 2)
                {
                    #region ノーマル
                    int imgWidth = image.Width, imgHeight = image.Height;

                    // Four bytes per pixel with no row padding, matching the stride of a 32-bit
                    // bitmap. pdata holds one angle per pixel and starts at zero.
                    byte[] data = new byte[imgWidth * imgHeight * 4];
                    float[] pdata = new float[data.Length >> 2];

                    // Locking as Format32bppArgb lays each pixel out as B, G, R, A in data, the
                    // order the writes below follow.
                    BitmapData bitmapData = image.LockBits(new Rectangle(new Point(), image.Size),
                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                    Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

                    if (ho.MultiThread)
                    {
                        // All angles are computed first, then each pixel is recoloured on its own.
                        // Each iteration writes only its own four bytes, so the parallel loop
                        // shares no written state.
                        GetPhaseMT(data, pdata, phase, mode);
                        Parallel.For(0, pdata.Length, act ?? (act = i =>
                        {
                            int index = i << 2;

                            float nphase = pdata[i];
                            // Finds the last stop whose phase is not above the pixel's angle. That
                            // stop and the one after it bracket the angle for GetColor.
                            int search = Array.FindLastIndex(remap, x => x.Phase <= nphase);

                            // If the angle lies below every stop, the pair made of the last real
                            // stop and the wrap-around end stop is used instead.
                            if (search == -1) search = remap.Length - 2;

                            Color result = GetColor(remap[search], remap[search + 1], nphase);

                            data[index] = result.B;
                            data[index + 1] = result.G;
                            data[index + 2] = result.R;
                            data[index + 3] = result.A;
                        }));
                    }
                    else
                    {
                        GetPhase(data, pdata, phase, mode);
                        for (int io = 0, index = 0; io < pdata.Length; io++, index += 4)
                        {
                            float nphase = pdata[io];
                            int search = Array.FindLastIndex(remap, x => x.Phase <= nphase);

                            if (search == -1) search = remap.Length - 2;

                            Color result = GetColor(remap[search], remap[search + 1], nphase);

                            data[index] = result.B;
                            data[index + 1] = result.G;
                            data[index + 2] = result.R;
                            data[index + 3] = result.A;
                        }
                    }

                    // The results are copied back into the bitmap before UnlockBits, and the same
                    // Bitmap instance is returned.
                    Marshal.Copy(data, 0, bitmapData.Scan0, data.Length);

                    image.UnlockBits(bitmapData);

                    #endregion
                }
                else
                {
                    // Mode 8 ignores pixel values, and the start offset alone picks the colour.
                    // For example, phase 20 with the default stops blends halfway from red to the
                    // 40-degree stop, giving (255,85,0), and Clear paints the whole image with it.
                    float nphase = RotateMinMinusMaxTwice(phase);
                    int search = Array.FindLastIndex(remap, x => x.Phase <= nphase);

                    if (search == -1) search = remap.Length - 2;

                    using(Graphics gp = Graphics.FromImage(image))
                    {
                        gp.Clear(GetColor(remap[search], remap[search + 1], nphase));
                    }
                }

                #endregion
            }

            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #region 共通
        public void Dispose()
        {
        }

        /// <summary>
        /// Folds an angle into 0..360. Values already inside that range, 360 included, pass
        /// through. Other values take their absolute value, which is reduced by 360 times a power
        /// of ten matched to its magnitude while above 3600, then by plain 360 steps, and negative
        /// inputs are mirrored as 360 minus the remainder. For example, 5000 drops in 360 steps to
        /// 3560 and then to 320, and -30 gives 330.
        /// </summary>
        private float Rotate(float value)
        {
            if (value > 360f || value < 0)
            {
                float tmp = Util.Abs(value);

                for (; tmp > 3600; tmp -= 360 * (float)Math.Pow(10, (Math.Floor(Math.Log10(tmp))) - 3)) ;
                for (; tmp >= 360; tmp -= 360) ;

                if (value < 0)
                {
                    return 360f - tmp;
                }

                return tmp;
            }

            return value;
        }

        /// <summary>
        /// Wraps the sum of a 0..360 value and a 0..360 offset back below 360 by subtracting 720 or
        /// 360 once. For example, 480.7 becomes 120.7 and exactly 360 becomes 0.
        /// </summary>
        private float RotateMinMinusMaxTwice(float value)
        {
            if (value >= 720f)
            {
                return value - 720f;
            }
            else if (value >= 360f)
            {
                return value - 360f;
            }

            if (value < 0)
            {
                return 360f - value;
            }

            return value;
        }

        /// <summary>
        /// Comparison for Array.Sort. Any enabled stop ranks after any disabled one, enabled stops
        /// compare by phase, and two disabled stops compare equal.
        /// </summary>
        private int PropertySorter(ColorRamapProperty x, ColorRamapProperty y)
        {
            if (x.Enable)
            {
                if (y.Enable)
                {
                    return x.Phase.CompareTo(y.Phase);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y.Enable)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Fills pdata with one angle per pixel from the channel selected by type. Byte channels
        /// map 0..255 onto 0..360, so a red byte of 128 gives about 180.7 before phase is added.
        /// The starting index picks the byte within each B, G, R, A group, and a type outside 0..7
        /// leaves pdata at zero.
        /// </summary>
        private void GetPhase(byte[] data, float[] pdata, float phase, int type)
        {
            switch (type)
            {
                case 0://lum
                    for (int i = 0, index = 0; i < pdata.Length; i++, index += 4)
                    {
                        pdata[i] = RotateMinMinusMaxTwice(((Util.Min((data[index] * 0.114478f + data[index + 1] * 0.586611f + data[index + 2] * 0.298912f), 255) / 255) * 360 + phase));
                    }
                    break;
                case 1://red
                    for (int i = 0, index = 2; i < pdata.Length; i++, index += 4)
                    {
                        pdata[i] = RotateMinMinusMaxTwice((data[index] / 255f * 360 + phase));
                    }
                    break;
                case 2://green
                    for (int i = 0, index = 1; i < pdata.Length; i++, index += 4)
                    {
                        pdata[i] = RotateMinMinusMaxTwice((data[index] / 255f * 360 + phase));
                    }
                    break;
                case 3://blue
                    for (int i = 0, index = 0; i < pdata.Length; i++, index += 4)
                    {
                        pdata[i] = RotateMinMinusMaxTwice((data[index] / 255f * 360 + phase));
                    }
                    break;
                case 4://alpha
                    for (int i = 0, index = 3; i < pdata.Length; i++, index += 4)
                    {
                        pdata[i] = RotateMinMinusMaxTwice((data[index] / 255f * 360 + phase));
                    }
                    break;
                case 5://h
                    for (int i = 0, index = 0; i < pdata.Length; i++, index += 4)
                    {
                        // HLS receives red, green and blue in that order, so the bytes are passed
                        // reversed from their B, G, R storage. H is added unscaled, while S and L
                        // are multiplied by 360.
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice(hls.H + phase);
                    }
                    break;
                case 6://s
                    for (int i = 0, index = 0; i < pdata.Length; i++, index += 4)
                    {
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice((hls.S * 360 + phase));
                    }
                    break;
                case 7://l
                    for (int i = 0, index = 0; i < pdata.Length; i++, index += 4)
                    {
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice((hls.L * 360 + phase));
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the same mapping as GetPhase, spread over pixels with Parallel.For. The byte
        /// offset is i × 4 plus the channel's position, and each iteration writes only pdata[i].
        /// </summary>
        private void GetPhaseMT(byte[] data, float[] pdata, float phase, int type)
        {
            switch (type)
            {
                case 0://lum
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = i << 2;
                        pdata[i] = RotateMinMinusMaxTwice(((Util.Min(data[index] * 0.114478f + data[index + 1] * 0.586611f + data[index + 2] * 0.298912f, 255) / 255) * 360 + phase));
                    });
                    break;
                case 1://red
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = (i << 2) + 2;
                        pdata[i] = RotateMinMinusMaxTwice(data[index] / 255f * 360 + phase);
                    });
                    break;
                case 2://green
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = (i << 2) + 1;
                        pdata[i] = RotateMinMinusMaxTwice(data[index] / 255f * 360 + phase);
                    });
                    break;
                case 3://blue
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = i << 2;
                        pdata[i] = RotateMinMinusMaxTwice(data[index] / 255f * 360 + phase);
                    });
                    break;
                case 4://alpha
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = (i << 2) + 3;
                        pdata[i] = RotateMinMinusMaxTwice(data[index] / 255f * 360 + phase);
                    });
                    break;
                case 5://h
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = i << 2;
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice(hls.H + phase);
                    });
                    break;
                case 6://s
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = i << 2;
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice((hls.S * 360 + phase));
                    });
                    break;
                case 7://l
                    Parallel.For(0, pdata.Length, i =>
                    {
                        int index = i << 2;
                        HLS hls = new HLS(data[index + 2], data[index + 1], data[index]);
                        pdata[i] = RotateMinMinusMaxTwice((hls.L * 360 + phase));
                    });
                    break;
            }
        }

        /// <summary>
        /// Blends each channel linearly between stop x and stop y by how far now lies between their
        /// phases, then rounds with Util.RoundToEven. For example, x red at 0, y (255,170,0) at 40
        /// and now 20 give green 0 + 170 / 40 × 20 = 85, so (255,85,0). The colours' own A values
        /// are blended, and the stops' Alpha field is not read.
        /// </summary>
        public static Color GetColor(ColorRamapProperty x, ColorRamapProperty y, float now)
        {
            Color basec = x.Color, draw = y.Color;
            float baseP = x.Phase;

            float all = y.Phase - baseP;

            float aAll = (draw.A - basec.A) / all;
            float rAll = (draw.R - basec.R) / all;
            float gAll = (draw.G - basec.G) / all;
            float bAll = (draw.B - basec.B) / all;
            return Color.FromArgb(
                (int)Util.RoundToEven(basec.A + aAll * (now - baseP)),
                (int)Util.RoundToEven(basec.R + rAll * (now - baseP)),
                (int)Util.RoundToEven(basec.G + gAll * (now - baseP)),
                (int)Util.RoundToEven(basec.B + bAll * (now - baseP)));
        }
        #endregion
    }
}
