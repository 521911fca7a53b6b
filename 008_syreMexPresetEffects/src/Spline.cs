/*
 * Natural cubic spline through points given in ascending X. The constructor solves the tridiagonal
 * system for the second derivative z at each inner point by forward elimination (mu, w) and back
 * substitution, and leaves z[0] and z[n] at 0. Interpolation then picks an interval and evaluates
 * the cubic from z, x and y. The caller's x and y arrays are stored, not copied, so changing them
 * later changes the curve.
 */
namespace syreMex.PresetEffects
{
    /// <summary>
    /// 点列を通る3次スプライン(両端の2階微分は0)です。トーンカーブで使います。
    /// </summary>
    internal class Spline
    {
        private int n;
        private float[] x, y;
        private double[] z;

        /// <param name="n">区間の数(点の数 - 1)</param>
        /// <param name="x">入力の昇順に並んだ点のX</param>
        /// <param name="y">点のY</param>
        public Spline(int n, float[] x, float[] y)
        {
            this.n = n;
            this.x = x;
            this.y = y;
            z = new double[n + 1];

            // 各点の2階微分を三重対角の連立方程式で求める
            double[] mu = new double[n + 1];
            double[] w = new double[n + 1];
            // mu[0] and w[0] stay 0, which is the zero second derivative at the first point. X
            // values must strictly increase, since h0 and h1 are divisors. Example for (0,0),
            // (1,1), (2,0): h0 = h1 = 1, alpha = -12, l = 4, so w[1] = -3 and z[1] = -3.
            for (int i = 1; i < n; i++)
            {
                double h0 = x[i] - x[i - 1];
                double h1 = x[i + 1] - x[i];
                double alpha = 6 * ((y[i + 1] - y[i]) / h1 - (y[i] - y[i - 1]) / h0);
                double l = 2 * (h0 + h1) - h0 * mu[i - 1];
                mu[i] = h1 / l;
                w[i] = (alpha - h0 * w[i - 1]) / l;
            }
            for (int i = n - 1; i > 0; i--)
            {
                z[i] = w[i] - mu[i] * z[i + 1];
            }
        }

        /// <summary>
        /// 曲線上の値を返します。範囲外は端の区間を延長します。
        /// </summary>
        public float Interpolation(float t)
        {
            int i = 0;
            while (i < n - 1 && t > x[i + 1]) i++;

            double h = x[i + 1] - x[i];
            double a = x[i + 1] - t;
            double b = t - x[i];
            return (float)((z[i] * a * a * a + z[i + 1] * b * b * b) / (6 * h)
                + (y[i] / h - z[i] * h / 6) * a + (y[i + 1] / h - z[i + 1] * h / 6) * b);
        }
    }
}
