/*
 * Draws one frame of an explosion. It recolours the bitmap that PluginUtils.ConvertBitmap returns
 * for the point's spark image, according to how far Now is through Timelimit. That image is then
 * stamped, centred, on every spark's current position in the target bitmap, which is returned as
 * the same object. Before the midpoint the spark colours start lifted toward white and settle to
 * their own. After it, colours stay and alpha is scaled down toward zero.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    internal static class Explosion
    {
        public static Bitmap DrawExplosion(Bitmap image, ExplosionPoint point)
        {
            using (var g = Graphics.FromImage(image))
            {
                // The converted spark bitmap is disposed when the method leaves; the target image
                // is not.
                using (var sparkImage = PluginUtils.ConvertBitmap(point.SparkImage))
                {

                    var bytes = new byte[sparkImage.Width * sparkImage.Height * 4];
                    var data = sparkImage.LockBits(new Rectangle(new Point(), sparkImage.Size),
                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);

                    int srcAlpha = 0;
                    int dstAlpha = 0;
                    bool darken = false;
                    // Before the midpoint, srcAlpha = 255 * (Timelimit - 2 * Now) / Timelimit
                    // falls from 255 to 0. With Timelimit 10 and Now 2 it is 153.
                    if (point.Now < point.Timelimit / 2f)
                    {
                        srcAlpha = (int)Math.Round(255d / point.Timelimit * -(point.Now - point.Timelimit / 2d) * 2d, 0, MidpointRounding.ToEven);
                        dstAlpha = 255;
                    }
                    else if (point.Now == point.Timelimit / 2f)
                    {
                        srcAlpha = 0;
                        dstAlpha = 255;
                    }
                    else
                    {
                        // After the midpoint, dstAlpha = 510 * (Timelimit - Now) / Timelimit falls
                        // from 255 to 0 at Timelimit. With Timelimit 10 and Now 8 it is 102.
                        dstAlpha = (int)Math.Round(255d / point.Timelimit * -(point.Now - point.Timelimit) * 2d, 0, MidpointRounding.ToEven);
                        darken = true;
                    }

                    if (!darken)
                    {
                        // Maps each colour byte c from 0..255 onto srcAlpha..255 as round((255 -
                        // srcAlpha) * c / 255) + srcAlpha. With srcAlpha 153, c = 100 becomes 40 +
                        // 153 = 193. Alpha bytes are untouched. At the exact midpoint the map
                        // leaves colours unchanged.
                        for (int i = 0; i < bytes.Length; i += 4)
                        {
                            int buf = (int)Math.Round((dstAlpha - srcAlpha) * bytes[i] / 255d) + srcAlpha;
                            if (buf > byte.MaxValue) bytes[i] = byte.MaxValue;
                            else bytes[i] = (byte)buf;

                            buf = (int)Math.Round((dstAlpha - srcAlpha) * bytes[i + 1] / 255d) + srcAlpha;
                            if (buf > byte.MaxValue) bytes[i + 1] = byte.MaxValue;
                            else bytes[i + 1] = (byte)buf;

                            buf = (int)Math.Round((dstAlpha - srcAlpha) * bytes[i + 2] / 255d) + srcAlpha;
                            if (buf > byte.MaxValue) bytes[i + 2] = byte.MaxValue;
                            else bytes[i + 2] = (byte)buf;
                        }
                    }
                    else
                    {
                        // Only alpha bytes change, scaled by dstAlpha / 255. With dstAlpha 102,
                        // alpha 200 becomes 80.
                        for (int i = 3; i < bytes.Length; i += 4)
                        {
                            int a = (int)Math.Round((dstAlpha - srcAlpha) * bytes[i] / 255d);
                            if (a > byte.MaxValue) bytes[i] = byte.MaxValue;
                            else bytes[i] = (byte)a;
                        }
                    }
                    
                    // The recoloured bytes must go back into the spark bitmap, since DrawImage
                    // reads the bitmap, not the array.
                    Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
                    sparkImage.UnlockBits(data);

                    var sparks = point.Sparks;
                    // Half the spark size is subtracted so each spark image is centred on its
                    // point.
                    float sx = sparkImage.Width / 2f;
                    float sy = sparkImage.Height / 2f;
                    for (int i = 0; i < sparks.Length; i++)
                    {
                        var p = sparks[i].NowPoint;
                        g.DrawImage(sparkImage, new PointF(p.X - sx, p.Y - sy));
                    }

                    return image;
                }
            }
        }
    }
}
