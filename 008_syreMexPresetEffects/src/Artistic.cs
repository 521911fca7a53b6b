/*
 * Gives a painterly look with a mode filter. Each channel of every pixel is cut to a few levels,
 * and the four levels are packed into one int. Each output pixel then takes the packed value that
 * occurs most often in a square window around it, expanded back to 0–255. ProcessingImage
 * quantizes into shifted, then slides a per-row histogram to fill result, and copies result back
 * into the same bitmap. It runs row-parallel or serial depending on the host's MultiThread flag.
 * GetLine and GetPos mirror window coordinates that fall outside the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects {
    /// <summary>
    /// 絵画風に加工します。
    /// </summary>
    public class Artistic : IEffect {
        IHost ho;

        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public string PluginName {
            get { return "絵画"; }
        }

        /// <summary>
        /// エフェクトの分類を取得します。
        /// </summary>
        public string Category {
            get { return "スタイライズ"; }
        }

        /// <summary>
        /// このエフェクトがプリセットに対応しているかどうかを取得します。
        /// </summary>
        public bool PresetProperty {
            get { return false; }
        }

        /// <summary>
        /// 対応する拡張子を返します。
        /// </summary>
        public MediaType CorrespondingType {
            get { return MediaType.VideoImage; }
        }

        #region Public Method

        /// <summary>
        /// プラグイン
        /// </summary>
        /// <param name="host">プラグインホスト</param>
        public void Initialize(IHost host, MediaInfo info) {
            this.ho = host;
        }

        /// <summary>
        /// プロパティ画面を生成して返します。
        /// </summary>
        public IPropertyEditControl[] GetControls() {
            // The labels match the property names in GetDefaultProperty and the switch in
            // ProcessingImage; renaming one side alone makes ProcessingImage ignore that setting.
            return new IPropertyEditControl[] { new Int32EditControl("範囲"), new Int32EditControl("階調") };
        }

        /// <summary>
        /// 初期フィルタプロパティを取得します。
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            // 範囲 is read as the window radius and 階調 as a power-of-two exponent for the number of
            // levels per channel.
            return new IEffectProperty[] { new Int32Property("範囲", 3, 10, 0), new Int32Property("階調", 7, 8, 1) };
        }

        /// <summary>
        /// プリセット用フィルタプロパティを取得します。
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 指定された画像を処理します。
        /// </summary>
        /// <param name="image">処理する画像</param>
        /// <returns>処理済み画像</returns>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            // Both start at 0 and unknown names are skipped, so a missing 範囲 leaves zone at 0 and
            // the bitmap is returned untouched.
            int zone = 0, gradation = 0;
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "範囲":
                        zone = ((Int32Property)property[i]).TypeSafeValue; break;
                    case "階調":
                        // The value is an exponent: 3 gives 2^3 = 8 levels per channel, and 8
                        // gives 256.
                        gradation = (int)Math.Pow(2.0, ((Int32Property)property[i]).TypeSafeValue); break;
                    default:
                        continue;
                }
            }

            // Work happens only for a positive radius and fewer than 256 levels; otherwise the
            // bitmap is returned without being locked.
            if (zone > 0 && gradation < 256) {
                int width = image.Width;
                int height = image.Height;
                // Pixel count of the window, used as the dictionary's starting capacity: radius 3
                // gives 7 × 7 = 49.
                int twzone = (zone * 2 + 1) * (zone * 2 + 1);
                // Bucket width per level, rounded up by Util.Ceiling. With 8 levels, bs = 32 and
                // hbs = 16, so channel 200 → level 6 (200 / 32 = 6.25, truncated) → output 6 × 32
                // + 16 = 208.
                float bs = Util.Ceiling(256f / gradation);
                float hbs = bs / 2;

                // Rows are taken as exactly width × 4 bytes, the size of a Format32bppArgb row.
                byte[] data = new byte[width * height * 4];
                byte[] result = new byte[data.Length];
                // One packed key per pixel: blue level in the top byte, then green, red and alpha,
                // following the B, G, R, A memory order of Format32bppArgb. Equal keys mean equal
                // quantized colours.
                int[] shifted = new int[data.Length >> 2];

                // Locked ReadWrite because result is written back through this same BitmapData, so
                // the image is changed in place.
                BitmapData bitmapData = image.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

                if (ho.MultiThread) {
                    // Pass 1 quantizes every pixel. Pass 2 reads neighbouring rows of shifted, so
                    // this pass must be complete before pass 2 starts.
                    Parallel.For(0, height, (int h) => {
                        int pos = h * width;
                        int index = pos << 2;
                        for (int w = 0; w < width; w++, pos++, index += 4) {
                            // Each level is a channel divided by bs and truncated, and so is below
                            // 256; the four shifted bytes never overlap.
                            shifted[pos] = ((int)(data[index] / bs) << 24) + ((int)(data[index + 1] / bs) << 16) + ((int)(data[index + 2] / bs) << 8) + (int)(data[index + 3] / bs);
                        }
                    });

                    // Pass 2: each row keeps its own key → count histogram for the window centred
                    // on the current pixel and writes only its own slice of result.
                    Parallel.For(0, height, (int h) => {
                        Dictionary<int, int> collection = new Dictionary<int, int>(twzone);
                        // Seeds the histogram for column 0 with rows h - zone … h + zone and
                        // columns -zone … zone, mirrored. Columns 1 … zone are therefore counted
                        // twice at the left edge.
                        int l = h - zone;
                        for (int ki = -zone; ki <= zone; ki++) {
                            int line = GetLine(l, width, height);

                            for (int ky = -zone; ky <= zone; ky++) {
                                int key = shifted[line + GetPos(ky, width)];
                                if (collection.ContainsKey(key)) {
                                    collection[key]++;
                                } else {
                                    collection.Add(key, 1);
                                }
                            }

                            l++;
                        }

                        int index = h * width << 2;
                        for (int w = 0; w < width; w++, index += 4) {
                            // Mode search: the first key in dictionary order with the strictly
                            // highest count wins ties. maxKey is an index into keys, not a key.
                            int max = int.MinValue;
                            int maxKey = 0;
                            int[] keys = new int[collection.Count];
                            collection.Keys.CopyTo(keys, 0);
                            for (int i = 0; i < keys.Length; i++) {
                                if (max < collection[keys[i]]) {
                                    max = collection[keys[i]];
                                    maxKey = i;
                                }
                            }
                            int key = keys[maxKey];
                            // Unpacks each level from the winning key and maps it back to the
                            // middle of its bucket.
                            result[index] = Util.CastToByte(((key & 0xFF000000) >> 24) * bs + hbs);
                            result[index + 1] = Util.CastToByte(((key & 0x00FF0000) >> 16) * bs + hbs);
                            result[index + 2] = Util.CastToByte(((key & 0x0000FF00) >> 8) * bs + hbs);
                            result[index + 3] = Util.CastToByte((key & 0x000000FF) * bs + hbs);

                            // Slides the window one column right: column w - zone leaves and
                            // column w + zone + 1 enters, both mirrored. With width 10, zone 3 and
                            // w = 8, enp = GetPos(12) = 7.
                            int stp = GetPos(w - zone, width), enp = GetPos(w + zone + 1, width);
                            l = h - zone;
                            for (int ki = -zone; ki <= zone; ki++) {
                                int line = GetLine(l, width, height);

                                // The leaving column's keys were counted when that column entered,
                                // so they are already in the dictionary.
                                collection[shifted[line + stp]]--;

                                int current = shifted[line + enp];
                                if (collection.ContainsKey(current)) {
                                    collection[current]++;
                                } else {
                                    collection.Add(current, 1);
                                }

                                l++;
                            }
                            // Keys are re-read so that entries which fell to zero are removed,
                            // keeping the dictionary to colours actually in the window.
                            keys = new int[collection.Count];
                            collection.Keys.CopyTo(keys, 0);
                            for (int i = 0; i < keys.Length; i++) {
                                if (collection[keys[i]] <= 0) {
                                    collection.Remove(keys[i]);
                                }
                            }
                        }
                    });
                } else {
                    // Serial path: the same two passes, with pos and index running on across rows
                    // instead of being derived from h.
                    int pos = 0, index = 0;
                    for (int h = 0; h < height; h++) {
                        for (int w = 0; w < width; w++, pos++, index += 4) {
                            shifted[pos] = ((int)(data[index] / bs) << 24) + ((int)(data[index + 1] / bs) << 16) + ((int)(data[index + 2] / bs) << 8) + (int)(data[index + 3] / bs);
                        }
                    }

                    index = 0;
                    for (int h = 0; h < height; h++) {
                        Dictionary<int, int> collection = new Dictionary<int, int>(twzone);
                        int l = h - zone;
                        for (int ki = -zone; ki <= zone; ki++) {
                            int line = GetLine(l, width, height);

                            for (int ky = -zone; ky <= zone; ky++) {
                                int key = shifted[line + GetPos(ky, width)];
                                if (collection.ContainsKey(key)) {
                                    collection[key]++;
                                } else {
                                    collection.Add(key, 1);
                                }
                            }

                            l++;
                        }

                        for (int w = 0; w < width; w++, index += 4) {
                            int max = int.MinValue;
                            int maxKey = 0;
                            int[] keys = new int[collection.Count];
                            collection.Keys.CopyTo(keys, 0);
                            for (int i = 0; i < keys.Length; i++) {
                                if (max < collection[keys[i]]) {
                                    max = collection[keys[i]];
                                    maxKey = i;
                                }
                            }
                            int key = keys[maxKey];
                            result[index] = Util.CastToByte(((key & 0xFF000000) >> 24) * bs + hbs);
                            result[index + 1] = Util.CastToByte(((key & 0x00FF0000) >> 16) * bs + hbs);
                            result[index + 2] = Util.CastToByte(((key & 0x0000FF00) >> 8) * bs + hbs);
                            result[index + 3] = Util.CastToByte((key & 0x000000FF) * bs + hbs);

                            int stp = GetPos(w - zone, width), enp = GetPos(w + zone + 1, width);
                            l = h - zone;
                            for (int ki = -zone; ki <= zone; ki++) {
                                int line = GetLine(l, width, height);

                                collection[shifted[line + stp]]--;

                                int current = shifted[line + enp];
                                if (collection.ContainsKey(current)) {
                                    collection[current]++;
                                } else {
                                    collection.Add(current, 1);
                                }

                                l++;
                            }
                            // Reuses the keys taken before the slide. Keys added during the slide
                            // have a count of at least 1, so none of them needs removing.
                            for (int i = 0; i < keys.Length; i++) {
                                if (collection[keys[i]] <= 0) {
                                    collection.Remove(keys[i]);
                                }
                            }
                        }
                    }
                }

                // Overwrites the locked buffer with the filtered pixels; UnlockBits then commits
                // them to the bitmap.
                Marshal.Copy(result, 0, bitmapData.Scan0, result.Length);
                image.UnlockBits(bitmapData);
            }
            return image;
        }

        /// <summary>
        /// 指定された音声を処理します。
        /// </summary>
        /// <param name="audio">処理する音声データ</param>
        /// <returns>処理済み音声データ</returns>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
            throw new NotImplementedException();
        }
        #endregion

        public void Dispose() {

        }

        /// <summary>
        /// Reflects an out-of-range row until it lies inside the image and returns that row's start
        /// offset in shifted. With height 10, -2 → 2 and 11 → 19 - 11 = 8, while 10 → 9, so the
        /// bottom row repeats but the top row does not.
        /// </summary>
        private int GetLine(int t, int width, int height) {
            bool grun = false;
            int doubleH = (height * 2) - 1;
            while (!grun) {
                if (t < 0) {
                    t *= -1;
                } else if (t >= height) {
                    t = doubleH - t;
                } else {
                    grun = true;
                }
            }
            return t * width;
        }

        /// <summary>
        /// Column counterpart of GetLine that returns the column index itself: with width 10, -3 →
        /// 3 and 12 → 7.
        /// </summary>
        private int GetPos(int l, int width) {
            bool grun = false;
            int doubleW = (width * 2) - 1;
            while (!grun) {
                if (l < 0) {
                    l *= -1;
                } else if (l >= width) {
                    l = doubleW - l;
                } else {
                    grun = true;
                }
            }
            return l;
        }
    }
}
