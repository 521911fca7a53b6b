/*
 * Draws a randomly generated lightning bolt onto a video frame as a host plugin effect, with an
 * optional blurred and tinted glow around it. Initialize stores the host and media info and
 * creates the shared Random, so it must run before ProcessingImage. ProcessingImage reads the
 * properties by name and samples Perlin turbulence along a line to get the main bolt. It calls
 * AddBranch recursively to grow side branches with thinner pens, and tracks the bounding box of
 * everything drawn. Only that box is cut out, optionally blurred, tinted and blended, and then
 * drawn back onto the input bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using syreMex.Plugin;
using syreMex.PresetEffects;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;

using syreMex.History;

using syreMex._2DUtils;
using syreMex._3DUtils;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Effect plugin whose only working path is ProcessingImage with its recursive helper
    /// AddBranch; the audio and preset entry points throw.
    /// </summary>
    public class Discharge : IEffect, IDisposable
    {
        #region "TypeDefine"
        #endregion

        #region "Variable"
        /// <summary>
        /// Media description given by the host; GetDefaultProperty reads its Size to centre the
        /// bolt, so it should be called after Initialize.
        /// </summary>
        private MediaInfo inf = new MediaInfo();
        /// <summary>
        /// Created once in Initialize with a time-based seed, so each ProcessingImage call draws a
        /// different bolt even with identical properties.
        /// </summary>
        Random rand;
        #endregion

        #region IEffect メンバ

        public string PluginName
        {
            get { return "放電"; }
        }

        public string Category
        {
            get { return "シミュレーション"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.VideoImage; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        /// <summary>
        /// Host reference set in Initialize; ProcessingImage reads its MultiThread flag to choose
        /// between the BlurMT/BitmapBlendMT and Blur/BitmapBlend paths.
        /// </summary>
        IHost ho;
        /// <summary>
        /// Must be called before ProcessingImage, because rand and ho are null until it runs.
        /// </summary>
        public void Initialize(IHost host, MediaInfo info)
        {
            inf = info;
            ho = host;
            rand = new Random();
        }


        /// <summary>
        /// Returns one editor per property, with the same names as GetDefaultProperty;
        /// ProcessingImage matches on these name strings, so renaming one here requires the same
        /// change in both other places.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] {
                new SizeFOrPointFEditControl("中心点", SoPEditType.Point),
                new Int32EditControl("長さ"),
                new SingleEditControl("振幅"),
                new RadianFEditControl("方向"),
                new SingleEditControl("太さ"),
                new ColorEditControl("色"),
                new SingleEditControl("展開範囲"),
                new Int32EditControl("複雑性"),
                new SingleEditControl("枝分かれ頻度"),
                new Int32EditControl("枝分かれ回数"),
                new Int32EditControl("枝の長さ"),
                new RadianFEditControl("枝角度"),
                new SingleEditControl("枝振幅"),
                new SingleEditControl("減衰"),
                new SingleEditControl("範囲"),
                new Int32EditControl("強さ"),
                new SelectableEditControl("重ね順"),
                new VertexEditControl("周りの色", "赤", "緑", "青"),
                new SelectableEditControl("ブレンド"),
                new BooleanEditControl("高速モード")
            };
        }

        /// <summary>
        /// The default centre point is half the media size; for example, a 1920x1080 source starts
        /// the bolt at (960, 540).
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] {
                new PointFProperty("中心点",new PointF(inf.Size.Width/2f,inf.Size.Height/2f)),
                new Int32Property("長さ",100,int.MaxValue),
                new SingleProperty("振幅",50,float.MaxValue,0),
                new RadianFProperty("方向"),
                new SingleProperty("太さ",2,200,1),
                new ColorProperty("色",Color.White),
                new SingleProperty("展開範囲",20,360,0f),
                new Int32Property("複雑性",6,100),
                new SingleProperty("枝分かれ頻度",0.1f,1),
                new Int32Property("枝分かれ回数",0,10),
                new Int32Property("枝の長さ",20,int.MaxValue),
                new RadianFProperty("枝角度",0,60f),
                new SingleProperty("枝振幅",25),
                new SingleProperty("減衰",0.5f,1),
                new SingleProperty("範囲",5,30),
                new Int32Property("強さ",100,100),
                new SelectableProperty("重ね順",new string[]{ "前", "後ろ" }),
                new VertexProperty("周りの色"),
                new SelectableProperty("ブレンド",new string[]{ "通常", "加算", "減算", "乗算", "スクリーン", "オーバーレイ", "ハードライト", "ソフトライト", "ビビッドライト", "リニアライト", "ピンライト", "覆い焼き(カラー)", "覆い焼き(リニア)", "焼き込み(カラー)", "焼き込み(リニア)", "比較(暗)", "比較(明)", "差の絶対値", "除外", "色相", "彩度", "カラー", "明度" },1),
                new BooleanProperty("高速モード",false)
            };
        }


        /// <summary>
        /// Throws on every call; PresetProperty returns false for this effect.
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        /// <summary>
        /// Throws on every call; CorrespondingType declares VideoImage.
        /// </summary>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Draws onto the passed bitmap in place and returns the same instance. Any property
        /// missing from the array keeps the zero default declared below, and a zero length or
        /// spread skips all drawing.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {

            //パラメータ
            PointF p = new PointF();
            int length = 0;
            float aa = 0;
            float amp = 0;
            float wid = 0;
            Color c = new Color();
            float expand = 0;
            // Inverted from the property, so the 高速モード checkbox being off selects the Gaussian
            // blur and on selects NormalBlur.
            bool normalBlur = true;

            // Blur radius; it also widens the cut-out margin so the glow is not clipped.
            float bl = 0;
            int bld = 0;
            int bll = 0;
            // Per-level width factor for branches, stored as 1 minus the property; a property of 1
            // gives 0, which disables branching entirely.
            float bldr = 0;
            float ba = 0;
            float bamp = 0;
            // Threshold for rand.NextDouble(), so a higher value means fewer branches.
            float bran = 0;
            int octave = 0;

            int str = 0;
            int overlayOrder = 0;
            Vertex scolor = new Vertex();
            int blend = 0;

            //IEffectPropertyのパース
            for (int i = 0; i < property.Length; i++)
            {
                // Matched by exact name; unknown names are ignored and a duplicate name overwrites
                // the earlier value.
                switch (property[i].PropertyName)
                {
                    case "中心点":
                        p = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "長さ":
                        length = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "振幅":
                        amp = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "方向":
                        // Offset by -90 so the angle the user enters is measured from a different
                        // axis than the matrix rotation uses.
                        aa = ((RadianFProperty)property[i]).Angle - 90;
                        break;
                    case "太さ":
                        wid = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "色":
                        c = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "展開範囲":
                        expand = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "複雑性":
                        octave = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "枝分かれ頻度":
                        // Example: the default 0.1 gives 1 - 0.01 = 0.99, so each step branches
                        // with about a 1% chance; 1 gives 0.9, about 10%.
                        bran = 1 - ((SingleProperty)property[i]).TypeSafeValue * 0.1f;
                        break;
                    case "枝分かれ回数":
                        bld = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "枝の長さ":
                        bll = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "枝角度":
                        ba = ((RadianFProperty)property[i]).Angle;
                        break;
                    case "枝振幅":
                        bamp = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "減衰":
                        // Example: the default 0.5 gives 0.5, so each branch level halves the pen
                        // width and the branch amplitude.
                        bldr = 1 - ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "範囲":
                        bl = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "強さ":
                        str = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "重ね順":
                        overlayOrder = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "周りの色":
                        scolor = ((VertexProperty)property[i]).TypeSafeValue;
                        break;
                    case "ブレンド":
                        blend = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "高速モード":
                        // The property means "fast mode", so the flag is negated to say whether
                        // the Gaussian path is used.
                        normalBlur = !((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            #region ベースの雷
            // At least two points are needed for a path, and a spread of 0 would give a zero noise
            // step, so otherwise the image is returned untouched.
            if (length > 1 && expand > 0)
            {
                // Branches never swing wider than the main bolt.
                if (bamp > amp)
                    bamp = amp;

                // A fresh noise seed from the shared Random gives a new main bolt shape on each
                // call.
                PerlinNoise1 p11 = new PerlinNoise1(rand.Next());

                // One point per unit step along the bolt's local x axis.
                PointF[] mag = new PointF[length];
                // Noise step per point. With the defaults (spread 20, length 100), div = 20/1000 =
                // 0.02, so the samples cover turbulence inputs 0 to 1.98.
                float div = expand / (length * 10);

                // Local-to-image transform for the bolt: local x is the step index and local y is
                // the noise offset. It is built from the direction angle and the centre point.
                Matrix3D bm = new Matrix3D();
                bm.Rotate(aa);
                bm.Translate(p.X, p.Y);

                using (Bitmap dest = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
                {
                    GraphicsUnit gu = GraphicsUnit.Pixel;

                    // Starts as the full image rectangle and is later intersected with the drawn
                    // extent, so the cut-out never leaves the image.
                    RectangleF bounds = image.GetBounds(ref gu);

                    // Running extent of every bolt and branch point, in image coordinates.
                    float maxX = float.MinValue;
                    float maxY = float.MinValue;
                    float minX = float.MaxValue;
                    float minY = float.MaxValue;

                    using (Graphics g = Graphics.FromImage(dest))
                    {
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            using (Pen pen = new Pen(c, wid))
                            {
                                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                                g.SmoothingMode = SmoothingMode.HighQuality;

                                // Each step samples turbulence at div*i, scales it by the
                                // amplitude, and maps (i, offset) through bm.
                                for (int i = 0; i < length; i++)
                                {
                                    float ny = (float)p11.Turbulence(div * i, octave) * amp;
                                    // A turbulence value of exactly 0 after the first point is
                                    // treated as a gap. The loop below scans ahead for the next
                                    // non-zero sample (co steps on, capped by length). The offset
                                    // then comes from CalcParameter, given the previous sample at
                                    // 0, that sample at co+1, and position (co+1)/2 with integer
                                    // division. For example, co = 1 evaluates at 1.
                                    if (i > 0 && ny == 0)
                                    {
                                        int co = 1;
                                        while ((ny = (float)p11.Turbulence(div * (i + co), octave)) == 0 && i + co < length) co++;
                                        ny *= amp;

                                        PointF np = bm.GetPoint(i, (float)Plugin.Utils.PluginUtils.CalcParameter(0, (double)((float)p11.Turbulence(div * (i - 1), octave) * amp), co + 1, ny, (co + 1) / 2));

                                        maxX = Util.Max(maxX, np.X);
                                        minX = Util.Min(minX, np.X);

                                        maxY = Util.Max(maxY, np.Y);
                                        minY = Util.Min(minY, np.Y);

                                        mag[i] = np;
                                    }
                                    else
                                    {
                                        PointF np = bm.GetPoint(i, ny);

                                        maxX = Util.Max(maxX, np.X);
                                        minX = Util.Min(minX, np.X);

                                        maxY = Util.Max(maxY, np.Y);
                                        minY = Util.Min(minY, np.Y);

                                        mag[i] = np;
                                    }

                                    #region 枝分かれ
                                    // Branches start after the first point. They are only
                                    // attempted when 減衰 left a positive factor, and only when the
                                    // roll beats the frequency threshold.
                                    if (i > 0 && bldr > 0 && rand.NextDouble() > bran)
                                    {
                                        // AddBranch scales pen.Width by the decay factor in place,
                                        // so the width is saved here and restored after the call.
                                        float w = pen.Width;

                                        // The branch angle is flipped to the side the bolt is
                                        // currently offset to: Atan2(ny, 1) has the sign of ny,
                                        // and a zero offset gives angle 0. The branch starts at
                                        // the local point (i, ny) in bm's frame. Its depth limit
                                        // is a random fraction of 枝分かれ回数, truncated, so it is
                                        // often 0 and no sub-branches grow. The depth counter
                                        // starts at 1.
                                        RectangleF newRectangle = AddBranch(g, pen, bm, expand, ba * Math.Sign(Math.Atan2((double)ny, 1)), new PointF(i, ny), bamp, bran, bldr, octave, bll, rand.Next(), (int)(bld * rand.NextDouble()), 1);

                                        maxX = Util.Max(maxX, newRectangle.Right);
                                        minX = Util.Min(minX, newRectangle.Left);

                                        maxY = Util.Max(maxY, newRectangle.Bottom);
                                        minY = Util.Min(minY, newRectangle.Top);
                                        // Restores the main bolt width so later points and the
                                        // final DrawPath use the original thickness.
                                        pen.Width = w;
                                    }
                                    #endregion
                                }
                                // The main bolt is stroked only after the loop, so it paints over
                                // any branches drawn during the loop.
                                path.AddLines(mag);
                                g.DrawPath(pen, path);

                                // Margin around the drawn extent that covers the pen and the blur
                                // spread. Example: width 2 and radius 5 give max(1,2)*4 + 5*4 = 28
                                // pixels on each side.
                                float f = Util.Max(1.0f, pen.Width) * 4f + bl * 4;
                                // Intersect keeps only the part of the padded extent that lies
                                // inside the image.
                                bounds.Intersect(new RectangleF(minX - f, minY - f, maxX - minX + f * 2, maxY - minY + f * 2));
                            }
                        }
                    }

                    // An empty intersection means the bolt lies entirely outside the frame, so
                    // nothing is drawn back.
                    if (bounds.Width > 0 && bounds.Height > 0)
                    {
                        // The region is floored at the origin and its size rounded up to whole
                        // pixels. For example, X = 10.4 and Width = 20.3 give baseX 10 and width
                        // 21.
                        int baseX = (int)Math.Floor(bounds.X);
                        int baseY = (int)Math.Floor(bounds.Y);

                        int width = (int)Math.Ceiling(bounds.Width);
                        int height = (int)Math.Ceiling(bounds.Height);

                        // Only the bounding region is cut out, so the blur, tint and blend work on
                        // a small bitmap instead of the whole frame.
                        Bitmap piece = dest.Clone(new Rectangle(baseX, baseY, width, height), PixelFormat.Format32bppArgb);

                        // With a zero blur radius the sharp piece is drawn directly, with no glow,
                        // tint or blend.
                        if (bl > 0)
                        {
                            Bitmap dest2 = null;
                            Bitmap piece2 = null;

                            // Order 0 puts the blurred glow as the first Blend argument and a
                            // sharp copy as the second; the other order swaps them. In both orders
                            // the tint is applied to the blurred bitmap.
                            if (overlayOrder == 0)
                            {
                                dest2 = (Bitmap)piece.Clone();

                                if (ho.MultiThread)
                                {
                                    if (normalBlur)
                                        piece2 = BlurMT.GaussianBlur(piece, bl, 1);
                                    else
                                        piece2 = BlurMT.NormalBlur(piece, bl);
                                }
                                else
                                {
                                    if (normalBlur)
                                        piece2 = Blur.GaussianBlur(piece, bl, 1);
                                    else
                                        piece2 = Blur.NormalBlur(piece, bl);
                                }

                                // 周りの色 holds per-channel percentages, and 100/100/100 leaves the
                                // glow unchanged, so the pixel pass is skipped.
                                if (scolor.X != 100 || scolor.Y != 100 || scolor.Z != 100)
                                {
                                    #region LockBits
                                    Action<int> action = null;
                                    BitmapData bd;
                                    {
                                        // The bitmap is locked as 32bpp ARGB, so each pixel is
                                        // four bytes in B, G, R, A order. The copy below assumes
                                        // rows are exactly Width*4 bytes long.
                                        bd = piece2.LockBits(new Rectangle(new Point(), piece2.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                                        // Pixels are copied into a managed array, scaled, and
                                        // copied back before UnlockBits.
                                        byte[] binary = new byte[piece2.Width * piece2.Height * 4];
                                        System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, binary, 0, binary.Length);
                                        if (ho.MultiThread)
                                        {
                                            int v0 = 0;
                                            int v1 = binary.Length;
                                            if (action == null)
                                            {
                                                // Z scales blue, Y green, X red, and alpha is left
                                                // alone. Example: a red byte of 200 with X = 50
                                                // becomes 100. The delegate is called with the index
                                                // of each pixel's first byte.
                                                action = delegate(int i)
                                                {
                                                    binary[i + 0] = (byte)Math.Round(binary[i + 0] / 100d * scolor.Z, 0, MidpointRounding.ToEven);
                                                    binary[i + 1] = (byte)Math.Round(binary[i + 1] / 100d * scolor.Y, 0, MidpointRounding.ToEven);
                                                    binary[i + 2] = (byte)Math.Round(binary[i + 2] / 100d * scolor.X, 0, MidpointRounding.ToEven);
                                                };
                                            }
                                            // The last delegate gives the next index as i + 4, so
                                            // the parallel loop visits one pixel start at a time,
                                            // like the sequential loop below.
                                            Plugin.Threading.Parallel.For(v0, v1, action, delegate(int i) { return i + 4; });

                                        }
                                        else
                                        {
                                            // Same per-pixel scaling as the multithreaded
                                            // delegate, done on one thread.
                                            for (int i = 0; i < binary.Length; i += 4)
                                            {
                                                binary[i + 0] = (byte)Math.Round(binary[i + 0] / 100d * scolor.Z, 0, MidpointRounding.ToEven);
                                                binary[i + 1] = (byte)Math.Round(binary[i + 1] / 100d * scolor.Y, 0, MidpointRounding.ToEven);
                                                binary[i + 2] = (byte)Math.Round(binary[i + 2] / 100d * scolor.X, 0, MidpointRounding.ToEven);
                                            }

                                        }
                                        System.Runtime.InteropServices.Marshal.Copy(binary, 0, bd.Scan0, binary.Length);
                                    }
                                    piece2.UnlockBits(bd);
                                    #endregion
                                }
                            }
                            else
                            {
                                // The mirror case: here the sharp copy is the first Blend argument
                                // and the blurred glow the second, and the tint is applied to the
                                // blurred one.
                                piece2 = (Bitmap)piece.Clone();

                                if (ho.MultiThread)
                                {
                                    if (normalBlur)
                                        dest2 = BlurMT.GaussianBlur(piece, bl, 1);
                                    else
                                        dest2 = BlurMT.NormalBlur(piece, bl);
                                }
                                else
                                {
                                    if (normalBlur)
                                        dest2 = Blur.GaussianBlur(piece, bl, 1);
                                    else
                                        dest2 = Blur.NormalBlur(piece, bl);
                                }

                                // Same tint pass as above, applied to the blurred bitmap held in
                                // dest2.
                                if (scolor.X != 100 || scolor.Y != 100 || scolor.Z != 100)
                                {
                                    #region LockBits
                                    Action<int> action = null;
                                    BitmapData bd;
                                    {
                                        bd = dest2.LockBits(new Rectangle(new Point(), dest2.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                                        byte[] binary = new byte[dest2.Width * dest2.Height * 4];
                                        System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, binary, 0, binary.Length);
                                        if (ho.MultiThread)
                                        {
                                            int v0 = 0;
                                            int v1 = binary.Length;
                                            if (action == null)
                                            {
                                                action = delegate(int i)
                                                {
                                                    binary[i + 0] = (byte)Math.Round(binary[i + 0] / 100d * scolor.Z, 0, MidpointRounding.ToEven);
                                                    binary[i + 1] = (byte)Math.Round(binary[i + 1] / 100d * scolor.Y, 0, MidpointRounding.ToEven);
                                                    binary[i + 2] = (byte)Math.Round(binary[i + 2] / 100d * scolor.X, 0, MidpointRounding.ToEven);
                                                };
                                            }
                                            Plugin.Threading.Parallel.For(v0, v1, action, delegate(int i) { return i + 4; });

                                        }
                                        else
                                        {
                                            for (int i = 0; i < binary.Length; i += 4)
                                            {
                                                binary[i + 0] = (byte)Math.Round(binary[i + 0] / 100d * scolor.Z, 0, MidpointRounding.ToEven);
                                                binary[i + 1] = (byte)Math.Round(binary[i + 1] / 100d * scolor.Y, 0, MidpointRounding.ToEven);
                                                binary[i + 2] = (byte)Math.Round(binary[i + 2] / 100d * scolor.X, 0, MidpointRounding.ToEven);
                                            }

                                        }
                                        System.Runtime.InteropServices.Marshal.Copy(binary, 0, bd.Scan0, binary.Length);
                                    }
                                    dest2.UnlockBits(bd);
                                    #endregion
                                }
                            }

                            // 重ね順 decides the argument order, 強さ (str) is passed as the strength,
                            // and ブレンド gives the blend mode index.
                            Bitmap result = null;
                            if (ho.MultiThread)
                                result = BitmapBlendMT.Blend(piece2, dest2, blend, str);
                            else
                                result = BitmapBlend.Blend(piece2, dest2, blend, str);

                            // The blend result is a separate bitmap that is drawn onto the source
                            // frame and then disposed.
                            dest2.Dispose();

                            // Drawn unscaled at the floored origin, so the result lands on the
                            // same pixels it was cut from.
                            using (Graphics g = Graphics.FromImage(image))
                            {
                                g.DrawImageUnscaled(result, new Point(baseX, baseY));
                            }
                            result.Dispose();
                        }
                        else
                        {
                            // No blur: the sharp bolt piece is composited straight onto the frame
                            // with normal alpha drawing.
                            using (Graphics g = Graphics.FromImage(image))
                            {
                                g.DrawImageUnscaled(piece, new Point(baseX, baseY));
                            }
                        }

                        piece.Dispose();
                    }
                }

            }
            #endregion
            // The same bitmap that was passed in, with the bolt drawn onto it when the guards
            // allowed.
            return image;
        }
        #endregion


        /// <summary>
        /// Draws one branch and, recursively, its sub-branches onto g, and returns the padded box
        /// covering them. Coordinates are local to the parent: p is (step, offset) in baseMatrix's
        /// frame, and nx is the spread used for the noise step. The pen width is scaled by att in
        /// place, and callers restore it. Recursion stops when now reaches branch or the pen gets
        /// too thin.
        /// </summary>
        private RectangleF AddBranch(Graphics g, Pen pen, Matrix3D baseMatrix, float nx, float angle, PointF p, float amp, float brf, float att, int oct, int length, int seed, int branch, int now)
        {
            // Returned unchanged when length is 0 or below, giving callers a very wide rectangle.
            RectangleF result = new RectangleF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);

            if (length > 0)
            {
                float maxX = float.MinValue;
                float maxY = float.MinValue;
                float minX = float.MaxValue;
                float minY = float.MaxValue;

                // A per-branch Random seeded by the caller makes the branch shape and its
                // sub-branch rolls repeatable for a given seed.
                Random dimRand = new Random(seed);
                PerlinNoise1 dim = new PerlinNoise1(dimRand.Next());

                // The branch frame is rotated by the branch angle, placed at p, then multiplied by
                // the parent's matrix, so nested branches chain through every parent frame to
                // image space.
                Matrix3D m = new Matrix3D();
                m.Rotate(angle);
                m.Translate(p.X, p.Y);
                m.Multiply(baseMatrix);

                // Example: spread 20 and the default branch length 20 give div = 20/200 = 0.1, so
                // the samples cover inputs 0 to 1.9.
                float div = nx / (length * 10);
                PointF[] mag = new PointF[length];

                //減衰しすぎてペンの太さが0以下になったらその後の計算は無視する
                pen.Width *= att;
                // Each level multiplies the width by att. With width 2 and att 0.5, the widths go
                // 1, 0.5, 0.25 and so on, and a width of 0.01 or less skips drawing and further
                // recursion.
                if (pen.Width > 0.01)
                {
                    #region 枝
                    for (int i = 0; i < length; i++)
                    {
                        float ny = (float)dim.Turbulence(div * i, oct) * amp;
                        // Same zero-gap handling as the main bolt: the next non-zero sample is
                        // found and the offset comes from CalcParameter between the two
                        // neighbours.
                        if (i > 0 && ny == 0)
                        {
                            int co = 1;
                            while ((ny = (float)dim.Turbulence(div * (i + co), oct)) == 0 && i + co < length) co++;
                            ny *= amp;

                            PointF np = m.GetPoint(i, (float)Plugin.Utils.PluginUtils.CalcParameter(0, (double)((float)dim.Turbulence(div * (i - 1), oct) * amp), co + 1, ny, (co + 1) / 2));

                            maxX = Util.Max(maxX, np.X);
                            minX = Util.Min(minX, np.X);

                            maxY = Util.Max(maxY, np.Y);
                            minY = Util.Min(minY, np.Y);

                            mag[i] = np;
                        }
                        else
                        {
                            PointF np = m.GetPoint(i, ny);

                            maxX = Util.Max(maxX, np.X);
                            minX = Util.Min(minX, np.X);

                            maxY = Util.Max(maxY, np.Y);
                            minY = Util.Min(minY, np.Y);

                            mag[i] = np;
                        }


                        // Sub-branches start from the third point. They need the depth counter
                        // below the limit and a roll above brf from the branch's own Random.
                        if (i > 1 && now < branch && dimRand.NextDouble() > brf)
                        {
                            float w = pen.Width;

                            // The child gets the amplitude times att, a random fraction of the
                            // remaining depth limit, the depth counter plus 1, and an angle
                            // flipped to the current offset's sign.
                            RectangleF newRectangle = AddBranch(g, pen, m, nx, angle * Math.Sign(Math.Atan2((double)ny, 1)), new PointF(i, ny), amp * att, brf, att, oct, length, dimRand.Next(), (int)(branch * dimRand.NextDouble()), now + 1);

                            maxX = Util.Max(maxX, newRectangle.Right);
                            minX = Util.Min(minX, newRectangle.Left);

                            maxY = Util.Max(maxY, newRectangle.Bottom);
                            minY = Util.Min(minY, newRectangle.Top);
                            // Undoes the child's width scaling before this branch is stroked.
                            pen.Width = w;
                        }
                    }

                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddLines(mag);
                        g.DrawPath(pen, path);
                    }
                    #endregion
                }

                {
                    // A margin of four pen widths, at least 4 pixels, pads the box. The blur
                    // margin is added only once, by the caller for the whole bolt.
                    float f = Util.Max(1.0f, pen.Width) * 4f;
                    result = new RectangleF(minX - f, minY - f, maxX - minX + f * 2, maxY - minY + f * 2);
                }
            }

            // The caller merges this box into its own extent, so the final cut-out covers every
            // nested branch.
            return result;
        }

        public void Dispose()
        {
        }
    }
}
