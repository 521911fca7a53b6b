/*
 * Lowers an image's alpha by a mask bitmap, working on byte copies of both in parallel, and writes
 * the result back into the same image, which is returned.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Threading;
using syreMex.History;

namespace syreMex.PresetEffects
{
	static class MaskingMT
	{
		public static Bitmap Mask(Bitmap image, Bitmap mask)
		{
			byte[] dest = new byte[image.Width * image.Height * 4];
			byte[] maskData = new byte[dest.Length];

			BitmapData bmpData = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			Marshal.Copy(bmpData.Scan0, dest, 0, dest.Length);

			BitmapData bmpMaskData = mask.LockBits(new Rectangle(new Point(), mask.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(bmpMaskData.Scan0, maskData, 0, maskData.Length);
			mask.UnlockBits(bmpMaskData);

			// 複数スレッドで実行
			Parallel.For(0, dest.Length, i =>
			{
				// マスクデータが0以下なら減算を行わない
				if (maskData[i] > 0)
				{
					// In Format32bppArgb the pixel bytes run blue, green, red, alpha, so i+3 is
					// the image alpha and maskData[i] the mask's blue byte; alpha 200 with mask 50
					// gives 150, with mask 230 gives -30, clamped to 0.
					int v = dest[i + 3] - maskData[i];

					if (v < 0)
					{
						dest[i + 3] = 0; // 0以下になる場合は0に設定
					}
					else
					{
						if (dest[i + 3] >= v)
						{
							dest[i + 3] = (byte)v; // 不透明度が大きいときのみマスクで減算
						}
					}
				}
			}, i => i + 4);

			Marshal.Copy(dest, 0, bmpData.Scan0, dest.Length);
			image.UnlockBits(bmpData);

			return image;
		}
	}
}
