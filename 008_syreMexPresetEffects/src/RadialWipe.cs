/*
 * Performs a radial (clock) wipe: a pie sector that grows with progress is drawn on a blank 32-bit
 * bitmap and used as a mask on the frame, optionally blurred to soften its edge. Progress runs
 * from 0 to 100, where 0 returns the frame and 100 returns an empty image. The sweep can run
 * clockwise, counterclockwise or both ways from a start angle, around a chosen centre point.
 * Initialize must run before GetDefaultProperty and ProcessingImage, because they read the stored
 * media size and the host.
 */
using System.Drawing;
using System.Drawing.Imaging;
using syreMex.History;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects {
	public class RadialWipe : syreMex.Plugin.Interface.IEffect {
		syreMex.Plugin.Interface.IHost ho;
		/// <summary>
		/// Media info kept from Initialize so GetDefaultProperty can centre the default point on
		/// the frame and bound it by the frame's width and height.
		/// </summary>
		MediaInfo inf = default(MediaInfo);
		
		#region 実装
		public string PluginName {
			get {
				return "放射状ワイプ";
			}
		}

		public string Category {
			get {
				return "トランジション";
			}
		}

		public bool PresetProperty {
			get {
				return false;
			}
		}

		public MediaType CorrespondingType {
			get {
				return MediaType.Video | MediaType.Image;
			}
		}

		public void Initialize(IHost host, MediaInfo info) {
			inf = info;
			ho = host;
		}

		public IPropertyEditControl[] GetControls() {
			return new IPropertyEditControl[]{
				new syreMex.Plugin.Controls.SingleEditControl("変換終了"),
				new syreMex.Plugin.Controls.RadianFEditControl("開始角度"),
				new syreMex.Plugin.Controls.SizeFOrPointFEditControl("中心点", syreMex.Plugin.Controls.SoPEditType.Point),
				new syreMex.Plugin.Controls.SelectableEditControl("ワイプ"),
				new syreMex.Plugin.Controls.Int32EditControl("境界をぼかす")
			};
		}

		public IEffectProperty[] GetDefaultProperty() {
			return new IEffectProperty[]{
				new SingleProperty("変換終了", 0, 100, 0),
				new RadianFProperty("開始角度", 0, 0),
				new PointFProperty("中心点", new PointF(inf.Size.Width / 2f, inf.Size.Height / 2f), inf.Size.Width, 0, inf.Size.Height, 0),
				new SelectableProperty("ワイプ", new string[]{"時計回り", "反時計回り", "両方"}, 0),
				new Int32Property("境界をぼかす", 0, 30, 0)
			};
		}
		
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
			#region Initialize
			float progress = 0;
			float angle = 0;
			PointF point = Point.Empty;
			int wipeType = 0;
			int blur = 0;

			for (int i = 0; i < property.Length; i++) {
				switch (property[i].PropertyName) {
					case "変換終了":
						progress = ((SingleProperty)property[i]).TypeSafeValue;
						break;
					case "開始角度":
						angle = ((RadianFProperty)property[i]).Angle;
						break;
					case "中心点":
						point = ((PointFProperty)property[i]).TypeSafeValue;
						break;
					case "ワイプ":
						wipeType = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "境界をぼかす":
						// One is added so that slider 0 gives 1, which fails the blur > 1 test
						// below and leaves the mask edge sharp.
						blur = ((Int32Property)property[i]).TypeSafeValue + 1;
						break;
				}
			}
			#endregion
			
			// The end points skip drawing: no progress returns the frame untouched, and full
			// progress returns the helper's empty image of the same size.
			if (progress == 0)
				return image;
			if (progress == 100)
				return PluginUtils.NullImage(image.Size);
			
			using (Bitmap over = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
				using (Graphics g = Graphics.FromImage(over)) {
					// In GDI+, angle 0 points along the positive x axis and angles increase
					// clockwise, so subtracting 90 makes a start angle of 0 begin at twelve
					// o'clock.
					angle -= 90;

					// The pie's bounding box runs from -W/2 to 3W/2, so its centre sits at W/2.
					// Translating by point.X - W/2 moves that centre onto point.X. For example,
					// with W 640 and point.X 100 the shift is -220, and the centre lands at 320 -
					// 220 = 100.
					g.TranslateTransform(point.X - image.Width / 2f, point.Y - image.Height / 2f);
					switch (wipeType) {
						case 0:
						default:
							g.FillPie(Brushes.Blue, -image.Width / 2f, -image.Height / 2f, image.Width * 2, image.Height * 2, angle, 360 * (progress / 100));
							break;
						case 1:
							// Negating progress makes the sweep angle negative, so the pie grows
							// counterclockwise.
							progress *= -1;
							g.FillPie(Brushes.Blue, -image.Width / 2f, -image.Height / 2f, image.Width * 2, image.Height * 2, angle, 360 * (progress / 100));
							break;
						case 2:
							// Both directions each sweep half the progress, so at 50 the pie opens
							// 90 degrees clockwise and 90 degrees counterclockwise, 180 degrees in
							// total.
							g.FillPie(Brushes.Blue, -image.Width / 2f, -image.Height / 2f, image.Width * 2, image.Height * 2, angle, 360 * (progress / 200));
							g.FillPie(Brushes.Blue, -image.Width / 2f, -image.Height / 2f, image.Width * 2, image.Height * 2, angle, 360 * (-progress / 200));
							break;
					}
					
					// The filled sector, blurred on channel 0 when blur > 1, is passed as the
					// mask. The return happens inside the using blocks, so over and g are disposed
					// after Mask has finished.
					if (ho.MultiThread)
						return MaskingMT.Mask(image, blur > 1 ? BlurMT.ChannelGaussianBlur(over, blur, 0) : over);
					else
						return Masking.Mask(image, blur > 1 ? Blur.ChannelGaussianBlur(over, blur, 0) : over);
				}
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) {
			throw new System.NotSupportedException();
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
			throw new System.NotSupportedException();
		}

		public void Dispose() {}
		#endregion
	}
}
