/*
 * Small numeric helpers shared by effects: float and byte minimum and maximum, ceiling, and
 * clamping to 0 to 255 with truncation or with round-half-to-even. ProcessPixels runs a
 * whole-image pass over a bitmap's raw 32-bit ARGB bytes in place. For runs a per-index loop
 * either in order or through the plugin's parallel loop.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// エフェクトで共通に使う数値の小物です。
    /// </summary>
    internal static class Util
    {
        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static byte Max(byte a, byte b)
        {
            return Math.Max(a, b);
        }

        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        /// <summary>
        /// 切り上げた整数を返します。
        /// </summary>
        public static int Ceiling(float value)
        {
            return (int)Math.Ceiling(value);
        }

        /// <summary>
        /// 0～255に収めて小数点以下を切り捨てます。
        /// </summary>
        public static byte CastToByte(float value)
        {
            // Negative values, including -0.5, give 0 and values above 255 give 255; anything in
            // between is truncated toward zero, so 12.9 gives 12.
            if (value < 0) return 0;
            if (value > 255) return 255;
            return (byte)value;
        }

        /// <summary>
        /// 偶数丸め(0.5は近い偶数へ)をして0～255に収めます。
        /// </summary>
        public static byte RoundToEven(this float value)
        {
            // Rounding happens before clamping: 2.5 gives 2, 3.5 gives 4, 254.5 gives 254, and
            // 300.2 gives 255.
            return CastToByte((float)Math.Round(value, MidpointRounding.ToEven));
        }

        /// <summary>
        /// 画像のバイト列(BGRA)と同じ大きさの作業用バッファを process に渡し、
        /// process が返したバイト列を画像に書き戻します。
        /// </summary>
        public static Bitmap ProcessPixels(Bitmap image, Func<byte[], byte[], byte[]> process)
        {
            // Four bytes per pixel with no row padding fits Format32bppArgb, whose rows are
            // exactly Width * 4 bytes. In memory each pixel is B, G, R, A on little-endian
            // machines.
            var srcBytes = new byte[image.Width * image.Height * 4];
            var imageData = image.LockBits(new Rectangle(new Point(), image.Size),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(imageData.Scan0, srcBytes, 0, srcBytes.Length);

            // process gets the source bytes and a zeroed buffer of the same length. Whatever array
            // it returns is copied back over the locked bits, so it must be no longer than the
            // source. The input bitmap itself is changed and returned.
            byte[] result = process(srcBytes, new byte[srcBytes.Length]);

            Marshal.Copy(result, 0, imageData.Scan0, result.Length);
            image.UnlockBits(imageData);
            return image;
        }

        /// <summary>
        /// 0～count-1 について body を実行します。multiThread なら並列に実行します。
        /// </summary>
        public static void For(int count, bool multiThread, Action<int> body)
        {
            // With multiThread, body may run for different indices at once and in any order, so it
            // should write only to places owned by its own index.
            if (multiThread)
                Plugin.Threading.Parallel.For(0, count, body);
            else
                for (int i = 0; i < count; i++) body(i);
        }
    }
}
