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
            int block = ((Int32Property)property[0]).TypeSafeValue;
            if (block > 1)
            {
                int width = image.Width;
                int height = image.Height;
                byte[] src = new byte[width * height * 4];
                byte[] dst = new byte[src.Length];
                BitmapData data = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, src, 0, src.Length);
                if (ho.MultiThread)
                {
                    syreMex.Plugin.Threading.Parallel.For(0, (height + block - 1) / block, (row) =>
                    {
                            int h = row * block;
                            for (int w = 0; w < width; w += block)
                            {
                                int rr = 0;
                                int gg = 0;
                                int bb = 0;
                                int aa = 0;
                                int ar = 0;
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
                                                aa += src[p];
                                                bb += src[p + 1];
                                                gg += src[p + 2];
                                                rr += src[p + 3];
                                                ar++;
                                            }
                                        }
                                    }
                                }
                                gg = (int)Math.Round(gg / (double)ar, 0, MidpointRounding.ToEven);
                                bb = (int)Math.Round(bb / (double)ar, 0, MidpointRounding.ToEven);
                                aa = (int)Math.Round(aa / (double)ar, 0, MidpointRounding.ToEven);
                                rr = (int)Math.Round(rr / (double)ar, 0, MidpointRounding.ToEven);
                                for (int j = 0; j < block; j++)
                                {
                                    if ((y = j + h) < height)
                                    {
                                        for (int i = 0; i < block; i++)
                                        {
                                            if ((x = i + w) < width)
                                            {
                                                p = (y * width + x) * 4;
                                                dst[p] = (byte)aa;
                                                dst[p + 1] = (byte)bb;
                                                dst[p + 2] = (byte)gg;
                                                dst[p + 3] = (byte)rr;
                                            }
                                        }
                                    }
                                }
                            }
                    });
                }
                else
                {
                    for (int h = 0; h < height; h += block)
                    {
                        for (int w = 0; w < width; w += block)
                        {
                            int rr = 0;
                            int gg = 0;
                            int bb = 0;
                            int aa = 0;
                            int ar = 0;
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
                                            aa += src[p];
                                            bb += src[p + 1];
                                            gg += src[p + 2];
                                            rr += src[p + 3];
                                            ar++;
                                        }
                                    }
                                }
                            }
                            gg = (int)Math.Round(gg / (double)ar, 0, MidpointRounding.ToEven);
                            bb = (int)Math.Round(bb / (double)ar, 0, MidpointRounding.ToEven);
                            aa = (int)Math.Round(aa / (double)ar, 0, MidpointRounding.ToEven);
                            rr = (int)Math.Round(rr / (double)ar, 0, MidpointRounding.ToEven);
                            for (int j = 0; j < block; j++)
                            {
                                if ((y = j + h) < height)
                                {
                                    for (int i = 0; i < block; i++)
                                    {
                                        if ((x = i + w) < width)
                                        {
                                            p = (y * width + x) * 4;
                                            dst[p] = (byte)aa;
                                            dst[p + 1] = (byte)bb;
                                            dst[p + 2] = (byte)gg;
                                            dst[p + 3] = (byte)rr;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                System.Runtime.InteropServices.Marshal.Copy(dst, 0, data.Scan0, dst.Length);
                image.UnlockBits(data);
            }
            return image;
        }

        public void Dispose()
        {
        }
    }
}
