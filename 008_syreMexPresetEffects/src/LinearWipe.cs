/*
 * A transition that wipes the image away along a straight edge at a chosen angle. ProcessingImage
 * paints a rotated blue band, covering the wiped share of the frame, onto a transparent mask
 * bitmap. It can blur that mask to soften the edge, then hands the image and mask to Masking.Mask,
 * or to the multi-threaded version when the host asks for it. The host reference saved by
 * Initialize is read on every frame, so Initialize must run before ProcessingImage or the
 * MultiThread check throws NullReferenceException.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex;
using syreMex.PresetEffects;

namespace syreMex.PresetEffects {
    public class LinearWipe : IEffect {
        /// <summary>
        /// Holds the host captured in Initialize; only its MultiThread flag is read.
        /// </summary>
        private IHost ho;

        public string PluginName {
            get { return "リニアワイプ"; }
        }
        public string Category {
            get { return "トランジション"; }
        }
        public bool PresetProperty {
            get { return false; }
        }
        public MediaType CorrespondingType {
            get { return MediaType.Image; }
        }
        
        public void Initialize(syreMex.Plugin.Interface.IHost host, MediaInfo info) {
            ho = host;
        }

        public IPropertyEditControl[] GetControls() {
            return new IPropertyEditControl[] {
                new Int32EditControl("変換終了"),
                new RadianEditControl("ワイプ角度"),
				new Int32EditControl("境界をぼかす"),
            };
        }
        public IEffectProperty[] GetDefaultProperty() {
            return new IEffectProperty[] {
                new Int32Property("変換終了",0,100,0),
                new RadianProperty("ワイプ角度",0,90),
                new Int32Property("境界をぼかす",0,30,0),
            };
        }
        public KeyFrame[] GetPresetProperty(int index, string propertyName) {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            int amount = 0;
            int angle = 0;
			int aya = 0;
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "変換終了":
                        amount = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "ワイプ角度":
                        angle = ((RadianProperty)property[i]).Angle;
                        break;
					case "境界をぼかす":
						// The value is stored as the blur setting plus one, so 1 means no blur and
						// any blur radius passed below is at least 2.
						aya = ((Int32Property)property[i]).TypeSafeValue + 1;
						break;
                    default:
                        break;
                }
            }
            // Both ends skip building a mask: 0% returns the input unchanged, and 100% returns
            // PluginUtils.NullImage at the image's size.
            if (amount == 0) {
                return image;
            }
            if (amount == 100) {
                return PluginUtils.NullImage(image.Size);
            }

            int width = image.Width;
            int height = image.Height;
            // The user angle is offset by 180 degrees before rotating, so an angle of 0 turns the
            // top-anchored band around to start at the bottom edge.
            angle -= 180;
            using (Bitmap back = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                using (Graphics g = Graphics.FromImage(back)) {
                    // The diagonal is the side of a square, centred on the image, that covers
                    // every pixel at any rotation. For example, a 300x400 image gives max 500 and
                    // a square starting at (-100,-50).
                    float max = (float)Math.Sqrt(width * width + height * height);
                    // Translating to the centre, rotating and translating back makes the rotation
                    // pivot on the image centre.
                    g.TranslateTransform(width / 2, height / 2);
                    g.RotateTransform(angle);
                    g.TranslateTransform(-width / 2, -height / 2);
                    // The band's height is the wiped share of the square's side, measured from its
                    // top edge. With amount 40 on the 300x400 image, the band fills 200 of the 500
                    // units.
                    g.FillRectangle(Brushes.Blue, new RectangleF(new PointF((width - max) / 2, (height - max) / 2), new SizeF(max, max * ((float)amount / 100))));
                    if (ho.MultiThread) {
                        // The back bitmap is disposed when the using blocks exit, which happens
                        // only after Mask has returned its result.
                        if (aya > 1) {
                            return MaskingMT.Mask(image, BlurMT.ChannelGaussianBlur(back, aya, 0));
                        } else {
                            return MaskingMT.Mask(image, back);
                        }
                    } else {
                        if (aya > 1) {
                            return Masking.Mask(image, Blur.ChannelGaussianBlur(back, aya, 0));
                        } else {
                            return Masking.Mask(image, back);
                        }
                    }
                }
            }
        }
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
            throw new NotSupportedException();
        }

        public void Dispose() { }
    }
}
