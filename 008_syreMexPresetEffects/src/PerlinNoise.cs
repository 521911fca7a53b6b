/*
 * Seeded 3D gradient noise: the constructor builds a shuffled permutation table and random unit
 * gradients, both stored twice so summed indices need no wrapping; GenerateNoize blends gradient
 * dot products at the eight lattice corners around a point, and Turbulence sums octaves of it.
 */
using System;

namespace syreMex.PresetEffects
{
	class PerlinNoise
	{
		int sd;

		int[] p = new int[514];
		float[] g = new float[(256 + 256 + 2) * 3];

		public PerlinNoise(int seed)
		{
			sd = seed;

			Random r = new Random(seed);
			for (int i = 0; i < 256; i++) {
				p[i] = i;
				int j = i * 3;
				// Each component is drawn from -1 up to just under 1 in steps of 1/256, then
				// divided by the vector's length to give a unit gradient.
				float x = (r.Next(256 * 2) - 256) / (float)256;
				float y = (r.Next(256 * 2) - 256) / (float)256;
				float z = (r.Next(256 * 2) - 256) / (float)256;
				float m = (float)Math.Sqrt(x * x + y * y + z * z);
				g[j] = x / m;
				g[j + 1] = y / m;
				g[j + 2] = z / m;
			}

			for (int i = 256; i > 0; i--) {
				int s = p[i];
				int j = r.Next(256);
				p[i] = p[j];
				p[j] = s;
			}

			// Copies entries 0..257 into 256..513, so sums such as Pa + Y or Y1Z1 + Z1, which
			// reach 510, index within p and g.
			for (int i = 0; i < 256 + 2; i++) {
				p[256 + i] = p[i];
				int j1 = (256 + i) * 3;
				int j2 = i * 3;
				g[j1] = g[j2];
				g[j1 + 1] = g[j2 + 1];
				g[j1 + 2] = g[j2 + 2];
			}
		}

		public int Seed { get { return sd; } }

		float GenerateNoize(float x, float y, float z)
		{
			int X, X1, Y, Y1, Z, Z1;
			int Pa, Pb;
			int Y0Z, Y1Z, Y0Z1, Y1Z1;
			float u, v, w;
			float uq, vq, wq;
			float V1, V2, V3, V4;
			float F1, F2;
			float InterX, InterY, InterZ;
			float gx, gy, gz;
			float t;
			float fx, fy;

			// Adding 4096 keeps t positive for x above -4096, so the int cast floors; x = 1.25
			// gives t = 4097.25, X = 1, X1 = 2, u = 0.25, uq = -0.75.
			t = x + 4096f;
			X = (int)t & 255;
			X1 = X + 1 & 255;
			u = t - (int)Math.Floor(t);

			uq = u - 1.0f;

			t = y + 4096f;
			Y = (int)t & 255;
			Y1 = Y + 1 & 255;
			v = t - (int)Math.Floor(t);

			vq = v - 1.0f;

			t = z + 4096f;
			Z = (int)t & 255;
			Z1 = Z + 1 & 255;
			w = t - (int)Math.Floor(t);

			wq = w - 1.0f;

			Pa = p[X];
			Pb = p[X1];

			// Pa and Pb differ in x, so Y0Z and Y1Z are the x and x+1 hashes on row Y, and Y0Z1
			// and Y1Z1 the same pair on row Y+1.
			Y0Z = p[Pa + Y];
			Y1Z = p[Pb + Y];
			Y0Z1 = p[Pa + Y1];
			Y1Z1 = p[Pb + Y1];

			/* 補間強度 */
			InterX = u * u * (3 - 2 * u);
			InterY = v * v * (3 - 2 * v);
			InterZ = w * w * (3 - 2 * w);

			gx = g[(Y0Z + Z) * 3];
			gy = g[(Y0Z + Z) * 3 + 1];
			gz = g[(Y0Z + Z) * 3 + 2];
			fx = u * gx + v * gy + w * gz;

			gx = g[(Y1Z + Z) * 3];
			gy = g[(Y1Z + Z) * 3 + 1];
			gz = g[(Y1Z + Z) * 3 + 2];
			fy = uq * gx + v * gy + w * gz;

			V1 = fx + InterX * (fy - fx);

			gx = g[(Y0Z1 + Z) * 3];
			gy = g[(Y0Z1 + Z) * 3 + 1];
			gz = g[(Y0Z1 + Z) * 3 + 2];
			fx = u * gx + vq * gy + w * gz;

			gx = g[(Y1Z1 + Z) * 3];
			gy = g[(Y1Z1 + Z) * 3 + 1];
			gz = g[(Y1Z1 + Z) * 3 + 2];
			fy = uq * gx + vq * gy + w * gz;

			V2 = fx + InterX * (fy - fx);

			F1 = V1 + InterY * (V2 - V1);

			gx = g[(Y0Z + Z1) * 3];
			gy = g[(Y0Z + Z1) * 3 + 1];
			gz = g[(Y0Z + Z1) * 3 + 2];
			fx = u * gx + v * gy + wq * gz;

			gx = g[(Y1Z + Z1) * 3];
			gy = g[(Y1Z + Z1) * 3 + 1];
			gz = g[(Y1Z + Z1) * 3 + 2];
			fy = uq * gx + v * gy + wq * gz;

			V3 = fx + InterX * (fy - fx);

			gx = g[(Y0Z1 + Z1) * 3];
			gy = g[(Y0Z1 + Z1) * 3 + 1];
			gz = g[(Y0Z1 + Z1) * 3 + 2];
			fx = u * gx + vq * gy + wq * gz;

			gx = g[(Y1Z1 + Z1) * 3];
			gy = g[(Y1Z1 + Z1) * 3 + 1];
			gz = g[(Y1Z1 + Z1) * 3 + 2];
			fy = uq * gx + vq * gy + wq * gz;

			V4 = fx + InterX * (fy - fx);

			F2 = V3 + InterY * (V4 - V3);

			return F1 + InterZ * (F2 - F1);
		}

		public float Turbulence(float x, float y, float z, int oct, float ampg)
		{
			float px = x, py = y, pz = z;
			float p = 1.0f;
			float result = 0.0f;

			// Each octave doubles the frequency and multiplies the weight by ampg: oct 3 with ampg
			// 0.5 weights 1, 0.5 and 0.25, and oct 0 or less returns 0.
			for (int i = 0; i < oct; i++) {
				float vn = GenerateNoize(px, py, pz);

				result += p * vn;

				p *= ampg;
				px *= 2;
				py *= 2;
				pz *= 2;
			}

			return result;
		}
	}
}
