/*
 * プラグインと編集コントロールの共通処理です。キーの状態、キーフレーム間の補間 (リニア、CatmullRom、
 * スプライン)、画像の作成を行います。補間は double で計算し、int の値は四捨五入します。
 * Point と Size は成分ごとに補間します。
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace syreMex.Plugin.Utils {
	public static class PluginUtils {
		/// <summary>Ctrl キーが押されているかどうか</summary>
		public static bool DownCtrl() {
			// Control.ModifierKeys reads the keyboard at the moment of the call, not at the time
			// of the event being handled.
			return (Control.ModifierKeys & Keys.Control) == Keys.Control;
		}

		/// <summary>Shift キーが押されているかどうか</summary>
		public static bool DownShift() {
			return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
		}

		private static int Round(double value) {
			// Halves round away from zero: 2.5 gives 3 and -2.5 gives -3, where Math.Round's
			// default would give 2 and -2.
			return (int)Math.Round(value, MidpointRounding.AwayFromZero);
		}

		#region CalcParameter
		/// <summary>フレーム f1 の値 v1 とフレーム f2 の値 v2 の間を直線で補間し、フレーム index の値を返します</summary>
		public static double CalcParameter(int f1, double v1, int f2, double v2, int index) {
			// Example: f1 0, v1 10, f2 4, v2 20 and index 1 give 12.5. An index outside f1..f2
			// extrapolates along the same line. Equal frames divide by zero, which in double gives
			// infinity or NaN rather than an exception.
			return v1 + (v2 - v1) * (index - f1) / (f2 - f1);
		}
		public static int CalcParameter(int f1, int v1, int f2, int v2, int index) {
			// The int form computes in double and rounds once, so the example above returns 13.
			return Round(CalcParameter(f1, (double)v1, f2, (double)v2, index));
		}
		public static Point CalcParameter(int f1, Point v1, int f2, Point v2, int index) {
			// Each component is rounded on its own.
			return new Point(CalcParameter(f1, v1.X, f2, v2.X, index), CalcParameter(f1, v1.Y, f2, v2.Y, index));
		}
		public static PointF CalcParameter(int f1, PointF v1, int f2, PointF v2, int index) {
			return new PointF((float)CalcParameter(f1, v1.X, f2, v2.X, index), (float)CalcParameter(f1, v1.Y, f2, v2.Y, index));
		}
		public static Size CalcParameter(int f1, Size v1, int f2, Size v2, int index) {
			// Size converts to Point as Width to X and Height to Y, and back again, so each side
			// is rounded separately.
			return (Size)CalcParameter(f1, (Point)v1, f2, (Point)v2, index);
		}
		public static SizeF CalcParameter(int f1, SizeF v1, int f2, SizeF v2, int index) {
			return new SizeF(CalcParameter(f1, v1.ToPointF(), f2, v2.ToPointF(), index));
		}
		#endregion

		#region CatmullRom
		/// <summary>
		/// p1 (フレーム f1) から p2 (フレーム f2) までを CatmullRom 曲線で補間します。p0 は前のキーフレーム、
		/// p3 は次の次のキーフレームの値です (端では p1、p2 を渡します)。
		/// </summary>
		public static double CatmullRom(double p0, double p1, double p2, double p3, int f1, int f2, int index) {
			// t runs from 0 at f1 to 1 at f2, and the curve gives p1 at t 0 and p2 at t 1. With p0
			// = p1 = 0 and p2 = p3 = 10 at t 0.5, the sum is 0.5 × (5 + 7.5 - 2.5) = 5.
			double t = (double)(index - f1) / (f2 - f1);
			return 0.5 * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);
		}
		public static int CatmullRom(int p0, int p1, int p2, int p3, int f1, int f2, int index) {
			// Casting p0 to double sends all the arguments to the double overload, and the result
			// is rounded once.
			return Round(CatmullRom((double)p0, p1, p2, p3, f1, f2, index));
		}
		public static Point CatmullRom(Point p0, Point p1, Point p2, Point p3, int f1, int f2, int index) {
			return new Point(CatmullRom(p0.X, p1.X, p2.X, p3.X, f1, f2, index), CatmullRom(p0.Y, p1.Y, p2.Y, p3.Y, f1, f2, index));
		}
		public static PointF CatmullRom(PointF p0, PointF p1, PointF p2, PointF p3, int f1, int f2, int index) {
			return new PointF((float)CatmullRom(p0.X, p1.X, p2.X, p3.X, f1, f2, index), (float)CatmullRom(p0.Y, p1.Y, p2.Y, p3.Y, f1, f2, index));
		}
		public static Size CatmullRom(Size p0, Size p1, Size p2, Size p3, int f1, int f2, int index) {
			return (Size)CatmullRom((Point)p0, (Point)p1, (Point)p2, (Point)p3, f1, f2, index);
		}
		public static SizeF CatmullRom(SizeF p0, SizeF p1, SizeF p2, SizeF p3, int f1, int f2, int index) {
			return new SizeF(CatmullRom(p0.ToPointF(), p1.ToPointF(), p2.ToPointF(), p3.ToPointF(), f1, f2, index));
		}
		#endregion

		#region Spline
		/// <summary>
		/// frames[0..maxIndex] と values[0..maxIndex] のすべての点を通る 3 次スプライン (両端の 2 次微分 0) の
		/// フレーム index の値を返します。範囲外では端の値を返します。
		/// </summary>
		public static double Spline(int maxIndex, int[] frames, double[] values, int index) {
			// Indexes at or beyond the ends return the end values. This also covers maxIndex 0,
			// where both checks return values[0]. Only the first maxIndex + 1 entries are read,
			// and frames must rise strictly, since their gaps are used as divisors.
			if (index <= frames[0]) {
				return values[0];
			}
			if (index >= frames[maxIndex]) {
				return values[maxIndex];
			}
			// 各点の 2 次微分 m を三重対角方程式から求めます (m[0] = m[maxIndex] = 0)
			double[] diag = new double[maxIndex + 1];
			double[] rhs = new double[maxIndex + 1];
			double[] m = new double[maxIndex + 1];
			// This is the forward pass of the tridiagonal solve. The diagonal is 2(h0 + h1) and
			// the off-diagonals are the frame gaps. From the second row on, the row above is
			// eliminated; row 1 needs no elimination because m[0] is fixed at 0.
			for (int i = 1; i < maxIndex; i++) {
				double h0 = frames[i] - frames[i - 1], h1 = frames[i + 1] - frames[i];
				diag[i] = 2 * (h0 + h1);
				rhs[i] = 6 * ((values[i + 1] - values[i]) / h1 - (values[i] - values[i - 1]) / h0);
				if (i > 1) {
					double w = h0 / diag[i - 1];
					diag[i] -= w * h0;
					rhs[i] -= w * rhs[i - 1];
				}
			}
			// This is the back substitution. m[maxIndex] keeps its initial 0, so the first step
			// uses only the right side.
			for (int i = maxIndex - 1; i > 0; i--) {
				m[i] = (rhs[i] - (frames[i + 1] - frames[i]) * m[i + 1]) / diag[i];
			}
			int k = 0;
			// The loop finds the segment with frames[k] < index <= frames[k + 1]. It stops before
			// the end because index is below frames[maxIndex].
			while (frames[k + 1] < index) {
				k++;
			}
			double h = frames[k + 1] - frames[k];
			// h is a double, so a and b are fractions that add up to 1.
			double a = (frames[k + 1] - index) / h, b = (index - frames[k]) / h;
			// With only two points, every m is 0 and the result is a straight line: frames {0,
			// 10}, values {0, 100} and index 3 give 30.
			return a * values[k] + b * values[k + 1] + ((a * a * a - a) * m[k] + (b * b * b - b) * m[k + 1]) * h * h / 6;
		}
		public static int Spline(int maxIndex, int[] frames, int[] values, int index) {
			return Round(Spline(maxIndex, frames, Array.ConvertAll(values, v => (double)v), index));
		}
		public static Point Spline(int maxIndex, int[] frames, Point[] values, int index) {
			// Each component runs the whole solve again and is rounded on its own.
			return new Point(Spline(maxIndex, frames, Array.ConvertAll(values, v => v.X), index), Spline(maxIndex, frames, Array.ConvertAll(values, v => v.Y), index));
		}
		public static PointF Spline(int maxIndex, int[] frames, PointF[] values, int index) {
			return new PointF((float)Spline(maxIndex, frames, Array.ConvertAll(values, v => (double)v.X), index), (float)Spline(maxIndex, frames, Array.ConvertAll(values, v => (double)v.Y), index));
		}
		public static Size Spline(int maxIndex, int[] frames, Size[] values, int index) {
			return (Size)Spline(maxIndex, frames, Array.ConvertAll(values, v => (Point)v), index);
		}
		public static SizeF Spline(int maxIndex, int[] frames, SizeF[] values, int index) {
			return new SizeF(Spline(maxIndex, frames, Array.ConvertAll(values, v => v.ToPointF()), index));
		}
		#endregion

		/// <summary>指定した大きさの透明な画像を作ります</summary>
		public static Bitmap NullImage(Size size) {
			return new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// 画像を Format32bppArgb の新しい画像に写します。半透明の画素も値を変えないよう、描画ではなく
		/// LockBits で変換して写します (Mono の Bitmap.Clone(rect, format) は元の形式のまま返します)
		/// </summary>
		public static Bitmap ConvertBitmap(Bitmap image) {
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
			// Locking the source as Format32bppArgb has GDI+ convert its pixels into that format
			// in the locked buffer.
			BitmapData from = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData to = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// Both bitmaps have the same width and 4-byte pixels, so one buffer of Stride × Height
			// bytes fits both.
			byte[] buf = new byte[from.Stride * from.Height];
			System.Runtime.InteropServices.Marshal.Copy(from.Scan0, buf, 0, buf.Length);
			System.Runtime.InteropServices.Marshal.Copy(buf, 0, to.Scan0, buf.Length);
			// The source is only unlocked, not disposed, so the caller still owns it.
			image.UnlockBits(from);
			result.UnlockBits(to);
			return result;
		}
	}
}
