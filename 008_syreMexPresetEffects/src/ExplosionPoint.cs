/*
 * Holds one firework burst: its sparks, the bitmap drawn for them, and a progress value Now that
 * grows by Speed each frame until it reaches Timelimit. Dispose frees the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    class ExplosionPoint : IDisposable
    {
        public SparkElement[] Sparks;
        public Bitmap SparkImage;
        public float Speed;
        public float Timelimit;
        public float Now;

        #region IDisposable メンバ

        public void Dispose()
        {
            if (SparkImage != null)
            {
                SparkImage.Dispose();
            }
        }

        #endregion
    }
}
