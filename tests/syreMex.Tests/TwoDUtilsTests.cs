/*
 * Checks the 2D helpers against hand-worked numbers: HLS color conversion, Matrix3D composition
 * and inversion, ExGraphics placement, interpolation and blending on a Bitmap, and Bilinear
 * sampling of BGRA bytes. The ExGraphics tests set their options before DrawImage and read the
 * canvas only after Flush.
 */
using System.Drawing;
using System.Linq;
using syreMex._2DUtils;
using Xunit;

namespace syreMex.Tests
{
	public class TwoDUtilsTests
	{
		[Theory]
		[InlineData(255, 0, 0)]
		[InlineData(12, 200, 99)]
		[InlineData(128, 128, 128)]
		[InlineData(250, 240, 10)]
		public void HlsConvertsThereAndBack(int r, int g, int b)
		{
			Color c = Color.FromArgb(r, g, b);
			// ToArgb compares all four channels exactly, so no channel may be off by one after the
			// round trip.
			Assert.Equal(c.ToArgb(), new HLS(c).ToRgb().ToArgb());
		}

		[Fact]
		public void HlsOfPureBlue()
		{
			HLS h = new HLS(Color.Blue);
			// Hue is in degrees here, while lightness and saturation run from 0 to 1.
			Assert.Equal(240f, h.H, 3);
			Assert.Equal(0.5f, h.L, 3);
			Assert.Equal(1f, h.S, 3);
		}

		// 2x1の画像(赤, 青)を(2.5, 1)へ平行移動して6x3の透明なキャンバスに描く
		[Theory]
		[InlineData(false, 2, 0, 0, 0, 0)]
		[InlineData(false, 3, 255, 255, 0, 0)]
		[InlineData(false, 4, 255, 0, 0, 255)]
		[InlineData(true, 2, 127, 255, 0, 0)]
		[InlineData(true, 3, 255, 127, 0, 127)]
		public void ExGraphicsDrawsWhereTransformMaps(bool interpolation, int x, int a, int r, int g, int b)
		{
			using(Bitmap canvas = new Bitmap(6, 3))
			using(Bitmap top = new Bitmap(2, 1))
			{
				top.SetPixel(0, 0, Color.Red);
				top.SetPixel(1, 0, Color.Blue);
				ExGraphics eg = new ExGraphics(canvas);
				Matrix3D m = new Matrix3D();
				m.Translate(2.5f, 1);
				eg.Transform = m;
				eg.Interpolation = interpolation;
				eg.DrawImage(top, PointF.Empty);
				eg.Flush();
				// Without interpolation the red pixel lands on x=3 and x=2 stays empty. With it,
				// x=2 mixes the transparent outside with red, and x=3 mixes red with blue, each at
				// about half.
				Assert.Equal(Color.FromArgb(a, r, g, b).ToArgb(), canvas.GetPixel(x, 1).ToArgb());
				Assert.Equal(0, canvas.GetPixel(x, 0).A);
			}
		}

		// 位置を指定して描いても変換は変わらない: 2 回とも同じ所に描き、Transform は設定した行列を返す
		[Fact]
		public void ExGraphicsKeepsItsTransformAcrossDraws()
		{
			using(Bitmap canvas = new Bitmap(6, 1))
			using(Bitmap top = new Bitmap(1, 1))
			{
				top.SetPixel(0, 0, Color.Red);
				ExGraphics eg = new ExGraphics(canvas);
				Matrix3D m = new Matrix3D();
				m.Translate(1, 0);
				eg.Transform = m;
				eg.Interpolation = false;
				eg.DrawImage(top, new PointF(1, 0));
				eg.DrawImage(top, new PointF(1, 0));
				eg.Flush();
				// Both draws must land on one pixel, so the first draw's offset does not carry
				// into the second.
				Assert.Single(Enumerable.Range(0, 6).Where(x => canvas.GetPixel(x, 0).A > 0));
				Assert.Equal(m.GetPoint(1, 0), eg.Transform.GetPoint(1, 0));
			}
		}

		// 背景(a,r,g,b)に上の画素を合成した結果。背景が透明ならモードによらず上の画素がそのまま入る
		[Theory]
		[InlineData(0, 255, 0, 0, 200, 128, 200, 0, 0, 255, 100, 0, 100)]
		[InlineData(2, 255, 200, 50, 0, 255, 100, 100, 240, 255, 255, 150, 240)]
		[InlineData(2, 255, 100, 50, 0, 128, 100, 100, 100, 255, 150, 100, 50)]
		[InlineData(2, 0, 0, 0, 0, 200, 100, 100, 240, 200, 100, 100, 240)]
		public void ExGraphicsBlendsKnownPixels(int mode, int ba, int br, int bg, int bb, int ta, int tr, int tg, int tb, int ea, int er, int eg, int eb)
		{
			using(Bitmap canvas = new Bitmap(1, 1))
			using(Bitmap top = new Bitmap(1, 1))
			{
				top.SetPixel(0, 0, Color.FromArgb(ta, tr, tg, tb));
				ExGraphics g = new ExGraphics(canvas);
				g.Clear(Color.FromArgb(ba, br, bg, bb));
				g.BlendMethod = mode;
				g.DrawImage(top, PointF.Empty);
				g.Flush();
				// Mode 2 adds top to background and clamps, so red 200+100 gives 255. With top
				// alpha 128 it adds about half instead: red is 100+50 = 150.
				Assert.Equal(Color.FromArgb(ea, er, eg, eb).ToArgb(), canvas.GetPixel(0, 0).ToArgb());
			}
		}

		[Fact]
		public void Matrix3DComposesInCallOrderAndInverts()
		{
			Matrix3D m = new Matrix3D();
			m.Rotate(90);
			// Rotate runs first: (1,0) turns to (0,1), then the translation moves it to (10,1).
			m.Translate(10, 0);
			PointF p = m.GetPoint(1, 0);
			Assert.Equal(10f, p.X, 4);
			Assert.Equal(1f, p.Y, 4);

			Matrix3D parent = new Matrix3D();
			parent.Rotate(-75);
			parent.Translate(3, -7);
			m.Multiply(parent);
			Matrix3D inv = m.Clone();
			// m is still used after this, so the round trip relies on Invert changing only the
			// clone.
			inv.Invert();
			PointF q = m.GetPoint(12.5f, -4);
			PointF back = inv.GetPoint(q.X, q.Y);
			Assert.Equal(12.5f, back.X, 3);
			Assert.Equal(-4f, back.Y, 3);
		}

		[Fact]
		public void BilinearWeightsByAlphaAndTreatsOutsideAsTransparent()
		{
			// B,G,R,Aの順: 不透明な青と透明な赤
			byte[] bgra = { 255, 0, 0, 255, 0, 0, 255, 0 };
			// At x=0.5 colors are weighted by alpha, so the transparent red adds no red and only
			// halves alpha to 128. At (5,3), outside the 2x1 image, every byte is zero.
			Assert.Equal(new byte[] { 255, 0, 0, 128 }, InterpolationMethods.Bilinear(bgra, new PointF(0.5f, 0), 2, 1));
			Assert.Equal(new byte[] { 0, 0, 0, 0 }, InterpolationMethods.Bilinear(bgra, new PointF(5, 3), 2, 1));
		}
	}
}
