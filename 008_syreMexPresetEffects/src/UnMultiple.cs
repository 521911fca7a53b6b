/*
 * Rewrites each pixel in place so that its brightest colour channel reaches full scale and its
 * alpha records how far it was stretched. When alpha is below 255, the colour is first scaled by
 * alpha. ProcessingImage locks the bitmap as Format32bppArgb and runs Process on every pixel,
 * row-parallel when the host's MultiThread flag is set. It then copies the bytes back. Pixels are
 * independent, so parallel rows write disjoint bytes of the shared buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects {
    /// <summary>
    /// プリマルチプーライズドアルファを解除します。
    /// </summary>
    public class UnMultiple : IEffect {
        /// <summary>
        /// Host from Initialize, read only for its MultiThread flag.
        /// </summary>
        IHost ho;

        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public string PluginName {
            get { return "UnMultiple"; }
        }

        /// <summary>
        /// エフェクトの分類を取得します。
        /// </summary>
        public string Category {
            get { return "チャンネル"; }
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
            return new IPropertyEditControl[0];
        }

        /// <summary>
        /// 初期フィルタプロパティを取得します。
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            // There are no settings, so the property array passed to ProcessingImage is never
            // read.
            return new IEffectProperty[0];
        }

        /// <summary>
        /// プリセットフィルタを取得します。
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
            int width = image.Width;
            int height = image.Height;

            byte[] data = new byte[width * height * 4];
            BitmapData bitmapData = image.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

            if (ho.MultiThread) {
                Parallel.For(0, height, (int h) => {
                    int index = h * width << 2;
                    for (int w = 0; w < width; w++, index += 4) {
                        Process(data, index);
                    }
                });
            } else {
                int index = 0;
                for (int h = 0; h < height; h++) {
                    for (int w = 0; w < width; w++, index += 4) {
                        Process(data, index);
                    }
                }
            }

            Marshal.Copy(data, 0, bitmapData.Scan0, data.Length);
            image.UnlockBits(bitmapData);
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
        /// Rewrites the four bytes at index, which are in B, G, R, A order.
        /// </summary>
        private void Process(byte[] data, int index) {
            byte b = data[index];
            byte g = data[index + 1];
            byte r = data[index + 2];
            byte a = data[index + 3];
            if (a < 255) {
                // Multiplies by alpha and shifts right by 8, which divides by 256: b = 200 with a
                // = 128 gives 25600 >> 8 = 100.
                b = (byte)((b * a) >> 8);
                g = (byte)((g * a) >> 8);
                r = (byte)((r * a) >> 8);
            }

            // Factor that lifts the largest channel to 255. An all-zero colour divides by zero and
            // gives positive infinity.
            float m = 255f / Util.Max(b, Util.Max(g, r));
            if (!float.IsPositiveInfinity(m)) {
                float blue = b * m, green = g * m, red = r * m;
                data[index] = Util.CastToByte(blue);
                data[index + 1] = Util.CastToByte(green);
                data[index + 2] = Util.CastToByte(red);
                // Alpha is the first non-zero channel shifted left 8, divided by its scaled value,
                // which equals 256 × max / 255. With b = 100 as the largest channel, m = 2.55 and
                // alpha = 25600 / 255 ≈ 100.
                data[index + 3] = blue != 0f ? Util.CastToByte((b << 8) / blue) :
                    green != 0f ? Util.CastToByte((g << 8) / green) : Util.CastToByte((r << 8) / red);
            } else {
                // Black pixels keep their colour bytes and become fully transparent.
                data[index + 3] = 0;
            }
        }
    }
}
