/*
 * Draws shrinking, nested copies of earlier frames, or of the current frame, around a vanishing
 * point on video. ProcessingImage reads its settings by property name, turns the reduction value
 * into a per-level scale, and then takes one of three paths. The recursive path fetches one
 * earlier frame per call and uses instance fields to track depth; the iterative path composites a
 * run of earlier frames oldest first; the self-reflection path nests copies of the current image.
 * The two earlier-frame paths need the timeline that holds this effect, which is found by
 * reflection and then cached.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class DemonMirror:IEffect
    {
        /// <summary>
        /// Product of the per-level scales down the current chain of nested ProcessingImage calls.
        /// It starts at 1 and is restored after each level, so it is back to 1 between frames.
        /// </summary>
        private float DefScale = 1f;
        /// <summary>
        /// Replaced by Initialize. GetDefaultProperty reads its Size to place the default vanishing
        /// point at the frame centre, e.g. (960, 540) for 1920×1080, so defaults taken before
        /// Initialize use this fresh MediaInfo instead.
        /// </summary>
        private MediaInfo inf = new MediaInfo();

        public string PluginName
        {
            get { return "合わせ鏡"; }
        }

        public string Category
        {
            get { return "時間"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public syreMex.Plugin.Utils.MediaType CorrespondingType
        {
            get { return MediaType.Video; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
            inf = info;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] {
                new SizeFOrPointFEditControl("消失点", SoPEditType.Point),
                new RadianFEditControl("回転角"),
                new SingleEditControl("縮小率"),
                new Int32EditControl("打ち切り回数"),
                new BooleanEditControl("エフェクト"),
                new BooleanEditControl("自己反射"),
                new GetCursorPointControl("フレーム")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // Defaults: a reduction of 0.3 (limits 0 to 1), which ProcessingImage turns into a
            // scale of 0.7; at most 50 levels (limits 0 to 4096); recursive mode on;
            // self-reflection off; frame 0.
            return new IEffectProperty[] {
                new PointFProperty("消失点", new PointF(inf.Size.Width / 2f, inf.Size.Height / 2f), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
                new RadianFProperty("回転角"),
                new SingleProperty("縮小率", 0.3f, 1f, 0f),
                new Int32Property("打ち切り回数", 50, 4096, 0),
                new BooleanProperty("エフェクト", true),
                new BooleanProperty("自己反射", false),
                new Int32Property("フレーム", 0, int.MaxValue, 0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Depth of the current nested chain; it is incremented before an earlier frame is fetched
        /// and decremented afterwards, so each level looks one frame further back.
        /// </summary>
        private int Reflects = 0;
        private IHost ho;
        /// <summary>
        /// Timeline that holds this effect; found on the first call that needs it and reused
        /// afterwards.
        /// </summary>
        private ITimeline track = null;
        /// <summary>
        /// Set once the timeline search fails. From then on it blocks the earlier-frame paths and
        /// the error box for the life of this instance, while self-reflection still runs.
        /// </summary>
        private bool err = false;
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            PointF center = new PointF();
            float angle = 0;
            float scale = 0;
            int count = 0;
            int cursor = 0;
            bool effect = false;
            bool sr = false;
            // Values are picked by property name, so a name missing from the array keeps the zero
            // or false value above; a missing reduction leaves scale at 0, which disables the
            // earlier-frame paths.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "消失点":
                        center = ((PointFProperty)property[i]).TypeSafeValue;
                        break;

                    case "回転角":
                        angle = ((RadianFProperty)property[i]).Angle;
                        break;

                    case "縮小率":
                        // Stored as the fraction kept per level: a reduction of 0.3 gives a scale
                        // of 0.7.
                        scale = 1f - ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                        
                    case "打ち切り回数":
                        count = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "エフェクト":
                        effect = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                        
                    case "自己反射":
                        sr = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "フレーム":
                        cursor = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                }
            }

            // The earlier-frame paths run only when self-reflection is off, no search has failed,
            // and scale lies strictly between 0 and 1. Otherwise only the self-reflection branch
            // can run, and when sr is also false the image is returned untouched.
            if (!sr && !err && scale < 1 && scale > 0)
            {
                if (track == null)
                {
                    // The search takes the public method named GetEffect from the first timeline's
                    // type and invokes it on each timeline to get its effect array. It then reads
                    // the field named ef, of any visibility, from the first element's type and
                    // matches its value against this instance. Both members are looked up once and
                    // reused for every later timeline and entry.
                    ITimeline[] tls = ho.GetTimeline();
                    MethodInfo meth1 = null;
                    FieldInfo meth2 = null;
                    //タイムラインのEffectエンジンから検索
                    for (int i = 0; i < tls.Length; i++)
                    {
                        if (meth1 == null)
                        {
                            MethodInfo[] meth1_ = tls[i].GetType().GetMethods();
                            for (int j = 0; j < meth1_.Length; j++)
                            {
                                if ("GetEffect".Equals(meth1_[j].Name))
                                {
                                    meth1 = meth1_[j];
                                    break;
                                }
                            }
                        }

                        Array ef_ = (Array)meth1.Invoke(tls[i], null);
                        for (int j = 0; j < ef_.GetLength(0); j++)
                        {
                            if (meth2 == null)
                            {
                                FieldInfo[] meth2_ = ef_.GetValue(j).GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                                for (int k = 0; k < meth2_.Length; k++)
                                {
                                    if ("ef".Equals(meth2_[k].Name))
                                    {
                                        meth2 = meth2_[k];
                                    }

                                    if (meth2 != null)
                                    {
                                        break;
                                    }
                                }
                            }

                            object ph = meth2.GetValue(ef_.GetValue(j));
                            // Reference equality: the timeline must hold this exact instance, not
                            // merely another DemonMirror.
                            if (ph == this)
                            {
                                track = tls[i];
                                break;
                            }
                        }

                        if (track != null)
                        {
                            break;
                        }
                    }
                }

                if (track != null)
                {
                    if (effect)
                    {
                        float os = DefScale;
                        DefScale *= scale;
                        Reflects++;
                        // tn is the scale at which the image's longer side shrinks to one pixel,
                        // e.g. 1/1920 for a 1920×1080 image.
                        float tn = 1f / Math.Max(image.Width, image.Height);
                        // The chain stops when the accumulated scale falls to tn, when the depth
                        // reaches count, or when the requested frame reaches the track start
                        // (MediaPosition + StartPoint). If each fetch runs this effect again,
                        // scale 0.7 on 1920×1080 gives 0.7^21 ≈ 0.00056, still above tn ≈ 0.00052,
                        // while 0.7^22 ≈ 0.00039 is not, so under the default count of 50 the
                        // deepest drawn level is 21.
                        if (tn < DefScale && Reflects < count && cursor - Reflects > track.MediaPosition + track.StartPoint)
                        {
                            // Fetches the frame Reflects steps back, with true as the second
                            // argument. If that render runs this effect again, the nested call
                            // sees the raised DefScale and Reflects, which is how the limits above
                            // carry across levels.
                            using (Bitmap tm = track.GetImage(cursor - Reflects, true).Image)
                            using (Graphics gs = Graphics.FromImage(image))
                            using (System.Drawing.Drawing2D.Matrix ps = new System.Drawing.Drawing2D.Matrix())
                            {
                                gs.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                gs.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                ps.Reset();
                                // Each step is appended, so they apply in this order: move the
                                // image centre to the origin, rotate by angle, shrink by scale,
                                // then move to the vanishing point. The earlier frame is therefore
                                // drawn shrunk around that point. Every drawing block below builds
                                // the same matrix.
                                ps.Translate(image.Width / -2f, image.Height / -2f, System.Drawing.Drawing2D.MatrixOrder.Append);
                                ps.Rotate(angle, System.Drawing.Drawing2D.MatrixOrder.Append);
                                ps.Scale(scale, scale, System.Drawing.Drawing2D.MatrixOrder.Append);
                                ps.Translate(center.X, center.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                                gs.Transform = ps;
                                gs.DrawImage(tm, new PointF());
                            }
                        }
                        // Restoring both fields keeps the outer call's depth and scale intact,
                        // including when the limits skipped the draw.
                        Reflects--;
                        DefScale = os;
                    }
                    else
                    {
                        float scale2 = scale;
                        float tn = 1f / Math.Max(image.Width, image.Height);
                        int times = 1;
                        // Counts up front how many levels fit, stopping at tn, at count, or where
                        // the frame would reach the track start. times starts at 1, so at least
                        // the previous frame is drawn.
                        while (tn < scale2 && times < count && cursor - times > track.MediaPosition + track.StartPoint)
                        {
                            scale2 *= scale;
                            times++;
                        }

                        Bitmap now = null;
                        Bitmap next = null;
                        // Composites oldest first: each earlier frame is drawn shrunk onto the
                        // next newer one, and that result becomes the source for the next step.
                        // With times 3, the frame at cursor − 3 is drawn into cursor − 2, that
                        // result into cursor − 1, and that composite onto the current image below.
                        if (times > 1)
                        {
                            now = track.GetImage(cursor - times, false).Image;
                            times--;
                            next = track.GetImage(cursor - times, false).Image;

                            for (; times > 0; times--)
                            {
                                using (Graphics gs = Graphics.FromImage(next))
                                using (System.Drawing.Drawing2D.Matrix ps = new System.Drawing.Drawing2D.Matrix())
                                {
                                    gs.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                    gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                    gs.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                    ps.Reset();
                                    ps.Translate(image.Width / -2f, image.Height / -2f, System.Drawing.Drawing2D.MatrixOrder.Append);
                                    ps.Rotate(angle, System.Drawing.Drawing2D.MatrixOrder.Append);
                                    ps.Scale(scale, scale, System.Drawing.Drawing2D.MatrixOrder.Append);
                                    ps.Translate(center.X, center.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                                    gs.Transform = ps;
                                    gs.DrawImage(now, new PointF());
                                }
                                now.Dispose();
                                now = next;
                                // Fetches the frame after the new now; on the last pass this is
                                // the frame at cursor, which is disposed after the final draw.
                                next = track.GetImage(cursor - times + 1, false).Image;
                            }
                        }
                        else
                        {
                            now = track.GetImage(cursor - times, false).Image;
                        }

                        using (Graphics gs = Graphics.FromImage(image))
                        using (System.Drawing.Drawing2D.Matrix ps = new System.Drawing.Drawing2D.Matrix())
                        {
                            gs.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            gs.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            ps.Reset();
                            ps.Translate(image.Width / -2f, image.Height / -2f, System.Drawing.Drawing2D.MatrixOrder.Append);
                            ps.Rotate(angle, System.Drawing.Drawing2D.MatrixOrder.Append);
                            ps.Scale(scale, scale, System.Drawing.Drawing2D.MatrixOrder.Append);
                            ps.Translate(center.X, center.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                            gs.Transform = ps;
                            gs.DrawImage(now, new PointF());
                        }

                        now.Dispose();
                        if (next != null)
                        {
                            next.Dispose();
                        }
                    }
                }
                else
                {
                    // Shown once only: err is set next, so later frames skip both the search and
                    // this message.
                    MessageBox.Show("タイムラインが見つかりませんでした。合わせ鏡を停止します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    err = true;
                }
            }
            else if (sr)
            {
                // Self-reflection nests the current image inside itself, so it needs no timeline.
                // Here times starts at 0 and is limited only by tn and count, with no track-start
                // check.
                float scale2 = scale;
                float tn = 1f / Math.Max(image.Width, image.Height);
                int times = 0;
                while (tn < scale2 && times < count)
                {
                    scale2 *= scale;
                    times++;
                }

                // now holds the growing nest, and next is a fresh copy of the current image to
                // draw it into. Each pass adds one shrunk level, and the final draw onto image
                // adds the last, so times 3 gives two passes plus the final draw.
                Bitmap now = (Bitmap)image.Clone();
                Bitmap next = (Bitmap)image.Clone();
                for (; times > 1; times--)
                {
                    using (Graphics gs = Graphics.FromImage(next))
                    using (System.Drawing.Drawing2D.Matrix ps = new System.Drawing.Drawing2D.Matrix())
                    {
                        gs.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        gs.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        ps.Reset();
                        ps.Translate(image.Width / -2f, image.Height / -2f, System.Drawing.Drawing2D.MatrixOrder.Append);
                        ps.Rotate(angle, System.Drawing.Drawing2D.MatrixOrder.Append);
                        ps.Scale(scale, scale, System.Drawing.Drawing2D.MatrixOrder.Append);
                        ps.Translate(center.X, center.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                        gs.Transform = ps;
                        gs.DrawImage(now, new PointF());
                    }
                    now.Dispose();
                    now = next;
                    next = (Bitmap)image.Clone();
                }

                using (Graphics gs = Graphics.FromImage(image))
                using (System.Drawing.Drawing2D.Matrix ps = new System.Drawing.Drawing2D.Matrix())
                {
                    gs.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gs.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    ps.Reset();
                    ps.Translate(image.Width / -2f, image.Height / -2f, System.Drawing.Drawing2D.MatrixOrder.Append);
                    ps.Rotate(angle, System.Drawing.Drawing2D.MatrixOrder.Append);
                    ps.Scale(scale, scale, System.Drawing.Drawing2D.MatrixOrder.Append);
                    ps.Translate(center.X, center.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                    gs.Transform = ps;
                    gs.DrawImage(now, new PointF());
                }

                now.Dispose();
                next.Dispose();
            }

            // The input bitmap is drawn on in place and returned as the result.
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            
        }

        #endregion
    }
}
