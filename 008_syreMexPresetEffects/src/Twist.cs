/*
 * Swirls an image around a chosen centre. Each output pixel takes its colour from the source point
 * found by turning it about the centre through an angle proportional to its distance.
 * ProcessingImage reads the angle and centre by name and copies the locked 32-bit pixels into one
 * array, kept as the unchanged source. It fills a second array pixel by pixel with bilinear
 * samples from the first, then writes the second back into the same Bitmap. A zero angle skips all
 * of this. Initialize must run before GetDefaultProperty and ProcessingImage, which read the
 * stored media info and host.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Threading;
using syreMex._2DUtils;

namespace syreMex.PresetEffects
{
    public class Twist : System.IDisposable, IEffect
    {
        public string PluginName { get { return "渦"; } }
        public string Category { get { return "変形"; } }
        public bool PresetProperty { get { return false; } }
        public MediaType CorrespondingType { get { return MediaType.Video | MediaType.Image; } }
        private IHost ho = null;
        /// <summary>
        /// Media info from Initialize. GetDefaultProperty reads its Size to centre the default
        /// point, so Initialize must come first.
        /// </summary>
        MediaInfo inf;
        
        //Effectの場合ほとんどの関数が使われないが把握できる自信がないので
        //必須でも最低限必要な処理しかかかれていない。

        #region PropertyEdit関連
        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
            inf = info;
        }
        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] controls = new IPropertyEditControl[2];
            controls[0] = new RadianFEditControl("回転角");
            controls[1] = new SizeOrPointEditControl("中心点",SoPEditType.Point);

            return controls;
        }


        /// <summary>
        /// The default centre is the middle of the media frame, using integer division. For
        /// example, a 641x480 frame gives (320, 240).
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            return new IEffectProperty[] { new RadianFProperty("回転角",0,0f),
                                           new PointProperty("中心点"
                                                ,new Point(inf.Size.Width / 2,inf.Size.Height / 2)
                                                ,int.MaxValue,int.MinValue              //マイナス領域も無制限にとれるようにしてみる。
                                                ,int.MaxValue,int.MinValue
                                                )
                                          };
        }
        #endregion

        public KeyFrame[] GetPresetProperty(int index, string propertyName) { throw new NotImplementedException(); }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            float angle = 0;
            Point pt = new Point();
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "回転角":
                        var p = ((RadianFProperty)property[i]);
                        // Turns the rotation property into a twist rate in radians per pixel of
                        // distance. Example: Rotate 0 and Angle 90 give 90 * -0.0001 = -0.009. A
                        // pixel 100 pixels from the centre then samples from a point turned -0.9
                        // radians, and the centre itself does not move.
                        angle = (p.Rotate * 360 + p.Angle) * -0.0001f;
                        break;
                    case "中心点":
                        pt = ((PointProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            int width = image.Width;
            int height = image.Height;
            int px = pt.X;
            int py = pt.Y;

            // With angle 0 every pixel would map to itself, so the image is returned without being
            // locked.
            if (angle != 0) {
                BitmapData bmpData;
                {
                    byte[] data = new byte[width * height * 4];
                    byte[] tmp = new byte[data.Length];
                    //ビットマップのメモリ確保と読み込み
                    bmpData = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, data, 0, data.Length);
                    // tmp starts as a copy, but every pixel is overwritten. Reading from data
                    // while writing to tmp means every sample comes from unchanged source pixels,
                    // whatever order the rows run in.
                    Buffer.BlockCopy(data, 0, tmp, 0, data.Length);
                    if (ho.MultiThread) {
                        Parallel.For(0, height, h => {
                            for (int w = 0; w < width; w++) {
                                // Offset of the pixel from the centre. dist is its radius and th
                                // is its polar angle plus angle*dist, so the turn grows linearly
                                // with distance.
                                int y = h - py;                                                 //座標系の中心を指定された回転中心にする
                                int x = w - px;
                                float dist = (float)Math.Sqrt(x * x + y * y);                   //回転中心からの位置
                                double th = Math.Atan2(y, x) + angle * dist;                    //もとの座標の角度に回転中心からの距離に比例して回転させる
                                float srcX = dist * (float)Math.Cos(th) + px;                   //新しい座標を算出し、
                                float srcY = dist * (float)Math.Sin(th) + py;
                                // Byte offset of the pixel. It relies on rows of exactly width*4
                                // bytes, which holds at 32 bits per pixel.
                                int index = (h * width + w) * 4;
                                // Samples data at the non-integer source point. Bytes 0 to 3 of
                                // the result are copied as they are into the destination pixel, in
                                // the same channel order.
                                byte[] nData = InterpolationMethods.Bilinear(data, new PointF(srcX, srcY), width, height);
                                tmp[index] = nData[0];                            //設定する
                                tmp[index + 1] = nData[1];
                                tmp[index + 2] = nData[2];
                                tmp[index + 3] = nData[3];
                            }
                        });
                    } else {
                        for (int h = 0; h < height; h++) {
                            for (int w = 0; w < width; w++) {
                                int y = h - py;                                                 //座標系の中心を指定された回転中心にする
                                int x = w - px;
                                float dist = (float)Math.Sqrt(x * x + y * y);                   //回転中心からの位置
                                double th = Math.Atan2(y, x) + angle * dist;                    //もとの座標の角度に回転中心からの距離に比例して回転させる
                                float srcX = dist * (float)Math.Cos(th) + px;                   //新しい座標を算出し、
                                float srcY = dist * (float)Math.Sin(th) + py;
                                int index = (h * width + w) * 4;
                                byte[] nData = InterpolationMethods.Bilinear(data, new PointF(srcX, srcY), width, height);
                                tmp[index] = nData[0];                            //設定する
                                tmp[index + 1] = nData[1];
                                tmp[index + 2] = nData[2];
                                tmp[index + 3] = nData[3];
                            }
                        }
                    }
                    // Writes the whole result buffer over the locked bits. After UnlockBits the
                    // same Bitmap is returned.
                    Marshal.Copy(tmp, 0, bmpData.Scan0, tmp.Length);
                }
                image.UnlockBits(bmpData);
            }
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
