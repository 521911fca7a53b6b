/*
 * Cuts transparency into an image from a mask. For each pixel, the mask's byte at offset 0 is
 * subtracted from the image's alpha, floored at 0, and the changed image is returned as the same
 * object.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    internal static class Masking
    {
        public static Bitmap Mask(Bitmap image, Bitmap mask)
        {
            var imageBytes = new byte[image.Width * image.Height * 4];
            var maskBytes = new byte[imageBytes.Length];

            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, imageBytes, 0, imageBytes.Length);

            // The mask is read with the image's byte count, so it needs at least as many pixels as
            // the image. Pixels are paired by buffer position.
            var maskData = mask.LockBits(new Rectangle(new Point(), mask.Size),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(maskData.Scan0, maskBytes, 0, maskBytes.Length);
            mask.UnlockBits(maskData);

            for (int i = 0; i < imageBytes.Length; i += 4)
            {
                // A mask byte of 0 leaves the pixel alone. Alpha 200 with mask 50 becomes 150, and
                // mask 255 clears any alpha to 0.
                if (maskBytes[i] > 0)
                {
                    int alpha = imageBytes[i + 3] - maskBytes[i];
                    if (alpha < 0) imageBytes[i + 3] = 0;
                    else if (imageBytes[i + 3] >= alpha) imageBytes[i + 3] = (byte)alpha;
                }
            }

            Marshal.Copy(imageBytes, 0, imageData.Scan0, imageBytes.Length);
            image.UnlockBits(imageData);

            return image;
        }
    }
}
