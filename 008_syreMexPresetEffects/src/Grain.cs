/*
 * An image noise effect that overlays random grain on the bitmap it is given and changes that
 * bitmap in place. ProcessingImage reads the amount and type from the property array. It fills a
 * raw 32-bit ARGB buffer in which a random share of pixels get a half-transparent gray or coloured
 * dot, copies that buffer into a temporary bitmap and draws it over the input. GetControls,
 * GetDefaultProperty and ProcessingImage all use the same two property names, so those strings
 * must stay in sync. Audio processing and preset keyframes are not supported.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects {
    public class Grain : IEffect {
        public string PluginName {
            get {
                return "グレイン";
            }
        }
        public string Category {
            get {
                return "ノイズ";
            }
        }
        public bool PresetProperty {
            get {
                return false;
            }
        }
        public MediaType CorrespondingType {
            get {
                return MediaType.Image;
            }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host, MediaInfo info) { }

        public IPropertyEditControl[] GetControls() {
            return new IPropertyEditControl[] {
                new Int32EditControl("量"),
                new SelectableEditControl("種類"),
            };
        }
        public IEffectProperty[] GetDefaultProperty() {
            return new IEffectProperty[] {
                new Int32Property("量",0,2000,0),
                new SelectableProperty("種類",new string[]{"モノクロ","カラー"},0),
            };
        }
        public KeyFrame[] GetPresetProperty(int index, string propertyName) {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            // Both settings stay 0 when their property is missing from the array, and an amount of
            // 0 returns the image untouched.
            int amount = 0;
            int type = 0;
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "量":
                        amount = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "種類":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    default:
                        break;
                }
            }

            if (amount > 0) {
                Random random = new Random();
                // Inverting the amount gives a threshold that random.Next(2001) (0..2000) must
                // exceed, so each pixel gets grain with chance amount/2001. For example, amount
                // 500 gives threshold 1500 and about 25% of pixels, while amount 2000 gives
                // threshold 0 and almost every pixel.
                amount = 2000 - amount;
                // The buffer holds four bytes per pixel in Format32bppArgb memory order (blue,
                // green, red, alpha). Pixels left at zero are fully transparent, so those pixels
                // of the input are unchanged when the buffer is drawn over it.
                byte[] sta = new byte[(image.Width * image.Height) * 4];
                int length = sta.Length;
                if (type == 0) {
                    for (int i = 0; i < length; i += 4) {
                        if (random.Next(2001) > amount) {
                            // Monochrome mode writes one random value to blue, green and red,
                            // which gives a gray dot, and alpha 127 blends it about half over the
                            // original.
                            sta[i] = sta[i + 1] = sta[i + 2] = (byte)random.Next(256);
                            sta[i + 3] = 127;
                        }
                    }
                } else {
                    for (int i = 0; i < length; i += 4) {
                        if (random.Next(2001) > amount) {
                            // Colour mode picks each channel independently, so dots get random
                            // hues.
                            sta[i] = (byte)random.Next(256);
                            sta[i + 1] = (byte)random.Next(256);
                            sta[i + 2] = (byte)random.Next(256);
                            sta[i + 3] = 127;
                        }
                    }
                }

                Bitmap front = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                BitmapData fData = front.LockBits(new Rectangle(new Point(), front.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                // The buffer is copied as one block, which matches the layout because a 32bpp row
                // is exactly width*4 bytes.
                Marshal.Copy(sta, 0, fData.Scan0, sta.Length);
                front.UnlockBits(fData);
                // Drawing onto the input means the caller's bitmap is modified and returned rather
                // than a new one, and the alpha of front does the blending.
                Graphics g = Graphics.FromImage(image);
                g.DrawImage(front, new Point());
                g.Dispose();
                front.Dispose();
            }

            return image;
        }
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
            throw new NotSupportedException();
        }

        public void Dispose() { }
    }
}
