/*
 * Keeps a transform that Translate, Scale and Rotate extend through Append. Transform applies the
 * transform to a Vertex, and GetMatrix copies it out in column-major order.
 */
using System;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 4x4 の変換行列。作成時は単位行列で、Translate / Rotate / Scale はそれまでの変換の後に適用される変換を追加します。
    /// </summary>
    public class Matrix4D
    {
        // m[行, 列]。点は列ベクトルとして左から掛けます。
        double[,] m = new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

        /// <summary>
        /// 平行移動を追加します
        /// </summary>
        public void Translate(double x, double y, double z)
        {
            // The translation sits in the fourth column, which Transform adds as if the point's
            // fourth component were 1.
            Append(new double[,] { { 1, 0, 0, x }, { 0, 1, 0, y }, { 0, 0, 1, z }, { 0, 0, 0, 1 } });
        }

        /// <summary>
        /// 拡大縮小を追加します
        /// </summary>
        public void Scale(double x, double y, double z)
        {
            Append(new double[,] { { x, 0, 0, 0 }, { 0, y, 0, 0 }, { 0, 0, z, 0 }, { 0, 0, 0, 1 } });
        }

        /// <summary>
        /// X軸、Y軸、Z軸の順にまわる回転 (度) を追加します
        /// </summary>
        public void Rotate(double x, double y, double z)
        {
            // Angles are converted from degrees to radians. X, Y and Z are appended in that order,
            // so the X rotation reaches a point first.
            double c = Math.Cos(x * Math.PI / 180), s = Math.Sin(x * Math.PI / 180);
            Append(new double[,] { { 1, 0, 0, 0 }, { 0, c, -s, 0 }, { 0, s, c, 0 }, { 0, 0, 0, 1 } });
            c = Math.Cos(y * Math.PI / 180); s = Math.Sin(y * Math.PI / 180);
            Append(new double[,] { { c, 0, s, 0 }, { 0, 1, 0, 0 }, { -s, 0, c, 0 }, { 0, 0, 0, 1 } });
            c = Math.Cos(z * Math.PI / 180); s = Math.Sin(z * Math.PI / 180);
            Append(new double[,] { { c, -s, 0, 0 }, { s, c, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } });
        }

        /// <summary>
        /// 点を変換します
        /// </summary>
        public Vertex Transform(Vertex v)
        {
            // The fourth row is not used, so there is no division by w. The translate, scale and
            // rotate steps here never change that row.
            return new Vertex(
                m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z + m[0, 3],
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z + m[1, 3],
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z + m[2, 3]);
        }

        /// <summary>
        /// glMultMatrixd / glLoadMatrixd に渡せる列優先の 16 要素を返します
        /// </summary>
        public double[] GetMatrix()
        {
            double[] ret = new double[16];
            for (int i = 0; i < 16; i++)
                ret[i] = m[i % 4, i / 4];
            return ret;
        }

        // m = a × m
        void Append(double[,] a)
        {
            // The results go into a new zeroed array, which the += sums rely on, because m is
            // still being read while r is filled.
            double[,] r = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i, j] += a[i, k] * m[k, j];
            // m is replaced rather than changed in place. Example: Translate(1, 0, 0) followed by
            // Scale(2, 2, 2) gives Scale × Translate, which maps the origin to (1, 0, 0) and then
            // to (2, 0, 0).
            m = r;
        }
    }
}
