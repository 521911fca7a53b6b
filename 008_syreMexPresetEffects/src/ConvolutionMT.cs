/*
 * Applies a 5x5 convolution kernel to a B,G,R,A image, processing the rows with Parallel.For from
 * the input buffer into the output buffer, which is returned. Neighbors past the border are read
 * from the nearest edge pixel. With alpha set, each color is weighted by pixel alpha and divided
 * by the weighted alpha sum; otherwise colors are divided by div. Alpha itself is always divided
 * by div. offset is then added and each result is clamped to 0..255.
 */
using System.Drawing;
using syreMex.Plugin.Threading;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// <see cref="Convolution"/>の並列版です。行ごとに並列に処理し、結果はConvolutionと同じになります。
    /// </summary>
    static class ConvolutionMT
    {
        public static Bitmap ConvolutionImage(Bitmap image, Matrix5D matrix, double div, double offset, bool alpha)
        {
            int width = image.Width;
            int height = image.Height;

            return Util.ProcessPixels(image, (data, outdata) =>
            {
                Parallel.For(0, height, y =>
                {
                    for (int x = 0; x < width; x++)
                    {
                        double a = 0, r = 0, g = 0, b = 0;

                        for (int i = 0; i < 5; i++)
                        {
                            // The first kernel index runs along x and the second along y. Clamping
                            // means that at x = 0 the taps at -2, -1 and 0 all read column 0.
                            int xi = x + i - 2;
                            if (xi < 0) xi = 0;
                            else if (xi >= width) xi = width - 1;

                            for (int j = 0; j < 5; j++)
                            {
                                double k = matrix[i, j];
                                // Taps with zero weight skip the read.
                                if (k != 0)
                                {
                                    int yj = y + j - 2;
                                    if (yj < 0) yj = 0;
                                    else if (yj >= height) yj = height - 1;

                                    // Shifting left by 2 multiplies by the 4 bytes per pixel.
                                    int idx = (yj * width + xi) << 2;
                                    if (alpha)
                                    {
                                        // 色はアルファで重み付けし、アルファの合計で割る
                                        byte ta = data[idx + 3];
                                        r += data[idx + 2] * k * ta;
                                        g += data[idx + 1] * k * ta;
                                        b += data[idx + 0] * k * ta;
                                        a += ta * k;
                                    }
                                    else
                                    {
                                        a += data[idx + 3] * k;
                                        r += data[idx + 2] * k;
                                        g += data[idx + 1] * k;
                                        b += data[idx + 0] * k;
                                    }
                                }
                            }
                        }

                        int o = (y * width + x) << 2;
                        // In alpha mode the color sums already carry alpha weights, so dividing by
                        // the weighted alpha sum gives an average color; with an identity kernel,
                        // r * 1 * ta / ta = r.
                        double colorDiv = alpha ? a : div;
                        outdata[o] = Clamp(b / colorDiv + offset);
                        outdata[o + 1] = Clamp(g / colorDiv + offset);
                        outdata[o + 2] = Clamp(r / colorDiv + offset);
                        outdata[o + 3] = Clamp(a / div + offset);
                    }
                });
                return outdata;
            });
        }

        private static byte Clamp(double ret)
        {
            // The value is clamped first and then truncated, so 12.9 becomes 12.
            if (ret < 0) ret = 0;
            else if (ret > 255) ret = 255;
            return (byte)ret;
        }
    }
}
