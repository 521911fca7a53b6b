/*
 * Recolours an image or video frame by mapping each pixel's luminance onto a colour ramp, either
 * shadow–midtone–highlight (tritone) or shadow–highlight (bitone), then applies an opacity
 * percentage. ProcessingImage reads the properties declared in GetDefaultProperty by name, copies
 * the locked pixels into a byte array, rewrites them on a parallel or a plain loop depending on
 * the host's MultiThread flag, and writes them back. At full opacity the input bitmap is
 * recoloured in place and returned. At partial opacity the recoloured input is drawn over a copy
 * of its original pixels, and that copy is returned.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Threading;
using syreMex.Plugin.Property;
using syreMex.History;

namespace syreMex.PresetEffects
{
	public class MultiTone : IEffect
	{
		/// <summary>
		/// Host passed to Initialize; only its MultiThread flag is read, so Initialize must run
		/// before ProcessingImage.
		/// </summary>
		IHost ho;

		/// <summary>
		/// すべてのプラグインに実装が必要なプロパティ／メソッドです。
		/// </summary>
		public string PluginName
		{
			get
			{
				return "マルチトーン";
			}
		}

		/// <summary>
		/// プラグインの種類。
		/// </summary>
		public string Category
		{
			get
			{
				return "色調変換";
			}
		}

		/// <summary>
		/// プリセットで使用できるかを返します。
		/// </summary>
		public bool PresetProperty
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// エフェクトが適用できるオブジェクトの種類。
		/// </summary>
		public MediaType CorrespondingType
		{
			get
			{
				return (MediaType.Image | MediaType.Video);
			}
		}

		/// <summary>
		/// プラグインが読み込まれたときに呼ばれます。初期化を行います。
		/// </summary>
		/// <param name="info">エフェクトが適用される<see cref="MediaInfo"/></param>
		/// <param name="host"><see cref="syreMex.Plugin.Interface.IHost"/>が使用できます。</param>
		public void Initialize(IHost host, MediaInfo info)
		{
			ho = host;
		}

		/// <summary>
		/// このプラグインで使用するプロパティの<see cref="IPropertyEditControl"/>を返します。
		/// </summary>
		/// <returns>プロパティ編集コントロール</returns>
		public IPropertyEditControl[] GetControls()
		{
			// Each control name must match a property name in GetDefaultProperty and a case in
			// ProcessingImage, or that value keeps its fallback.
			return new IPropertyEditControl[]{
				new ColorEditControl("ハイライト"),
				new ColorEditControl("ミッドトーン"),
				new ColorEditControl("シャドウ"),
				new BooleanEditControl("トライトーン"),
				new SingleEditControl("不透明度"),
			};
		}

		/// <summary>
		/// このプラグインにおける<see cref="IEffectProperty"/>のデフォルト値を返します。
		/// プラグインの初期化などに使用されます。
		/// </summary>
		/// <returns>デフォルトのプロパティ</returns>
		public IEffectProperty[] GetDefaultProperty()
		{
			// Opacity defaults to 100, which takes the in-place path in ProcessingImage and leaves
			// the alpha bytes untouched.
			return new IEffectProperty[]{
				new ColorProperty("ハイライト", Color.White),
				new ColorProperty("ミッドトーン", Color.SaddleBrown),
				new ColorProperty("シャドウ", Color.Black),
				new BooleanProperty("トライトーン", true),
				new SingleProperty("不透明度", 100f, 100f, 0),
			};
		}

		/// <summary>
		/// 映像エフェクトの場合は、このメソッドが毎時間呼ばれることになります。
		/// そこに登録すると処理が実行されるようになります。
		/// </summary>
		/// <param name="image">エフェクトの対象となる画像</param>
		/// <param name="property">このクラスの<see cref="GetDefaultProperty()"/>で返していたプロパティ。値は元に戻されます。</param>
		/// <returns>エフェクトが適用された後の画像</returns>
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			#region -プロパティ-
			// Fallbacks for absent properties are default colours, bitone and opacity 0, so an
			// array without opacity returns the image unchanged.
			float alpha = 0;
			Color highlight = new Color();
			Color midtone = new Color();
			Color shadow = new Color();
			bool tritone = false;

			// Matching is by name, so array order does not matter and a later duplicate overwrites
			// an earlier one; a known name on another property type throws InvalidCastException at
			// the cast.
			for (int i = 0; i < property.Length; i++)
			{
				switch (property[i].PropertyName)
				{
					case "ハイライト":
						highlight = ((ColorProperty)property[i]).TypeSafeValue;
						break;
					case "ミッドトーン":
						midtone = ((ColorProperty)property[i]).TypeSafeValue;
						break;
					case "シャドウ":
						shadow = ((ColorProperty)property[i]).TypeSafeValue;
						break;
					case "トライトーン":
						tritone = ((BooleanProperty)property[i]).TypeSafeValue;
						break;
					case "不透明度":
						alpha = ((SingleProperty)property[i]).TypeSafeValue;
						break;
				}
			}
			#endregion
			// Zero opacity means no visible change, so the input is returned without being locked.
			if (alpha == 0)
			{
				return image;
			}
			else if (alpha != 100)
			{
				// Copy taken before the input's pixels are overwritten; it becomes the background
				// that the recoloured, alpha-scaled input is drawn over.
				Bitmap b2 = (Bitmap)image.Clone();
				// Locking as Format32bppArgb gives four bytes per pixel in B, G, R, A order, which
				// the offsets 0 to 3 below rely on; size assumes rows of exactly Width*4 bytes.
				BitmapData bmpdata = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				int size = image.Width * image.Height * 4;
				byte[] buffer = new byte[size];
				Marshal.Copy(bmpdata.Scan0, buffer, 0, size);

				if (tritone)
				{
					// シャドウ-ミッドトーン-ハイライトのトライトーン
					float hr = (highlight.R - midtone.R) / 100f;
					// Slopes per unit of the signed tone, from midtone toward highlight and from
					// midtone toward shadow; at tone +100 a channel reaches midtone +
					// 100*(highlight-midtone)/100 = highlight.
					float hg = (highlight.G - midtone.G) / 100f;
					float hb = (highlight.B - midtone.B) / 100f;

					float sr = (shadow.R - midtone.R) / 100f;
					float sg = (shadow.G - midtone.G) / 100f;
					float sb = (shadow.B - midtone.B) / 100f;

					byte r = midtone.R;
					byte g = midtone.G;
					byte bl = midtone.B;
					if (ho.MultiThread)
					{
						// The step delegate returns i + 4, so each call handles one whole pixel
						// starting at its blue byte.
						Parallel.For(0, buffer.Length, i =>
						{
							// BT.601 weights (blue 0.114 at offset 0, red 0.299 at 2, green 0.587
							// at 1) give luminance 0–255; dividing by 1.275 and subtracting 100
							// maps it to -100..+100, e.g. 191.25 gives 150 - 100 = 50.
							float g4 = (buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f) / 1.275f - 100f;
							// Positive tones move toward the highlight; zero and negative tones
							// move toward the shadow.
							if (g4 > 0)
							{
								buffer[i] = (byte)(bl + g4 * hb);
								buffer[i + 1] = (byte)(g + g4 * hg);
								buffer[i + 2] = (byte)(r + g4 * hr);
								// Opacity scales the existing alpha as a percentage: alpha 255 at
								// 50 becomes 127.5, truncated to 127.
								buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
							}
							else
							{
								// The sign is flipped because the shadow slopes already point from
								// midtone to shadow; a tone of exactly 0 leaves the midtone
								// colour.
								g4 *= -1;
								buffer[i] = (byte)(bl + g4 * sb);
								buffer[i + 1] = (byte)(g + g4 * sg);
								buffer[i + 2] = (byte)(r + g4 * sr);
								buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
							}
						}, i => { return i + 4; });
					}
					else
						for (int i = 0; i < size; i += 4)
						{
							// Same per-pixel mapping as the parallel branch, run on one thread.
							float g4 = (buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f) / 1.275f - 100f;
							if (g4 > 0)
							{
								buffer[i] = (byte)(bl + g4 * hb);
								buffer[i + 1] = (byte)(g + g4 * hg);
								buffer[i + 2] = (byte)(r + g4 * hr);
								buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
							}
							else
							{
								g4 *= -1;
								buffer[i] = (byte)(bl + g4 * sb);
								buffer[i + 1] = (byte)(g + g4 * sg);
								buffer[i + 2] = (byte)(r + g4 * sr);
								buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
							}
						}
				}
				else
				{
					// シャドウ-ハイライトのバイトーン
					float hr = (highlight.R - shadow.R) / 255f;
					// Bitone slopes span the whole 0–255 luminance, so luminance 0 yields the
					// shadow colour and 255 yields shadow + 255*(highlight-shadow)/255 =
					// highlight.
					float hg = (highlight.G - shadow.G) / 255f;
					float hb = (highlight.B - shadow.B) / 255f;

					byte r = shadow.R;
					byte g = shadow.G;
					byte bl = shadow.B;
					if (ho.MultiThread)
					{
						Parallel.For(0, buffer.Length, i =>
						{
							// Unlike the tritone path, luminance is used directly without
							// rescaling.
							float g2 = buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f;
							buffer[i + 0] = (byte)(bl + g2 * hb);

							buffer[i + 1] = (byte)(g + g2 * hg);

							buffer[i + 2] = (byte)(r + g2 * hr);

							buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
						}, i => { return i + 4; });
					}
					else
						for (int i = 0; i < size; i += 4)
						{
							float g2 = buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f;
							buffer[i + 0] = (byte)(bl + g2 * hb);

							buffer[i + 1] = (byte)(g + g2 * hg);

							buffer[i + 2] = (byte)(r + g2 * hr);

							buffer[i + 3] = (byte)((buffer[i + 3] / 100f * alpha));
						}
				}
				// The pixels must be written back and the bitmap unlocked before Graphics can draw
				// from it below.
				Marshal.Copy(buffer, 0, bmpdata.Scan0, size);
				image.UnlockBits(bmpdata);
				// Drawing the recoloured input, whose alpha now carries the opacity, over the copy
				// mixes the two; the input itself keeps the recoloured pixels.
				Graphics g3 = Graphics.FromImage(b2);
				try
				{
					g3.DrawImage(image, new Point());
				}
				finally
				{
					if (g3 != null) g3.Dispose();
				}
				return b2;
			}
			else
			{
				// Full opacity: same mapping, but alpha bytes are left as they are and the input
				// bitmap itself is recoloured and returned.
				BitmapData bmpdata = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				int size = image.Width * image.Height * 4;
				byte[] buffer = new byte[size];
				Marshal.Copy(bmpdata.Scan0, buffer, 0, size);

				if (tritone)
				{
					// シャドウ-ミッドトーン-ハイライトのトライトーン
					float hr = (highlight.R - midtone.R) / 100f;
					float hg = (highlight.G - midtone.G) / 100f;
					float hb = (highlight.B - midtone.B) / 100f;

					float sr = (shadow.R - midtone.R) / 100f;
					float sg = (shadow.G - midtone.G) / 100f;
					float sb = (shadow.B - midtone.B) / 100f;

					byte r = midtone.R;
					byte g = midtone.G;
					byte bl = midtone.B;
					if (ho.MultiThread)
					{
						Parallel.For(0, buffer.Length, i =>
						{
							float g4 = (buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f) / 1.275f - 100f;
							if (g4 > 0)
							{
								buffer[i] = (byte)(bl + g4 * hb);
								buffer[i + 1] = (byte)(g + g4 * hg);
								buffer[i + 2] = (byte)(r + g4 * hr);
							}
							else
							{
								g4 *= -1;
								buffer[i] = (byte)(bl + g4 * sb);
								buffer[i + 1] = (byte)(g + g4 * sg);
								buffer[i + 2] = (byte)(r + g4 * sr);
							}
						}, i => { return i + 4; });
					}
					else
						for (int i = 0; i < size; i += 4)
						{
							float g4 = (buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f) / 1.275f - 100f;
							if (g4 > 0)
							{
								buffer[i] = (byte)(bl + g4 * hb);
								buffer[i + 1] = (byte)(g + g4 * hg);
								buffer[i + 2] = (byte)(r + g4 * hr);
							}
							else
							{
								g4 *= -1;
								buffer[i] = (byte)(bl + g4 * sb);
								buffer[i + 1] = (byte)(g + g4 * sg);
								buffer[i + 2] = (byte)(r + g4 * sr);
							}
						}
				}
				else
				{
					// シャドウ-ハイライトのバイトーン
					float hr = (highlight.R - shadow.R) / 255f;
					float hg = (highlight.G - shadow.G) / 255f;
					float hb = (highlight.B - shadow.B) / 255f;

					byte r = shadow.R;
					byte g = shadow.G;
					byte bl = shadow.B;
					if (ho.MultiThread)
					{
						Parallel.For(0, buffer.Length, i =>
						{
							float g2 = buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f;
							buffer[i + 0] = (byte)(bl + g2 * hb);

							buffer[i + 1] = (byte)(g + g2 * hg);

							buffer[i + 2] = (byte)(r + g2 * hr);
						}, i => { return i + 4; });
					}
					else
						for (int i = 0; i < size; i += 4)
						{
							float g2 = buffer[i] * 0.114478f + buffer[i + 2] * 0.298912f + buffer[i + 1] * 0.586611f;
							buffer[i + 0] = (byte)(bl + g2 * hb);

							buffer[i + 1] = (byte)(g + g2 * hg);

							buffer[i + 2] = (byte)(r + g2 * hr);
						}
				}
				Marshal.Copy(buffer, 0, bmpdata.Scan0, size);
				image.UnlockBits(bmpdata);
				return image;
			}
		}

		/// <summary>
		/// Not supported; ProcessingAudio throws as well, matching a CorrespondingType of Image and
		/// Video only.
		/// </summary>
		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new System.NotSupportedException();
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new System.NotSupportedException();
		}

		public void Dispose()
		{
		}
	}
}
