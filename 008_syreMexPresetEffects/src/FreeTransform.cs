/*
 * Warps each video frame so that its full rectangle lands on a free quadrilateral given by four
 * corner point properties. The host calls Initialize first, which stores the host and media info.
 * GetControls and GetDefaultProperty then describe five properties: four corners plus a boolean
 * toggle, with the corners defaulting to the frame's own corners. ProcessingImage reads those
 * properties and returns the frame untouched when every corner sits on the image corner. Otherwise
 * it inverts the bilinear patch for each destination pixel by solving a quadratic, then samples
 * the source with either bilinear interpolation or truncated coordinates. Rows run under
 * Parallel.For when the host reports multithreading and in plain loops otherwise, all writing into
 * a fresh buffer that is copied back into the same bitmap.
 */
#region Using

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex._2DUtils;
using syreMex.Plugin.Threading;

#endregion

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Stateless between frames apart from the host and media info captured in Initialize, so one
    /// instance can process successive frames.
    /// </summary>
    public class FreeTransform : IEffect
    {
        #region Field

        /// <summary>
        /// Set only by Initialize; ProcessingImage reads its MultiThread flag, so Initialize must
        /// run before any frame is processed.
        /// </summary>
        private IHost ho;

        /// <summary>
        /// Replaced by Initialize; until then GetDefaultProperty would build its corners from this
        /// placeholder's Size.
        /// </summary>
        private MediaInfo inf = new MediaInfo();
        #endregion


        #region IEffect メンバ

        public string PluginName
        {
            get { return "FreeTransform"; }
        }


        public string Category
        {
            get { return "変形"; }
        }


        /// <summary>
        /// Only video is handled, which is why ProcessingAudio throws.
        /// </summary>
        public MediaType CorrespondingType
        {
            get { return MediaType.Video; }
        }

        /// <summary>
        /// False here goes with GetPresetProperty throwing, since this effect offers no preset
        /// keyframes.
        /// </summary>
        public bool PresetProperty
        {
            get { return false; }
        }


        /// <summary>
        /// Must be called before GetDefaultProperty and ProcessingImage, which depend on both
        /// stored values.
        /// </summary>
        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
            inf = info;
        }


        /// <summary>
        /// The four point editors and the boolean editor carry the same names that
        /// GetDefaultProperty uses and that ProcessingImage matches in its switch.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 

                new SizeFOrPointFEditControl(
                    "左上",
                    SoPEditType.Point),
                new SizeFOrPointFEditControl(
                    "左下",
                    SoPEditType.Point),
                new SizeFOrPointFEditControl(
                    "右下",
                    SoPEditType.Point),
                new SizeFOrPointFEditControl(
                    "右上",
                    SoPEditType.Point),
                new BooleanEditControl("補間")
            };
        }

        /// <summary>
        /// Corners default to the frame corners taken from the media size, for example (0,0),
        /// (0,H), (W,H) and (W,0). With these values ProcessingImage sees every corner unmoved and
        /// returns the frame as is, as long as the media size equals the bitmap size.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { 
                new PointFProperty("左上",new PointF(0,0)),
                new PointFProperty("左下",new PointF(0,inf.Size.Height)),
                new PointFProperty("右下",new PointF(inf.Size.Width,inf.Size.Height)),
                new PointFProperty("右上",new PointF(inf.Size.Width,0)),
                new BooleanProperty("補間",true)         
            };
        }

        /// <summary>
        /// Never supported, matching PresetProperty returning false.
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Never supported, because CorrespondingType is Video only.
        /// </summary>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Modifies the given bitmap in place and returns that same instance. Properties with names
        /// not in the switch are ignored, a missing corner stays at (0,0), and a missing toggle
        /// leaves interpolation off. A property carrying a known name but of the wrong class throws
        /// InvalidCastException at the cast.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            int Height = image.Height;
            int Width = image.Width;

            // Corners of the source rectangle in the same order as the user corners they are
            // compared with: Ad pairs with As (0,H), Bd with A (0,0), Cd with B (W,0) and Dd with
            // C (W,H).
            PointF Ad = new Point(0, Height);
            PointF Bd = new Point();
            PointF Cd = new Point(Width, 0);
            PointF Dd = new Point(Width, Height);

            // As, A, B and C receive the user corners for the 左下, 左上, 右上 and 右下 names
            // respectively; the switch below fills them.
            PointF As = new PointF();
            PointF A = new PointF();
            PointF B = new PointF();
            PointF C = new PointF();

            bool In = false;

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "左上":
                        A = ((PointFProperty)property[i]).TypeSafeValue;
                        break;

                    case "左下":
                        As = ((PointFProperty)property[i]).TypeSafeValue;
                        break;

                    case "右上":
                        B = ((PointFProperty)property[i]).TypeSafeValue;
                        break;

                    case "右下":
                        C =((PointFProperty)property[i]).TypeSafeValue;
                        break;

                    case "補間":
                        In = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;

                }
            }

            #region 2次元射影変換

            // Exact float equality against the bitmap's own corners; any single moved corner, even
            // by a fraction, triggers the full remap.
            if (!Ad.Equals(As) || !Bd.Equals(A) || !Cd.Equals(B) || !Dd.Equals(C))
            {

                // dstPix starts zeroed, so any destination pixel that no branch writes stays all
                // zero, including alpha. Both buffers assume rows packed at Width*4 bytes, which
                // matches the 32bpp format requested below.
                byte[] pix = new byte[Width * Height * 4];
                byte[] dstPix = new byte[pix.Length];


                // Requesting Format32bppArgb gives four bytes per pixel whatever the bitmap's
                // stored format, which the *4 indexing relies on.
                BitmapData sbmpdt = image.LockBits(
                    new Rectangle(new Point(), image.Size),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format32bppArgb);

                // The whole frame is read into pix before any writes, so every sample comes from
                // the unmodified image even though results are later written back to the same
                // memory.
                Marshal.Copy(sbmpdt.Scan0, pix, 0, pix.Length);

                // The quad is treated as a bilinear patch P = As + X*c + Y*b + X*Y*a relative to
                // As, where c = A-As, b = C-As and a = B-C-A+As. Setting X=1, Y=1 gives As+c+b+a =
                // B.
                float aX = B.X - C.X - A.X + As.X;
                float aY = B.Y - C.Y - A.Y + As.Y;
                float bX = C.X - As.X;
                float bY = C.Y - As.Y;
                float cX = A.X - As.X;
                float cY = A.Y - As.Y;
                // Eliminating Y from both patch equations leaves da*X^2 + da2*X + db2 = 0 for each
                // pixel. da and db do not depend on the pixel, so they are computed once here.
                float da = aX * cY - cX * aY;
                float db = cX * bY - bX * cY;

                // The interpolated and truncated paths share the same inverse mapping and differ
                // only in how the source colour is read.
                if (In)
                {
                    #region MultiThread
                    // Each Parallel.For iteration owns one row h and writes only indices of that
                    // row in dstPix. The captured inputs pix, the corners and the coefficients are
                    // only read inside the loop.
                    if (ho.MultiThread)
                    {
                        Parallel.For(0, Height, delegate(int h)
                        {
                            for (int w = 0; w < Width; w++)
                            {
                                // Byte offset of pixel (w,h) in the packed buffer; the same offset
                                // is used for reading and writing.
                                int index = (h * Width + w) * 4;
                                float X = 0;
                                float Y = 0;
                                // Pixel position relative to the As corner, the origin of the
                                // patch.
                                float p = w - As.X;
                                float q = h - As.Y;

                                // Per-pixel linear and constant coefficients of the quadratic in
                                // X.
                                float da2 = p * aY - db - aX * q;
                                float db2 = p * bY - bX * q;

                                // With a zero leading coefficient the equation is linear, so X =
                                // -db2/da2. If da2 is also zero, X falls back to 0.
                                if (da == 0)
                                {
                                    if (da2 == 0)
                                    {
                                        X = 0;
                                    }
                                    else
                                    {
                                        X = -1 * db2 / da2;
                                    }


                                    // Y is recovered from the x equation p = cX*X + Y*(bX + aX*X).
                                    // A zero denominator yields Y = 0 rather than a division.
                                    float Xa = aX * X + bX;

                                    if (Xa == 0)
                                    {
                                        Y = 0;
                                    }
                                    else
                                    {
                                        Y = (p - cX * X) / Xa;
                                    }


                                    // Maps the patch parameters onto the source rectangle: lerp
                                    // from Ad to Bd by X, then toward the Dd-to-Cd lerp by Y. This
                                    // gives source x = Y*W and source y = H - X*H. Example with
                                    // W=100, H=50 and unmoved corners: pixel (20,10) gives da=0,
                                    // da2=-5000 and db2=4000, so X=0.8 and Y=0.2, and the source
                                    // point is (20,10).
                                    float Xad = Ad.X + X * (Bd.X - Ad.X);
                                    float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                    // The first four returned bytes are copied as the pixel's four
                                    // channel bytes. No bounds test is done here before sampling,
                                    // unlike the truncated path.
                                    byte[] col =
                                        InterpolationMethods.Bilinear(pix,
                                            new PointF((Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad),
                                                        (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad))
                                            , Width, Height);
                                    dstPix[index] = col[0];
                                    dstPix[index + 1] = col[1];
                                    dstPix[index + 2] = col[2];
                                    dstPix[index + 3] = col[3];


                                }
                                else
                                {

                                    // Discriminant of the quadratic; a negative value means no
                                    // real X, and the pixel is left at zero.
                                    float b2 = da2 * da2 - 4 * da * db2;


                                    if (b2 >= 0)
                                    {
                                        float D = (float)Math.Sqrt((double)b2);
                                        // Only the root with the minus sign before the square root
                                        // is used, so when two roots exist the other one is never
                                        // tried.
                                        X = (-da2 - D) / (2 * da);

                                        // Same Y recovery as in the linear case, with the same
                                        // zero-denominator fallback.
                                        float Xa = aX * X + bX;

                                        if (Xa == 0)
                                        {
                                            Y = 0;
                                        }
                                        else
                                        {
                                            Y = (p - cX * X) / Xa;
                                        }


                                        // Same source-rectangle mapping as in the linear case,
                                        // applied to this root.
                                        float Xad = Ad.X + X * (Bd.X - Ad.X);
                                        float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                        byte[] col =
                                            InterpolationMethods.Bilinear(pix,
                                                new PointF((Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad),
                                                            (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad))
                                                , Width, Height);
                                        dstPix[index] = col[0];
                                        dstPix[index + 1] = col[1];
                                        dstPix[index + 2] = col[2];
                                        dstPix[index + 3] = col[3];



                                    }
                                }

                            }

                        });

                    }
                    #endregion
                    #region SingleThread
                    else
                    {

                        // Same computation as the parallel branch above, run row by row on the
                        // calling thread.
                        for (int h = 0; h < Height; h++)
                        {
                            for (int w = 0; w < Width; w++)
                            {

                                int index = (h * Width + w) * 4;
                                float X = 0;
                                float Y = 0;
                                // o and p here play the roles of p and q in the parallel branch:
                                // offsets from As in x and y.
                                float o = w - As.X;
                                float p = h - As.Y;

                                float da2 = o * aY - db - aX * p;
                                float db2 = o * bY - bX * p;

                                // Linear case, identical to the parallel branch.
                                if (da == 0)
                                {
                                    if (da2 == 0)
                                    {
                                        X = 0;
                                    }
                                    else
                                    {
                                        X = -1 * db2 / da2;
                                    }


                                    float Xa = aX * X + bX;

                                    if (Xa == 0)
                                    {
                                        Y = 0;
                                    }
                                    else
                                    {
                                        Y = (o - cX * X) / Xa;
                                    }


                                    float Xad = Ad.X + X * (Bd.X - Ad.X);
                                    float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                    byte[] col =
                                        InterpolationMethods.Bilinear(pix,
                                            new PointF((Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad),
                                                        (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad))
                                            , Width, Height);
                                    dstPix[index] = col[0];
                                    dstPix[index + 1] = col[1];
                                    dstPix[index + 2] = col[2];
                                    dstPix[index + 3] = col[3];


                                }
                                else
                                {

                                    // Discriminant, named d in this branch; a negative value
                                    // leaves the pixel zeroed.
                                    float d = da2 * da2 - 4 * da * db2;


                                    if (d >= 0)
                                    {
                                        float D = (float)Math.Sqrt((double)d);
                                        // Same minus-sign root choice as in the parallel branch.
                                        X = (-da2 - D) / (2 * da);

                                        float Xa = aX * X + bX;

                                        if (Xa == 0)
                                        {
                                            Y = 0;
                                        }
                                        else
                                        {
                                            Y = (o - cX * X) / Xa;
                                        }


                                        float Xad = Ad.X + X * (Bd.X - Ad.X);
                                        float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                        // Bilinear sample from the unmodified pix copy, written to
                                        // this pixel's four bytes.
                                        byte[] col =
                                            InterpolationMethods.Bilinear(pix,
                                                new PointF((Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad),
                                                            (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad))
                                                , Width, Height);
                                        dstPix[index] = col[0];
                                        dstPix[index + 1] = col[1];
                                        dstPix[index + 2] = col[2];
                                        dstPix[index + 3] = col[3];



                                    }
                                }

                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    #region MultiThread
                    // Non-interpolated path, run in parallel by row; the mapping is unchanged and
                    // only the final read differs.
                    if (ho.MultiThread)
                    {
                        Parallel.For(0, Height, delegate(int h)
                        {
                            for (int w = 0; w < Width; w++)
                            {
                                int index = (h * Width + w) * 4;
                                float X = 0;
                                float Y = 0;

                                float p = w - As.X;
                                float q = h - As.Y;

                                float da2 = p * aY - db - aX * q;
                                float db2 = p * bY - bX * q;

                                // Linear-equation case with the same fallbacks for zero da2 and
                                // zero Xa.
                                if (da == 0)
                                {
                                    if (da2 == 0)
                                    {
                                        X = 0;
                                    }
                                    else
                                    {
                                        X = -1 * db2 / da2;
                                    }


                                    float Xa = aX * X + bX;

                                    if (Xa == 0)
                                    {
                                        Y = 0;
                                    }
                                    else
                                    {
                                        Y = (p - cX * X) / Xa;
                                    }


                                    float Xad = Ad.X + X * (Bd.X - Ad.X);
                                    float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                    // Source coordinates are kept as floats here so they can be
                                    // range-checked before indexing.
                                    float xf = (Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad);
                                    float yf = (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad);

                                    // Points outside 0..Width-1 and 0..Height-1 leave the
                                    // destination pixel zeroed; this also keeps idx inside pix.
                                    if (xf >= 0 && xf <= Width - 1 && yf >= 0 && yf <= Height - 1)
                                    {

                                        // The cast truncates toward zero, so for example (12.9,
                                        // 3.4) reads pixel (12,3) with no blending.
                                        int idx = ((int)(yf) * Width + (int)xf) * 4;
                                        dstPix[index] = pix[idx];
                                        dstPix[index + 1] = pix[idx + 1];
                                        dstPix[index + 2] = pix[idx + 2];
                                        dstPix[index + 3] = pix[idx + 3];
                                    }


                                }
                                else
                                {

                                    // Quadratic case: the same discriminant test and minus-sign
                                    // root as in the interpolated path.
                                    float b2 = da2 * da2 - 4 * da * db2;


                                    if (b2 >= 0)
                                    {
                                        float D = (float)Math.Sqrt((double)b2);
                                        X = (-da2 - D) / (2 * da);

                                        float Xa = aX * X + bX;

                                        if (Xa == 0)
                                        {
                                            Y = 0;
                                        }
                                        else
                                        {
                                            Y = (p - cX * X) / Xa;
                                        }


                                        float Xad = Ad.X + X * (Bd.X - Ad.X);
                                        float Yad = Ad.Y + X * (Bd.Y - Ad.Y);


                                        float xf = (Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad);
                                        float yf = (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad);

                                        // Same range check as the linear case before the truncated
                                        // read.
                                        if (xf >= 0 && xf <= Width - 1 && yf >= 0 && yf <= Height - 1)
                                        {

                                            int idx = ((int)(yf) * Width + (int)xf) * 4;
                                            dstPix[index] = pix[idx];
                                            dstPix[index + 1] = pix[idx + 1];
                                            dstPix[index + 2] = pix[idx + 2];
                                            dstPix[index + 3] = pix[idx + 3];
                                        }


                                    }
                                }

                            }

                        });

                    }
                    #endregion
                    #region SingleThread
                    else
                    {

                        // Sequential version of the truncated path, using o and p as the offsets
                        // from As.
                        for (int h = 0; h < Height; h++)
                        {
                            for (int w = 0; w < Width; w++)
                            {

                                int index = (h * Width + w) * 4;
                                float X = 0;
                                float Y = 0;
                                float o = w - As.X;
                                float p = h - As.Y;

                                float da2 = o * aY - db - aX * p;
                                float db2 = o * bY - bX * p;

                                if (da == 0)
                                {
                                    if (da2 == 0)
                                    {
                                        X = 0;
                                    }
                                    else
                                    {
                                        X = -1 * db2 / da2;
                                    }


                                    float Xa = aX * X + bX;

                                    if (Xa == 0)
                                    {
                                        Y = 0;
                                    }
                                    else
                                    {
                                        Y = (o - cX * X) / Xa;
                                    }


                                    float Xad = Ad.X + X * (Bd.X - Ad.X);
                                    float Yad = Ad.Y + X * (Bd.Y - Ad.Y);

                                    float xf = (Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad);
                                    float yf = (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad);

                                    // Out-of-range source points leave the pixel zeroed, exactly
                                    // as in the parallel branch.
                                    if (xf >= 0 && xf <= Width - 1 && yf >= 0 && yf <= Height - 1)
                                    {

                                        int idx = ((int)(yf) * Width + (int)xf) * 4;
                                        dstPix[index] = pix[idx];
                                        dstPix[index + 1] = pix[idx + 1];
                                        dstPix[index + 2] = pix[idx + 2];
                                        dstPix[index + 3] = pix[idx + 3];
                                    }


                                }
                                else
                                {

                                    // No real root when d is negative, so the pixel keeps its zero
                                    // bytes.
                                    float d = da2 * da2 - 4 * da * db2;


                                    if (d >= 0)
                                    {
                                        float D = (float)Math.Sqrt((double)d);
                                        X = (-da2 - D) / (2 * da);

                                        float Xa = aX * X + bX;

                                        if (Xa == 0)
                                        {
                                            Y = 0;
                                        }
                                        else
                                        {
                                            Y = (o - cX * X) / Xa;
                                        }


                                        float Xad = Ad.X + X * (Bd.X - Ad.X);
                                        float Yad = Ad.Y + X * (Bd.Y - Ad.Y);


                                        float xf = (Xad) + Y * ((Dd.X + X * (Cd.X - Dd.X)) - Xad);
                                        float yf = (Yad) + Y * ((Dd.Y + X * (Cd.Y - Dd.Y)) - Yad);

                                        // Range check, then a truncated read of one source pixel.
                                        if (xf >= 0 && xf <= Width - 1 && yf >= 0 && yf <= Height - 1)
                                        {

                                            int idx = ((int)(yf) * Width + (int)xf) * 4;
                                            dstPix[index] = pix[idx];
                                            dstPix[index + 1] = pix[idx + 1];
                                            dstPix[index + 2] = pix[idx + 2];
                                            dstPix[index + 3] = pix[idx + 3];
                                        }


                                    }
                                }

                            }
                        }
                    }
                    #endregion
                }
                // Overwrites the locked bitmap memory with the finished buffer. It must happen
                // before UnlockBits, while Scan0 is still valid.
                Marshal.Copy(dstPix, 0, sbmpdt.Scan0, dstPix.Length);



                #endregion
                // Unlocking commits the written bytes to the bitmap.
                image.UnlockBits(sbmpdt);
                // The caller receives the same Bitmap object it passed in, now altered.
                return image;

            }
            else
            {
                // Unmoved corners: the frame is returned without locking or copying.
                return image;
            }


        }

        /// <summary>
        /// Nothing to release, since no unmanaged resources are held between calls.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }

}
