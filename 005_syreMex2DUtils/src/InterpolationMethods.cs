/*
 * Samples a B,G,R,A byte image at a fractional coordinate, using bilinear interpolation weighted
 * by alpha.
 */
using System;
using System.Drawing;

namespace syreMex._2DUtils
{
	/// <summary>
	/// 画素の補間方法です。
	/// </summary>
	public static class InterpolationMethods
	{
		/// <summary>
		/// B,G,R,Aの順に並んだ画像から、座標pの色をアルファで重み付けした双線形補間で求めます。
		/// 画像の外側は透明として扱います。
		/// </summary>
		/// <returns>B,G,R,Aの4要素</returns>
		public static byte[] Bilinear(byte[] bgra, PointF p, int width, int height)
		{
			int c = (int)Math.Floor(p.X);
			int r = (int)Math.Floor(p.Y);
			float u = p.X - c;
			float v = p.Y - r;
			float[] sum = new float[4];
			for(int k = 0; k < 4; k++)
			{
				// Bit 0 of k selects the right neighbor and bit 1 the lower one, so k = 0..3
				// visits the four surrounding pixels.
				int x = c + (k & 1);
				int y = r + (k >> 1);
				if(x < 0 || x >= width || y < 0 || y >= height) continue;
				int i = (y * width + x) * 4;
				// Each weight is the bilinear area multiplied by the pixel's alpha, so transparent
				// pixels add no color.
				float w = ((k & 1) == 0 ? 1 - u : u) * ((k >> 1) == 0 ? 1 - v : v) * bgra[i + 3];
				sum[0] += w * bgra[i];
				sum[1] += w * bgra[i + 1];
				sum[2] += w * bgra[i + 2];
				sum[3] += w;
			}
			byte[] ret = new byte[4];
			if(sum[3] > 0)
			{
				// Dividing by the alpha-weighted total removes the weighting from the color.
				// sum[3] is itself the interpolated alpha: half of an alpha-255 pixel with the
				// other half outside gives 127.5, which rounds to 128.
				for(int n = 0; n < 3; n++) ret[n] = (byte)(sum[n] / sum[3] + 0.5f);
				ret[3] = (byte)(sum[3] + 0.5f);
			}
			return ret;
		}
	}
}
