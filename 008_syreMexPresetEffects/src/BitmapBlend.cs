/*
 * Blends a top bitmap onto a back bitmap using one of many per-channel formulas, each scaled by a
 * strength given in percent (b = blend/100, so 100 is the full effect). Normal draws through GDI+
 * into a new bitmap. The formulas from Add to Exclusion copy both bitmaps' 32bpp ARGB bytes into
 * arrays, rewrite back's blue, green and red bytes over the area both images cover, copy the array
 * back and return back itself, so the caller's bitmap is changed. Blend picks a formula by number
 * through the modes table and sends -1 and the HLS modes to PixelBlend, which Util can run row by
 * row on several threads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    static class BitmapBlend
    {
        /// <summary>
        /// Returns a new bitmap the size of back. Back is drawn at the origin, then top is drawn
        /// unscaled at the origin with its alpha multiplied by blend/100. Unlike the table modes
        /// that follow, back is left unchanged and the caller owns the returned bitmap. Any part of
        /// top beyond back's edges is cut off.
        /// </summary>
        public static Bitmap Normal(Bitmap back, Bitmap top, float blend)
        {
            // Format32bppArgb gives the result an alpha channel whatever back's own format is.
            Bitmap ret = new Bitmap(back.Width, back.Height, PixelFormat.Format32bppArgb);

            using (ImageAttributes attr = new ImageAttributes())
            using (Graphics g = Graphics.FromImage(ret))
            {
                ColorMatrix cm = new ColorMatrix();
                cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = cm.Matrix44 = 1;
                // Matrix33 scales the alpha channel. For example, blend 40 gives 0.4, so a fully
                // opaque top pixel is drawn with alpha 102 of 255 over back.
                cm.Matrix33 = blend / 100f;
                attr.SetColorMatrix(cm);

                g.DrawImage(back, new Point(0, 0));
                // The destination rectangle is top's own size, so top is not stretched to fit
                // back; the attributes carry only the alpha scale.
                g.DrawImage(top, new Rectangle(new Point(0, 0), top.Size), 0, 0, top.Width, top.Height, GraphicsUnit.Pixel, attr);
            }
            return ret;
        }

        /// <summary>
        /// Adds top times b to back per color byte, capped at 255. For example, back 200, top 100
        /// and blend 50 give 200 + 50 = 250, while top 120 gives 260, stored as 255. Every mode
        /// down to Exclusion repeats the same copy-out, loop and write-back steps.
        /// </summary>
        public static Bitmap Add(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            // Only the shared top-left area is blended. A 100x50 back with an 80x60 top processes
            // 80x50 pixels, and the rest of back keeps its bytes.
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            // Pixels in Format32bppArgb are four bytes each, so width*height*4 holds the whole
            // image and rows line up with the index (y*width + x)*4 used below.
            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            // Top is copied out and unlocked before back is locked, so only one bitmap is locked
            // at a time. LockBits delivers 32bpp ARGB whatever top's stored format is.
            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            // ReadWrite lets the changed bytes be written into back's own memory at the end. Back
            // stays locked until the UnlockBits after the loop.
            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    // Each index uses its own image's width because the two bitmaps may differ in
                    // width.
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    // In memory the bytes run B, G, R, A, so offsets 0 to 2 are blue, green and
                    // red; offset 3 (alpha) is never touched.
                    bbuf[bi] = (byte)Math.Min(bbuf[bi] + tbuf[ti] * b, 255);
                    bbuf[bi + 1] = (byte)Math.Min(bbuf[bi + 1] + tbuf[ti + 1] * b, 255);
                    bbuf[bi + 2] = (byte)Math.Min(bbuf[bi + 2] + tbuf[ti + 2] * b, 255);
                }

            // Copying the buffer back before unlocking is what puts the results into back; without
            // it the loop's work would be lost.
            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Subtracts top times b from back per color byte, floored at 0. For example, back 100, top
        /// 160 and blend 50 give 100 - 80 = 20, while top 255 would give -27.5, stored as 0.
        /// </summary>
        public static Bitmap Subtract(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    bbuf[bi] = (byte)Math.Max(bbuf[bi] - tbuf[ti] * b, 0);
                    bbuf[bi + 1] = (byte)Math.Max(bbuf[bi + 1] - tbuf[ti + 1] * b, 0);
                    bbuf[bi + 2] = (byte)Math.Max(bbuf[bi + 2] - tbuf[ti + 2] * b, 0);
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Darkens back by multiplying each color by top's normalized value, with the effect
        /// weakened by blend. For blend between 0 and 100 the products stay in 0..255.
        /// </summary>
        public static Bitmap Multiply(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    // Top is pulled toward white first: the factor is 1 - (1 - top)*b, so blend 0
                    // gives factor 1. For example, back 200, top 128 and blend 100 give
                    // 200*128/255 = 100.4, truncated to 100.
                    bbuf[bi] = (byte)((bbuf[bi] / 255.0) * (1 - (1 - tbuf[ti] / 255.0) * b) * 255);
                    bbuf[bi + 1] = (byte)((bbuf[bi + 1] / 255.0) * (1 - (1 - tbuf[ti + 1] / 255.0) * b) * 255);
                    bbuf[bi + 2] = (byte)((bbuf[bi + 2] / 255.0) * (1 - (1 - tbuf[ti + 2] / 255.0) * b) * 255);
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Lightens back with the screen formula, using top scaled toward black by b.
        /// </summary>
        public static Bitmap Screen(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    // Computes 1 - (1 - back)(1 - top*b) in 0..1 and scales it to a byte. With
                    // back 100, top 200 and blend 100, (1 - 0.392)(1 - 0.784) = 0.131, so
                    // 0.869*255 = 221.6, stored as 221. With blend 0 the byte comes back at about
                    // its old value.
                    bbuf[bi] = (byte)((1 - (1 - bbuf[bi] / 255.0) * (1 - (tbuf[ti] / 255.0) * b)) * 255);
                    bbuf[bi + 1] = (byte)((1 - (1 - bbuf[bi + 1] / 255.0) * (1 - (tbuf[ti + 1] / 255.0) * b)) * 255);
                    bbuf[bi + 2] = (byte)((1 - (1 - bbuf[bi + 2] / 255.0) * (1 - (tbuf[ti + 2] / 255.0) * b)) * 255);
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// This mode and the five light modes after it share a per-channel loop over c = 0..2 that
        /// works on 0..1 values and uses the same rule for scaling top.
        /// </summary>
        public static Bitmap Overlay(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        // Blend moves top toward mid grey rather than toward zero: tColor = 0.5 +
                        // (top - 0.5)*b. Blend 0 gives 0.5, which makes both branches below return
                        // back's own value, and blend 100 uses top as is.
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        // Overlay picks the formula by back's value: dark back (below 0.5) is
                        // multiplied and light back is screened. For example, back 50, top 200 and
                        // blend 100 give 2*50*200/255 = 78.4, stored as 78.
                        if (bColor < 0.5)
                            bbuf[bi + c] = (byte)(2 * bColor * tColor * 255);
                        else
                            bbuf[bi + c] = (byte)((1 - 2 * (1 - bColor) * (1 - tColor)) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Uses the same two formulas as Overlay, but the branch is chosen by top rather than back.
        /// </summary>
        public static Bitmap HardLight(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        // A tColor below 0.5 multiplies; otherwise the pixel is screened. For
                        // example, back 200, top 50 and blend 100 give tColor 0.196 and
                        // 2*200*50/255 = 78.4, stored as 78.
                        if (tColor < 0.5)
                            bbuf[bi + c] = (byte)(2 * bColor * tColor * 255);
                        else
                            bbuf[bi + c] = (byte)((1 - 2 * (1 - bColor) * (1 - tColor)) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Raises back to a power that tColor sets, with mid-grey tColor (also what blend 0
        /// produces) as the neutral point.
        /// </summary>
        public static Bitmap SoftLight(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        // Below 0.5 the exponent 2(1 - tColor) is above 1 and darkens; otherwise
                        // 1/(2 tColor) is at most 1 and lightens. Exactly 0.5 gives exponent 1.
                        // For example, back 64 (0.251) with tColor 1 gives sqrt(0.251) = 0.501,
                        // about 127.
                        if (tColor < 0.5)
                            bbuf[bi + c] = (byte)(Math.Pow(bColor, (2 * (1 - tColor))) * 255);
                        else
                            bbuf[bi + c] = (byte)(Math.Pow(bColor, (1 / (2 * tColor))) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Burns or dodges back depending on which half tColor falls in, after doubling tColor to
        /// the range 0..2. Mid grey leaves back unchanged.
        /// </summary>
        public static Bitmap VividLight(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        if (tColor < 0.5)
                        {
                            tColor *= 2;
                            // In the dark half, 2t lies in [0, 1). Values at or under 1 - 2t
                            // become 0 and the rest stretch linearly up to 1. When tColor is 0 the
                            // test holds for every back value, so the division never sees zero.
                            // For example, back 0.8 and tColor 0.3 give (0.8 - 0.4)/0.6 = 0.667,
                            // about 170.
                            if (bColor <= 1 - tColor)
                                bbuf[bi + c] = 0;
                            else
                                bbuf[bi + c] = (byte)(((bColor - (1 - tColor)) / tColor) * 255);
                        }
                        else
                        {
                            tColor *= 2;
                            // In the light half, 2t lies in [1, 2]. Back below 2 - 2t is divided
                            // by that bound, and the rest saturate to 255. At tColor 1 the bound
                            // is 0, so no back value passes and the division by zero is skipped.
                            // For example, back 0.4 and tColor 0.75 give 0.4/0.5 = 0.8, about 204.
                            if (bColor < 2 - tColor)
                                bbuf[bi + c] = (byte)((bColor / (2 - tColor)) * 255);
                            else
                                bbuf[bi + c] = 255;
                        }
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Both halves compute back + 2*tColor - 1; the dark half floors the result at 0 and the
        /// light half caps it at 255.
        /// </summary>
        public static Bitmap LinearLight(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        if (tColor < 0.5)
                        {
                            tColor *= 2;
                            // For example, back 0.3 and tColor 0.6 give 2t = 1.2. Since 0.3 < 0.8,
                            // the result is (1.2 + 0.3 - 1)*255 = 127.5, stored as 127.
                            if (bColor < (1 - tColor))
                                bbuf[bi + c] = 0;
                            else
                                bbuf[bi + c] = (byte)(((tColor + bColor) - 1) * 255);
                        }
                        else
                        {
                            tColor *= 2;
                            if (bColor < 2 - tColor)
                                bbuf[bi + c] = (byte)(((tColor + bColor) - 1) * 255);
                            else
                                bbuf[bi + c] = 255;
                        }
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// The dark half keeps the smaller of 2*tColor and back; the light half keeps the larger of
        /// 2*tColor - 1 and back. Mid grey therefore leaves back as is.
        /// </summary>
        public static Bitmap PinLight(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 0.5 + (tbuf[ti + c] / 255.0 - 0.5) * b;

                        if (tColor < 0.5)
                        {
                            tColor *= 2;
                            // For example, back 0.7 and tColor 0.2 give 2t = 0.4, which is
                            // smaller, so the result is about 102. On a tie the else branch writes
                            // back's value, which is the same number.
                            if (tColor < bColor)
                                bbuf[bi + c] = (byte)(tColor * 255);
                            else
                                bbuf[bi + c] = (byte)(bColor * 255);
                        }
                        else
                        {
                            tColor *= 2;
                            if (tColor - 1 < bColor)
                                bbuf[bi + c] = (byte)(bColor * 255);
                            else
                                bbuf[bi + c] = (byte)((tColor - 1) * 255);
                        }
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Brightens back by dividing it by the inverted top. Here blend scales top toward black
        /// (tColor = top*b), so blend 0 gives a divisor of 256 and leaves back at 256/256 of
        /// itself.
        /// </summary>
        public static Bitmap ColorDodge(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = (tbuf[ti + c] / 255.0) * b;

                        // The denominator 256 - 255*tColor never falls below 1, so there is no
                        // division by zero, and Math.Min caps the result at 1. For example, back
                        // 0.5 and tColor 0.5 give 128/128.5 = 0.996, stored as 254.
                        bbuf[bi + c] = (byte)(Math.Min(1, (256 * bColor) / (256 - (255 * tColor))) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Adds top*b to back in the 0..1 range.
        /// </summary>
        public static Bitmap LinearDodge(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = (tbuf[ti + c] / 255.0) * b;

                        // A sum past 1 saturates to 255. For example, back 0.6 and tColor 0.3 give
                        // 0.9, about 229.
                        if (tColor + bColor > 1) bbuf[bi + c] = 255;
                        else bbuf[bi + c] = (byte)((tColor + bColor) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Darkens back by dividing its inverse by top.
        /// </summary>
        public static Bitmap ColorBurn(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        // Blend pulls top toward white here, so blend 0 gives tColor 1, which
                        // burns nothing.
                        tColor = 1 - (1 - tbuf[ti + c] / 255.0) * b;

                        // Sums under 1 become 0; otherwise back is burned to 1 - (1 -
                        // back)/tColor. A tColor of 0 reaches the last case only when back is 1,
                        // which stays 255. For example, back 0.8, top 0.5 and blend 100 give 1 -
                        // 0.2/0.5 = 0.6, about 153.
                        if (tColor + bColor < 1) bbuf[bi + c] = 0;
                        else if (tColor > 0) bbuf[bi + c] = (byte)((1 - ((1 - bColor) / tColor)) * 255);
                        else bbuf[bi + c] = 255;
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Computes back + tColor - 1 with the same white-leaning tColor as ColorBurn, floored at
        /// 0. For example, back 0.7, top 0.5 and blend 100 give 0.2, about 51.
        /// </summary>
        public static Bitmap LinearBurn(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = 1 - (1 - tbuf[ti + c] / 255.0) * b;

                        if (tColor + bColor < 1) bbuf[bi + c] = 0;
                        else bbuf[bi + c] = (byte)(((tColor + bColor) - 1) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Moves each color of back toward the darker of the two bytes by fraction b.
        /// </summary>
        public static Bitmap Darken(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;

                    // For example, back 200, top 100 and blend 50 give 200 + (100 - 200)*0.5 =
                    // 150. Where top is brighter, the minimum is back and the byte is unchanged.
                    bbuf[bi] = (byte)(bbuf[bi] + (Math.Min(bbuf[bi], tbuf[ti]) - bbuf[bi]) * b);
                    bbuf[bi + 1] = (byte)(bbuf[bi + 1] + (Math.Min(bbuf[bi + 1], tbuf[ti + 1]) - bbuf[bi + 1]) * b);
                    bbuf[bi + 2] = (byte)(bbuf[bi + 2] + (Math.Min(bbuf[bi + 2], tbuf[ti + 2]) - bbuf[bi + 2]) * b);
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Mirrors Darken with Math.Max: each color moves toward the brighter byte by fraction b.
        /// For example, back 100, top 200 and blend 50 give 150, and a darker top leaves back
        /// unchanged.
        /// </summary>
        public static Bitmap Lighten(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    bbuf[bi] = (byte)(bbuf[bi] + (Math.Max(bbuf[bi], tbuf[ti]) - bbuf[bi]) * b);
                    bbuf[bi + 1] = (byte)(bbuf[bi + 1] + (Math.Max(bbuf[bi + 1], tbuf[ti + 1]) - bbuf[bi + 1]) * b);
                    bbuf[bi + 2] = (byte)(bbuf[bi + 2] + (Math.Max(bbuf[bi + 2], tbuf[ti + 2]) - bbuf[bi + 2]) * b);
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Takes the absolute difference between back and top*b per color byte.
        /// </summary>
        public static Bitmap Difference(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    // For example, back 50, top 200 and blend 100 give |50 - 200| = 150. For blend
                    // between 0 and 100 the result stays within 0..255.
                    bbuf[bi] = (byte)Math.Abs((bbuf[bi] - tbuf[ti] * b));
                    bbuf[bi + 1] = (byte)Math.Abs((bbuf[bi + 1] - tbuf[ti + 1] * b));
                    bbuf[bi + 2] = (byte)Math.Abs((bbuf[bi + 2] - tbuf[ti + 2] * b));
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }
        /// <summary>
        /// Exclusion on 0..1 values, with top scaled toward black by b.
        /// </summary>
        public static Bitmap Exclusion(Bitmap back, Bitmap top, float blend)
        {
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] bbuf = new byte[back.Width * back.Height * 4];
            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            bmpData = back.LockBits(new Rectangle(new Point(0, 0), back.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, bbuf, 0, bbuf.Length);

            int bi, ti;
            double bColor, tColor;
            for (int y = 0; y < mh; y++)
                for (int x = 0; x < mw; x++)
                {
                    bi = (y * bwidth + x) * 4;
                    ti = (y * twidth + x) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        bColor = bbuf[bi + c] / 255.0;
                        tColor = (tbuf[ti + c] / 255.0) * b;

                        // The expression equals back + t - 2*back*t. Back 0.5 gives 0.5 for any
                        // top, and tColor 0 (blend 0) leaves back as it was.
                        bbuf[bi + c] = (byte)(((1 - tColor) * bColor + ((1 - bColor) * tColor)) * 255);
                    }
                }

            Marshal.Copy(bbuf, 0, bmpData.Scan0, bbuf.Length);
            back.UnlockBits(bmpData);
            return back;
        }

        /// <summary>
        /// An entry's position is the mode number Blend receives: 0 is Normal and 18 is Exclusion.
        /// Inserting or reordering entries renumbers every later mode for all callers, and the
        /// length (19) is where PixelBlend's numbers begin.
        /// </summary>
        private static readonly Func<Bitmap, Bitmap, float, Bitmap>[] modes =
        {
            Normal, Add, Subtract, Multiply, Screen, Overlay, HardLight, SoftLight, VividLight, LinearLight,
            PinLight, ColorDodge, LinearDodge, ColorBurn, LinearBurn, Darken, Lighten, Difference, Exclusion
        };

        /// <summary>
        /// 番号で指定したモードで合成します。0～18はブレンドエフェクトの一覧の順(通常～除外)、
        /// 19～22は色相・彩度・カラー・明度です。
        /// -1は色とアルファを不透明度で重み付けして足し合わせます(タイムワープが不透明度 1-t と t で
        /// 描いた前後のフレームを1枚に戻すのに使います)。
        /// </summary>
        public static Bitmap Blend(Bitmap back, Bitmap top, int mode, float blend)
        {
            // Numbers 0..18 index the table. Mode 0 returns a new bitmap, while the other table
            // modes return back itself after changing it.
            if (mode >= 0 && mode < modes.Length)
                return modes[mode](back, top, blend);
            // Any number outside the table goes here on one thread. A value other than -1, 19, 20,
            // 21 or 22 takes the HLS path with no component copied, so back is blended toward its
            // own HLS round trip.
            return PixelBlend(back, top, mode, blend, false);
        }

        /// <summary>
        /// <see cref="Blend"/>の-1と19～22です。<see cref="BitmapBlendMT"/>からも使います。
        /// </summary>
        internal static Bitmap PixelBlend(Bitmap back, Bitmap top, int mode, float blend, bool multiThread)
        {
            // Only top is copied here; back's bytes reach the lambda as bbuf through
            // Util.ProcessPixels, and the bitmap that call returns is the result. Overlap area,
            // byte order and blend scale are the same as in the table modes.
            double b = blend / 100.0;
            int mw = Math.Min(back.Width, top.Width), mh = Math.Min(back.Height, top.Height);

            int bwidth = back.Width, twidth = top.Width;

            byte[] tbuf = new byte[top.Width * top.Height * 4];

            var bmpData = top.LockBits(new Rectangle(new Point(0, 0), top.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, tbuf, 0, tbuf.Length);
            top.UnlockBits(bmpData);

            return Util.ProcessPixels(back, (bbuf, work) =>
            {
                // Util.For runs the body for rows 0..mh-1, spread over threads when multiThread is
                // set. Each pass writes only row y of bbuf and only reads tbuf, so no two rows
                // write the same bytes.
                Util.For(mh, multiThread, y =>
                {
                    for (int x = 0; x < mw; x++)
                    {
                        int bi = (y * bwidth + x) * 4;
                        int ti = (y * twidth + x) * 4;
                        // Mode -1 takes an alpha-weighted mean of the two colors, with top's alpha
                        // scaled by b, and sums the alphas. For example, back red 200 at alpha 153
                        // and top red 100 at alpha 102 with blend 100 give (200*153 + 100*102)/255
                        // = 160 and alpha 255.
                        if (mode == -1)
                        {
                            double ba = bbuf[bi + 3], ta = tbuf[ti + 3] * b, sum = ba + ta;
                            // When both alphas are 0 the sum is 0. The colors are then left as
                            // they were rather than divided by zero, and alpha becomes 0.
                            if (sum > 0)
                                for (int c = 0; c < 3; c++)
                                    bbuf[bi + c] = Util.RoundToEven((float)((bbuf[bi + c] * ba + tbuf[ti + c] * ta) / sum));
                            bbuf[bi + 3] = Util.RoundToEven((float)sum);
                        }
                        else
                        {
                            // HLS takes red, green and blue in that order, so the bytes are passed
                            // in reverse of their B, G, R memory layout.
                            _2DUtils.HLS hb = new _2DUtils.HLS(bbuf[bi + 2], bbuf[bi + 1], bbuf[bi]);
                            _2DUtils.HLS ht = new _2DUtils.HLS(tbuf[ti + 2], tbuf[ti + 1], tbuf[ti]);
                            // Mode 19 copies hue, 20 saturation, 21 both, and 22 luminance; back
                            // keeps the components that are not copied.
                            if (mode == 19 || mode == 21) hb.H = ht.H;//色相、カラー
                            if (mode == 20 || mode == 21) hb.S = ht.S;//彩度、カラー
                            if (mode == 22) hb.L = ht.L;//明度
                            Color rgb = hb.ToRgb();
                            // Each channel moves from back toward the recombined color by fraction
                            // b, written back to offsets 0, 1 and 2 (blue, green, red). Alpha is
                            // not touched in these modes.
                            bbuf[bi] = (byte)(bbuf[bi] + (rgb.B - bbuf[bi]) * b);
                            bbuf[bi + 1] = (byte)(bbuf[bi + 1] + (rgb.G - bbuf[bi + 1]) * b);
                            bbuf[bi + 2] = (byte)(bbuf[bi + 2] + (rgb.R - bbuf[bi + 2]) * b);
                        }
                    }
                });
                return bbuf;
            });
        }
    }
}
