/*
 * Builds, from a seed, a permutation table of 0 to 255 shuffled with that seed and copied twice
 * into 512 entries, plus 256 gradients in steps of 1/256 from -1 up to just under 1. Turbulence
 * sums octaves of one-dimensional gradient noise read from these tables, so the same seed gives
 * the same curve.
 */
using System;

namespace syreMex.PresetEffects
{
	/// <summary>
	/// 1次元のパーリンノイズです。整数の位置では0になります。
	/// </summary>
	class PerlinNoise1
	{
		int[] p = new int[512];
		float[] g = new float[256];

		public PerlinNoise1(int seed)
		{
			Random r = new Random(seed);
			for (int i = 0; i < 256; i++) {
				p[i] = i;
				g[i] = (r.Next(256 * 2) - 256) / (float)256;
			}

			for (int i = 255; i > 0; i--) {
				int s = p[i];
				int j = r.Next(256);
				p[i] = p[j];
				p[j] = s;
			}

			for (int i = 0; i < 256; i++) {
				p[256 + i] = p[i];
			}
		}

		float GenerateNoize(float x)
		{
			// The 4096 shift keeps t positive for any x above -4096, so the truncating cast picks
			// the same cell as the floor used for u; X + 1 can reach 256, which the doubled table
			// covers.
			float t = x + 4096f;
			int X = (int)t & 255;
			float u = t - (int)Math.Floor(t);

			/* 補間強度 */
			float inter = u * u * (3 - 2 * u);

			// When u is 0, both f0 and the blend weight are 0, so every integer position gives 0.
			float f0 = u * g[p[X]];
			float f1 = (u - 1.0f) * g[p[X + 1]];
			return f0 + inter * (f1 - f0);
		}

		/// <summary>
		/// オクターブごとに周波数を2倍、振幅を半分にして重ねた値です。
		/// </summary>
		public double Turbulence(float x, int octaves)
		{
			double result = 0;
			float amp = 1.0f;
			for (int i = 0; i < octaves; i++) {
				result += amp * GenerateNoize(x);
				amp *= 0.5f;
				x *= 2;
			}
			return result;
		}
	}
}
