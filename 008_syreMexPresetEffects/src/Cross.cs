/*
 * Draws star-like streaks out of the bright parts of an image. ProcessingImage reads the named
 * properties and keeps only pixels whose luminance reaches the threshold. For each kept pixel it
 * records every pixel that its 2, 3 or 4 diagonal beams reach. DirectionalBlur or
 * DirectionalBlurMT fills each beam's pixel list with a tinted Gaussian average taken along that
 * beam. BlendImage or BlendImageMT then composites those layers with the source, beneath or above
 * it, back into the same Bitmap. Initialize must have stored the host first, because
 * IHost.MultiThread picks the threaded variants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Utils;
using syreMex._2DUtils;
using syreMex._3DUtils;

namespace syreMex.PresetEffects
{
	/// <summary>
	/// 映像エフェクト[クロス]です。
	/// </summary>
	public class Cross : IEffect, IDisposable
	{
		/// <summary>
		/// Host passed to Initialize. It is dereferenced in ProcessingImage to choose the threaded
		/// path, so it must be set before any image is processed.
		/// </summary>
		IHost ho;

		/// <summary>
		/// Display name of the effect, "cross". It is a fixed label returned to the host.
		/// </summary>
		public string PluginName
		{
			get
			{
				return "クロス";
			}
		}
		public string Category
		{
			get
			{
				return "スタイライズ";
			}
		}
		/// <summary>
		/// False here, which pairs with GetPresetProperty returning null: the effect offers no
		/// preset keyframes.
		/// </summary>
		public bool PresetProperty
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Declares that the effect works on images. Audio passes through ProcessingAudio
		/// unchanged.
		/// </summary>
		public MediaType CorrespondingType
		{
			get
			{
				return MediaType.Image;
			}
		}
		/// <summary>
		/// Only the host is kept. MediaInfo is not used by this effect.
		/// </summary>
		public void Initialize(IHost host, MediaInfo info)
		{
			ho = host;
		}
		/// <summary>
		/// Editors for the nine settings. Their labels are the same strings used in
		/// GetDefaultProperty and matched by the switch in ProcessingImage, so renaming one label
		/// means renaming it in all three places.
		/// </summary>
		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[]
					{
						new SingleEditControl("閾値"),
						new RadianFEditControl("角度"),
						new SingleEditControl("長さ"),
						new SingleEditControl("強さ"),
						new SelectableEditControl("ビーム"),
						new SelectableEditControl("重ね順"),
						new VertexEditControl("色", "赤", "緑", "青"),
						new SelectableEditControl("ブレンド"),
						new BooleanEditControl("高速モード")
					};
		}
		/// <summary>
		/// Default values, listed in the same order as GetControls. Threshold is 200 with a range
		/// up to 255, length is 1 and strength is 100, which becomes 1.0 after division. Beam 0 is
		/// the two-line cross, order 1 is "back", colour is 100% per channel and blend 1 is
		/// addition. The 19 blend names line up, by index, with cases 0–18 of BlendImage.
		/// </summary>
		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[]
					{
						new SingleProperty("閾値", 200, 255, 0),
						new RadianFProperty("角度", 0, 0),
						new SingleProperty("長さ", 1, 100, 0),
						new SingleProperty("強さ", 100, 500, 0),
						new SelectableProperty("ビーム", new string[]{ "クロス", "スノー", "サニー" }, 0),
						new SelectableProperty("重ね順", new string[]{ "前", "後ろ" }, 1),
						new VertexProperty("色", new Vertex(100, 100, 100), new Vertex(100, 100, 100), new Vertex(0, 0, 0)),
						new SelectableProperty("ブレンド", new string[]{ "通常", "加算", "減算", "乗算", "スクリーン", "オーバーレイ", "ハードライト", "ソフトライト", "ビビッドライト", "リニアライト", "ピンライト", "覆い焼き(カラー)", "覆い焼き(リニア)", "焼き込み(カラー)", "焼き込み(リニア)", "比較(暗)", "比較(明)", "差の絶対値", "除外" }, 1),
						new BooleanProperty("高速モード", false)
					};
		}
		/// <summary>
		/// Returns no keyframes for any property.
		/// </summary>
		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			return null;
		}

		/// <summary>
		/// Modifies the given Bitmap in place and returns the same instance. When length, strength
		/// or every colour channel is zero, the bitmap is returned untouched.
		/// </summary>
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			//パラメータの読み込み
			float zone = 0;
			float angle = 0;
			float range = 0;
			float alpha = 0;
			int beam = 0;
			int layer = 0;
			int blend = 0;
			Vertex rgb = new Vertex();
			bool interpolate = false;
			// Properties are matched by name, so their order does not matter. A name that appears
			// twice keeps its last value. A missing name keeps the zero default. A property of the
			// wrong type throws InvalidCastException at its cast.
			for (int i = 0; i < property.Length; i++) {
				switch (property[i].PropertyName) {
					case "閾値":
						zone = ((SingleProperty)property[i]).TypeSafeValue;
						break;
					case "角度":
						angle = ((RadianFProperty)property[i]).Angle;
						break;
					case "長さ":
						range = ((SingleProperty)property[i]).TypeSafeValue;
						break;
					case "強さ":
						// Strength is a percentage, so the default 100 gives 1.0 and the maximum
						// 500 gives 5.0. This value later multiplies both the colour and the alpha
						// of every streak.
						alpha = ((SingleProperty)property[i]).TypeSafeValue / 100f;
						break;
					case "ビーム":
						beam = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "重ね順":
						layer = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "色":
						// Colour percentages are turned into factors, so 100 becomes 1.0. In the
						// blur, X scales the red byte, Y the green byte and Z the blue byte.
						rgb = ((VertexProperty)property[i]).TypeSafeValue;
						rgb.X /= 100d;
						rgb.Y /= 100d;
						rgb.Z /= 100d;
						break;
					case "ブレンド":
						blend = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "高速モード":
						// The flag is inverted: with fast mode off, the blur samples at fractional
						// positions through bilinear interpolation; with it on, it rounds sample
						// positions to whole pixels.
						interpolate = !((BooleanProperty)property[i]).TypeSafeValue;
						break;
				}
			}

			// At least one colour factor must be positive. Otherwise the streaks would be black
			// and the work is skipped.
			if (range > 0 && alpha > 0 && (rgb.X > 0 ||
				rgb.Y > 0 ||
				rgb.Z > 0)) {
				// Scale that maps luminance from the threshold up to 255 onto 0..1. For threshold
				// 200 it is 1/55. A threshold of 255 divides by zero, giving infinity, which is
				// reset to 0 so that pixels at the limit become fully transparent.
				float luminance = 1F / (255F - zone);
				if (float.IsInfinity(luminance)) {
					luminance = 0;
				}
				int width = image.Width;
				int height = image.Height;
				// Four bytes per pixel. Shift has lower precedence than multiplication, so this is
				// (width*height)*4. With 32bpp rows packed at width*4 bytes, one copy covers the
				// whole image.
				byte[] d = new byte[width * height << 2];
				BitmapData s = image.LockBits(
					new Rectangle(new Point(), image.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				// d is a private working copy. The threshold pass below changes only d's alpha
				// bytes, so the Bitmap keeps its original pixels until the result is written back.
				Marshal.Copy(s.Scan0, d, 0, d.Length);
				image.UnlockBits(s);
				//眩しさ距離算出
				int len = (int)Math.Ceiling(range);
					// All three cases follow the same sequence: build per-direction lookup tables,
					// run the threshold pass that collects beam pixels, blur each direction, then
					// blend. They differ only in the number of directions and their angular
					// spacing.
					switch (beam) {
					case 0: //通常ビーム
					{
						//処理
						List<ImagePoint> lineDE = new List<ImagePoint>();
						List<ImagePoint> lineDC = new List<ImagePoint>();
						// Per-direction "already listed" flags, indexed [x][y]. They keep each
						// list free of duplicates, so the same pixel is never blurred or blended
						// twice for one direction. This also means parallel iterations never write
						// the same bytes.
						bool[][] jokyoDE = new bool[width][];
						bool[][] jokyoDC = new bool[width][];
						for (int i = 0; i < width; i++) {
							jokyoDE[i] = new bool[height];
							jokyoDC[i] = new bool[height];
						}
						// Degrees to radians. The second direction is 90° further, giving two
						// crossing beams.
						double rad = (Math.PI / 180d) * angle;
						float sin = (float)Math.Sin(rad);
						float cos = (float)Math.Cos(rad);
						double rad2 = (Math.PI / 180d) * (angle + 90d);
						float sin2 = (float)Math.Sin(rad2);
						float cos2 = (float)Math.Cos(rad2);
						// Offsets for j from -len to len, stored at index j+len. The expression
						// rotates the vector (j, j), not (j, 0), so at angle 0 the beams run
						// diagonally. For example, at angle 0, cos=1 and sin=0 give offset (j, j),
						// while the +90° set gives (-j, j): the two diagonals of an X. A beam
						// therefore reaches about len·√2 pixels. The cast truncates toward zero,
						// so at 30° j=4 gives (1, 5) and j=-4 gives (-1, -5).
						int[] ax = new int[len * 2 + 1];
						int[] ay = new int[len * 2 + 1];
						int[] bx = new int[len * 2 + 1];
						int[] by = new int[len * 2 + 1];
						for (int i = -len; i <= len; i++) {
							ax[i + len] = (int)(i * cos - i * sin);
							ay[i + len] = (int)(i * sin + i * cos);
							bx[i + len] = (int)(i * cos2 - i * sin2);
							by[i + len] = (int)(i * sin2 + i * cos2);
						}
						int y = 0;
						int pixel = 0;
						for (; y < height; y++) {
							for (int x = 0; x < width; x++) {
								// Luminance weighted 0.299/0.587/0.114. In Format32bppArgb memory,
								// byte 0 is blue, byte 1 green, byte 2 red and byte 3 alpha.
								float full = d[pixel] * 0.114478F + d[pixel + 2] * 0.298912F + d[pixel + 1] * 0.586611F;
								// Pixels at or above the threshold become light sources. Their
								// alpha is scaled by how far they exceed the threshold. For
								// example, threshold 200 and luminance 227.5 give 27.5/55 = 0.5,
								// so alpha 255 becomes 127 after the byte cast truncates. Pixels
								// below the threshold get alpha 0, so the blur skips their colour.
								if (zone <= full) {
									//減法処理
									d[pixel + 3] = (byte)((full - zone) * luminance * d[pixel + 3]);
									//波線処理
									for (int j = -len; j <= len; j++) {
										// Each step marks up to four cells near the offset point.
										// When the first column is inside the image, the cells are
										// (px,py), (px,py+1), (px+1,py+1) and (px+1,py+2). The
										// extra cells keep a truncated diagonal line free of gaps.
										// The byte offset is (py*width+px)<<2; for example, width
										// 100 at (3,2) gives 812.
										int px = ax[j + len] + x;
										int py = ay[j + len] + y;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE[px][py]) {
												lineDE.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE[px][py] = true;
											}
											// This step down runs only when px is in range. If the
											// first column is outside, the second column checks
											// rows py and py+1 instead of py+1 and py+2.
											py++;
											if (py > -1 && py < height && !jokyoDE[px][py]) {
												lineDE.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE[px][py]) {
												lineDE.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDE[px][py]) {
												lineDE.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE[px][py] = true;
											}
										}
										// Same marking for the perpendicular beam, using its own
										// table, list and flags, so the two directions can share
										// pixels without hiding each other.
										px = bx[j + len] + x;
										py = by[j + len] + y;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC[px][py]) {
												lineDC.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC[px][py]) {
												lineDC.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC[px][py]) {
												lineDC.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC[px][py]) {
												lineDC.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC[px][py] = true;
											}
										}
									}
								} else {
									//黒塗り処理
									d[pixel + 3] = 0;
								}
								// Moves to the next 4-byte pixel. Rows are contiguous, so no
								// stride adjustment is needed.
								pixel += 4;
							}
						}
						//描画先指定(ロック時にも事前にロックしていた場合)
						s = image.LockBits(
							new Rectangle(new Point(), image.Size),
							ImageLockMode.ReadWrite,
							PixelFormat.Format32bppArgb);
						//マルチスレッドの場合(1.0.0.3)
						if (ho.MultiThread) {
							// Each direction is blurred separately from the thresholded d. Both
							// calls must run before d is overwritten on the next line. The angle
							// passed matches the offset tables, so the averaging follows the same
							// diagonal the pixels were collected along.
							byte[] normalDE = DirectionalBlurMT(d, range, angle, lineDE.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlurMT(d, range, angle + (90F), lineDC.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							// Reloads the original, unthresholded pixels from the locked Bitmap
							// into d. From here on d is the source image, not the light mask.
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							// Order 0 ("front"): the beams are composited into a transparent
							// buffer first, and the source is blended over them last, so the
							// source sits above the streaks.
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								// On a zero buffer every back alpha is 0, so the first layer goes
								// in through Replace, not the chosen blend. Later layers blend
								// with it only where earlier ones left alpha.
								BlendImageMT(normal, normalDE, lineDE.ToArray(), blend, height, width);
								BlendImageMT(normal, normalDC, lineDC.ToArray(), blend, height, width);
								// A null point list blends every pixel. Width and height only set
								// the loop counts here, and the loop walks the buffer linearly, so
								// it covers width*height pixels either way.
								BlendImageMT(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								// Order 1 ("back", the default): the streaks are blended over the
								// source where they were collected. All other pixels keep the
								// source unchanged.
								BlendImageMT(d, normalDE, lineDE.ToArray(), blend, width, height);
								BlendImageMT(d, normalDC, lineDC.ToArray(), blend, width, height);
								// normalDE has the same length as d, so this writes the full
								// image.
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						} else { //シングルスレッドの場合
							// Single-threaded path with the same steps and ordering as the branch
							// above.
							byte[] normalDE = DirectionalBlur(d, range, angle, lineDE.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlur(d, range, angle + (90F), lineDC.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								BlendImage(normal, normalDE, lineDE.ToArray(), blend, height, width);
								BlendImage(normal, normalDC, lineDC.ToArray(), blend, height, width);
								BlendImage(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								BlendImage(d, normalDE, lineDE.ToArray(), blend, width, height);
								BlendImage(d, normalDC, lineDC.ToArray(), blend, width, height);
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						}
						// Every path, including the blend steps, runs between this lock and
						// unlock.
						image.UnlockBits(s);
						break;
					}
					// Snow: three beams spaced 60° apart. As with the cross, each beam runs along
					// a rotated diagonal.
					case 1: //スノービーム
					{
						//処理
						List<ImagePoint> lineDE2 = new List<ImagePoint>();
						List<ImagePoint> lineDC2 = new List<ImagePoint>();
						// The names of the second pair of lists (ZX2, ZC2) do not match how they
						// are used: only lineZX2 and jokyoZX2 are filled and blended. lineZC2 and
						// jokyoZC2 are allocated and never read.
						List<ImagePoint> lineZX2 = new List<ImagePoint>();
						List<ImagePoint> lineZC2 = new List<ImagePoint>();
						bool[][] jokyoDE2 = new bool[width][];
						bool[][] jokyoDC2 = new bool[width][];
						bool[][] jokyoZX2 = new bool[width][];
						bool[][] jokyoZC2 = new bool[width][];
						for (int i = 0; i < width; i++) {
							jokyoDE2[i] = new bool[height];
							jokyoDC2[i] = new bool[height];
							jokyoZX2[i] = new bool[height];
							jokyoZC2[i] = new bool[height];
						}
						// Base, +60° and +120°. These must match the angles passed to the blur
						// calls below, so that each list is averaged along its own beam.
						double rad2 = (Math.PI / 180d) * angle;
						float sin2 = (float)Math.Sin(rad2);
						float cos2 = (float)Math.Cos(rad2);
						double rad3 = (Math.PI / 180d) * (angle + 60d);
						float sin3 = (float)Math.Sin(rad3);
						float cos3 = (float)Math.Cos(rad3);
						double rad4 = (Math.PI / 180d) * (angle + 120d);
						float sin4 = (float)Math.Sin(rad4);
						float cos4 = (float)Math.Cos(rad4);
						int[] ax2 = new int[len * 2 + 1];
						int[] ay2 = new int[len * 2 + 1];
						int[] bx2 = new int[len * 2 + 1];
						int[] by2 = new int[len * 2 + 1];
						int[] cx2 = new int[len * 2 + 1];
						int[] cy2 = new int[len * 2 + 1];
						// Same rotated-diagonal tables as the cross case, here for three
						// directions.
						for (int i = -len; i <= len; i++) {
							ax2[i + len] = (int)(i * cos2 - i * sin2);
							ay2[i + len] = (int)(i * sin2 + i * cos2);
							bx2[i + len] = (int)(i * cos3 - i * sin3);
							by2[i + len] = (int)(i * sin3 + i * cos3);
							cx2[i + len] = (int)(i * cos4 - i * sin4);
							cy2[i + len] = (int)(i * sin4 + i * cos4);
						}
						int y2 = 0;
						int pixel2 = 0;
						for (; y2 < height; y2++) {
							for (int x = 0; x < width; x++) {
								float full = d[pixel2] * 0.114478F + d[pixel2 + 2] * 0.298912F + d[pixel2 + 1] * 0.586611F;
								// Same threshold rule and alpha scaling as the cross case,
								// followed by marking along three beams.
								if (zone <= full) {
									//減法処理
									d[pixel2 + 3] = (byte)((full - zone) * luminance * d[pixel2 + 3]);
									//波線処理
									for (int j = -len; j <= len; j++) {
										int px = ax2[j + len] + x;
										int py = ay2[j + len] + y2;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE2[px][py]) {
												lineDE2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDE2[px][py]) {
												lineDE2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE2[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE2[px][py]) {
												lineDE2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDE2[px][py]) {
												lineDE2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE2[px][py] = true;
											}
										}
										px = bx2[j + len] + x;
										py = by2[j + len] + y2;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC2[px][py]) {
												lineDC2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC2[px][py]) {
												lineDC2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC2[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC2[px][py]) {
												lineDC2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC2[px][py]) {
												lineDC2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC2[px][py] = true;
											}
										}
										// Third beam at +120°, stored in the ZX2 list and flags.
										px = cx2[j + len] + x;
										py = cy2[j + len] + y2;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoZX2[px][py]) {
												lineZX2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoZX2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoZX2[px][py]) {
												lineZX2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoZX2[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoZX2[px][py]) {
												lineZX2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoZX2[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoZX2[px][py]) {
												lineZX2.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoZX2[px][py] = true;
											}
										}
									}
								} else {
									//黒塗り処理
									d[pixel2 + 3] = 0;
								}
								pixel2 += 4;
							}
						}
						//描画先指定(ロック時にも事前にロックしていた場合)
						s = image.LockBits(
							new Rectangle(new Point(), image.Size),
							ImageLockMode.ReadWrite,
							PixelFormat.Format32bppArgb);
						//マルチスレッドの場合(1.0.0.3)
						if (ho.MultiThread) {
							// Three blurs, one per list, each with its beam's angle. Reloading the
							// source into d must wait until all three are done.
							byte[] normalDE = DirectionalBlurMT(d, range, angle, lineDE2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlurMT(d, range, angle + (60F), lineDC2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalZX = DirectionalBlurMT(d, range, angle + (120F), lineZX2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							// Same layering as the cross case, with three streak layers blended
							// before the source or onto it.
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								BlendImageMT(normal, normalDE, lineDE2.ToArray(), blend, height, width);
								BlendImageMT(normal, normalDC, lineDC2.ToArray(), blend, height, width);
								BlendImageMT(normal, normalZX, lineZX2.ToArray(), blend, height, width);
								BlendImageMT(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								BlendImageMT(d, normalDE, lineDE2.ToArray(), blend, width, height);
								BlendImageMT(d, normalDC, lineDC2.ToArray(), blend, width, height);
								BlendImageMT(d, normalZX, lineZX2.ToArray(), blend, width, height);
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						} else { //シングルスレッドの場合
							byte[] normalDE = DirectionalBlur(d, range, angle, lineDE2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlur(d, range, angle + (60F), lineDC2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalZX = DirectionalBlur(d, range, angle + (120F), lineZX2.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								BlendImage(normal, normalDE, lineDE2.ToArray(), blend, height, width);
								BlendImage(normal, normalDC, lineDC2.ToArray(), blend, height, width);
								BlendImage(normal, normalZX, lineZX2.ToArray(), blend, height, width);
								BlendImage(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								BlendImage(d, normalDE, lineDE2.ToArray(), blend, width, height);
								BlendImage(d, normalDC, lineDC2.ToArray(), blend, width, height);
								BlendImage(d, normalZX, lineZX2.ToArray(), blend, width, height);
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						}
						image.UnlockBits(s);
						break;
					}
					// Sunny: four beams spaced 45° apart, giving eight rays per bright pixel.
					case 2: //サニービーム
					{
						//処理
						List<ImagePoint> lineDE3 = new List<ImagePoint>();
						List<ImagePoint> lineDC3 = new List<ImagePoint>();
						List<ImagePoint> lineDX3 = new List<ImagePoint>();
						List<ImagePoint> lineDZ3 = new List<ImagePoint>();
						bool[][] jokyoDE3 = new bool[width][];
						bool[][] jokyoDC3 = new bool[width][];
						bool[][] jokyoDX3 = new bool[width][];
						bool[][] jokyoDZ3 = new bool[width][];
						for (int i = 0; i < width; i++) {
							jokyoDE3[i] = new bool[height];
							jokyoDC3[i] = new bool[height];
							jokyoDX3[i] = new bool[height];
							jokyoDZ3[i] = new bool[height];
						}
						double rad3 = (Math.PI / 180d) * angle;
						float sin3 = (float)Math.Sin(rad3);
						float cos3 = (float)Math.Cos(rad3);
						// Offsets of +45°, +90° and +135° from the base angle. They are repeated
						// in the four blur calls below.
						double rad4 = (Math.PI / 180d) * (angle + 45d);
						float sin4 = (float)Math.Sin(rad4);
						float cos4 = (float)Math.Cos(rad4);
						double rad5 = (Math.PI / 180d) * (angle + 90d);
						float sin5 = (float)Math.Sin(rad5);
						float cos5 = (float)Math.Cos(rad5);
						double rad6 = (Math.PI / 180d) * (angle + 135d);
						float sin6 = (float)Math.Sin(rad6);
						float cos6 = (float)Math.Cos(rad6);
						int[] ax3 = new int[len * 2 + 1];
						int[] ay3 = new int[len * 2 + 1];
						int[] bx3 = new int[len * 2 + 1];
						int[] by3 = new int[len * 2 + 1];
						int[] cx3 = new int[len * 2 + 1];
						int[] cy3 = new int[len * 2 + 1];
						int[] dx3 = new int[len * 2 + 1];
						int[] dy3 = new int[len * 2 + 1];
						// One rotated-diagonal table per beam, indexed j+len.
						for (int i = -len; i <= len; i++) {
							ax3[i + len] = (int)(i * cos3 - i * sin3);
							ay3[i + len] = (int)(i * sin3 + i * cos3);
							bx3[i + len] = (int)(i * cos4 - i * sin4);
							by3[i + len] = (int)(i * sin4 + i * cos4);
							cx3[i + len] = (int)(i * cos5 - i * sin5);
							cy3[i + len] = (int)(i * sin5 + i * cos5);
							dx3[i + len] = (int)(i * cos6 - i * sin6);
							dy3[i + len] = (int)(i * sin6 + i * cos6);
						}
						int y3 = 0;
						int pixel3 = 0;
						for (; y3 < height; y3++) {
							for (int x = 0; x < width; x++) {
								float full = d[pixel3] * 0.114478F + d[pixel3 + 2] * 0.298912F + d[pixel3 + 1] * 0.586611F;
								if (zone <= full) {
									//減法処理
									d[pixel3 + 3] = (byte)((full - zone) * luminance * d[pixel3 + 3]);
									//波線処理
									for (int j = -len; j <= len; j++) {
										int px = ax3[j + len] + x;
										int py = ay3[j + len] + y3;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE3[px][py]) {
												lineDE3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDE3[px][py]) {
												lineDE3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE3[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDE3[px][py]) {
												lineDE3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDE3[px][py]) {
												lineDE3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDE3[px][py] = true;
											}
										}
										px = bx3[j + len] + x;
										py = by3[j + len] + y3;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC3[px][py]) {
												lineDC3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC3[px][py]) {
												lineDC3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC3[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDC3[px][py]) {
												lineDC3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDC3[px][py]) {
												lineDC3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDC3[px][py] = true;
											}
										}
										px = cx3[j + len] + x;
										py = cy3[j + len] + y3;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDX3[px][py]) {
												lineDX3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDX3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDX3[px][py]) {
												lineDX3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDX3[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDX3[px][py]) {
												lineDX3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDX3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDX3[px][py]) {
												lineDX3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDX3[px][py] = true;
											}
										}
										// Fourth beam at +135°, stored in the DZ3 list and flags.
										px = dx3[j + len] + x;
										py = dy3[j + len] + y3;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDZ3[px][py]) {
												lineDZ3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDZ3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDZ3[px][py]) {
												lineDZ3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDZ3[px][py] = true;
											}
										}
										px++;
										if (px > -1 && px < width) {
											if (py > -1 && py < height && !jokyoDZ3[px][py]) {
												lineDZ3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDZ3[px][py] = true;
											}
											py++;
											if (py > -1 && py < height && !jokyoDZ3[px][py]) {
												lineDZ3.Add(new ImagePoint(px, py, py * width + px << 2));
												jokyoDZ3[px][py] = true;
											}
										}
									}
								} else {
									//黒塗り処理
									d[pixel3 + 3] = 0;
								}
								pixel3 += 4;
							}
						}
						//描画先指定(ロック時にも事前にロックしていた場合)
						s = image.LockBits(
							new Rectangle(new Point(), image.Size),
							ImageLockMode.ReadWrite,
							PixelFormat.Format32bppArgb);
						//マルチスレッドの場合(1.0.0.3)
						if (ho.MultiThread) {
							// Four blurs from the thresholded d, one per direction, all completed
							// before d is reloaded with the source.
							byte[] normalDE = DirectionalBlurMT(d, range, angle, lineDE3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlurMT(d, range, angle + (45F), lineDC3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDX = DirectionalBlurMT(d, range, angle + (90F), lineDX3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDZ = DirectionalBlurMT(d, range, angle + (135F), lineDZ3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							// From here d holds the original pixels again, used as the base or top
							// layer depending on the order setting.
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								BlendImageMT(normal, normalDE, lineDE3.ToArray(), blend, height, width);
								BlendImageMT(normal, normalDC, lineDC3.ToArray(), blend, height, width);
								BlendImageMT(normal, normalDX, lineDX3.ToArray(), blend, height, width);
								BlendImageMT(normal, normalDZ, lineDZ3.ToArray(), blend, height, width);
								BlendImageMT(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								BlendImageMT(d, normalDE, lineDE3.ToArray(), blend, width, height);
								BlendImageMT(d, normalDC, lineDC3.ToArray(), blend, width, height);
								BlendImageMT(d, normalDX, lineDX3.ToArray(), blend, width, height);
								BlendImageMT(d, normalDZ, lineDZ3.ToArray(), blend, width, height);
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						} else { //シングルスレッドの場合
							byte[] normalDE = DirectionalBlur(d, range, angle, lineDE3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDC = DirectionalBlur(d, range, angle + (45F), lineDC3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDX = DirectionalBlur(d, range, angle + (90F), lineDX3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							byte[] normalDZ = DirectionalBlur(d, range, angle + (135F), lineDZ3.ToArray(), width, height, alpha, (float)rgb.X, (float)rgb.Y, (float)rgb.Z, interpolate);
							Marshal.Copy(s.Scan0, d, 0, d.Length);
							if (layer == 0) {
								byte[] normal = new byte[d.Length];
								BlendImage(normal, normalDE, lineDE3.ToArray(), blend, height, width);
								BlendImage(normal, normalDC, lineDC3.ToArray(), blend, height, width);
								BlendImage(normal, normalDX, lineDX3.ToArray(), blend, height, width);
								BlendImage(normal, normalDZ, lineDZ3.ToArray(), blend, height, width);
								BlendImage(normal, d, null, blend, height, width);
								Marshal.Copy(normal, 0, s.Scan0, normal.Length);
							} else {
								BlendImage(d, normalDE, lineDE3.ToArray(), blend, width, height);
								BlendImage(d, normalDC, lineDC3.ToArray(), blend, width, height);
								BlendImage(d, normalDX, lineDX3.ToArray(), blend, width, height);
								BlendImage(d, normalDZ, lineDZ3.ToArray(), blend, width, height);
								Marshal.Copy(d, 0, s.Scan0, normalDE.Length);
							}
						}
						image.UnlockBits(s);
						break;
					}
					}
			}
			// The same Bitmap object is returned, changed in place when the effect ran.
			return image;
		}
		/// <summary>
		/// Image-only effect: audio is returned as given.
		/// </summary>
		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			return audio;
		}

		/// <summary>
		/// Holds no unmanaged resources of its own. Each LockBits above is paired with UnlockBits
		/// inside ProcessingImage.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Threaded version of DirectionalBlur with the same sampling and output rules. Each point
		/// writes only its own four bytes of r, and the lists have no duplicates, so iterations
		/// never write the same bytes. The zone parameter receives the beam length, not the
		/// threshold. Points whose samples are all transparent stay at zero in r.
		/// </summary>
		byte[] DirectionalBlurMT(byte[] image, float zone, float angle, ImagePoint[] points, int width, int height, float pow, float rp, float gp, float bp, bool interpolation)
		{
			// A new zeroed buffer, so every pixel not listed in points stays fully transparent in
			// the returned layer.
			byte[] r = new byte[image.Length];
			double rad = (Math.PI / 180d) * angle;
			float sin = (float)Math.Sin(rad);
			float cos = (float)Math.Cos(rad);
			// Truncated sample radius. For example, zone 2.5 gives 2. Zone 0 gives a single weight
			// and an empty sample loop, so nothing is written; ProcessingImage calls this only
			// when length is above zero.
			int izone = (int)zone;
			// Gaussian weights by distance. For zone 4, index 0 gets 1/√(2π) ≈ 0.399, and index 4
			// gets 0.399·e^-1.5 ≈ 0.089. The ratio from centre to the end is about 0.22 for any
			// zone. The weights do not sum to 1; the division by sa and all below normalises them.
			float[] cosinevalues = new float[izone + 1];
			for (int i = 0; i <= izone; i++) {
				cosinevalues[i] = (float)(1 / Math.Sqrt(2D * Math.PI) * Math.Exp((double)(-(i * i) * 3) / (2F * zone * zone)));
			}
			//変数エリヤシング処理に対応(1.2.0.0)
			if (interpolation) {
				// Bilinear samples are accepted only within these bounds, so every interpolated
				// position lies inside the image.
				float maxwidth = width - 1;
				float maxheight = height - 1;
				// Unrounded offsets of the same rotated diagonal used to collect the points.
				// Keeping the fraction lets Bilinear blend neighbouring pixels.
				float[] zpx = new float[izone * 2 + 1];
				float[] zpy = new float[izone * 2 + 1];
				for (int i = -izone; i <= izone; i++) {
					zpx[i + izone] = i * cos - i * sin;
					zpy[i + izone] = i * sin + i * cos;
				}
				// The sample loop runs i from -izone to izone-1. Index izone*2 of the tables is
				// filled but never read, so the far end of the kernel is one step shorter.
				Parallel.ForEach(points, pp => {
					float sr = 0;
					float sg = 0;
					float sb = 0;
					float sa = 0;
					float all = 0;
					int ix = pp.X;
					int iy = pp.Y;
					//カーネル
					for (int i = -izone; i < izone; i++) {
						float x = zpx[i + izone] + ix;
						float y = zpy[i + izone] + iy;
						if (x >= 0 && x <= maxwidth &&
							y >= 0 && y <= maxheight) {
							// Bilinear comes from a library; this code uses its result as four
							// bytes in the same B, G, R, A order as the buffer.
							byte[] color = InterpolationMethods.Bilinear(image, new PointF(x, y), width, height);
							float cc = cosinevalues[Math.Abs(i)];
							// Transparent samples add nothing to the colour or alpha sums. They
							// still add their weight to all, so they dilute the output alpha.
							if (color[3] != 0) {
								float pz = color[3] * cc;
								sr += (float)color[0] * pz;
								sg += (float)color[1] * pz;
								sb += (float)color[2] * pz;
								sa += pz;
							}
							// all is the total weight of in-bounds samples. The output alpha is
							// therefore sa/all, the weighted mean alpha, times pow.
							all += cc;
						}
					}
					// With no visible sample the pixel is left at zero, which also avoids dividing
					// by zero.
					if (sa != 0) {
						int index = pp.DataPoint;
						// Alpha-weighted mean of each channel, scaled by strength and the colour
						// factor. sr sums byte 0, which is blue here, hence bp. For example,
						// samples of blue 200 with pow 1 and factor 0.5 give 100.
						r[index] = Util.RoundToEven(sr / sa * pow * bp);
						r[index + 1] = Util.RoundToEven(sg / sa * pow * gp);
						r[index + 2] = Util.RoundToEven(sb / sa * pow * rp);
						// Mean alpha times strength. For example, samples averaging alpha 128 with
						// pow 2 give 256 before RoundToEven.
						r[index + 3] = Util.RoundToEven(sa / all * pow);
					}
				});
			} else {
				// Rounded offsets: each sample reads one whole pixel directly.
				int[] zpx = new int[izone * 2 + 1];
				int[] zpy = new int[izone * 2 + 1];
				for (int i = -izone; i <= izone; i++) {
					zpx[i + izone] = (int)(i * cos - i * sin);
					zpy[i + izone] = (int)(i * sin + i * cos);
				}
				// Same per-point accumulation as above, but reading bytes directly from integer
				// positions.
				Parallel.ForEach(points, pp => {
					float sr = 0;
					float sg = 0;
					float sb = 0;
					float sa = 0;
					float all = 0;
					int ix = pp.X;
					int iy = pp.Y;
					//カーネル
					for (int i = -izone; i < izone; i++) {
						int x = zpx[i + izone] + ix;
						int y = zpy[i + izone] + iy;
						// Out-of-bounds steps are skipped, so points near an edge average fewer
						// samples.
						if (x > -1 && x < width &&
							y > -1 && y < height) {
							// Byte offset of the sample pixel, (y*width+x)*4.
							int pixel = y * width + x << 2;
							float cc = cosinevalues[Math.Abs(i)];
							// In this branch zero-alpha samples are not skipped, but they add
							// nothing to sa or the colour sums, while their weight still goes into
							// all.
							float pz = image[pixel + 3] * cc;
							sr += image[pixel] * pz;
							sg += image[pixel + 1] * pz;
							sb += image[pixel + 2] * pz;
							sa += pz;
							all += cc;
						}
					}
					// Writes only where some sample had alpha, then converts the weighted sums the
					// same way as the interpolated branch.
					if (sa != 0) {
						int index = pp.DataPoint;
						r[index] = Util.RoundToEven(sr / sa * pow * bp);
						r[index + 1] = Util.RoundToEven(sg / sa * pow * gp);
						r[index + 2] = Util.RoundToEven(sb / sa * pow * rp);
						r[index + 3] = Util.RoundToEven(sa / all * pow);
					}
				});
			}
			return r;
		}
		/// <summary>
		/// Single-threaded version of DirectionalBlurMT with the same weights, bounds and output
		/// formula, processing points in array order.
		/// </summary>
		byte[] DirectionalBlur(byte[] image, float zone, float angle, ImagePoint[] points, int width, int height, float pow, float rp, float gp, float bp, bool interpolation)
		{
			byte[] r = new byte[image.Length];
			double rad = (Math.PI / 180d) * angle;
			float sin = (float)Math.Sin(rad);
			float cos = (float)Math.Cos(rad);
			int izone = (int)zone;
			float[] cosinevalues = new float[izone + 1];
			for (int i = 0; i <= izone; i++) {
				cosinevalues[i] = (float)(1 / Math.Sqrt(2D * Math.PI) * Math.Exp((double)(-(i * i) * 3) / (2F * zone * zone)));
			}
			//変数エリヤシング処理に対応(1.2.0.0)
			if (interpolation) {
				float maxwidth = width - 1;
				float maxheight = height - 1;
				float[] zpx = new float[izone * 2 + 1];
				float[] zpy = new float[izone * 2 + 1];
				for (int i = -izone; i <= izone; i++) {
					zpx[i + izone] = i * cos - i * sin;
					zpy[i + izone] = i * sin + i * cos;
				}
				// Each point accumulates a weighted, alpha-weighted average along the beam
				// direction, as in the threaded version.
				for (int pointi = 0; pointi < points.Length; pointi++) {
					float sr = 0;
					float sg = 0;
					float sb = 0;
					float sa = 0;
					float all = 0;
					int ix = points[pointi].X;
					int iy = points[pointi].Y;
					//カーネル
					for (int i = -izone; i < izone; i++) {
						float x = zpx[i + izone] + ix;
						float y = zpy[i + izone] + iy;
						if (x >= 0 && x <= maxwidth &&
							y >= 0 && y <= maxheight) {
							byte[] color = InterpolationMethods.Bilinear(image, new PointF(x, y), width, height);
							float cc = cosinevalues[Math.Abs(i)];
							if (color[3] != 0) {
								float pz = color[3] * cc;
								sr += (float)color[0] * pz;
								sg += (float)color[1] * pz;
								sb += (float)color[2] * pz;
								sa += pz;
							}
							all += cc;
						}
					}
					if (sa != 0) {
						int index = points[pointi].DataPoint;
						r[index] = Util.RoundToEven(sr / sa * pow * bp);
						r[index + 1] = Util.RoundToEven(sg / sa * pow * gp);
						r[index + 2] = Util.RoundToEven(sb / sa * pow * rp);
						r[index + 3] = Util.RoundToEven(sa / all * pow);
					}
				}
			} else {
				int[] zpx = new int[izone * 2 + 1];
				int[] zpy = new int[izone * 2 + 1];
				for (int i = -izone; i <= izone; i++) {
					zpx[i + izone] = (int)(i * cos - i * sin);
					zpy[i + izone] = (int)(i * sin + i * cos);
				}
				// Integer-offset sampling, as in the non-interpolated branch of DirectionalBlurMT.
				for (int pointi = 0; pointi < points.Length; pointi++) {
					float sr = 0;
					float sg = 0;
					float sb = 0;
					float sa = 0;
					float all = 0;
					int ix = points[pointi].X;
					int iy = points[pointi].Y;
					//カーネル
					for (int i = -izone; i < izone; i++) {
						int x = zpx[i + izone] + ix;
						int y = zpy[i + izone] + iy;
						if (x > -1 && x < width &&
							y > -1 && y < height) {
							int pixel = y * width + x << 2;
							float cc = cosinevalues[Math.Abs(i)];
							float pz = image[pixel + 3] * cc;
							sr += image[pixel] * pz;
							sg += image[pixel + 1] * pz;
							sb += image[pixel + 2] * pz;
							sa += pz;
							all += cc;
						}
					}
					if (sa != 0) {
						int index = points[pointi].DataPoint;
						r[index] = Util.RoundToEven(sr / sa * pow * bp);
						r[index + 1] = Util.RoundToEven(sg / sa * pow * gp);
						r[index + 2] = Util.RoundToEven(sb / sa * pow * rp);
						r[index + 3] = Util.RoundToEven(sa / all * pow);
					}
				}
			}
			return r;
		}
		/// <summary>
		/// Composites top onto back in place. With a point list, only those byte offsets are
		/// touched; with null, every pixel is. When back's alpha at a pixel is 0, Replace is used
		/// there instead of the chosen mode.
		/// </summary>
		void BlendImageMT(byte[] back, byte[] top, ImagePoint[] points, int type, int width, int height)
		{
			// Type 0–18 maps to the 19 names in the blend setting, in the same order. Any other
			// value leaves blend null, and calling it on a pixel with nonzero back alpha throws
			// NullReferenceException.
			BlendMethod blend = null;
			switch (type) {
				case 0:
					blend = _2DUtils.Blend.Normal;
					break;
				case 1:
					blend = _2DUtils.Blend.Add;
					break;
				case 2:
					blend = _2DUtils.Blend.Subtract;
					break;
				case 3:
					blend = _2DUtils.Blend.Multiply;
					break;
				case 4:
					blend = _2DUtils.Blend.Screen;
					break;
				case 5:
					blend = _2DUtils.Blend.Overlay;
					break;
				case 6:
					blend = _2DUtils.Blend.HardLight;
					break;
				case 7:
					blend = _2DUtils.Blend.SoftLight;
					break;
				case 8:
					blend = _2DUtils.Blend.VividLight;
					break;
				case 9:
					blend = _2DUtils.Blend.LinearLight;
					break;
				case 10:
					blend = _2DUtils.Blend.PinLight;
					break;
				case 11:
					blend = _2DUtils.Blend.ColorDodge;
					break;
				case 12:
					blend = _2DUtils.Blend.LinearDodge;
					break;
				case 13:
					blend = _2DUtils.Blend.ColorBurn;
					break;
				case 14:
					blend = _2DUtils.Blend.LinearBurn;
					break;
				case 15:
					blend = _2DUtils.Blend.Darken;
					break;
				case 16:
					blend = _2DUtils.Blend.Lighten;
					break;
				case 17:
					blend = _2DUtils.Blend.Difference;
					break;
				case 18:
					blend = _2DUtils.Blend.Exclusion;
					break;
			}
			// The full-image pass runs one row per iteration. Each row starts at y*width*4, so
			// rows never share bytes.
			if (points == null) {
				Parallel.For(0, height, y => {
					int pixel = y * width << 2;
					for (int x = 0; x < width; x++) {
						// The delegate receives top's channels as red, green, blue, alpha (bytes
						// 2, 1, 0, 3), plus the byte offset to write into back.
						if (back[pixel + 3] != 0) {
							//ブレンド処理
							blend(back, top[pixel + 2], top[pixel + 1], top[pixel], top[pixel + 3], pixel);
						} else {
							//ブレンド処理(透明部分)
							_2DUtils.Blend.Replace(back, top[pixel + 2], top[pixel + 1], top[pixel], top[pixel + 3], pixel);
						}
						pixel += 4;
					}
				});
			} else {
				// Point lists have no duplicate offsets, so concurrent iterations write separate
				// pixels of back.
				Parallel.ForEach(points, p => {
					int i = p.DataPoint;
					if (back[i + 3] != 0) {
						//ブレンド処理
						blend(back, top[i + 2], top[i + 1], top[i], top[i + 3], i);
					} else {
						//ブレンド処理(透明部分)
						_2DUtils.Blend.Replace(back, top[i + 2], top[i + 1], top[i], top[i + 3], i);
					}
				});
			}
		}
		/// <summary>
		/// Single-threaded version of BlendImageMT with the same mode mapping, Replace rule and
		/// argument order.
		/// </summary>
		void BlendImage(byte[] back, byte[] top, ImagePoint[] points, int type, int width, int height)
		{
			BlendMethod blend = null;
			switch (type) {
				case 0:
					blend = _2DUtils.Blend.Normal;
					break;
				case 1:
					blend = _2DUtils.Blend.Add;
					break;
				case 2:
					blend = _2DUtils.Blend.Subtract;
					break;
				case 3:
					blend = _2DUtils.Blend.Multiply;
					break;
				case 4:
					blend = _2DUtils.Blend.Screen;
					break;
				case 5:
					blend = _2DUtils.Blend.Overlay;
					break;
				case 6:
					blend = _2DUtils.Blend.HardLight;
					break;
				case 7:
					blend = _2DUtils.Blend.SoftLight;
					break;
				case 8:
					blend = _2DUtils.Blend.VividLight;
					break;
				case 9:
					blend = _2DUtils.Blend.LinearLight;
					break;
				case 10:
					blend = _2DUtils.Blend.PinLight;
					break;
				case 11:
					blend = _2DUtils.Blend.ColorDodge;
					break;
				case 12:
					blend = _2DUtils.Blend.LinearDodge;
					break;
				case 13:
					blend = _2DUtils.Blend.ColorBurn;
					break;
				case 14:
					blend = _2DUtils.Blend.LinearBurn;
					break;
				case 15:
					blend = _2DUtils.Blend.Darken;
					break;
				case 16:
					blend = _2DUtils.Blend.Lighten;
					break;
				case 17:
					blend = _2DUtils.Blend.Difference;
					break;
				case 18:
					blend = _2DUtils.Blend.Exclusion;
					break;
			}
			// A linear walk through width*height pixels. Only the product of the two counts
			// matters, because pixel just advances by 4.
			if (points == null) {
				int y, x, pixel;
				pixel = 0;
				for (y = 0; y < height; y++) {
					for (x = 0; x < width; x++) {
						if (back[pixel + 3] != 0) {
							//ブレンド処理
							blend(back, top[pixel + 2], top[pixel + 1], top[pixel], top[pixel + 3], pixel);
						} else {
							//ブレンド処理(透明部分)
							_2DUtils.Blend.Replace(back, top[pixel + 2], top[pixel + 1], top[pixel], top[pixel + 3], pixel);
						}
						pixel += 4;
					}
				}
			} else {
				int i;
				// Updates only the listed offsets, leaving the rest of back as it was.
				for (i = 0; i < points.Length; i++) {
					if (back[points[i].DataPoint + 3] != 0) {
						//ブレンド処理
						blend(back, top[points[i].DataPoint + 2], top[points[i].DataPoint + 1], top[points[i].DataPoint], top[points[i].DataPoint + 3], points[i].DataPoint);
					} else {
						//ブレンド処理(透明部分)
						_2DUtils.Blend.Replace(back, top[points[i].DataPoint + 2], top[points[i].DataPoint + 1], top[points[i].DataPoint], top[points[i].DataPoint + 3], points[i].DataPoint);
					}
				}
			}
		}

	}
}
