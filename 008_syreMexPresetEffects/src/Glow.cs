/*
 * Builds a glow by Gaussian-blurring the frame, optionally tinting the blurred copy per channel,
 * then blending it with an unblurred clone using one of nineteen blend modes at a given strength.
 * The stacking order decides whether the blurred copy lies on top or underneath. The host's
 * MultiThread flag, captured in Initialize, chooses between the parallel (MT) and sequential
 * versions of the blur, tint and blend helpers, so Initialize must run before ProcessingImage.
 * Properties are matched by name, so their order in the array does not matter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.History;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Threading;
using syreMex._3DUtils;

namespace syreMex.PresetEffects {
	public class Glow : syreMex.Plugin.Interface.IEffect {
		/// <summary>
		/// Host captured in Initialize. Only its MultiThread flag is read, to choose the MT or
		/// sequential helpers.
		/// </summary>
		syreMex.Plugin.Interface.IHost ho;
		
		#region 実装
		public string PluginName {
			get {
				return "グロー";
			}
		}

		public string Category {
			get {
				return "スタイライズ";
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
			ho = host;
		}

		public IPropertyEditControl[] GetControls() {
			return new IPropertyEditControl[]{
				new syreMex.Plugin.Controls.Int32EditControl("範囲"),
				new syreMex.Plugin.Controls.Int32EditControl("強さ"),
				new syreMex.Plugin.Controls.SelectableEditControl("重ね順"),
				new VertexEditControl("色", "赤", "緑", "青"),
				new syreMex.Plugin.Controls.SelectableEditControl("ブレンド"),
				new syreMex.Plugin.Controls.BooleanEditControl("高速モード"),
			};
		}

		public IEffectProperty[] GetDefaultProperty() {
			return new IEffectProperty[]{
				new Int32Property("範囲", 1, 30, 0),
				new Int32Property("強さ", 100, 100, 0),
				new SelectableProperty("重ね順", new string[]{"前", "後ろ"}, 0),
				new VertexProperty("色", new Vertex(100, 100, 100), new Vertex(100, 100, 100), new Vertex()),
				new SelectableProperty("ブレンド", new string[]{
					"通常",
					"加算",
					"減算",
					"乗算",
					"スクリーン",
					"オーバーレイ",
					"ハードライト",
					"ソフトライト",
					"ビビッドライト",
					"リニアライト",
					"ピンライト",
					"覆い焼き(カラー)",
					"覆い焼き(リニア)",
					"焼き込み(カラー)",
					"焼き込み(リニア)",
					"比較(暗)",
					"比較(明)",
					"差の絶対値",
					"除外",
				}, 4),
				new BooleanProperty("高速モード", false)
			};
		}
		
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
			#region Initialize
			// quality is handed to the blur as its last argument and is 2 in fast mode, 1
			// otherwise. range stays 0 if no range property is supplied, and the effect is then
			// skipped.
			int range = 0, quality = 1, strength = 0, select = 0;
			Vertex color = new Vertex();
			int blend = 0;
			
			for (int i = 0; i < property.Length; i++) {
				switch (property[i].PropertyName) {
					case "範囲":
						// One is added so that a slider value of 0 gives range 1, which fails the
						// range > 1 test below and returns the frame unchanged.
						range = ((Int32Property)property[i]).TypeSafeValue + 1;
						break;
					case "強さ":
						strength = ((Int32Property)property[i]).TypeSafeValue;
						break;
					case "重ね順":
						select = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "色":
						color = ((VertexProperty)property[i]).TypeSafeValue;
						break;
					case "ブレンド":
						blend = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "高速モード":
						quality = ((BooleanProperty)property[i]).TypeSafeValue  ? 2 : 1;
						break;
				}
			}
			#endregion
			// Only a blur radius of 2 or more produces a glow; otherwise the input bitmap is
			// returned as is.
			if (range > 1) {
				Bitmap rect, over;
				// Order 0 puts the blurred copy (over) on top of an unblurred clone (rect). Any
				// other order swaps them, so the sharp clone lies on top of the blurred base.
				if (select == 0) {
					rect = (Bitmap)image.Clone();
					if (ho.MultiThread)
						over = BlurMT.GaussianBlur(image, range, quality);
					else
						over = Blur.GaussianBlur(image, range, quality);
					
					// Tinting is skipped unless some channel differs from 100. The three values
					// are percentages, so a byte of 200 with a channel at 50 becomes 100.
					if (color.X != 100 || color.Y != 100 || color.Z != 100) {
						BitmapData dat = over.LockBits(new Rectangle(Point.Empty, over.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						// For Format32bppArgb the stride equals width * 4, so one flat buffer
						// holds every pixel without row padding.
						byte[] data = new byte[over.Width * over.Height * 4];
						
						Marshal.Copy(dat.Scan0, data, 0, data.Length);
						if (ho.MultiThread)
							Parallel.For(0, data.Length, i => {
							             	// Memory order in 32bpp ARGB is blue, green, red,
							             	// alpha, so Z scales blue, Y green and X red, and
							             	// alpha is never touched.
							             	data[i] = (byte)Math.Round(data[i] / 100d * color.Z, 0, MidpointRounding.ToEven);
							             	data[i + 1] = (byte)Math.Round(data[i + 1] / 100d * color.Y, 0, MidpointRounding.ToEven);
							             	data[i + 2] = (byte)Math.Round(data[i + 2] / 100d * color.X, 0, MidpointRounding.ToEven);
							             }, i => i + 4);
						else
							for (int i = 0; i < data.Length; i += 4) {
								data[i] = (byte)Math.Round(data[i] / 100d * color.Z, 0, MidpointRounding.ToEven);
								data[i + 1] = (byte)Math.Round(data[i + 1] / 100d * color.Y, 0, MidpointRounding.ToEven);
								data[i + 2] = (byte)Math.Round(data[i + 2] / 100d * color.X, 0, MidpointRounding.ToEven);
							}
						
						// The edited bytes must be copied back before UnlockBits, or the bitmap
						// keeps its untinted pixels.
						Marshal.Copy(data, 0, dat.Scan0, data.Length);
						over.UnlockBits(dat);
					}
				}
				else {
					// Reversed stacking: the clone goes on top and the blurred copy becomes the
					// base that receives the tint.
					over = (Bitmap)image.Clone();
					if (ho.MultiThread)
						rect = BlurMT.GaussianBlur(image, range, quality);
					else
						rect = Blur.GaussianBlur(image, range, quality);
					
					// Same per-channel tint as above, applied here to the blurred base instead.
					if (color.X != 100 || color.Y != 100 || color.Z != 100) {
						BitmapData dat = rect.LockBits(new Rectangle(Point.Empty, rect.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						byte[] data = new byte[rect.Width * rect.Height * 4];
						
						Marshal.Copy(dat.Scan0, data, 0, data.Length);
						if (ho.MultiThread)
							Parallel.For(0, data.Length, i => {
							             	data[i] = (byte)Math.Round(data[i] / 100d * color.Z, 0, MidpointRounding.ToEven);
							             	data[i + 1] = (byte)Math.Round(data[i + 1] / 100d * color.Y, 0, MidpointRounding.ToEven);
							             	data[i + 2] = (byte)Math.Round(data[i + 2] / 100d * color.X, 0, MidpointRounding.ToEven);
							             }, i => i + 4);
						else
							for (int i = 0; i < data.Length; i += 4) {
								data[i] = (byte)Math.Round(data[i] / 100d * color.Z, 0, MidpointRounding.ToEven);
								data[i + 1] = (byte)Math.Round(data[i + 1] / 100d * color.Y, 0, MidpointRounding.ToEven);
								data[i + 2] = (byte)Math.Round(data[i + 2] / 100d * color.X, 0, MidpointRounding.ToEven);
							}
						
						Marshal.Copy(data, 0, dat.Scan0, data.Length);
						rect.UnlockBits(dat);
					}
				}
				
				// If blend is not one of the cases 0 to 18, no case assigns ret and the method
				// returns null.
				Bitmap ret = null;
				if (ho.MultiThread)
					switch (blend) {
						case 0:
							ret = BitmapBlendMT.Normal(over, rect, strength);
							break;
						case 1:
							ret = BitmapBlendMT.Add(over, rect, strength);
							break;
						case 2:
							ret = BitmapBlendMT.Subtract(over, rect, strength);
							break;
						case 3:
							ret = BitmapBlendMT.Multiply(over, rect, strength);
							break;
						case 4:
							ret = BitmapBlendMT.Screen(over, rect, strength);
							break;
						case 5:
							ret = BitmapBlendMT.Overlay(over, rect, strength);
							break;
						case 6:
							ret = BitmapBlendMT.HardLight(over, rect, strength);
							break;
						case 7:
							ret = BitmapBlendMT.SoftLight(over, rect, strength);
							break;
						case 8:
							ret = BitmapBlendMT.VividLight(over, rect, strength);
							break;
						case 9:
							ret = BitmapBlendMT.LinearLight(over, rect, strength);
							break;
						case 10:
							ret = BitmapBlendMT.PinLight(over, rect, strength);
							break;
						case 11:
							ret = BitmapBlendMT.ColorDodge(over, rect, strength);
							break;
						case 12:
							ret = BitmapBlendMT.LinearDodge(over, rect, strength);
							break;
						case 13:
							ret = BitmapBlendMT.ColorBurn(over, rect, strength);
							break;
						case 14:
							ret = BitmapBlendMT.LinearBurn(over, rect, strength);
							break;
						case 15:
							ret = BitmapBlendMT.Darken(over, rect, strength);
							break;
						case 16:
							ret = BitmapBlendMT.Lighten(over, rect, strength);
							break;
						case 17:
							ret = BitmapBlendMT.Difference(over, rect, strength);
							break;
						case 18:
							ret = BitmapBlendMT.Exclusion(over, rect, strength);
							break;
					}
				else
					switch (blend) {
						case 0:
							ret = BitmapBlend.Normal(over, rect, strength);
							break;
						case 1:
							ret = BitmapBlend.Add(over, rect, strength);
							break;
						case 2:
							ret = BitmapBlend.Subtract(over, rect, strength);
							break;
						case 3:
							ret = BitmapBlend.Multiply(over, rect, strength);
							break;
						case 4:
							ret = BitmapBlend.Screen(over, rect, strength);
							break;
						case 5:
							ret = BitmapBlend.Overlay(over, rect, strength);
							break;
						case 6:
							ret = BitmapBlend.HardLight(over, rect, strength);
							break;
						case 7:
							ret = BitmapBlend.SoftLight(over, rect, strength);
							break;
						case 8:
							ret = BitmapBlend.VividLight(over, rect, strength);
							break;
						case 9:
							ret = BitmapBlend.LinearLight(over, rect, strength);
							break;
						case 10:
							ret = BitmapBlend.PinLight(over, rect, strength);
							break;
						case 11:
							ret = BitmapBlend.ColorDodge(over, rect, strength);
							break;
						case 12:
							ret = BitmapBlend.LinearDodge(over, rect, strength);
							break;
						case 13:
							ret = BitmapBlend.ColorBurn(over, rect, strength);
							break;
						case 14:
							ret = BitmapBlend.LinearBurn(over, rect, strength);
							break;
						case 15:
							ret = BitmapBlend.Darken(over, rect, strength);
							break;
						case 16:
							ret = BitmapBlend.Lighten(over, rect, strength);
							break;
						case 17:
							ret = BitmapBlend.Difference(over, rect, strength);
							break;
						case 18:
							ret = BitmapBlend.Exclusion(over, rect, strength);
							break;
					}
				// rect holds either the clone or the blurred base and is not needed once the blend
				// has produced ret.
				rect.Dispose();
				return ret;
			}
			return image;
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) {
			throw new NotSupportedException();
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
			throw new NotSupportedException();
		}

		public void Dispose() {}
		#endregion
	}
}
