/*
 * Applies a 5×5 convolution to a bitmap and writes the result back into the same image. The pixels
 * are copied out of the locked bitmap into a byte array. Each output pixel is a weighted sum over
 * its 5×5 neighbourhood, read from that unchanged copy with coordinates clamped at the borders.
 * The results are copied back before unlocking. The alpha flag switches the colour channels from
 * plain weighted sums to alpha-weighted averages.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    static class Convolution
    {
        /// <summary>
        /// The caller's Bitmap is changed in place and returned. Every channel is computed as
        /// sum/divisor + offset and clamped to 0–255. In alpha mode the colour channels use the
        /// weighted alpha sum as their divisor instead of div.
        /// </summary>
        public static Bitmap ConvolutionImage(Bitmap image, Matrix5D matrix, double div, double offset, bool alpha)
        {
            int width = image.Width;
            int height = image.Height;
            // Four bytes per pixel, stored in memory as B, G, R, A in Format32bppArgb, so offset 0
            // is blue and offset 3 is alpha.
            byte[] data = new byte[width * height * 4];
            // Results go to a separate buffer, so every neighbourhood is read from original pixels
            // rather than ones already filtered earlier in the scan.
            byte[] outdata = new byte[data.Length];

            // Locking as Format32bppArgb gives the four-byte layout that the index arithmetic
            // below relies on.
            BitmapData imagedata = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imagedata.Scan0, data, 0, data.Length);


            double a = 0;
            double r = 0;
            double g = 0;
            double b = 0;

            int idx = 0;

            // Alpha mode weights each colour sample by its alpha. For example, with two taps of
            // weight 1, one opaque pixel with red 255 and one transparent pixel with red 0, r =
            // 255·255 and a = 255, so red comes out 255: transparent neighbours do not darken
            // edges.
            if(alpha)
            {
                for(int y=0;y<height;y++)
                {
                    for(int x=0;x<width;x++)
                    {
                        a = r = g = b = 0;

                        for(int i=0;i<5;i++)
                        {
                            // Out-of-range columns repeat the edge pixel. At x = 0 and i = 0, xi =
                            // -2 is clamped to 0.
                            int xi = x + i - 2;
                            if(xi < 0) xi = 0;
                            else if(xi >= width) xi = width - 1;

                            for(int j=0;j<5;j++)
                            {
                                // i selects the horizontal offset and j the vertical offset, each
                                // minus 2, so matrix[2, 2] weights the centre pixel. Zero weights
                                // skip the read entirely.
                                double k = matrix[i, j];
                                if(k != 0)
                                {
                                    int yj = y + j - 2;
                                    if(yj < 0) yj = 0;
                                    else if(yj >= height) yj = height - 1;


                                    // Shifting left by 2 multiplies the pixel index by four bytes
                                    // per pixel.
                                    idx = (yj * width + xi) << 2;
                                    byte ta = data[idx + 3];
                                    r += data[idx + 2] * k * ta;
                                    g += data[idx + 1] * k * ta;
                                    b += data[idx + 0] * k * ta;
                                    a += ta * k;
                                }
                            }
                        }

                        idx = (y * width + x) << 2;

                        // Colour is normalised by the weighted alpha sum a, not by div, which
                        // undoes the alpha weighting applied in the sums above.
                        double ret = b / a + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx] = (byte)ret;

                        ret = g / a + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 1] = (byte)ret;
                        
                        ret = r / a + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 2] = (byte)ret;
                        
                        // Only the alpha channel itself is scaled by div in this mode.
                        ret = a / div + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 3] = (byte)ret;
                    }
                }
            }
            else
            {
                for(int y=0;y<height;y++)
                {
                    for(int x=0;x<width;x++)
                    {
                        a = r = g = b = 0;

                        for(int i=0;i<5;i++)
                        {
                            int xi = x + i - 2;
                            if(xi < 0) xi = 0;
                            else if(xi >= width) xi = width - 1;

                            for(int j=0;j<5;j++)
                            {
                                double k = matrix[i, j];
                                if(k != 0)
                                {
                                    int yj = y + j - 2;
                                    if(yj < 0) yj = 0;
                                    else if(yj >= height) yj = height - 1;


                                    idx = (yj * width + xi) << 2;
                                    // Without alpha weighting, all four channels are independent
                                    // weighted sums.
                                    a += data[idx + 3] * k;
                                    r += data[idx + 2] * k;
                                    g += data[idx + 1] * k;
                                    b += data[idx + 0] * k;
                                }
                            }
                        }

                        idx = (y * width + x) << 2;

                        // Every channel here uses the same divisor, div.
                        double ret = b / div + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx] = (byte)ret;

                        ret = g / div + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 1] = (byte)ret;
                        
                        ret = r / div + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 2] = (byte)ret;
                        
                        ret = a / div + offset;
                        if(ret < 0) ret = 0;
                        else if(ret > 255) ret = 255;
                        outdata[idx + 3] = (byte)ret;
                    }
                }
            }
            
            // The results must be copied back before UnlockBits, which commits them to the bitmap.
            Marshal.Copy(outdata, 0, imagedata.Scan0, outdata.Length);
            image.UnlockBits(imagedata);

            return image;
        }
    }
}
