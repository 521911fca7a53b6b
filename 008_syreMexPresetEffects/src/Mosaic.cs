/*
 * Pixelates an image by replacing each square block of pixels with the average color of that
 * block, and passes audio through unchanged. ProcessingImage copies the locked 32-bit ARGB pixels
 * into a source buffer, fills a separate destination buffer block by block, then copies the result
 * back into the same bitmap and returns it. The block loop runs either in parallel over rows of
 * blocks or sequentially, depending on the host flag. That flag is read through the host stored by
 * Initialize, so Initialize must run before any image is processed.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    public class Mosaic : IEffect
    {
        /// <summary>
        /// Host passed to Initialize. Only its MultiThread flag is read, and the field is null
        /// until Initialize runs.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "モザイク"; }
        }

        public string Category
        {
            get { return "スタイライズ"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Video | MediaType.Image; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return
                new IPropertyEditControl[] {
                    new Int32EditControl("ブロックサイズ")
                };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return
                new IEffectProperty[] {
                    new Int32Property("ブロックサイズ",10,100,1)
                };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // The block size is read from the first property by position, so the property array
            // must keep the order that GetDefaultProperty returns.
            int block = ((Int32Property)property[0]).TypeSafeValue;
            // Only block sizes above 1 change anything. Otherwise the bitmap is returned as given,
            // without being locked.
            if (block > 1)
            {
                int width = image.Width;
                int height = image.Height;
                // Each pixel takes 4 bytes in B, G, R, A order, and a 32-bit row is width * 4
                // bytes, so the flat index (y * width + x) * 4 addresses each pixel.
                byte[] src = new byte[width * height * 4];
                // Averages go to a separate buffer so that later blocks still read original
                // pixels. Every pixel lies in exactly one block, so all of dst gets overwritten.
                byte[] dst = new byte[src.Length];
                // Locking as Format32bppArgb gives the fixed 4-byte layout whatever the bitmap's
                // own format. The lock is held until UnlockBits below.
                BitmapData data = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, src, 0, src.Length);
                if (ho.MultiThread)
                {
                    // Rows of blocks are counted with ceiling division. For example, height 25 and
                    // block 10 give (25 + 9) / 10 = 3 rows, starting at 0, 10 and 20. Each row
                    // reads only src and writes only its own pixels in dst, so rows never touch
                    // each other's output.
                    syreMex.Plugin.Threading.Parallel.For(0, (height + block - 1) / block, (row) =>
                    {
                            int h = row * block;
                            for (int w = 0; w < width; w += block)
                            {
                                int alpha = 0;
                                int red = 0;
                                int green = 0;
                                int blue = 0;
                                // count is the number of this block's pixels that lie inside the
                                // image. The block's top-left pixel is always inside, so count is
                                // never zero.
                                int count = 0;
                                int x;
                                int y;
                                int p;
                                for (int j = 0; j < block; j++)
                                {
                                    // The y and x bounds checks clip blocks at the bottom and
                                    // right edges. For example, width 25 with block 10 leaves a
                                    // last block 5 pixels wide.
                                    if ((y = j + h) < height)
                                    {
                                        for (int i = 0; i < block; i++)
                                        {
                                            if ((x = i + w) < width)
                                            {
                                                p = (y * width + x) * 4;
                                                blue += src[p];
                                                green += src[p + 1];
                                                red += src[p + 2];
                                                alpha += src[p + 3];
                                                count++;
                                            }
                                        }
                                    }
                                }
                                // Sums are divided by count and rounded half to even, so an
                                // average of 2.5 becomes 2 and 3.5 becomes 4. Results stay within
                                // 0 to 255, so the byte casts below never wrap.
                                red = (int)Math.Round(red / (double)count, 0, MidpointRounding.ToEven);
                                green = (int)Math.Round(green / (double)count, 0, MidpointRounding.ToEven);
                                blue = (int)Math.Round(blue / (double)count, 0, MidpointRounding.ToEven);
                                alpha = (int)Math.Round(alpha / (double)count, 0, MidpointRounding.ToEven);
                                // The same clipped loop writes the averaged color to every pixel
                                // of the block, giving one flat tile.
                                for (int j = 0; j < block; j++)
                                {
                                    if ((y = j + h) < height)
                                    {
                                        for (int i = 0; i < block; i++)
                                        {
                                            if ((x = i + w) < width)
                                            {
                                                p = (y * width + x) * 4;
                                                dst[p] = (byte)blue;
                                                dst[p + 1] = (byte)green;
                                                dst[p + 2] = (byte)red;
                                                dst[p + 3] = (byte)alpha;
                                            }
                                        }
                                    }
                                }
                            }
                    });
                }
                else
                {
                    // Sequential path with the same block averaging, stepping h by block instead
                    // of deriving it from a row index.
                    for (int h = 0; h < height; h += block)
                    {
                        for (int w = 0; w < width; w += block)
                        {
                            int alpha = 0;
                            int red = 0;
                            int green = 0;
                            int blue = 0;
                            int count = 0;
                            int x;
                            int y;
                            int p;
                            for (int j = 0; j < block; j++)
                            {
                                if ((y = j + h) < height)
                                {
                                    for (int i = 0; i < block; i++)
                                    {
                                        if ((x = i + w) < width)
                                        {
                                            p = (y * width + x) * 4;
                                            blue += src[p];
                                            green += src[p + 1];
                                            red += src[p + 2];
                                            alpha += src[p + 3];
                                            count++;
                                        }
                                    }
                                }
                            }
                            red = (int)Math.Round(red / (double)count, 0, MidpointRounding.ToEven);
                            green = (int)Math.Round(green / (double)count, 0, MidpointRounding.ToEven);
                            blue = (int)Math.Round(blue / (double)count, 0, MidpointRounding.ToEven);
                            alpha = (int)Math.Round(alpha / (double)count, 0, MidpointRounding.ToEven);
                            for (int j = 0; j < block; j++)
                            {
                                if ((y = j + h) < height)
                                {
                                    for (int i = 0; i < block; i++)
                                    {
                                        if ((x = i + w) < width)
                                        {
                                            p = (y * width + x) * 4;
                                            dst[p] = (byte)blue;
                                            dst[p + 1] = (byte)green;
                                            dst[p + 2] = (byte)red;
                                            dst[p + 3] = (byte)alpha;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The whole destination buffer is copied back into the locked bits, so the input
                // bitmap itself is modified before it is unlocked.
                System.Runtime.InteropServices.Marshal.Copy(dst, 0, data.Scan0, dst.Length);
                image.UnlockBits(data);
            }
            // The same bitmap instance is returned whether or not it was changed.
            return image;
        }

        public void Dispose()
        {
        }
    }
}
