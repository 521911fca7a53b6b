/*
 * Implements a keying effect that makes pixels transparent when their colour vector points in
 * nearly the same direction as a target colour and has a similar magnitude. ColorVector treats a
 * pixel's B, G, R bytes as a 3D vector and gives its length and the cosine between two vectors.
 * ProcessingImage reads the target colour, similarity, length tolerance, median switch, window
 * size and enable flag, then either clears alpha pixel by pixel or, in median mode, first counts
 * matches into a per-pixel grid and then clears alpha where at least about half of the surrounding
 * window matched. The host from Initialize decides between the Parallel helper and plain loops, so
 * Initialize must come first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Interface;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using syreMex.Plugin.Threading;
using System.Threading;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Colour as a 3D vector in B, G, R order, used for direction (cosine) and magnitude
    /// comparisons.
    /// </summary>
    class ColorVector
    {
        /// <summary>
        /// Euclidean length of the original bytes, compared against the target's length with the
        /// length tolerance.
        /// </summary>
        public float Length;
        /// <summary>
        /// Divisor used by Similarity. It can differ from Length because black is given a
        /// substitute direction.
        /// </summary>
        private double DLength;
        private double B;
        private double G;
        private double R;

        public ColorVector(byte b, byte g, byte r)
        {
            // Pure black has no direction, so it is replaced by (1,1,1) with divisor √3. This
            // avoids dividing by zero, and black still reports length 0.
            if (b == 0 && g == 0 && r == 0)
            {
                this.B = this.G = this.R = 1;
                this.Length = 0;
                this.DLength = Math.Sqrt(3);
            }
            else
            {
                // For example, (b,g,r) = (3,4,0) gives length 5.
                this.DLength = Math.Sqrt(b * b + g * g + r * r);
                this.Length = (float)DLength;
                this.B = b;
                this.G = g;
                this.R = r;
            }
        }

        /// <summary>
        /// Cosine of the angle between the two vectors, from 0 to 1 for byte colours. Gray
        /// (128,128,128) against the black substitute (1,1,1) gives 384 / (221.7 × 1.732) ≈ 1.
        /// </summary>
        public float Similarity(ColorVector v)
        {
            return (float)((this.B * v.B + this.G * v.G + this.R * v.R) / (this.DLength * v.DLength));
        }
    }

    /// <summary>
    /// Keying effect plugin. Its only state is the host reference used to choose between threaded
    /// and sequential loops.
    /// </summary>
    public class VectorKey : IEffect, IDisposable
    {
        #region IPlugin メンバ

        private IHost ho;

        public string PluginName
        {
            get { return "ベクトルキー"; }
        }

        public string Category
        {
            get { return "キーイング"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.All; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return (new IPropertyEditControl[] { 
                new ColorEditControl("色"), 
                new SingleEditControl("類似度"),
                new SingleEditControl("許容長さ"),
                new BooleanEditControl("メディアン"),
                new Int32EditControl("範囲"),
                new BooleanEditControl("有効")
            });
        }

        /// <summary>
        /// The defaults give similarity 100 (becomes 1.0) and length tolerance 0, so by default
        /// only pixels with the same direction and the same length as black are keyed.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return (new IEffectProperty[] { 
                new ColorProperty("色", Color.Black), 
                new SingleProperty("類似度", 100f, 100f, 0f), 
                new SingleProperty("許容長さ", 0f, 300f, 0f), 
                new BooleanProperty("メディアン", false), 
                new Int32Property("範囲", 1, 10, 0), 
                new BooleanProperty("有効", true) 
            });
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Matches properties by name. Any name that is absent leaves its local at the default, and
        /// if "有効" is missing, valid stays false and the image is returned untouched.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            float similarity = 0f;
            float threshold = 0f;
            float length = 0f;
            int zone = 0;
            bool valid = false;
            bool median = false;
            Color targetColor = new Color();

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "色":
                        targetColor = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "類似度":
                        // Stored as a percentage and divided by 100 to compare directly with the
                        // cosine from ColorVector.Similarity. For example, 95 becomes 0.95, which
                        // is about an 18° angle.
                        similarity = ((SingleProperty)property[i]).TypeSafeValue / 100f;
                        break;
                    case "サブ類似度":
                        threshold = ((SingleProperty)property[i]).TypeSafeValue / 100f;
                        break;
                    case "許容長さ":
                        length = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "メディアン":
                        median = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "範囲":
                        zone = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "有効":
                        valid = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            if (valid)
            {
                int width = image.Width;
                int height = image.Height;
                // Target vector built once per call. Black gets the (1,1,1) substitute direction,
                // as explained in ColorVector.
                ColorVector Vector = new ColorVector(targetColor.B, targetColor.G, targetColor.R);

                float vLength = Vector.Length;

                // Byte layout per pixel is B, G, R, A, so index+3 is the alpha byte that keying
                // sets to 0.
                byte[] indata = new byte[width * height * 4];
                BitmapData indat = image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(indat.Scan0, indata, 0, indata.Length);

                // Median mode runs only with a positive zone. Otherwise each matching pixel is
                // keyed on its own in the else branch.
                if (median && zone > 0)
                {
                    // One counter per pixel (rows by height, columns by width). After the first
                    // pass, count[y][x] holds how many matching pixels lie in column x within zone
                    // rows of y.
                    int[][] count = new int[height][];
                    for (int i = 0; i < height; i++)
                    {
                        count[i] = new int[width];
                    }

                    // Rows are processed concurrently, and a match adds to counters in
                    // neighbouring rows that other threads may also be writing, which is why
                    // Interlocked.Increment is used.
                    if (ho.MultiThread)
                    {
                        Parallel.For(0, height, delegate(int y)
                        {
                            int x = 0;
                            int Index = y * width * 4;
                            while (x < width)
                            {
                                ColorVector selectedVector = new ColorVector(indata[Index], indata[Index + 1], indata[Index + 2]);
                                float lDiff = Math.Abs(vLength - selectedVector.Length);
                                if (selectedVector.Similarity(Vector) >= similarity && lDiff <= length)
                                {
                                    // Walks rows y−zone to y+zone, skipping rows above the top and
                                    // stopping at the bottom edge. With zone 1 at y 0, only rows 0
                                    // and 1 are counted.
                                    int j = -zone;
                                    int yy = y - zone;
                                    while (j <= zone)
                                    {
                                        if (yy >= height) break;
                                        if (yy > -1)
                                        {
                                            Interlocked.Increment(ref count[yy][x]);
                                        }
                                        j++;
                                        yy++;
                                    }
                                }
                                x++;
                                Index += 4;
                            }
                        });

                        // This second pass reads count, so it must start only after the first pass
                        // has finished filling it.
                        Parallel.For(0, height, delegate(int y)
                        {
                            int x = 0;
                            // The offset starts at 3, so Index always points at the alpha byte of
                            // pixel (x, y).
                            int Index = y * width * 4 + 3;
                            while (x < width)
                            {
                                // num is how many rows of the vertical window fall inside the
                                // image. With zone 2 and height 10, y 0 gives 3, y 9 gives 3, and
                                // interior rows give 5.
                                int num = 0;
                                if (y < zone)
                                {
                                    num = zone + 1 + y;
                                }
                                else if (y + zone >= height)
                                {
                                    num = zone + (height - y);
                                }
                                else
                                {
                                    num = zone * 2 + 1;
                                }
                                int sum1 = 0;
                                int sum2 = 0;
                                int j = -zone;
                                int xx = x - zone;
                                while (j <= zone)
                                {
                                    if (xx >= width) break;
                                    if (xx > -1)
                                    {
                                        sum1 += num;
                                        sum2 += count[y][xx];
                                    }
                                    j++;
                                    xx++;
                                }
                                // sum1 becomes half the number of window pixels inside the image,
                                // rounded down. For zone 1 in the interior, that is 9 / 2 = 4, so
                                // at least 4 matching neighbours key the pixel.
                                sum1 /= 2;
                                if (sum2 >= sum1)
                                {
                                    // Only alpha is cleared; colour bytes are left as they are.
                                    indata[Index] = 0;
                                }
                                x++;
                                Index += 4;
                            }
                        });
                    }
                    else
                    {
                        // The sequential version uses the same two passes in the same order; Index
                        // runs over the buffer continuously from row to row.
                        int y = 0;
                        int Index = 0;
                        while (y < height)
                        {
                            int x = 0;
                            while (x < width)
                            {
                                ColorVector selectedVector = new ColorVector(indata[Index], indata[Index + 1], indata[Index + 2]);
                                float lDiff = Math.Abs(vLength - selectedVector.Length);
                                if (selectedVector.Similarity(Vector) >= similarity && lDiff <= length)
                                {
                                    for (int j = -zone, yy = y - zone; j <= zone; j++, yy++)
                                    {
                                        if (yy >= height) break;
                                        if (yy > -1)
                                        {
                                            Interlocked.Increment(ref count[yy][x]);
                                        }
                                    }
                                }
                                x++;
                                Index += 4;
                            }
                            y++;
                        }

                        // Index is reset to the first alpha byte for the second pass.
                        y = 0;
                        Index = 3;
                        while (y < height)
                        {
                            int x = 0;
                            while (x < width)
                            {
                                int num = 0;
                                if (y < zone)
                                {
                                    num = zone + 1 + y;
                                }
                                else if (y + zone >= height)
                                {
                                    num = zone + (height - y);
                                }
                                else
                                {
                                    num = zone * 2 + 1;
                                }
                                int sum1 = 0;
                                int sum2 = 0;
                                for (int j = -zone, xx = x - zone; j <= zone; j++, xx++)
                                {
                                    if (xx >= width) break;
                                    if (xx > -1)
                                    {
                                        sum1 += num;
                                        sum2 += count[y][xx];
                                    }
                                }
                                sum1 /= 2;
                                if (sum2 >= sum1)
                                {
                                    indata[Index] = 0;
                                }
                                x++;
                                Index += 4;
                            }
                            y++;
                        }
                    }
                }
                else
                {
                    // Without median mode, each pixel is keyed only on its own direction and
                    // length test.
                    if (ho.MultiThread)
                    {
                        Parallel.For(0, height, delegate(int y)
                        {
                            int x = 0;
                            int Index = y * width * 4;
                            while (x < width)
                            {
                                ColorVector selectedVector = new ColorVector(indata[Index], indata[Index + 1], indata[Index + 2]);
                                float lDiff = Math.Abs(vLength - selectedVector.Length);
                                if (selectedVector.Similarity(Vector) >= similarity && lDiff <= length)
                                {
                                    // Setting alpha to 0 makes the pixel fully transparent while
                                    // keeping its colour.
                                    indata[Index + 3] = 0;
                                }
                                x++;
                                Index += 4;
                            }
                        });
                    }
                    else
                    {
                        int y = 0;
                        int Index = 0;
                        while (y < height)
                        {
                            int x = 0;
                            while (x < width)
                            {
                                ColorVector selectedVector = new ColorVector(indata[Index], indata[Index + 1], indata[Index + 2]);
                                float lDiff = Math.Abs(vLength - selectedVector.Length);
                                if (selectedVector.Similarity(Vector) >= similarity && lDiff <= length)
                                {
                                    indata[Index + 3] = 0;
                                }
                                x++;
                                Index += 4;
                            }
                            y++;
                        }
                    }
                }
                // The edited buffer must be copied back before UnlockBits; the same Bitmap
                // instance is then returned.
                Marshal.Copy(indata, 0, indat.Scan0, indata.Length);
                image.UnlockBits(indat);
            }
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion
    }
}
