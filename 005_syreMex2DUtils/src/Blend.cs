/*
 * Composites one top pixel onto a byte array of background pixels, in place. Every public mode
 * except Replace and LinearDodge hands a per-channel formula to Apply, and LinearDodge forwards to
 * Add. Apply mixes the formula's result with the background color according to the top alpha, then
 * writes the new alpha using the usual over rule. Channels are worked on as 0 to 1 fractions and
 * rounded back to bytes.
 */
using System;

namespace syreMex._2DUtils
{
	/// <summary>
	/// 1ピクセル単位の合成処理です。back[index]からB,G,R,Aの順に格納された背景へ、上のピクセル(r,g,b,a)を合成します。
	/// </summary>
	public static class Blend
	{
		/// <summary>
		/// 各チャンネルに合成式f(背景, 上)(0～1)を適用し、上のアルファで背景へ重ねます。
		/// </summary>
		static void Apply(byte[] back, byte r, byte g, byte b, byte a, int index, Func<double, double, double> f)
		{
			double ta = a / 255.0;
			double ba = back[index + 3] / 255.0;
			// The result alpha is the top alpha plus the part of the background it leaves
			// uncovered; for example, top 0.5 over background 0.5 gives 0.5 + 0.5 * 0.5 = 0.75.
			double oa = ta + ba * (1 - ta);
			// The top channels are reordered to B,G,R so that index c matches the background's
			// byte order.
			byte[] top = { b, g, r };
			for(int c = 0; c < 3; c++)
			{
				double s = back[index + c] / 255.0;
				// The blended color is weighted by the top alpha, and the background color by the
				// coverage the top leaves. Dividing by the result alpha stores a color that is not
				// premultiplied. Example with Normal: top 1.0 at alpha 0.5 over background 0.0 at
				// alpha 1 gives (0.5 + 0) / 1 = 0.5.
				double v = (f(s, top[c] / 255.0) * ta + s * ba * (1 - ta)) / oa;
				// Adding 0.5 rounds to the nearest byte, so 0.5 * 255 + 0.5 = 128.
				back[index + c] = (byte)(v * 255 + 0.5);
			}
			back[index + 3] = (byte)(oa * 255 + 0.5);
		}
		
		/// <summary>
		/// 背景を上のピクセルでそのまま置き換えます(背景が透明な部分に使います)。
		/// </summary>
		public static void Replace(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// The previous background, alpha included, is discarded entirely.
			back[index] = b;
			back[index + 1] = g;
			back[index + 2] = r;
			back[index + 3] = a;
		}
		
		public static void Normal(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// Normal keeps the top color, so the top alpha alone decides the mix.
			Apply(back, r, g, b, a, index, (s, t) => t);
		}
		
		public static void Add(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Min(s + t, 1));
		}
		
		public static void Subtract(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Max(s - t, 0));
		}
		
		public static void Multiply(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => s * t);
		}
		
		public static void Screen(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => 1 - (1 - s) * (1 - t));
		}
		
		public static void Overlay(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// Overlay picks its branch from the background value s; HardLight below uses the same
			// formula but branches on the top value t.
			Apply(back, r, g, b, a, index, (s, t) => s < 0.5 ? 2 * s * t : 1 - 2 * (1 - s) * (1 - t));
		}
		
		public static void HardLight(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => t < 0.5 ? 2 * s * t : 1 - 2 * (1 - s) * (1 - t));
		}
		
		public static void SoftLight(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// Raises the background to a power. With t below 0.5 the exponent is above 1, which
			// darkens; with t above 0.5 it is below 1, which lightens. At t = 0.5 the exponent is
			// 1 and s is unchanged.
			Apply(back, r, g, b, a, index, (s, t) => t < 0.5 ? Math.Pow(s, 2 * (1 - t)) : Math.Pow(s, 1 / (2 * t)));
		}
		
		public static void VividLight(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// Below t = 0.5 it burns: values at or under 1 - 2t become 0 and the rest are
			// stretched over 0..1. From 0.5 up it dodges by dividing by 2 - 2t and clamps to 1.
			// The branches never divide by zero: t = 0 always takes the 0 result, and t = 1 always
			// takes the 1 result.
			Apply(back, r, g, b, a, index, (s, t) => t < 0.5 ? (s <= 1 - 2 * t ? 0 : (s - (1 - 2 * t)) / (2 * t)) : (s < 2 - 2 * t ? s / (2 - 2 * t) : 1));
		}
		
		public static void LinearLight(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Max(0, Math.Min(1, s + 2 * t - 1)));
		}
		
		public static void PinLight(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// A top value below 0.5 caps the background at 2t; otherwise it raises the background
			// to at least 2t - 1.
			Apply(back, r, g, b, a, index, (s, t) => t < 0.5 ? Math.Min(2 * t, s) : Math.Max(2 * t - 1, s));
		}
		
		public static void ColorDodge(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// The divisor is 256 - 255t instead of 1 - t, so t = 1 gives 256s rather than a
			// division by zero; for example, s = 0.25 and t = 1 gives min(1, 64) = 1.
			Apply(back, r, g, b, a, index, (s, t) => Math.Min(1, 256 * s / (256 - 255 * t)));
		}
		
		public static void LinearDodge(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Add(back, r, g, b, a, index);
		}
		
		public static void ColorBurn(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			// The result is 0 whenever s + t < 1. The t > 0 test only matters when s + t >= 1 and
			// t = 0, which means s = 1, and that case gives 1.
			Apply(back, r, g, b, a, index, (s, t) => s + t < 1 ? 0 : t > 0 ? 1 - (1 - s) / t : 1);
		}
		
		public static void LinearBurn(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Max(s + t - 1, 0));
		}
		
		public static void Darken(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Min(s, t));
		}
		
		public static void Lighten(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Max(s, t));
		}
		
		public static void Difference(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => Math.Abs(s - t));
		}
		
		public static void Exclusion(byte[] back, byte r, byte g, byte b, byte a, int index)
		{
			Apply(back, r, g, b, a, index, (s, t) => (1 - t) * s + (1 - s) * t);
		}
	}
}
