/*
 * Keeps a 32-bit ARGB copy of a target bitmap in a byte array and draws other bitmaps into that
 * copy, then writes the result back. The constructor takes a snapshot of the target's pixels.
 * Transform stores the inverse of the given matrix, so each destination pixel can be mapped back
 * to a source coordinate. DrawImage and DrawImageMT share the same per-pixel logic: an exact copy,
 * a nearest-neighbour sample or an alpha-weighted bilinear sample, mixed in with a selectable
 * blend function. The MT version spreads destination rows over Parallel.For. Nothing reaches the
 * bitmap until Flush copies the buffer back, and Clear overwrites the buffer without blending.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin;
using syreMex.Plugin.Threading;

namespace syreMex._2DUtils
{
	/// <summary>
	/// Receives the destination buffer, the source pixel's red, green and blue values, its alpha,
	/// and the byte offset l of the destination pixel in that buffer.
	/// </summary>
	public delegate void BlendMethod(byte[] back, byte tr, byte tg, byte tb, byte ta, int l);
	public class ExGraphics
	{
		/// <summary>
		/// Last value given to the BlendMethod property, returned as is even when that number
		/// selected no function.
		/// </summary>
		int methodNum;
		/// <summary>
		/// Working copy of the target's pixels, four bytes per pixel in the blue, green, red, alpha
		/// memory order of Format32bppArgb; all drawing goes here.
		/// </summary>
		byte[] data;
		/// <summary>
		/// Holds the inverse of the matrix set through Transform, mapping destination pixels to
		/// source coordinates.
		/// </summary>
		Matrix3D m;
		Bitmap img;
		BlendMethod blendMethod;
		/// <summary>
		/// Target size captured at construction; the drawing loops cover exactly this area.
		/// </summary>
		Size s = new Size();
		/// <summary>
		/// When false, sampling takes the single pixel under the floored source coordinate.
		/// </summary>
		bool interpolation = true;
		
		/// <summary>
		/// Takes a snapshot of the target image into data and starts with Normal blending and a new
		/// Matrix3D; drawing does not show in the bitmap until Flush.
		/// </summary>
		public ExGraphics(Bitmap image)
		{
			s = image.Size;
			img = image;
			data = new byte[s.Width * s.Height * 4];
			BitmapData bd = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// A row of 32bpp pixels is width*4 bytes, so one copy of width*height*4 bytes takes
			// the whole image.
			Marshal.Copy(bd.Scan0, data, 0, data.Length);
			image.UnlockBits(bd);
			this.blendMethod = new BlendMethod(Blend.Normal);
			this.m = new Matrix3D();
		}
		
		/// <summary>
		/// The setter stores the inverse so drawing can map each destination pixel back into the
		/// source; the getter inverts a clone again to return the matrix in its given form.
		/// </summary>
		public Matrix3D Transform
		{
			get { Matrix3D t = m.Clone(); t.Invert(); return t; }
			set
			{
				m = value.Clone();
				m.Invert();
			}
		}
		
		public bool Interpolation
		{
			get { return interpolation; }
			set { interpolation = value; }
		}
		
		/// <summary>
		/// Selects the blend function by number, 0 for Normal through 19 for Exclusion; any other
		/// number is stored but keeps the previously chosen function.
		/// </summary>
		public int BlendMethod
		{
			get { return methodNum; }
			set
			{
				methodNum = value;
				switch(value)
				{
					default: break;
					case 0: blendMethod = new BlendMethod(Blend.Normal); break;
					case 1: blendMethod = new BlendMethod(Blend.Replace); break;
					case 2: blendMethod = new BlendMethod(Blend.Add); break;
					case 3: blendMethod = new BlendMethod(Blend.Subtract); break;
					case 4: blendMethod = new BlendMethod(Blend.Multiply); break;
					case 5: blendMethod = new BlendMethod(Blend.Screen); break;
					case 6: blendMethod = new BlendMethod(Blend.Overlay); break;
					case 7: blendMethod = new BlendMethod(Blend.HardLight); break;
					case 8: blendMethod = new BlendMethod(Blend.SoftLight); break;
					case 9: blendMethod = new BlendMethod(Blend.VividLight); break;
					case 10: blendMethod = new BlendMethod(Blend.LinearLight); break;
					case 11: blendMethod = new BlendMethod(Blend.PinLight); break;
					case 12: blendMethod = new BlendMethod(Blend.ColorDodge); break;
					case 13: blendMethod = new BlendMethod(Blend.LinearDodge); break;
					case 14: blendMethod = new BlendMethod(Blend.ColorBurn); break;
					case 15: blendMethod = new BlendMethod(Blend.LinearBurn); break;
					case 16: blendMethod = new BlendMethod(Blend.Darken); break;
					case 17: blendMethod = new BlendMethod(Blend.Lighten); break;
					case 18: blendMethod = new BlendMethod(Blend.Difference); break;
					case 19: blendMethod = new BlendMethod(Blend.Exclusion); break;
				}
			}
		}
		
		/// <summary>
		/// Draws image into the buffer at point, through the current transform. For every
		/// destination pixel it asks the shifted inverse matrix for a source coordinate and samples
		/// there. Transparent samples are skipped, and a destination pixel with alpha 0 is
		/// overwritten by Blend.Replace rather than mixed by the chosen function.
		/// </summary>
		public void DrawImage(Bitmap image, PointF point)
		{
			Matrix3D m = this.m.Clone();
			// Shifts the inverse mapping by the negated point, which moves where the image lands
			// in the target.
			m.Translate(-point.X, -point.Y);
			int width = image.Width;
			int height = image.Height;
			BitmapData bd = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Source pixels are copied into a plain array, and the image is unlocked before the
			// loops read it.
			byte[] src = new byte[image.Width * image.Height * 4];
			Marshal.Copy(bd.Scan0, src, 0, src.Length);
			image.UnlockBits(bd);
			for(int y = 0; y < s.Height; y++)
			{
				for(int x = 0; x < s.Width; x++)
				{
					PointF p = m.GetPoint(x, y);
					int j = (y * s.Width + x) * 4;
					// Exact float comparison: only a coordinate that maps onto itself takes the
					// direct-copy branch below; anything off even by a fraction goes through
					// sampling.
					if(p.X != x || p.Y != y)
					{
						int c = (int)Math.Floor(p.X);
						int r = (int)Math.Floor(p.Y);
						// Byte index of the floored coordinate; it is negative when c or r is -1
						// and is only read after the bounds checks below adjust it.
						int i = (r * width + c) * 4;
						if(interpolation)
						{
							// c and r down to -1 are accepted because the 2x2 neighbourhood
							// (c..c+1, r..r+1) still overlaps the image; for example p = (-0.3,
							// 2.5) gives c = -1 and samples only column 0.
							if(c > -2 && c < width && r > -2 && r < height)
							{
								float u = p.X - c;
								float v = p.Y - r;
								// Four neighbours: n at (c, r), r-prefixed at (c+1, r), b-prefixed
								// at (c, r+1), a-prefixed at (c+1, r+1). A neighbour outside the
								// image keeps alpha 0 and white channels, so it adds nothing to
								// the weighted sums.
								byte na = 0;
								byte nb = 255;
								byte ng = 255;
								byte nr = 255;
								byte ra = 0;
								byte rb = 255;
								byte rg = 255;
								byte rr = 255;
								byte ba = 0;
								byte bb = 255;
								byte bg = 255;
								byte br = 255;
								byte aa = 0;
								byte ab = 255;
								byte ag = 255;
								byte ar = 255;
								
								if(c > -1)
								{
									// Both columns are inside: the top row is read when r >= 0 and
									// the bottom row when r+1 < height; with r = -1 only row 0 is
									// read, as the bottom pair.
									if(c < width - 1)
									{
										if(r > -1)
										{
											na = src[i + 3];
											nb = src[i + 2];
											ng = src[i + 1];
											nr = src[i];
											i+=4;
											ra = src[i + 3];
											rb = src[i + 2];
											rg = src[i + 1];
											rr = src[i];
											if(r < height - 1)
											{
												i+=width*4;
												aa = src[i + 3];
												ab = src[i + 2];
												ag = src[i + 1];
												ar = src[i];
												// Step back one pixel from (c+1, r+1) to (c, r+1).
												i-=4;
												ba = src[i + 3];
												bb = src[i + 2];
												bg = src[i + 1];
												br = src[i];
											}
										}
										else
										{
											// r is -1 here, so adding one row lands on row 0.
											i+=width*4;
											ba = src[i + 3];
											bb = src[i + 2];
											bg = src[i + 1];
											br = src[i];
											i+=4;
											aa = src[i + 3];
											ab = src[i + 2];
											ag = src[i + 1];
											ar = src[i];
										}
									}
									else if(r > -1)
									{
										// c is the last column, so only the left neighbours (c, r)
										// and, below it, (c, r+1) can exist.
										na = src[i + 3];
										nb = src[i + 2];
										ng = src[i + 1];
										nr = src[i];
										if(r < height - 1)
										{
											i+=width*4;
											ba = src[i + 3];
											bb = src[i + 2];
											bg = src[i + 1];
											br = src[i];
										}
									}
									else
									{
										// c is the last column and r is -1: only (c, 0) lies
										// inside.
										i+=width*4;
										ba = src[i + 3];
										bb = src[i + 2];
										bg = src[i + 1];
										br = src[i];
									}
								}
								else
								{
									// c is -1, so only column 0 holds data; moving four bytes
									// right reaches it and fills the right-hand neighbours.
									i+=4;
									if(r > -1)
									{
										ra = src[i + 3];
										rb = src[i + 2];
										rg = src[i + 1];
										rr = src[i];
										if(r < height - 1)
										{
											i+=width*4;
											aa = src[i + 3];
											ab = src[i + 2];
											ag = src[i + 1];
											ar = src[i];
										}
									}
									else
									{
										// With c and r both -1, this lands exactly on byte 0, the
										// top-left pixel.
										i+=width*4;
										aa = src[i + 3];
										ab = src[i + 2];
										ag = src[i + 1];
										ar = src[i];
									}
								}
								float a = 1.0f - u;
								float b = 1.0f - v;
								// Bilinear blend of the four alphas, in 0..255, used as the drawn
								// alpha.
								float w = a * (b * na + v * ba) + u * (b * ra + v * aa);
								// w is 0 only when every contributing neighbour is transparent;
								// then nothing is written and the division is avoided.
								if(w > 0f)
								{
									// Colours are weighted by position and alpha, then divided by
									// w, so transparent neighbours don't pull the colour towards
									// their white defaults. Example: u = 0.5, v = 0, n red 200
									// with alpha 255, right neighbour alpha 0: w = 127.5 and tr =
									// 0.5*200*255/127.5 = 200, drawn with alpha 127.
									byte tr = (byte)((a * (b * nb * na + v * bb * ba) + u * (b * rb * ra + v * ab * aa)) / w);
									byte tg = (byte)((a * (b * ng * na + v * bg * ba) + u * (b * rg * ra + v * ag * aa)) / w);
									byte tb = (byte)((a * (b * nr * na + v * br * ba) + u * (b * rr * ra + v * ar * aa)) / w);
									// An empty destination pixel takes the sample as is; otherwise
									// the selected blend function mixes it in.
									if(data[j + 3] != 0)
									{
										blendMethod.Invoke(data, tr, tg, tb, (byte)w, j);
									}
									else
									{
										Blend.Replace(data, tr, tg, tb, (byte)w, j);
									}
								}
							}
						}
						else if(c > -1 && c < width && r > -1 && r < height)
						{
							// Nearest-neighbour path: the floored coordinate must lie inside the
							// image, and a fully transparent source pixel leaves the destination
							// untouched.
							byte ta = src[i + 3];
							if(ta > 0)
							{
								if(data[j + 3] != 0)
								{
									// Arguments go as red, green, blue, taken from the B, G, R, A
									// byte order of src.
									blendMethod.Invoke(data, src[i + 2], src[i + 1], src[i], ta, j);
								}
								else
								{
									Blend.Replace(data, src[i + 2], src[i + 1], src[i], ta, j);
								}
							}
						}
					}
					else if(x < width && y < height)
					{
						// The coordinate maps onto itself and is therefore whole; the index uses
						// the source width because src rows are width pixels long, and x < width
						// and y < height keep it in range.
						int i = (int)(p.X + p.Y * width) * 4;
						byte ta = src[i + 3];
						if(ta > 0)
						{
							if(data[j + 3] != 0)
							{
								blendMethod.Invoke(data, src[i + 2], src[i + 1], src[i], ta, j);
							}
							else
							{
								Blend.Replace(data, src[i + 2], src[i + 1], src[i], ta, j);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Same sampling and blending as DrawImage, but each destination row is handed to
		/// Parallel.For as a separate iteration. Each iteration derives j only from its own y, so
		/// rows index separate parts of data, while src is only read.
		/// </summary>
		public void DrawImageMT(Bitmap image, PointF point)
		{
			Matrix3D m = this.m.Clone();
			m.Translate(-point.X, -point.Y);
			int width = image.Width;
			int height = image.Height;
			BitmapData bd = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			byte[] src = new byte[width * height * 4];
			Marshal.Copy(bd.Scan0, src, 0, src.Length);
			image.UnlockBits(bd);
			
			Parallel.For(0, s.Height, delegate (int y)
			             {
			             	for(int x = 0; x < s.Width; x++)
			             	{
			             		PointF p = m.GetPoint(x, y);
			             		int j = (y * s.Width + x) * 4;
			             		if(p.X != x || p.Y != y)
			             		{
			             			int c = (int)Math.Floor(p.X);
			             			int r = (int)Math.Floor(p.Y);
			             			int i = (r * width + c) * 4;
			             			if(interpolation)
			             			{
			             				// Neighbour selection, default values and weighting match
			             				// DrawImage step for step.
			             				if(c > -2 && c < width && r > -2 && r < height)
			             				{
			             					float u = p.X - c;
			             					float v = p.Y - r;
			             					byte na = 0;
			             					byte nb = 255;
			             					byte ng = 255;
			             					byte nr = 255;
			             					byte ra = 0;
			             					byte rb = 255;
			             					byte rg = 255;
			             					byte rr = 255;
			             					byte ba = 0;
			             					byte bb = 255;
			             					byte bg = 255;
			             					byte br = 255;
			             					byte aa = 0;
			             					byte ab = 255;
			             					byte ag = 255;
			             					byte ar = 255;
			             					
			             					if(c > -1)
			             					{
			             						if(c < width - 1)
			             						{
			             							if(r > -1)
			             							{
			             								na = src[i + 3];
			             								nb = src[i + 2];
			             								ng = src[i + 1];
			             								nr = src[i];
			             								i+=4;
			             								ra = src[i + 3];
			             								rb = src[i + 2];
			             								rg = src[i + 1];
			             								rr = src[i];
			             								if(r < height - 1)
			             								{
			             									i+=width*4;
			             									aa = src[i + 3];
			             									ab = src[i + 2];
			             									ag = src[i + 1];
			             									ar = src[i];
			             									i-=4;
			             									ba = src[i + 3];
			             									bb = src[i + 2];
			             									bg = src[i + 1];
			             									br = src[i];
			             								}
			             							}
			             							else
			             							{
			             								i+=width*4;
			             								ba = src[i + 3];
			             								bb = src[i + 2];
			             								bg = src[i + 1];
			             								br = src[i];
			             								i+=4;
			             								aa = src[i + 3];
			             								ab = src[i + 2];
			             								ag = src[i + 1];
			             								ar = src[i];
			             							}
			             						}
			             						else if(r > -1)
			             						{
			             							na = src[i + 3];
			             							nb = src[i + 2];
			             							ng = src[i + 1];
			             							nr = src[i];
			             							if(r < height - 1)
			             							{
			             								i+=width*4;
			             								ba = src[i + 3];
			             								bb = src[i + 2];
			             								bg = src[i + 1];
			             								br = src[i];
			             							}
			             						}
			             						else
			             						{
			             							i+=width*4;
			             							ba = src[i + 3];
			             							bb = src[i + 2];
			             							bg = src[i + 1];
			             							br = src[i];
			             						}
			             					}
			             					else
			             					{
			             						i+=4;
			             						if(r > -1)
			             						{
			             							ra = src[i + 3];
			             							rb = src[i + 2];
			             							rg = src[i + 1];
			             							rr = src[i];
			             							if(r < height - 1)
			             							{
			             								i+=width*4;
			             								aa = src[i + 3];
			             								ab = src[i + 2];
			             								ag = src[i + 1];
			             								ar = src[i];
			             							}
			             						}
			             						else
			             						{
			             							i+=width*4;
			             							aa = src[i + 3];
			             							ab = src[i + 2];
			             							ag = src[i + 1];
			             							ar = src[i];
			             						}
			             					}
			             					float a = 1.0f - u;
			             					float b = 1.0f - v;
			             					float w = a * (b * na + v * ba) + u * (b * ra + v * aa);
			             					if(w > 0f)
			             					{
			             						byte tr = (byte)((a * (b * nb * na + v * bb * ba) + u * (b * rb * ra + v * ab * aa)) / w);
			             						byte tg = (byte)((a * (b * ng * na + v * bg * ba) + u * (b * rg * ra + v * ag * aa)) / w);
			             						byte tb = (byte)((a * (b * nr * na + v * br * ba) + u * (b * rr * ra + v * ar * aa)) / w);
			             						if(data[j + 3] != 0)
			             						{
			             							blendMethod.Invoke(data, tr, tg, tb, (byte)w, j);
			             						}
			             						else
			             						{
			             							Blend.Replace(data, tr, tg, tb, (byte)w, j);
			             						}
			             					}
			             				}
			             			}
			             			else if(c > -1 && c < width && r > -1 && r < height)
			             			{
			             				byte ta = src[i + 3];
			             				if(ta > 0)
			             				{
			             					if(data[j + 3] != 0)
			             					{
			             						blendMethod.Invoke(data, src[i + 2], src[i + 1], src[i], ta, j);
			             					}
			             					else
			             					{
			             						Blend.Replace(data, src[i + 2], src[i + 1], src[i], ta, j);
			             					}
			             				}
			             			}
			             		}
			             		else if(x < width && y < height)
			             		{
			             			int i = (int)(p.X + p.Y * width) * 4;
			             			byte ta = src[i + 3];
			             			if(ta > 0)
			             			{
			             				if(data[j + 3] != 0)
			             				{
			             					blendMethod.Invoke(data, src[i + 2], src[i + 1], src[i], ta, j);
			             				}
			             				else
			             				{
			             					Blend.Replace(data, src[i + 2], src[i + 1], src[i], ta, j);
			             				}
			             			}
			             		}
			             	}
			             });
		}
		
		/// <summary>
		/// Copies the whole buffer back into the target bitmap; until this runs, drawing and Clear
		/// change only data.
		/// </summary>
		public void Flush()
		{
			BitmapData bd = img.LockBits(new Rectangle(new Point(), img.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(data, 0, bd.Scan0, data.Length);
			img.UnlockBits(bd);
		}
		
		/// <summary>
		/// Fills every pixel of the buffer with color, written as blue, green, red, alpha bytes,
		/// with no blending; the bitmap itself changes only on Flush.
		/// </summary>
		public void Clear(Color color)
		{
			int l = data.Length;
			byte a = color.A;
			byte r = color.R;
			byte g = color.G;
			byte b = color.B;
			for(int i = 0; i < l; i+= 4)
			{
				data[i] = b;
				data[i + 1] = g;
				data[i + 2] = r;
				data[i + 3] = a;
			}
		}
	}
}
