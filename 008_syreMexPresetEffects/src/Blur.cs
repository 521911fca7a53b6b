/*
 * Blurs a 32-bit ARGB bitmap in several ways. The methods that lock the bitmap themselves copy its
 * pixels into a byte array, change the bitmap in place and return the same object. In that array
 * each pixel is four bytes, with the colour channels at offsets 0 to 2 and alpha at 3, and row y
 * starts at y * width * 4. The separable blurs run a vertical pass from one array into a second
 * and a horizontal pass back into the first. The radial and rotate blurs read one copy and write
 * the other. Colour means are weighted by alpha, so transparent pixels lend no colour.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    internal static class Blur
    {
        /// <summary>
        /// Box blur with a running sum. Each pass slides a window along one column or row, adding
        /// the sample that enters and subtracting the one that leaves, so the cost per pixel does
        /// not grow with zone. After step y the vertical window holds rows y - zone + 1 through y +
        /// zone, clipped to the image. With zone 2 and y 5 that is rows 4 to 7. Starting the loop
        /// at -zone fills the window before the first pixel is written.
        /// </summary>
        public static Bitmap NormalBlur(Bitmap image, int zone)
        {
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            // Sized as width * height * 4, which matches the locked data because 32-bit rows carry
            // no padding.
            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

            // Locking as Format32bppArgb gives this four-byte layout whatever the bitmap's own
            // format. ReadWrite lets the final copy put the result back.
            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            int count = 0;
            int maxCount = 0;
            int r = 0;
            int g = 0;
            int b = 0;
            int srcIndex = 0;
            for (int x = 0; x < imageWidth; x++)
            {
                // Reset for each column. r, g and b hold alpha-weighted sums of channels 0, 1 and
                // 2, maxCount holds the alpha sum, and count holds the number of pixels in the
                // window.
                maxCount = count = r = g = b = 0;

                for (int y = -zone; y < imageHeight; y++)
                {
                    int offsetY = y - zone;
                    if (offsetY > -1)
                    {
                        srcIndex = (offsetY * imageWidth + x) * 4;

                        byte alpha = srcBytes[srcIndex + 3];
                        r -= srcBytes[srcIndex] * alpha;
                        g -= srcBytes[srcIndex + 1] * alpha;
                        b -= srcBytes[srcIndex + 2] * alpha;
                        maxCount -= alpha;

                        --count;
                    }

                    offsetY = y + zone;
                    if (offsetY < imageHeight)
                    {
                        srcIndex = (offsetY * imageWidth + x) * 4;

                        byte alpha = srcBytes[srcIndex + 3];
                        r += srcBytes[srcIndex] * alpha;
                        g += srcBytes[srcIndex + 1] * alpha;
                        b += srcBytes[srcIndex + 2] * alpha;
                        maxCount += alpha;

                        ++count;
                    }

                    // A pixel is written only once y is on the image and the window has some
                    // alpha. A fully transparent stretch keeps the zero bytes of the fresh
                    // dstBytes.
                    if (y > -1 && maxCount > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        // Dividing the alpha-weighted sum by the alpha sum gives the mean over
                        // visible pixels. A value of 200 at alpha 255 and a value of 0 at alpha 0
                        // give 200, not 100.
                        dstBytes[srcIndex] = (byte)((double)r / maxCount);
                        dstBytes[srcIndex + 1] = (byte)((double)g / maxCount);
                        dstBytes[srcIndex + 2] = (byte)((double)b / maxCount);
                        // Integer division gives the truncated plain mean alpha over the counted
                        // pixels.
                        dstBytes[srcIndex + 3] = (byte)(maxCount / count);
                    }
                }
            }

            // The horizontal pass reads the vertical result in dstBytes and writes into srcBytes.
            // Where a row window has no alpha, the pixel keeps its original source bytes.
            for (int y = 0; y < imageHeight; y++)
            {
                maxCount = count = r = g = b = 0;

                for (int x = -zone; x < imageWidth; x++)
                {
                    int offsetX = x - zone;
                    if (offsetX > -1)
                    {
                        srcIndex = (y * imageWidth + offsetX) * 4;

                        byte alpha = dstBytes[srcIndex + 3];
                        r -= dstBytes[srcIndex] * alpha;
                        g -= dstBytes[srcIndex + 1] * alpha;
                        b -= dstBytes[srcIndex + 2] * alpha;
                        maxCount -= alpha;

                        --count;
                    }

                    offsetX = x + zone;
                    if (offsetX < imageWidth)
                    {
                        srcIndex = (y * imageWidth + offsetX) * 4;

                        byte alpha = dstBytes[srcIndex + 3];
                        r += dstBytes[srcIndex] * alpha;
                        g += dstBytes[srcIndex + 1] * alpha;
                        b += dstBytes[srcIndex + 2] * alpha;
                        maxCount += alpha;

                        ++count;
                    }

                    if (x > -1 && maxCount > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        srcBytes[srcIndex] = (byte)((double)r / maxCount);
                        srcBytes[srcIndex + 1] = (byte)((double)g / maxCount);
                        srcBytes[srcIndex + 2] = (byte)((double)b / maxCount);
                        srcBytes[srcIndex + 3] = (byte)(maxCount / count);
                    }
                }
            }

            // srcBytes now holds the two-pass result. Both arrays have the same length, so either
            // bound copies the whole image.
            Marshal.Copy(srcBytes, 0, imageData.Scan0, dstBytes.Length);
            // UnlockBits commits the written bytes to the bitmap.
            image.UnlockBits(imageData);

            return image;
        }

        /// <summary>
        /// Separable Gaussian blur with standard deviation zone and a window of ceil(zone) pixels
        /// on each side, sampled every quality pixels. Sampling starts at the window's far edge, so
        /// the centre is used only when ceil(zone) is a multiple of quality. With zone 3 and
        /// quality 2 the rows used are y-3, y-1, y+1 and y+3. quality must be at least 1 for the
        /// sampling loops to advance.
        /// </summary>
        public static Bitmap GaussianBlur(Bitmap image, float zone, int quality)
        {
            int val = (int)Math.Ceiling(zone);
            var kernel = new double[val + 1];
            for (int i = 0; i <= val; i++)
            {
                // i is the distance from the centre pixel. Each sum is later divided by the total
                // weight taken, so only ratios between entries matter and the 1/sqrt(2π) factor
                // cancels.
                kernel[i] = 1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-i * i / (2d * zone * zone));
            }

            int imageWidth = image.Width;
            int imageHeight = image.Height;

            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            double calcKernel = 0;
            double posSum = 0;
            double sum = 0;
            double power = 0;
            double posMinus = 0;
            double maxAlphaSum = 0;
            int srcIndex = 0;
            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    // For each pixel, sum, power and posMinus collect kernel- and alpha-weighted
                    // channels 0, 1 and 2. maxAlphaSum collects the kernel-weighted alpha, and
                    // posSum the kernel weights of rows that fell inside the image.
                    posMinus = posSum = maxAlphaSum = 0;
                    sum = power = 0;

                    for (int j = y + val + 1, i = -val + y; i < j; i += quality)
                    {
                        // Rows outside the image are skipped rather than clamped. Because posSum
                        // counts only the rows used, the weights are renormalised near the edges.
                        if (i > -1 && i < imageHeight)
                        {
                            calcKernel = kernel[Math.Abs(i - y)];
                            srcIndex = (i * imageWidth + x) * 4;

                            double rate = srcBytes[srcIndex + 3];
                            sum += srcBytes[srcIndex] * calcKernel * rate;
                            power += srcBytes[srcIndex + 1] * calcKernel * rate;
                            posMinus += srcBytes[srcIndex + 2] * calcKernel * rate;
                            maxAlphaSum += rate * calcKernel;

                            posSum += calcKernel;
                        }
                    }

                    // Pixels whose window has no alpha stay zero in dstBytes after this pass. In
                    // the second pass they keep their original srcBytes value.
                    if (maxAlphaSum > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        dstBytes[srcIndex] = (byte)(sum / maxAlphaSum);
                        dstBytes[srcIndex + 1] = (byte)(power / maxAlphaSum);
                        dstBytes[srcIndex + 2] = (byte)(posMinus / maxAlphaSum);
                        // Alpha becomes the kernel-weighted mean alpha of the samples.
                        dstBytes[srcIndex + 3] = (byte)(maxAlphaSum / posSum);
                    }
                }
            }

            // The horizontal pass reads the vertical result from dstBytes and writes the final
            // values into srcBytes, which is what gets copied back.
            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    posMinus = posSum = maxAlphaSum = 0;
                    sum = power = 0;

                    for (int j = x + val + 1, i = -val + x; i < j; i += quality)
                    {
                        if (i > -1 && i < imageWidth)
                        {
                            calcKernel = kernel[Math.Abs(i - x)];
                            srcIndex = (y * imageWidth + i) * 4;

                            double rate = dstBytes[srcIndex + 3];
                            sum += dstBytes[srcIndex] * calcKernel * rate;
                            power += dstBytes[srcIndex + 1] * calcKernel * rate;
                            posMinus += dstBytes[srcIndex + 2] * calcKernel * rate;
                            maxAlphaSum += rate * calcKernel;

                            posSum += calcKernel;
                        }
                    }

                    if (maxAlphaSum > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        srcBytes[srcIndex] = (byte)(sum / maxAlphaSum);
                        srcBytes[srcIndex + 1] = (byte)(power / maxAlphaSum);
                        srcBytes[srcIndex + 2] = (byte)(posMinus / maxAlphaSum);
                        srcBytes[srcIndex + 3] = (byte)(maxAlphaSum / posSum);
                    }
                }
            }

            Marshal.Copy(srcBytes, 0, imageData.Scan0, dstBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }

        /// <summary>
        /// Gaussian-blurs one byte offset of each pixel, given by channel (0 to 3), with no alpha
        /// weighting and a step of one. The other three bytes in srcBytes are never written, so
        /// they go back unchanged. dstBytes only carries that offset between the vertical and
        /// horizontal passes.
        /// </summary>
        public static Bitmap ChannelGaussianBlur(Bitmap image, float zone, int channel)
        {
            int val = (int)Math.Ceiling(zone);
            var kernel = new double[val + 1];
            for (int i = 0; i <= val; i++)
            {
                kernel[i] = 1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-i * i / (2d * zone * zone));
            }

            int imageWidth = image.Width;
            int imageHeight = image.Height;

            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            double calcKernel = 0;
            double posMinus = 0;
            double posSum = 0;
            int srcIndex = 0;
            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    posSum = posMinus = 0;
                    for (int j = y + val + 1, i = -val + y; i < j; ++i)
                    {
                        if (i > -1 && i < imageHeight)
                        {
                            calcKernel = kernel[Math.Abs(i - y)];
                            srcIndex = (i * imageWidth + x) * 4;

                            posMinus += srcBytes[srcIndex + channel] * calcKernel;
                            // The centre row or column always lies inside the image, so posSum is
                            // at least kernel[0] and the division below never sees zero.
                            posSum += calcKernel;
                        }
                    }

                    srcIndex = (y * imageWidth + x) * 4;
                    dstBytes[srcIndex + channel] = (byte)(posMinus / posSum);
                }
            }

            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    posSum = posMinus = 0;
                    for (int j = x + val + 1, i = -val + x; i < j; ++i)
                    {
                        if (i > -1 && i < imageWidth)
                        {
                            calcKernel = kernel[Math.Abs(i - x)];
                            srcIndex = (y * imageWidth + i) * 4;

                            posMinus += dstBytes[srcIndex + channel] * calcKernel;
                            posSum += calcKernel;
                        }
                    }

                    srcIndex = (y * imageWidth + x) * 4;
                    srcBytes[srcIndex + channel] = (byte)(posMinus / posSum);
                }
            }

            Marshal.Copy(srcBytes, 0, imageData.Scan0, dstBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }

        /// <summary>
        /// Zoom blur toward pos. Each pixel averages samples along the line from the centre through
        /// it, from distance rate - radius up to its own distance rate. radius = zone * rate * 0.1,
        /// so with zone 5 a pixel 40 pixels out gets radius 20 and samples distances 20 to 40 in
        /// steps of quality. Reads come from srcBytes and writes go to dstBytes, a prior copy of
        /// the source. Pixels with radius 1 or less, or whose samples carry no alpha, therefore
        /// keep their original bytes.
        /// </summary>
        public static Bitmap RadialBlur(Bitmap image, float zone, PointF pos, int quality)
        {
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            float centerX = pos.X;
            float centerY = pos.Y;

            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            Buffer.BlockCopy(srcBytes, 0, dstBytes, 0, srcBytes.Length);

            int count = 0;
            int posSum = 0;
            int posMinus = 0;
            int power = 0;
            int sum = 0;
            double alpha = 0;
            int srcIndex = 0;
            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    // rate is the distance from the centre and extent the angle in radians. cos
                    // and sin give the unit direction outward along that line.
                    double rate = Math.Sqrt(((x - centerX) * (x - centerX)) + ((y - centerY) * (y - centerY)));
                    double extent = Math.Atan2(y - centerY, x - centerX);

                    double cos = Math.Cos(extent);
                    double sin = Math.Sin(extent);

                    int radius = (int)(zone * rate * 0.1);
                    if (radius > 1)
                    {
                        count = posMinus = posSum = sum = power = 0;
                        // r runs from -radius up to 0, so each sample lies at rate + r along the
                        // same direction, never beyond the pixel itself. quality must be positive
                        // for the loop to end.
                        for (int r = -radius; r < 1; r += quality)
                        {
                            // Coordinates are truncated, not rounded. Samples off the image are
                            // dropped and not counted.
                            int srcX = (int)((rate + r) * cos + centerX);
                            int srcY = (int)((rate + r) * sin + centerY);

                            if (srcX > -1 && srcX < imageWidth && srcY > -1 && srcY < imageHeight)
                            {
                                srcIndex = (srcY * imageWidth + srcX) * 4;

                                alpha = srcBytes[srcIndex + 3];
                                sum += (int)alpha;
                                power += (int)(srcBytes[srcIndex + 2] * alpha);
                                posMinus += (int)(srcBytes[srcIndex + 1] * alpha);
                                posSum += (int)(srcBytes[srcIndex] * alpha);
                                ++count;
                            }
                        }

                        // Colour is the alpha-weighted mean. Alpha is sum / count, the integer
                        // mean alpha of the samples that landed on the image.
                        if (count > 0 && sum > 0)
                        {
                            srcIndex = (y * imageWidth + x) * 4;
                            dstBytes[srcIndex] = (byte)((double)posSum / sum);
                            dstBytes[srcIndex + 1] = (byte)((double)posMinus / sum);
                            dstBytes[srcIndex + 2] = (byte)((double)power / sum);
                            dstBytes[srcIndex + 3] = (byte)(sum / count);
                        }
                    }
                }
            }

            Marshal.Copy(dstBytes, 0, imageData.Scan0, dstBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }

        /// <summary>
        /// Spin blur around pos. Each pixel averages samples on the circle through it at the same
        /// distance rate, stepping back in angle by 0.007 radians per unit of r. The number of
        /// steps is radius = sqrt(rate) * zone, so with zone 2 a pixel 100 pixels out gets radius
        /// 20, covering 0.14 radians behind its own angle. It reads srcBytes, writes the pre-filled
        /// dstBytes, and leaves pixels with radius 1 or less unchanged.
        /// </summary>
        public static Bitmap RotateBlur(Bitmap image, float zone, PointF pos, int quality)
        {
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            float centerX = pos.X;
            float centerY = pos.Y;

            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            Buffer.BlockCopy(srcBytes, 0, dstBytes, 0, srcBytes.Length);

            int count = 0;
            int posSum = 0;
            int posMinus = 0;
            int power = 0;
            int sum = 0;
            double alpha = 0;
            int srcIndex = 0;
            for (int y = 0; y < imageHeight; ++y)
            {
                for (int x = 0; x < imageWidth; ++x)
                {
                    double rate = Math.Sqrt(((x - centerX) * (x - centerX)) + ((y - centerY) * (y - centerY)));
                    double extent = Math.Atan2(y - centerY, x - centerX);

                    int radius = (int)(Math.Sqrt(rate) * zone);
                    if (radius > 1)
                    {
                        count = posMinus = posSum = sum = power = 0;
                        for (int r = -radius; r < 1; r += quality)
                        {
                            // multi is the sample angle. At r = 0 it equals the pixel's own angle,
                            // so the arc ends at the pixel.
                            double multi = extent + 0.007 * r;
                            int srcX = (int)(rate * Math.Cos(multi) + centerX);
                            int srcY = (int)(rate * Math.Sin(multi) + centerY);

                            if (srcX > -1 && srcX < imageWidth && srcY > -1 && srcY < imageHeight)
                            {
                                srcIndex = (srcY * imageWidth + srcX) * 4;

                                alpha = srcBytes[srcIndex + 3];
                                sum += (int)alpha;
                                power += (int)(srcBytes[srcIndex + 2] * alpha);
                                posMinus += (int)(srcBytes[srcIndex + 1] * alpha);
                                posSum += (int)(srcBytes[srcIndex] * alpha);
                                ++count;
                            }
                        }

                        if (count > 0 && sum > 0)
                        {
                            srcIndex = (y * imageWidth + x) * 4;
                            dstBytes[srcIndex] = (byte)((double)posSum / sum);
                            dstBytes[srcIndex + 1] = (byte)((double)posMinus / sum);
                            dstBytes[srcIndex + 2] = (byte)((double)power / sum);
                            dstBytes[srcIndex + 3] = (byte)(sum / count);
                        }
                    }
                }
            }

            Marshal.Copy(dstBytes, 0, imageData.Scan0, dstBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }

        /// <summary>
        /// Rounds a fractional zone up before the integer box blur, so 2.1 becomes 3.
        /// </summary>
        public static Bitmap NormalBlur(Bitmap image, float zone)
        {
            return NormalBlur(image, (int)Math.Ceiling(zone));
        }

        /// <summary>
        /// 輪郭を残すぼかし(バイラテラルフィルタ)です。
        /// rangeは距離の、contourは色の差の標準偏差で、範囲はrangeの切り上げまでです。
        /// </summary>
        public static Bitmap BilateralBlur(Bitmap image, float range, float contour)
        {
            // Takes the single-threaded path.
            return BilateralBlur(image, range, contour, false);
        }

        /// <summary>
        /// Each output pixel is a weighted mean over up to (2 * zone + 1)² neighbours in a square
        /// clipped to the image. A neighbour's weight is a spatial Gaussian on its offset times a
        /// colour Gaussian on its squared colour difference from the centre pixel. Both Gaussians
        /// are tabulated first. The work for each row reads only src and writes only that row's
        /// pixels in dst, so rows are independent and can be handed to Util.For with multiThread.
        /// </summary>
        internal static Bitmap BilateralBlur(Bitmap image, float range, float contour, bool multiThread)
        {
            int w = image.Width, h = image.Height;
            int zone = (int)Math.Ceiling(range);
            // Indexed by absolute offsets [dy, dx], so one quadrant serves all four. A one-pixel
            // step with range 1 weighs exp(-0.5), about 0.61.
            var space = new double[zone + 1, zone + 1];
            for (int dy = 0; dy <= zone; dy++)
                for (int dx = 0; dx <= zone; dx++)
                    space[dy, dx] = Math.Exp(-(dx * dx + dy * dy) / (2d * range * range));
            // 色の差(BGRの距離の2乗)ごとの重み
            var color = new double[3 * 255 * 255 + 1];
            // The largest index, 3 * 255 * 255, is the squared distance between opposite corners
            // of the colour cube, so every byte triple fits. With contour 10, a difference of 10
            // in one channel (index 100) weighs exp(-0.5).
            for (int i = 0; i < color.Length; i++)
                color[i] = Math.Exp(-i / (2d * contour * contour));

            return Util.ProcessPixels(image, (src, dst) =>
            {
                Util.For(h, multiThread, y =>
                {
                    for (int x = 0; x < w; x++)
                    {
                        int c = (y * w + x) * 4;
                        double sw = 0, sa = 0, sb = 0, sg = 0, sr = 0;
                        for (int yy = Math.Max(y - zone, 0); yy <= Math.Min(y + zone, h - 1); yy++)
                        {
                            for (int xx = Math.Max(x - zone, 0); xx <= Math.Min(x + zone, w - 1); xx++)
                            {
                                int i = (yy * w + xx) * 4;
                                int db = src[i] - src[c], dg = src[i + 1] - src[c + 1], dr = src[i + 2] - src[c + 2];
                                double wt = space[Math.Abs(yy - y), Math.Abs(xx - x)] * color[db * db + dg * dg + dr * dr];
                                // Colour sums are also weighted by the neighbour's alpha, while sw
                                // takes the weight alone, so sa / sw is the weighted mean alpha.
                                double a = src[i + 3] * wt;
                                sb += src[i] * a;
                                sg += src[i + 1] * a;
                                sr += src[i + 2] * a;
                                sa += a;
                                sw += wt;
                            }
                        }
                        // Where every weighted neighbour is fully transparent, the dst pixel is
                        // left as ProcessPixels supplied it.
                        if (sa > 0)
                        {
                            dst[c] = (byte)(sb / sa);
                            dst[c + 1] = (byte)(sg / sa);
                            dst[c + 2] = (byte)(sr / sa);
                            dst[c + 3] = (byte)(sa / sw);
                        }
                    }
                });
                return dst;
            });
        }

        /// <summary>
        /// ピンぼけです。sizeは絞りの半径、shapeは0で円形、1～4で三角形～六角形(頂点が上)。
        /// 各画素は basis^輝度 の重みで広がるので、明るい部分ほど絞りの形が目立ちます。
        /// </summary>
        public static Bitmap OutOfFocus(Bitmap image, int size, int shape, double basis)
        {
            // Takes the single-threaded path.
            return OutOfFocus(image, size, shape, basis, false);
        }

        /// <summary>
        /// Builds the aperture once as a list of offsets inside a circle of radius size (shape 0)
        /// or a regular polygon with shape + 2 sides and circumradius size. The per-pixel loop is
        /// therefore the same for every shape. Each pixel then gathers the neighbours at those
        /// offsets, weighting each by its alpha and by basis raised to its luminance.
        /// </summary>
        internal static Bitmap OutOfFocus(Bitmap image, int size, int shape, double basis, bool multiThread)
        {
            int w = image.Width, h = image.Height;
            // 絞りの内側にある位置。多角形は中心から見た方向ごとに辺までの距離と比べる
            var aperture = new System.Collections.Generic.List<Point>();
            // segment is the angle each polygon side spans, and apothem is the distance from the
            // centre to a side's midpoint. For shape 2, a square, segment is π/2 and apothem about
            // 0.71 * size.
            double segment = 2 * Math.PI / (shape + 2);
            double apothem = size * Math.Cos(segment / 2);
            for (int dy = -size; dy <= size; dy++)
            {
                for (int dx = -size; dx <= size; dx++)
                {
                    double d = Math.Sqrt(dx * dx + dy * dy);
                    // Adding π/2 and reducing modulo segment puts angle in [0, segment), with 0 at
                    // a vertex. Image y grows downward, so direction -π/2 is up and one vertex
                    // points up.
                    double angle = Math.Atan2(dy, dx) + Math.PI / 2;
                    angle -= segment * Math.Floor(angle / segment);
                    // A point at angle a in its sector is inside when its distance is at most
                    // apothem / cos(a - segment / 2), the distance to the side in that direction.
                    // That limit is size at a vertex and apothem at a side's midpoint.
                    if (shape == 0 ? d <= size : d <= apothem / Math.Cos(angle - segment / 2))
                        aperture.Add(new Point(dx, dy));
                }
            }

            return Util.ProcessPixels(image, (src, dst) =>
            {
                // Computed once per source pixel from the luminance 0.114 * byte0 + 0.587 * byte1
                // + 0.299 * byte2. With basis 1.02 a white pixel weighs about 156 times a black
                // one. With basis 1 all weights are 1, giving a plain aperture average.
                var weight = new double[w * h];
                for (int i = 0; i < weight.Length; i++)
                    weight[i] = Math.Pow(basis, src[i * 4] * 0.114 + src[i * 4 + 1] * 0.587 + src[i * 4 + 2] * 0.299);

                Util.For(h, multiThread, y =>
                {
                    for (int x = 0; x < w; x++)
                    {
                        double sw = 0, sa = 0, sb = 0, sg = 0, sr = 0;
                        foreach (Point p in aperture)
                        {
                            int xx = x + p.X, yy = y + p.Y;
                            // Offsets that fall off the image are skipped, so edge pixels average
                            // fewer samples.
                            if (xx < 0 || xx >= w || yy < 0 || yy >= h) continue;
                            int j = yy * w + xx, i = j * 4;
                            double a = src[i + 3] * weight[j];
                            sb += src[i] * a;
                            sg += src[i + 1] * a;
                            sr += src[i + 2] * a;
                            sa += a;
                            sw += weight[j];
                        }
                        // As in BilateralBlur, a pixel whose samples all have zero alpha is not
                        // written.
                        if (sa > 0)
                        {
                            int c = (y * w + x) * 4;
                            dst[c] = (byte)(sb / sa);
                            dst[c + 1] = (byte)(sg / sa);
                            dst[c + 2] = (byte)(sr / sa);
                            dst[c + 3] = (byte)(sa / sw);
                        }
                    }
                });
                return dst;
            });
        }
    }
}
