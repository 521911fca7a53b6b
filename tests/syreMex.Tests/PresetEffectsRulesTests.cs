/*
 * Checks rules the preset effects rely on. Each single threaded filter (Blur, Convolution,
 * BitmapBlend) must give the same bytes as its MT counterpart, and blend modes must match their
 * index and leave the back image alone at zero strength. RoundToEven, Spline and the color curve
 * helpers must round, interpolate and trim as expected. Make builds a reproducible random ARGB
 * image from a seed and Bytes reads it back, so Same can feed each implementation its own copy of
 * one input and compare raw bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.PresetEffects;
using Xunit;

namespace syreMex.Tests
{
	// プリセットエフェクト(008)が頼る小物の決まり。エフェクトごとのテストは EffectTests にある
	public class PresetEffectsRulesTests
	{
		/// <summary>
		/// The same seed yields the same bytes, so two calls to Make(1) give two identical images
		/// that neither implementation shares.
		/// </summary>
		static Bitmap Make(int seed, int w = 23, int h = 17)
		{
			byte[] data = new byte[w * h * 4];
			new Random(seed).NextBytes(data);
			Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			BitmapData bd = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// In Format32bppArgb every row is width × 4 bytes with no padding, so one contiguous
			// copy fills the whole bitmap.
			Marshal.Copy(data, 0, bd.Scan0, data.Length);
			b.UnlockBits(bd);
			return b;
		}

		/// <summary>
		/// Locks the full image as 32bpp ARGB and copies it out row by row, as B, G, R, A bytes per
		/// pixel.
		/// </summary>
		static byte[] Bytes(Bitmap b)
		{
			byte[] data = new byte[b.Width * b.Height * 4];
			BitmapData bd = b.LockBits(new Rectangle(Point.Empty, b.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(bd.Scan0, data, 0, data.Length);
			b.UnlockBits(bd);
			return data;
		}

		// 同じ入力を並列版と一つずつの版に通す
		static void Same(Func<Bitmap, Bitmap> single, Func<Bitmap, Bitmap> multi)
		{
			using (Bitmap a = single(Make(1)))
			using (Bitmap b = multi(Make(1)))
			using (Bitmap original = Make(1))
			{
				Assert.Equal(Bytes(a), Bytes(b));
				// Also requires a visible change, so an effect that returns its input untouched
				// cannot pass by matching itself.
				Assert.NotEqual(Bytes(original), Bytes(a));
			}
		}

		[Theory]
		[InlineData("Normal")]
		[InlineData("NormalF")]
		[InlineData("Gaussian")]
		[InlineData("GaussianF")]
		[InlineData("Channel")]
		[InlineData("Radial")]
		[InlineData("Rotate")]
		[InlineData("Bilateral")]
		[InlineData("OutOfFocusCircle")]
		[InlineData("OutOfFocusHexagon")]
		public void BlurAndBlurMTGiveTheSameImage(string kind)
		{
			PointF c = new PointF(7.5f, 6);
			switch (kind)
			{
				case "Normal": Same(i => Blur.NormalBlur(i, 3), i => BlurMT.NormalBlur(i, 3)); break;
				case "NormalF": Same(i => Blur.NormalBlur(i, 1.5f), i => BlurMT.NormalBlur(i, 1.5f)); break;
				case "Gaussian": Same(i => Blur.GaussianBlur(i, 4, 2), i => BlurMT.GaussianBlur(i, 4, 2)); break;
				case "GaussianF": Same(i => Blur.GaussianBlur(i, 2.5f, 1), i => BlurMT.GaussianBlur(i, 2.5f, 1)); break;
				case "Channel": Same(i => Blur.ChannelGaussianBlur(i, 3, 2), i => BlurMT.ChannelGaussianBlur(i, 3, 2)); break;
				case "Radial": Same(i => Blur.RadialBlur(i, 8, c, 1), i => BlurMT.RadialBlur(i, 8, c, 1)); break;
				case "Rotate": Same(i => Blur.RotateBlur(i, 2, c, 1), i => BlurMT.RotateBlur(i, 2, c, 1)); break;
				case "Bilateral": Same(i => Blur.BilateralBlur(i, 2, 60), i => BlurMT.BilateralBlur(i, 2, 60)); break;
				case "OutOfFocusCircle": Same(i => Blur.OutOfFocus(i, 3, 0, 1.02), i => BlurMT.OutOfFocus(i, 3, 0, 1.02)); break;
				case "OutOfFocusHexagon": Same(i => Blur.OutOfFocus(i, 4, 4, 1.05), i => BlurMT.OutOfFocus(i, 4, 4, 1.05)); break;
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ConvolutionAndConvolutionMTGiveTheSameImage(bool alpha)
		{
			// A factory rather than one matrix, so each implementation gets its own Matrix5D.
			Func<Matrix5D> m = () => new Matrix5D(new[] {
				new double[] { 0, 0, -1, 0, 0 }, new double[] { 0, 1, 2, 0, 0 }, new double[] { 0.5, 0, 3, 0, 2 },
				new double[] { 0, 0, 1, 0, 0 }, new double[] { 0, 0, 0, 0, 1 } });
			Same(i => Convolution.ConvolutionImage(i, m(), 7, 10, alpha), i => ConvolutionMT.ConvolutionImage(i, m(), 7, 10, alpha));
		}

		// 0～18 はブレンドエフェクトの一覧の順、19～22 は色相・彩度・カラー・明度、-1 はタイムワープの重ね合わせ
		[Theory]
		[InlineData(-1)] [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)]
		[InlineData(6)] [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)]
		[InlineData(13)] [InlineData(14)] [InlineData(15)] [InlineData(16)] [InlineData(17)] [InlineData(18)] [InlineData(19)]
		[InlineData(20)] [InlineData(21)] [InlineData(22)]
		public void BitmapBlendAndBitmapBlendMTGiveTheSameImage(int mode)
		{
			// Two copies of the top image are built from the same seed, one per implementation.
			using (Bitmap top1 = Make(2))
			using (Bitmap top2 = Make(2))
				Same(i => BitmapBlend.Blend(i, top1, mode, 60), i => BitmapBlendMT.Blend(i, top2, mode, 60));
		}

		// 乗算、ライト系、焼き込み系もブレンド 0 では back のまま(上の色を黒ではなく中立の色へ寄せる)
		[Theory]
		[InlineData(3)] [InlineData(5)] [InlineData(6)] [InlineData(7)] [InlineData(8)] [InlineData(9)]
		[InlineData(10)] [InlineData(13)] [InlineData(14)]
		public void BlendAtZeroLeavesTheBackImage(int mode)
		{
			using (Bitmap top = Make(2))
			using (Bitmap single = BitmapBlend.Blend(Make(1), top, mode, 0))
			using (Bitmap multi = BitmapBlendMT.Blend(Make(1), top, mode, 0))
			using (Bitmap back = Make(1))
			{
				// Each byte may equal the back image's byte or be one less, allowing for rounding
				// down in the blend arithmetic.
				byte[] expected = Bytes(back);
				foreach (byte[] actual in new[] { Bytes(single), Bytes(multi) })
					for (int i = 0; i < expected.Length; i++)
						Assert.InRange(actual[i], Math.Max(expected[i] - 1, 0), expected[i]);
			}
		}

		[Theory]
		[InlineData(0, "Normal")] [InlineData(1, "Add")] [InlineData(2, "Subtract")] [InlineData(3, "Multiply")]
		[InlineData(4, "Screen")] [InlineData(5, "Overlay")] [InlineData(6, "HardLight")] [InlineData(7, "SoftLight")]
		[InlineData(8, "VividLight")] [InlineData(9, "LinearLight")] [InlineData(10, "PinLight")]
		[InlineData(11, "ColorDodge")] [InlineData(12, "LinearDodge")] [InlineData(13, "ColorBurn")]
		[InlineData(14, "LinearBurn")] [InlineData(15, "Darken")] [InlineData(16, "Lighten")]
		[InlineData(17, "Difference")] [InlineData(18, "Exclusion")]
		public void BlendPicksTheModeItsIndexNames(int mode, string name)
		{
			// Binds the public static method of that name as a (back, top, strength) → result
			// delegate. CreateDelegate throws if the name or signature does not match.
			var named = (Func<Bitmap, Bitmap, float, Bitmap>)Delegate.CreateDelegate(
				typeof(Func<Bitmap, Bitmap, float, Bitmap>), typeof(BitmapBlend).GetMethod(name));
			using (Bitmap top = Make(2))
			using (Bitmap expected = named(Make(1), top, 70))
			using (Bitmap actual = BitmapBlend.Blend(Make(1), top, mode, 70))
				Assert.Equal(Bytes(expected), Bytes(actual));
		}

		/// <summary>
		/// Writes one pixel in memory order B, G, R, A, which is how Format32bppArgb lays out a
		/// pixel.
		/// </summary>
		static Bitmap Solid(int a, int r, int g, int b)
		{
			Bitmap bmp = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, 1, 1), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(new[] { (byte)b, (byte)g, (byte)r, (byte)a }, 0, bd.Scan0, 4);
			bmp.UnlockBits(bd);
			return bmp;
		}

		// back の上に top を 100% で合成した左上の画素
		[Theory]
		[InlineData(-1, 192, 200, 0, 0, 64, 0, 0, 200, 255, 150, 0, 50)]
		[InlineData(19, 255, 255, 0, 0, 255, 0, 0, 255, 255, 0, 0, 255)]
		[InlineData(20, 255, 255, 0, 0, 255, 90, 90, 90, 255, 128, 128, 128)]
		[InlineData(22, 255, 255, 0, 0, 255, 0, 0, 0, 255, 0, 0, 0)]
		public void ExtraModesMixAlphaOrTakeHlsParts(int mode, int ba, int br, int bg, int bb, int ta, int tr, int tg, int tb, int a, int r, int g, int b)
		{
			// In mode -1, back alpha 192 and top alpha 64 sum to 256. Red 200 × 192 / 256 = 150
			// and blue 200 × 64 / 256 = 50 match the expected pixel, with alpha capped at 255.
			// Mode 19 puts blue's hue onto red, which has the same saturation and lightness. Mode
			// 20 takes gray's zero saturation, leaving red's lightness of 0.5 as 128, and mode 22
			// takes black's lightness of 0.
			using (Bitmap top = Solid(ta, tr, tg, tb))
			using (Bitmap result = BitmapBlend.Blend(Solid(ba, br, bg, bb), top, mode, 100))
				Assert.Equal(new[] { (byte)b, (byte)g, (byte)r, (byte)a }, Bytes(result));
		}

		[Theory]
		[InlineData(0.5f, 0)]
		[InlineData(1.5f, 2)]
		[InlineData(2.5f, 2)]
		[InlineData(254.5f, 254)]
		[InlineData(100.4f, 100)]
		[InlineData(-3f, 0)]
		[InlineData(300f, 255)]
		public void RoundToEvenRoundsHalvesToEvenAndClamps(float value, int expected)
		{
			// Halves go to the even neighbour (0.5→0, 1.5 and 2.5→2, 254.5→254) and other values
			// go to the nearest. Results are clamped to 0–255 (-3→0, 300→255), and the extension
			// form must agree.
			Assert.Equal(expected, Util.RoundToEven(value));
			Assert.Equal(expected, value.RoundToEven());
		}

		[Fact]
		public void SplinePassesThroughItsPoints()
		{
			float[] x = { 0, 64, 128, 255 }, y = { 0, 100, 90, 255 };
			Spline s = new Spline(3, x, y);
			for (int i = 0; i < x.Length; i++)
				Assert.Equal(y[i], s.Interpolation(x[i]), 3);
			// Three collinear points on y = x give the identity line, so 100 maps to 100.
			Assert.Equal(100f, new Spline(2, new float[] { 0, 51, 255 }, new float[] { 0, 51, 255 }).Interpolation(100), 3);
		}

		[Fact]
		public void TrimAndCheckKeepEnabledPointsInRange()
		{
			// With limit 255, a (300, -5) is clamped to (255, 0) and disabled b is dropped. Of c
			// and d, both at input 50, only c's output 80 remains, and a point (0, 0) appears at
			// the low end of the input-sorted result.
			ColorCurveProperty[] trimmed = ColorCurveUtils.TrimProperty(new[] {
				new ColorCurveProperty("a", 300, -5, true),
				new ColorCurveProperty("b", 100, 100, false),
				new ColorCurveProperty("c", 50, 80, true),
				new ColorCurveProperty("d", 50, 20, true),
			}, 255, 0);
			Assert.Equal(new float[] { 0, 50, 255 }, Array.ConvertAll(trimmed, p => p.Input));
			Assert.Equal(new float[] { 0, 80, 0 }, Array.ConvertAll(trimmed, p => p.Output));
			// The trimmed curve differs from the identity, and CheckProperty is expected to report
			// true.
			Assert.True(ColorCurveUtils.CheckProperty(trimmed));

			ColorCurveProperty[] identity = ColorCurveUtils.TrimProperty(new[] {
				new ColorCurveProperty("a", 72, 10, false), new ColorCurveProperty("b", 144, 144, true) }, 360, 0);
			Assert.Equal(new float[] { 0, 144, 360 }, Array.ConvertAll(identity, p => p.Input));
			Assert.False(ColorCurveUtils.CheckProperty(identity));
		}
	}
}
