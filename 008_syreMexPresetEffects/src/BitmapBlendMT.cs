/*
 * Blends a top bitmap onto a back bitmap using one of nineteen modes, with a strength given as a
 * percentage. Normal draws through GDI+ with top's alpha scaled and returns a new bitmap. Every
 * other mode follows the same steps: it snapshots top's pixels into a managed array, locks back
 * for read/write, and copies back's pixels into a second array. It then rewrites only the first
 * three bytes of each pixel in the overlapping area, passing each row index h to Parallel.For,
 * copies the array into back and returns back itself. Blend maps an integer mode onto the modes
 * table and forwards out-of-range numbers to BitmapBlend.PixelBlend.
 */
using syreMex.Plugin.Threading;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Has no per-call state: the only field is the read-only modes table, and each blend method
    /// works only on its arguments and local buffers.
    /// </summary>
    static class BitmapBlendMT
    {
        /// <summary>
        /// Composites top over back at the origin with top's opacity scaled by blend percent,
        /// leaving both inputs unchanged and returning a bitmap the caller must dispose.
        /// </summary>
        public static Bitmap Normal(Bitmap back, Bitmap top, float blend)
        {
            // The result always has back's size, so a top larger than back is cropped and a
            // smaller top leaves back showing around it.
            var newBmp = new Bitmap(back.Width, back.Height, PixelFormat.Format32bppArgb);
            using (var ia = new ImageAttributes())
            using (var gp = Graphics.FromImage(newBmp))
            {
                var cm = new ColorMatrix();
                // The ones on the diagonal pass red, green, blue and the translation row through
                // unchanged, so only alpha is altered.
                cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = cm.Matrix44 = 1;
                // Matrix33 multiplies each top pixel's alpha: blend 50 turns alpha 255 into about
                // 128 (half visible), and blend 0 makes top invisible so the result equals back.
                cm.Matrix33 = blend / 100f;
                ia.SetColorMatrix(cm);
                // Back must be drawn first so that top is composited over it rather than under it.
                gp.DrawImage(back, new Point());
                // The destination rectangle is top's own size at the origin, so top is not
                // stretched to fit back; anything past back's edges falls outside the bitmap
                // surface.
                gp.DrawImage(top, new Rectangle(new Point(), top.Size), 0, 0, top.Width, top.Height, GraphicsUnit.Pixel, ia);
            }
            // Unlike the other modes, this returns a fresh bitmap, not the back argument.
            return newBmp;
        }
        /// <summary>
        /// Adds top scaled by blend percent to each colour channel of back, saturating at 255, and
        /// writes the result into back itself.
        /// </summary>
        public static Bitmap Add(Bitmap back, Bitmap top, float blend)
        {
            // d is the strength as a fraction: blend 100 gives 1, blend 0 gives 0, which leaves
            // back unchanged.
            double d = blend / 100d;

            // Only the overlap of the two images is processed: back pixels outside it keep their
            // values, and top pixels beyond back are ignored.
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            // The widths serve as row strides in pixels. In Format32bppArgb each row is exactly
            // Width*4 bytes, so the flat index (h*W+w)*4 lines up with the locked data.
            int backW = back.Width;
            int topW = top.Width;

            // result starts as a copy of back and is the buffer written back at the end; dtop is a
            // read-only snapshot of top.
            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            // Top is locked, copied and unlocked before back is locked, so the two locks never
            // overlap, and back and top may be the same bitmap.
            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            // Back is locked ReadWrite because the modified buffer is copied back into this same
            // memory before unlocking.
            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // The whole image is copied in, so pixels outside the overlap and every alpha byte
            // survive the final copy back unchanged.
            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            // Each callback writes only bytes inside row h of result and only reads dtop, so no
            // two rows touch the same bytes.
            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    // With backW 640, h 2 and w 3, the index is (2*640+3)*4 = 5132. Offsets 0, 1
                    // and 2 are blue, green and red in Format32bppArgb memory order; offset 3,
                    // alpha, is never written.
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // Back 200 plus top 100 at blend 50 gives 250. Back 200 plus top 120 at blend
                    // 100 gives 320, which is clamped to 255. Math.Min comes before the cast so
                    // the byte does not wrap around.
                    result[backIdx + 0] = (byte)Math.Min(result[backIdx + 0] + dtop[topIdx + 0] * d, 255);
                    result[backIdx + 1] = (byte)Math.Min(result[backIdx + 1] + dtop[topIdx + 1] * d, 255);
                    result[backIdx + 2] = (byte)Math.Min(result[backIdx + 2] + dtop[topIdx + 2] * d, 255);
                }
            });

            // Writes the full buffer into back's locked memory and then unlocks it, so the
            // caller's back bitmap now holds the blend.
            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Subtracts top scaled by blend percent from each colour channel of back, flooring at 0,
        /// in place.
        /// </summary>
        public static Bitmap Subtract(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // Back 100 minus top 200 at blend 75 gives 100-150 = -50, which becomes 0.
                    // Math.Max runs before the cast so a negative value never reaches the byte
                    // conversion.
                    result[backIdx + 0] = (byte)Math.Max(result[backIdx + 0] - dtop[topIdx + 0] * d, 0);
                    result[backIdx + 1] = (byte)Math.Max(result[backIdx + 1] - dtop[topIdx + 1] * d, 0);
                    result[backIdx + 2] = (byte)Math.Max(result[backIdx + 2] - dtop[topIdx + 2] * d, 0);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Multiplies each normalized back channel by a factor that moves from 1 at blend 0 to the
        /// top value at blend 100, in place.
        /// </summary>
        public static Bitmap Multiply(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // The factor 1-(1-t)*d never exceeds 1 for blend 0..100, so the channel can
                    // only darken. With back 200 and top 128, blend 100 gives 200*128/255 ≈ 100.4,
                    // cast to 100; blend 50 gives a factor ≈ 0.751, so about 150.
                    result[backIdx + 0] = (byte)((result[backIdx + 0] / 255d * (1 - (1 - dtop[topIdx + 0] / 255d) * d)) * 255);
                    result[backIdx + 1] = (byte)((result[backIdx + 1] / 255d * (1 - (1 - dtop[topIdx + 1] / 255d) * d)) * 255);
                    result[backIdx + 2] = (byte)((result[backIdx + 2] / 255d * (1 - (1 - dtop[topIdx + 2] / 255d) * d)) * 255);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Inverts back and the blend-scaled top, multiplies them and inverts the product, so each
        /// channel can only lighten; blend 0 scales top to 0 and returns back unchanged.
        /// </summary>
        public static Bitmap Screen(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // With back 100, top 200 and blend 100, the result is 255 - 155*55/255 ≈
                    // 221.6, which the byte cast truncates to 221.
                    result[backIdx + 0] = (byte)((1 - (1 - result[backIdx + 0] / 255d) * (1 - dtop[topIdx + 0] / 255d * d)) * 255);
                    result[backIdx + 1] = (byte)((1 - (1 - result[backIdx + 1] / 255d) * (1 - dtop[topIdx + 1] / 255d * d)) * 255);
                    result[backIdx + 2] = (byte)((1 - (1 - result[backIdx + 2] / 255d) * (1 - dtop[topIdx + 2] / 255d * d)) * 255);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Applies an overlay in which back's brightness chooses between a multiply and a screen
        /// formula, with top's strength set by blend, in place.
        /// </summary>
        public static Bitmap Overlay(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        // Top is pulled toward 0.5 by blend. At 0.5 both branches below return
                        // back_, so blend 0 leaves the channel unchanged. Top 255 at blend 50
                        // gives top_ ≈ 0.75.
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        // Back 102 (0.4) with top 255 at blend 100 takes the first branch: 2*0.4*1
                        // = 0.8, about 204. A back of 0.5 or more takes the screen-like branch
                        // instead.
                        if (back_ < 0.5)
                            result[backIdx + i] = (byte)(2 * back_ * top_ * 255);
                        else
                            result[backIdx + i] = (byte)((1 - 2 * (1 - back_) * (1 - top_)) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Uses the same two formulas as Overlay, but top_ chooses the branch instead of back, in
        /// place.
        /// </summary>
        public static Bitmap HardLight(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        // Back 200 with top 64 at blend 100 gives top_ ≈ 0.251, so the first
                        // branch yields 2*200*64/255 ≈ 100.4, which becomes 100.
                        if (top_ < 0.5)
                            result[backIdx + i] = (byte)(2 * back_ * top_ * 255);
                        else
                            result[backIdx + i] = (byte)((1 - 2 * (1 - back_) * (1 - top_)) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Raises each normalized back channel to a power set by top: exponents above 1 darken and
        /// exponents below 1 lighten, in place.
        /// </summary>
        public static Bitmap SoftLight(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        // At top_ 0.5 both exponents equal 1, so blend 0 leaves back unchanged.
                        // Back 64 with top 255 at blend 100 uses exponent 0.5: √(64/255) ≈ 0.501,
                        // cast to 127. Top 0 uses exponent 2 and gives about 16.
                        if (top_ < 0.5)
                            result[backIdx + i] = (byte)(Math.Pow(back_, 2 * (1 - top_)) * 255);
                        else
                            result[backIdx + i] = (byte)(Math.Pow(back_, 1 / (2 * top_)) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Splits top_ at 0.5 into a burn-like lower half and a dodge-like upper half, each driven
        /// by the doubled value, in place.
        /// </summary>
        public static Bitmap VividLight(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        if (top_ < 0.5)
                        {
                            // The doubled top_ lies in 0 up to, but not including, 1 here. Because
                            // back_ never exceeds 1, the <= test sends top_ 0 to the zero branch,
                            // so the division below never divides by zero.
                            top_ *= 2;
                            if (back_ <= 1 - top_)
                                result[backIdx + i] = 0;
                            else
                                result[backIdx + i] = (byte)((back_ - (1 - top_)) / top_ * 255);
                        }
                        else
                        {
                            // The doubled top_ lies in 1..2 here. At 2 the divisor 2-top_ is 0,
                            // but back_ < 0 is never true, so that case takes the 255 branch. Back
                            // 102 with top 191 at blend 100 gives a doubled top ≈ 1.498 and a
                            // divisor ≈ 0.502, so 0.4/0.502 ≈ 0.797, about 203.
                            top_ *= 2;
                            if (back_ < 2 - top_)
                                result[backIdx + i] = (byte)(back_ / (2 - top_) * 255);
                            else
                                result[backIdx + i] = (255);
                        }
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Computes back + 2*top - 1 on normalized channels; each half of the split only clamps the
        /// side it can overflow, in place.
        /// </summary>
        public static Bitmap LinearLight(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        if (top_ < 0.5)
                        {
                            // After doubling, top_ is below 1, so top_+back_-1 is below back_ and
                            // can only fall under 0; this branch therefore clamps only at 0.
                            top_ *= 2;
                            if (back_ < 1 - top_)
                                result[backIdx + i] = 0;
                            else
                                result[backIdx + i] = (byte)((top_ + back_ - 1) * 255);
                        }
                        else
                        {
                            // After doubling, top_ is at least 1, so the sum is at least back_ and
                            // can only exceed 1. Back 102 with top 191 at blend 100 gives, in byte
                            // terms, 102 + 382 - 255 = 229, give or take the truncation.
                            top_ *= 2;
                            if (back_ < 2 - top_)
                                result[backIdx + i] = (byte)((top_ + back_ - 1) * 255);
                            else
                                result[backIdx + i] = (255);
                        }
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Lets the doubled top replace back only when it is darker (lower half) or when top minus
        /// one is lighter (upper half), in place.
        /// </summary>
        public static Bitmap PinLight(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 0.5 + (dtop[topIdx + i] / 255d - 0.5) * d;
                        if (top_ < 0.5)
                        {
                            // The result is min(2t, back). Top 51 at blend 100 doubles to 0.4;
                            // against back 178 (≈ 0.698) it gives 0.4*255 = 102.
                            top_ *= 2;
                            if (top_ < back_)
                                result[backIdx + i] = (byte)(top_ * 255);
                            else
                                result[backIdx + i] = (byte)(back_ * 255);
                        }
                        else
                        {
                            // The result is max(back, 2t-1). At blend 0 the doubled top_ is 1, so
                            // top_-1 is 0 and the result is back; at back 0 both branches write 0
                            // anyway.
                            top_ *= 2;
                            if (top_ - 1 < back_)
                                result[backIdx + i] = (byte)(back_ * 255);
                            else
                                result[backIdx + i] = (byte)((top_ - 1) * 255);
                        }
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Brightens back by dividing it by the inverted, blend-scaled top, capped at 1, in place.
        /// </summary>
        public static Bitmap ColorDodge(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        // Top is scaled toward 0, the neutral value here: with top_ 0 the
                        // expression reduces to 256*back_/256 = back_.
                        double top_ = dtop[topIdx + i] / 255d * d;
                        // The 256 constants keep the denominator at least 1 even for a white top,
                        // so it never divides by zero. Back 102 with top 128 at blend 100 gives
                        // 256*0.4/128 = 0.8, about 204. With a white top at full blend, any back
                        // of 1 or more saturates to 255.
                        result[backIdx + i] = (byte)(Math.Min(1, 256 * back_ / (256 - 255 * top_)) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Adds the blend-scaled top to back on normalized channels and saturates at 255, in place.
        /// </summary>
        public static Bitmap LinearDodge(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = dtop[topIdx + i] / 255d * d;
                        // A sum of exactly 1 takes the else branch, which also yields 255. Back
                        // 200 with top 100 at blend 50 gives ≈ 0.98, about 250.
                        if (top_ + back_ > 1)
                            result[backIdx + i] = 255;
                        else
                            result[backIdx + i] = (byte)((top_ + back_) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Darkens back by dividing its inverse by top, with blend pulling top toward white, which
        /// leaves back unchanged, in place.
        /// </summary>
        public static Bitmap ColorBurn(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        // At blend 0, top_ is 1, and the formula below then returns back_ exactly.
                        double top_ = 1 - (1 - dtop[topIdx + i] / 255d) * d;
                        // Once top_+back_ >= 1, (1-back_) is at most top_, so the quotient stays
                        // within 0..1. Top_ can be 0 there only when back_ is 1, which takes the
                        // final 255 branch instead of dividing by zero. Back 153 with top 128 at
                        // blend 100 gives 1 - 102/128 ≈ 0.203, about 51.
                        if (top_ + back_ < 1)
                            result[backIdx + i] = (0);
                        else if (top_ > 0)
                            result[backIdx + i] = (byte)((1 - (1 - back_) / top_) * 255);
                        else
                            result[backIdx + i] = 255;
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Computes back + top - 1 on normalized channels, floored at 0, with blend pulling top
        /// toward white, in place.
        /// </summary>
        public static Bitmap LinearBurn(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = 1 - (1 - dtop[topIdx + i] / 255d) * d;
                        // Back 153 with top 128 at blend 100 gives about 153 + 128 - 255 = 26
                        // before truncation. A white top or blend 0 makes top_ 1, which returns
                        // back unchanged.
                        if (top_ + back_ < 1)
                            result[backIdx + i] = 0;
                        else
                            result[backIdx + i] = (byte)((top_ + back_ - 1) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Moves each channel from back toward min(back, top) by the fraction d, so back changes
        /// only where top is darker, in place.
        /// </summary>
        public static Bitmap Darken(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // Back 200 with top 100 at blend 50 gives 200 + (100-200)*0.5 = 150. If top is
                    // greater than or equal to back, the difference is 0 and the byte is
                    // unchanged.
                    result[backIdx + 0] = (byte)(result[backIdx + 0] + (Math.Min(result[backIdx + 0], dtop[topIdx + 0]) - result[backIdx + 0]) * d);
                    result[backIdx + 1] = (byte)(result[backIdx + 1] + (Math.Min(result[backIdx + 1], dtop[topIdx + 1]) - result[backIdx + 1]) * d);
                    result[backIdx + 2] = (byte)(result[backIdx + 2] + (Math.Min(result[backIdx + 2], dtop[topIdx + 2]) - result[backIdx + 2]) * d);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Moves each channel from back toward max(back, top) by the fraction d, so back changes
        /// only where top is lighter, in place.
        /// </summary>
        public static Bitmap Lighten(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // Back 100 with top 200 at blend 25 gives 100 + (200-100)*0.25 = 125. If top
                    // is less than or equal to back, the byte is unchanged.
                    result[backIdx + 0] = (byte)(result[backIdx + 0] + (Math.Max(result[backIdx + 0], dtop[topIdx + 0]) - result[backIdx + 0]) * d);
                    result[backIdx + 1] = (byte)(result[backIdx + 1] + (Math.Max(result[backIdx + 1], dtop[topIdx + 1]) - result[backIdx + 1]) * d);
                    result[backIdx + 2] = (byte)(result[backIdx + 2] + (Math.Max(result[backIdx + 2], dtop[topIdx + 2]) - result[backIdx + 2]) * d);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Writes the absolute difference between back and the blend-scaled top into each colour
        /// channel, in place.
        /// </summary>
        public static Bitmap Difference(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    // Top is scaled before the difference is taken. Back 50 with top 200 gives
                    // |50-200| = 150 at blend 100 and |50-100| = 50 at blend 50. Blend 0 returns
                    // back.
                    result[backIdx + 0] = (byte)Math.Abs(result[backIdx + 0] - dtop[topIdx + 0] * d);
                    result[backIdx + 1] = (byte)Math.Abs(result[backIdx + 1] - dtop[topIdx + 1] * d);
                    result[backIdx + 2] = (byte)Math.Abs(result[backIdx + 2] - dtop[topIdx + 2] * d);
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }
        /// <summary>
        /// Computes back + top - 2*back*top on normalized channels with top scaled by blend, in
        /// place.
        /// </summary>
        public static Bitmap Exclusion(Bitmap back, Bitmap top, float blend)
        {
            double d = blend / 100d;
            int width = Math.Min(back.Width, top.Width);
            int height = Math.Min(back.Height, top.Height);
            int backW = back.Width;
            int topW = top.Width;

            byte[] result = new byte[back.Width * back.Height * 4];
            byte[] dtop = new byte[top.Width * top.Height * 4];

            var bdTop = top.LockBits(new Rectangle(new Point(), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdTop.Scan0, dtop, 0, dtop.Length);
            top.UnlockBits(bdTop);

            var bdBack = back.LockBits(new Rectangle(new Point(), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            Marshal.Copy(bdBack.Scan0, result, 0, result.Length);

            Parallel.For(0, height, h =>
            {
                for (int w = 0; w < width; w++)
                {
                    int backIdx = (h * backW + w) * 4;
                    int topIdx = (h * topW + w) * 4;
                    for (int i = 0; i < 3; i++)
                    {
                        double back_ = result[backIdx + i] / 255d;
                        double top_ = dtop[topIdx + i] / 255d * d;
                        // A back of 0.5 always gives 0.5, whatever top is, and the cast truncates
                        // 127.5 to 127. A back of 0 returns the scaled top itself.
                        result[backIdx + i] = (byte)(((1 - top_) * back_ + (1 - back_) * top_) * 255);
                    }
                }
            });

            Marshal.Copy(result, 0, bdBack.Scan0, result.Length);
            back.UnlockBits(bdBack);

            return back;
        }

        /// <summary>
        /// The position of each entry is its mode number, from 0 for Normal to 18 for Exclusion.
        /// Blend indexes this array directly, so inserting or reordering an entry renumbers every
        /// mode after it.
        /// </summary>
        private static readonly Func<Bitmap, Bitmap, float, Bitmap>[] modes =
        {
            Normal, Add, Subtract, Multiply, Screen, Overlay, HardLight, SoftLight, VividLight, LinearLight,
            PinLight, ColorDodge, LinearDodge, ColorBurn, LinearBurn, Darken, Lighten, Difference, Exclusion
        };

        /// <summary>
        /// <see cref="BitmapBlend.Blend"/>の並列版です。モードの番号も同じです。
        /// </summary>
        public static Bitmap Blend(Bitmap back, Bitmap top, int mode, float blend)
        {
            // Numbers 0..18 select from the table. Mode 0 returns a new bitmap, while 1..18 modify
            // back in place and return it.
            if (mode >= 0 && mode < modes.Length)
                return modes[mode](back, top, blend);
            // Any other number, including negatives, is forwarded with the same arguments plus
            // true.
            return BitmapBlend.PixelBlend(back, top, mode, blend, true);
        }
    }
}
