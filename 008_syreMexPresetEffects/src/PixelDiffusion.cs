/*
 * Scatters a bitmap's pixels in place by swapping each pixel with a randomly chosen one nearby.
 * Both public methods copy the locked pixels into a byte array and walk it row by row, exchanging
 * four-byte pixels through Swap, then copy back and unlock. Swaps happen in the same buffer, so a
 * pixel moved earlier can be moved again when its new position is visited. The two methods differ
 * only when the random target falls outside the image. Diffusion redraws the offset, while
 * DiffusionOutImage clears the current pixel to zero.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    static class PixelDiffusion
    {
        public static Bitmap Diffusion(Bitmap image, int zone)
        {
            int width = image.Width;
            int height = image.Height;
            byte[] data = new byte[width * height * 4];

            // A new time-seeded generator is created on each call.
            Random r = new Random();

            BitmapData imageData = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, data, 0, data.Length);


            for(int y=0;y<height;y++)
            {
                for(int x=0;x<width;x++)
                {
                    int dy = -1;
                    while(dy < 0 || dy >= height)
                    {
                        // Random.Next excludes its upper bound, so offsets run from -zone to
                        // zone-1 (zone 3 gives -3..2). The draw repeats until the row lies inside
                        // the image.
                        dy = y + r.Next(-zone, zone);
                    }

                    int dx = -1;
                    while(dx < 0 || dx >= width)
                    {
                        dx = x + r.Next(-zone, zone);
                    }

                    // A pixel whose drawn target is itself is left where it is.
                    if(dy != y || dx != x)
                    {
                        int pos = (y * width + x) << 2;
                        int dpos = (dy * width + dx) << 2;

                        Swap(data, pos, dpos);
                    }
                }
            }

            Marshal.Copy(data, 0, imageData.Scan0, data.Length);
            image.UnlockBits(imageData);

            return image;
        }


        public static Bitmap DiffusionOutImage(Bitmap image, int zone)
        {
            int width = image.Width;
            int height = image.Height;
            byte[] data = new byte[width * height * 4];

            Random r = new Random();


            BitmapData imageData = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, data, 0, data.Length);


            for(int y=0;y<height;y++)
            {
                for(int x=0;x<width;x++)
                {
                    // Only one draw is made here. A target off the image clears the pixel instead
                    // of retrying, so pixels near the border can vanish.
                    int dy = y + r.Next(-zone, zone);
                    if(dy < 0 || dy >= height)
                    {
                        ClearPixel(data, ((y * width + x) << 2));
                    }
                    else
                    {
                        // The column is drawn only after the row has landed inside the image.
                        int dx = x + r.Next(-zone, zone);
                        if(dx < 0 || dx >= width)
                        {
                            ClearPixel(data, ((y * width + x) << 2));
                        }
                        else if(dy != y || dx != x)
                        {
                            int pos = (y * width + x) << 2;
                            int dpos = (dy * width + dx) << 2;

                            Swap(data, pos, dpos);
                        }
                    }
                }
            }

            Marshal.Copy(data, 0, imageData.Scan0, data.Length);
            image.UnlockBits(imageData);

            return image;
        }


        /// <summary>
        /// Exchanges all four bytes (B, G, R, A) of two pixels, so colour and transparency move
        /// together.
        /// </summary>
        static void Swap(byte[] data, int pos, int dpos)
        {
            byte t = data[pos];
            data[pos] = data[dpos];
            data[dpos] = t;

            t = data[pos + 1];
            data[pos + 1] = data[dpos + 1];
            data[dpos + 1] = t;

            t = data[pos + 2];
            data[pos + 2] = data[dpos + 2];
            data[dpos + 2] = t;

            t = data[pos + 3];
            data[pos + 3] = data[dpos + 3];
            data[dpos + 3] = t;
        }

        /// <summary>
        /// Setting all four bytes to zero leaves a fully transparent black pixel.
        /// </summary>
        static void ClearPixel(byte[] data, int pos)
        {
            data[pos] = 0;
            data[pos + 1] = 0;
            data[pos + 2] = 0;
            data[pos + 3] = 0;
        }
    }
}
