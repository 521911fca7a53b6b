/*
 * Rotates an input image about its center and draws it onto a canvas, which is either a white
 * canvas of the same size or a given background image, using a blend mode chosen by name, then
 * saves the canvas as PNG. The name's position in modes is passed straight to
 * ExGraphics.BlendMethod. An unknown mode name, or fewer than two arguments, prints usage and
 * returns 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex._2DUtils;

namespace syreMex.Examples
{
	/// <summary>
	/// ExGraphicsの使用例です。入力画像を中心で回転させ、指定した合成モードで背景に描いてPNGに書き出します。
	/// </summary>
	static class Program
	{
		// ExGraphics.BlendMethodの番号順
		static readonly string[] modes = { "Normal", "Replace", "Add", "Subtract", "Multiply", "Screen", "Overlay", "HardLight", "SoftLight", "VividLight",
			"LinearLight", "PinLight", "ColorDodge", "LinearDodge", "ColorBurn", "LinearBurn", "Darken", "Lighten", "Difference", "Exclusion" };
		
		static int Main(string[] args)
		{
			int mode = args.Length > 3 ? Array.IndexOf(modes, args[3]) : 0;
			if(args.Length < 2 || mode < 0)
			{
				Console.WriteLine("使い方: ExGraphicsExample <入力画像> <出力.png> [角度(度)] [合成モード] [背景画像]");
				Console.WriteLine("合成モード: " + string.Join(", ", modes));
				return 1;
			}
			// float.Parse uses the current culture, so the decimal separator follows the system
			// settings.
			float angle = args.Length > 2 ? float.Parse(args[2]) : 0;
			using(Bitmap image = new Bitmap(args[0]))
			using(Bitmap canvas = args.Length > 4 ? new Bitmap(Image.FromFile(args[4])) : new Bitmap(image.Width, image.Height))
			{
				ExGraphics eg = new ExGraphics(canvas);
				// 背景画像がなければ白地に描く
				if(args.Length <= 4) eg.Clear(Color.White);
				// 入力画像の中心を原点に移し、回転してから背景の中心へ置く(画素は整数座標の点)
				Matrix3D m = new Matrix3D();
				// For a width of 101, the center pixel 50 moves to 0; for a width of 100 the
				// center lies at 49.5, between two pixels. The rotation then turns about that
				// point, and the last translation moves it to the canvas center.
				m.Translate(-(image.Width - 1) / 2f, -(image.Height - 1) / 2f);
				m.Rotate(angle);
				m.Translate((canvas.Width - 1) / 2f, (canvas.Height - 1) / 2f);
				eg.Transform = m;
				eg.BlendMethod = mode;
				eg.DrawImage(image, PointF.Empty);
				eg.Flush();
				canvas.Save(args[1], ImageFormat.Png);
			}
			return 0;
		}
	}
}
