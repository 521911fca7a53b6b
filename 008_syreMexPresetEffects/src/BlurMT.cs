/*
 * Parallel blur filters over B,G,R,A pixel arrays obtained through Util.ProcessPixels. The box,
 * Gaussian and single-channel blurs are separable. A first Parallel.For blurs every column from
 * the source buffer into the second buffer, and a second blurs every row back into the source
 * buffer, which is then returned. In the box, Gaussian and directional blurs, color is weighted by
 * pixel alpha so transparent pixels lend no color. The radial and rotational blurs share
 * Directional, and the bilateral and out-of-focus filters forward to Blur with true as the last
 * argument.
 */
using System;

using System.Drawing;
using syreMex.Plugin.Threading;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// <see cref="Blur"/>の並列版です。列または行ごとに並列に処理し、結果はBlurと同じになります。
    /// </summary>
    internal static class BlurMT
    {
        public static Bitmap NormalBlur(Bitmap image, int zone)
        {
            int w = image.Width, h = image.Height;
            return Util.ProcessPixels(image, (src, dst) =>
            {
                // Column pass: column x starts at byte x * 4 and steps one row (w * 4 bytes) per
                // pixel over h pixels.
                Parallel.For(0, w, x => NormalLine(src, dst, x * 4, w * 4, h, zone));
                // Row pass: it reads the column result from dst and writes into src; row y starts
                // at byte y * w * 4 and steps 4 bytes per pixel.
                Parallel.For(0, h, y => NormalLine(dst, src, y * w * 4, 4, w, zone));
                // src is the buffer the row pass wrote into.
                return src;
            });
        }

        public static Bitmap NormalBlur(Bitmap image, float zone)
        {
            // Fractional radii are rounded up, so 2.1 behaves as 3.
            return NormalBlur(image, (int)Math.Ceiling(zone));
        }

        public static Bitmap GaussianBlur(Bitmap image, float zone, int quality)
        {
            int w = image.Width, h = image.Height;
            int val = (int)Math.Ceiling(zone);
            // The kernel holds val + 1 weights, one for each distance from 0 to val; the line
            // methods index it by absolute distance.
            double[] kernel = Kernel(zone, val);
            return Util.ProcessPixels(image, (src, dst) =>
            {
                Parallel.For(0, w, x => GaussianLine(src, dst, x * 4, w * 4, h, kernel, val, quality));
                Parallel.For(0, h, y => GaussianLine(dst, src, y * w * 4, 4, w, kernel, val, quality));
                return src;
            });
        }

        public static Bitmap ChannelGaussianBlur(Bitmap image, float zone, int channel)
        {
            int w = image.Width, h = image.Height;
            int val = (int)Math.Ceiling(zone);
            double[] kernel = Kernel(zone, val);
            return Util.ProcessPixels(image, (src, dst) =>
            {
                Parallel.For(0, w, x => ChannelLine(src, dst, x * 4 + channel, w * 4, h, kernel, val));
                Parallel.For(0, h, y => ChannelLine(dst, src, y * w * 4 + channel, 4, w, kernel, val));
                return src;
            });
        }

        public static Bitmap RadialBlur(Bitmap image, float zone, PointF pos, int quality)
        {
            return Directional(image, zone, pos, quality, false);
        }

        public static Bitmap RotateBlur(Bitmap image, float zone, PointF pos, int quality)
        {
            return Directional(image, zone, pos, quality, true);
        }

        public static Bitmap BilateralBlur(Bitmap image, float range, float contour)
        {
            return Blur.BilateralBlur(image, range, contour, true);
        }

        public static Bitmap OutOfFocus(Bitmap image, int size, int shape, double basis)
        {
            return Blur.OutOfFocus(image, size, shape, basis, true);
        }

        private static double[] Kernel(float zone, int val)
        {
            var kernel = new double[val + 1];
            for (int i = 0; i <= val; i++)
            {
                // This is an unnormalized Gaussian weight for distance i. The constant factor
                // cancels because the line methods divide by their summed weights. With zone 2,
                // distance 2 gets e^-0.5, about 0.61 of the center weight.
                kernel[i] = 1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-i * i / (2d * zone * zone));
            }
            return kernel;
        }

        // 以下の1ライン分の処理は、startから間隔stepで並ぶlength個の画素を扱います。

        private static void NormalLine(byte[] src, byte[] dst, int start, int step, int length, int zone)
        {
            // count is the number of pixels in the window and maxCount is the sum of their alphas.
            // r, g and b hold alpha-weighted sums of bytes 0, 1 and 2.
            int count = 0, maxCount = 0, r = 0, g = 0, b = 0;
            // Sliding window: each step drops offset k - zone and adds offset k + zone. Starting k
            // at -zone fills the window before the first output at k = 0, so each output averages
            // offsets k - zone + 1 to k + zone, clipped to the line. For example, zone 2 at k = 5
            // uses offsets 4 to 7.
            for (int k = -zone; k < length; k++)
            {
                int offset = k - zone;
                if (offset > -1)
                {
                    int i = start + offset * step;
                    byte alpha = src[i + 3];
                    r -= src[i] * alpha;
                    g -= src[i + 1] * alpha;
                    b -= src[i + 2] * alpha;
                    maxCount -= alpha;
                    --count;
                }

                offset = k + zone;
                if (offset < length)
                {
                    int i = start + offset * step;
                    byte alpha = src[i + 3];
                    r += src[i] * alpha;
                    g += src[i + 1] * alpha;
                    b += src[i + 2] * alpha;
                    maxCount += alpha;
                    ++count;
                }

                // Pixels whose whole window is transparent are left unwritten in dst.
                if (k > -1 && maxCount > 0)
                {
                    int i = start + k * step;
                    dst[i] = (byte)((double)r / maxCount);
                    dst[i + 1] = (byte)((double)g / maxCount);
                    dst[i + 2] = (byte)((double)b / maxCount);
                    // Alpha is the plain mean, truncated by integer division; alphas 255 and 0
                    // give 127.
                    dst[i + 3] = (byte)(maxCount / count);
                }
            }
        }

        private static void GaussianLine(byte[] src, byte[] dst, int start, int step, int length, double[] kernel, int val, int quality)
        {
            for (int k = 0; k < length; k++)
            {
                // sum, power and posMinus accumulate bytes 0, 1 and 2, each weighted by kernel and
                // alpha. maxAlphaSum is their shared divisor, and posSum totals the kernel weights
                // actually used.
                double posSum = 0, sum = 0, power = 0, posMinus = 0, maxAlphaSum = 0;
                // Visits offsets k - val through k + val in steps of quality, so a quality above 1
                // skips taps. Taps outside the line are dropped, and the division below
                // renormalizes over the taps that remain.
                for (int j = k + val + 1, i = -val + k; i < j; i += quality)
                {
                    if (i > -1 && i < length)
                    {
                        double calcKernel = kernel[Math.Abs(i - k)];
                        int s = start + i * step;
                        double rate = src[s + 3];
                        sum += src[s] * calcKernel * rate;
                        power += src[s + 1] * calcKernel * rate;
                        posMinus += src[s + 2] * calcKernel * rate;
                        maxAlphaSum += rate * calcKernel;
                        posSum += calcKernel;
                    }
                }

                if (maxAlphaSum > 0)
                {
                    int d = start + k * step;
                    dst[d] = (byte)(sum / maxAlphaSum);
                    dst[d + 1] = (byte)(power / maxAlphaSum);
                    dst[d + 2] = (byte)(posMinus / maxAlphaSum);
                    // Alpha is the kernel-weighted mean alpha of the taps inside the line.
                    dst[d + 3] = (byte)(maxAlphaSum / posSum);
                }
            }
        }

        private static void ChannelLine(byte[] src, byte[] dst, int start, int step, int length, double[] kernel, int val)
        {
            for (int k = 0; k < length; k++)
            {
                double posSum = 0, posMinus = 0;
                // Every tap is used, and only the single channel byte is read, with no alpha
                // weighting.
                for (int j = k + val + 1, i = -val + k; i < j; ++i)
                {
                    if (i > -1 && i < length)
                    {
                        double calcKernel = kernel[Math.Abs(i - k)];
                        posMinus += src[start + i * step] * calcKernel;
                        posSum += calcKernel;
                    }
                }
                // posSum is never zero, because the tap i = k always lies inside the line;
                // dividing by it keeps edge pixels from darkening.
                dst[start + k * step] = (byte)(posMinus / posSum);
            }
        }

        /// <summary>
        /// 放射(中心からの直線上)または回転(中心の周りの円弧上)に並ぶ画素の平均を取ります。
        /// </summary>
        private static Bitmap Directional(Bitmap image, float zone, PointF pos, int quality, bool rotate)
        {
            int imageWidth = image.Width;
            int imageHeight = image.Height;
            float centerX = pos.X;
            float centerY = pos.Y;

            return Util.ProcessPixels(image, (srcBytes, dstBytes) =>
            {
                // The source is copied first, so pixels whose span is too small or that get no
                // samples keep their original value.
                Buffer.BlockCopy(srcBytes, 0, dstBytes, 0, srcBytes.Length);
                Parallel.For(0, imageHeight, y =>
                {
                    for (int x = 0; x < imageWidth; ++x)
                    {
                        // rate is the pixel's distance from the center, and extent is its angle
                        // around it.
                        double rate = Math.Sqrt(((x - centerX) * (x - centerX)) + ((y - centerY) * (y - centerY)));
                        double extent = Math.Atan2(y - centerY, x - centerX);

                        // For rotation the span grows with the square root of the distance times
                        // zone; radially it is zone * distance / 10. For example, zone 5 at
                        // distance 40 gives 31 for rotation or 20 radially.
                        int radius = rotate ? (int)(Math.Sqrt(rate) * zone) : (int)(zone * rate * 0.1);
                        // Only spans above 1 are blurred, so pixels close to the center stay
                        // unchanged.
                        if (radius > 1)
                        {
                            int count = 0, posSum = 0, posMinus = 0, power = 0, sum = 0;
                            // r runs from -radius up to 0 in steps of quality. Samples therefore
                            // lie only toward the center for the radial blur, or only at smaller
                            // angles along the arc for the rotational one.
                            for (int r = -radius; r < 1; r += quality)
                            {
                                int srcX, srcY;
                                if (rotate)
                                {
                                    // Each step moves 0.007 radian along the circle through this
                                    // pixel.
                                    double multi = extent + 0.007 * r;
                                    srcX = (int)(rate * Math.Cos(multi) + centerX);
                                    srcY = (int)(rate * Math.Sin(multi) + centerY);
                                }
                                else
                                {
                                    srcX = (int)((rate + r) * Math.Cos(extent) + centerX);
                                    srcY = (int)((rate + r) * Math.Sin(extent) + centerY);
                                }

                                if (srcX > -1 && srcX < imageWidth && srcY > -1 && srcY < imageHeight)
                                {
                                    int srcIndex = (srcY * imageWidth + srcX) * 4;
                                    double alpha = srcBytes[srcIndex + 3];
                                    // sum collects the alphas, while power, posMinus and posSum
                                    // collect bytes 2, 1 and 0 weighted by alpha. Each goes back
                                    // to the same byte below.
                                    sum += (int)alpha;
                                    power += (int)(srcBytes[srcIndex + 2] * alpha);
                                    posMinus += (int)(srcBytes[srcIndex + 1] * alpha);
                                    posSum += (int)(srcBytes[srcIndex] * alpha);
                                    ++count;
                                }
                            }

                            if (count > 0 && sum > 0)
                            {
                                int dstIndex = (y * imageWidth + x) * 4;
                                dstBytes[dstIndex] = (byte)((double)posSum / sum);
                                dstBytes[dstIndex + 1] = (byte)((double)posMinus / sum);
                                dstBytes[dstIndex + 2] = (byte)((double)power / sum);
                                // Alpha is the mean over the samples that fell inside the image.
                                dstBytes[dstIndex + 3] = (byte)(sum / count);
                            }
                        }
                    }
                });
                return dstBytes;
            });
        }
    }
}
