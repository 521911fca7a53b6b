using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    internal static class Blur
    {
        public static Bitmap NormalBlur(Bitmap image, int zone)
        {
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            var srcBytes = new byte[imageWidth * imageHeight * 4];
            var dstBytes = new byte[srcBytes.Length];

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

                    if (y > -1 && maxCount > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        dstBytes[srcIndex] = (byte)((double)r / maxCount);
                        dstBytes[srcIndex + 1] = (byte)((double)g / maxCount);
                        dstBytes[srcIndex + 2] = (byte)((double)b / maxCount);
                        dstBytes[srcIndex + 3] = (byte)(maxCount / count);
                    }
                }
            }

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

            Marshal.Copy(srcBytes, 0, imageData.Scan0, dstBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }

        public static Bitmap GaussianBlur(Bitmap image, int zone, int quality)
        {
            int val = zone;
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
                    posMinus = posSum = maxAlphaSum = 0;
                    sum = power = 0;

                    for (int j = y + val + 1, i = -val + y; i < j; i += quality)
                    {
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

                    if (maxAlphaSum > 0)
                    {
                        srcIndex = (y * imageWidth + x) * 4;
                        dstBytes[srcIndex] = (byte)(sum / maxAlphaSum);
                        dstBytes[srcIndex + 1] = (byte)(power / maxAlphaSum);
                        dstBytes[srcIndex + 2] = (byte)(posMinus / maxAlphaSum);
                        dstBytes[srcIndex + 3] = (byte)(maxAlphaSum / posSum);
                    }
                }
            }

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

        public static Bitmap ChannelGaussianBlur(Bitmap image, int zone, int channel)
        {
            int val = zone;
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
                    double rate = Math.Sqrt(((x - centerX) * (x - centerX)) + ((y - centerY) * (y - centerY)));
                    double extent = Math.Atan2(y - centerY, x - centerX);

                    double sin = Math.Cos(extent);
                    double cos = Math.Sin(extent);

                    int radius = (int)(zone * rate * 0.1);
                    if (radius > 1)
                    {
                        count = posMinus = posSum = sum = power = 0;
                        for (int r = -radius; r < 1; r += quality)
                        {
                            int srcX = (int)((rate + r) * sin + centerX);
                            int srcY = (int)((rate + r) * cos + centerY);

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
    }
}
