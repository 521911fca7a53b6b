/*
 * Blends a frame from another timeline track with the clip's image. ProcessingImage reads the
 * properties by name and fetches the chosen frame from the track. It then either uses that frame
 * as is or scales it onto a black canvas at the set position and size. The stacking setting
 * decides which bitmap is upper and which is lower. The mode index and the host's threading flag
 * then pick one of nineteen BitmapBlend or BitmapBlendMT calls. Initialize must run first, because
 * both the defaults and the processing read the stored host and media info.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;

namespace syreMex.PresetEffects
{
    [global::syreMex.Plugin.Utils.UseTimeline()]
    public class Blend : IEffect, IDisposable
    {
        /// <summary>
        /// Media info of the clip this effect sits on; it starts as an empty MediaInfo so
        /// GetDefaultProperty can read Size even before Initialize replaces it.
        /// </summary>
        MediaInfo inf = new MediaInfo();
        /// <summary>
        /// Host given to Initialize; it is passed to the TimelineProperty default and its
        /// MultiThread flag picks the blend implementation, so it must be set before either is
        /// used.
        /// </summary>
        IHost ho;
        #region IEffect メンバ

        public string PluginName
        {
            get 
            {
                return "ブレンド";
            }
        }

        public string Category
        {
            get
            {
                return "チャンネル";
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

        public MediaType CorrespondingType
        {
            get
            {
                return global::syreMex.Plugin.Utils.MediaType.VideoImage;
            }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
            this.inf = info;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new TimelineEditControl("ブレンド", MediaType.VideoImage),
                new SelectableEditControl("ブレンドモード"),
                new SelectableEditControl("重ね順"),
                new SingleEditControl("ブレンド率"),
                new BooleanEditControl("エフェクト"),
                new SizeFOrPointFEditControl("位置", SoPEditType.Point),
                new SizeFOrPointFEditControl("サイズ", SoPEditType.Size)
            };
        }

        /// <summary>
        /// The mode list order fixes the indices used in ProcessingImage, e.g. index 0 is the first
        /// name and leads to Normal, index 18 the last and leads to Exclusion; reordering these
        /// names without reordering the switches changes which blend runs. The size default is the
        /// clip's own size, which is what lets the direct-copy path in ProcessingImage apply
        /// untouched.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new TimelineProperty("ブレンド", ho),
                new SelectableProperty("ブレンドモード", new string[] { "通常", "加算", "減算", "乗算", "スクリーン", "オーバーレイ", "ハードライト", "ソフトライト", "ビビッドライト", "リニアライト", "ピンライト", "覆い焼き(カラー)", "覆い焼き(リニア)", "焼き込み(カラー)", "焼き込み(リニア)", "比較(暗)", "比較(明)", "差の絶対値", "除外"}, 0),
                new SelectableProperty("重ね順", new string[] { "前", "後ろ" }, 0),
                new SingleProperty("ブレンド率", 100, 100, 0),
                new BooleanProperty("エフェクト", true),
                new PointFProperty("位置", new Point(), int.MaxValue, int.MinValue, int.MaxValue, int.MinValue),
                new SizeFProperty("サイズ", inf.Size, 32767, 0, 32767, 0)
            };
        }

        /// <summary>
        /// PresetProperty returns false, and this method throws if it is called anyway.
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new bitmap from the blend call; the clip's image is only cloned, never drawn
        /// on here.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            ITimeline tl = null;
            int mode = 0;
            int ft = 0;
            float per = 0f;
            int index = 0;
            bool ae = false;
            PointF pos = new PointF();
            SizeF size = new SizeF();

            // Properties are matched by name, not position, so their order in the array does not
            // matter; any missing one keeps the zero or false value set above.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "ブレンド":
                        var tlp = (TimelineProperty)property[i];
                        tl = tlp.Timeline;
                        index = tlp.Index;
                        break;
                    case "ブレンドモード":
                        mode = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "重ね順":
                        ft = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "ブレンド率":
                        per = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "エフェクト":
                        ae = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "位置":
                        pos = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "サイズ":
                        size = ((SizeFProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            // Without a selected track there is nothing to blend, so the clip passes through
            // unchanged.
            if (tl == null) return image;
            Bitmap sbmp = null;

            // Only when position is zero, size equals the clip size and the track's size equals
            // the clip size can the track's frame be used directly; any other setting needs the
            // scaling copy below.
            if (pos.Equals(new PointF()) && size.Equals((SizeF)inf.Size) && inf.Size.Equals(tl.Info.Size))
            {
                sbmp = tl.GetImage(index, ae).Image;
            }
            else
            {
                // The canvas always matches the clip's bitmap size, so both blend inputs have
                // equal dimensions regardless of the track's own size.
                sbmp = new Bitmap(image.Width, image.Height,
                  System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var sbmp_o = tl.GetImage(index, ae).Image)
                using (System.Drawing.Graphics g =
                  System.Drawing.Graphics.FromImage(sbmp))
                {
                    // Areas not covered by the placed frame stay opaque black and take part in the
                    // blend as black.
                    g.Clear(Color.Black);
                    Size s = tl.Info.Size;
                    // The whole source frame is stretched into the target rectangle, e.g. a
                    // 640x360 track drawn with size 320x180 at position (10,10) lands half-size
                    // with its top-left corner at (10,10).
                    g.DrawImage(sbmp_o, new RectangleF(pos, size),
                        new RectangleF(new Point(), s),
                        System.Drawing.GraphicsUnit.Pixel);
                }
            }

            Bitmap lower = null;
            Bitmap upper = null;

            // Order 0 puts the track's frame on top of the clip; order 1 puts the clip on top of
            // the track's frame.
            if (ft == 0)
            {
                lower = (Bitmap)image.Clone();
                upper = sbmp;
            }
            else
            {
                lower = sbmp;
                upper = (Bitmap)image.Clone();
            }

            Bitmap result = null;
            // Both switches call the same nineteen modes with the same upper, lower and rate
            // arguments; only the implementation class differs.
            if (ho.MultiThread)
                switch (mode)
                {
                    case 0: result = BitmapBlendMT.Normal(upper, lower, per); break;
                    case 1: result = BitmapBlendMT.Add(upper, lower, per); break;
                    case 2: result = BitmapBlendMT.Subtract(upper, lower, per); break;
                    case 3: result = BitmapBlendMT.Multiply(upper, lower, per); break;
                    case 4: result = BitmapBlendMT.Screen(upper, lower, per); break;
                    case 5: result = BitmapBlendMT.Overlay(upper, lower, per); break;
                    case 6: result = BitmapBlendMT.HardLight(upper, lower, per); break;
                    case 7: result = BitmapBlendMT.SoftLight(upper, lower, per); break;
                    case 8: result = BitmapBlendMT.VividLight(upper, lower, per); break;
                    case 9: result = BitmapBlendMT.LinearLight(upper, lower, per); break;
                    case 10: result = BitmapBlendMT.PinLight(upper, lower, per); break;
                    case 11: result = BitmapBlendMT.ColorDodge(upper, lower, per); break;
                    case 12: result = BitmapBlendMT.LinearDodge(upper, lower, per); break;
                    case 13: result = BitmapBlendMT.ColorBurn(upper, lower, per); break;
                    case 14: result = BitmapBlendMT.LinearBurn(upper, lower, per); break;
                    case 15: result = BitmapBlendMT.Darken(upper, lower, per); break;
                    case 16: result = BitmapBlendMT.Lighten(upper, lower, per); break;
                    case 17: result = BitmapBlendMT.Difference(upper, lower, per); break;
                    case 18: result = BitmapBlendMT.Exclusion(upper, lower, per); break;
                }
            else
                switch (mode)
                {
                    case 0: result = BitmapBlend.Normal(upper, lower, per); break;
                    case 1: result = BitmapBlend.Add(upper, lower, per); break;
                    case 2: result = BitmapBlend.Subtract(upper, lower, per); break;
                    case 3: result = BitmapBlend.Multiply(upper, lower, per); break;
                    case 4: result = BitmapBlend.Screen(upper, lower, per); break;
                    case 5: result = BitmapBlend.Overlay(upper, lower, per); break;
                    case 6: result = BitmapBlend.HardLight(upper, lower, per); break;
                    case 7: result = BitmapBlend.SoftLight(upper, lower, per); break;
                    case 8: result = BitmapBlend.VividLight(upper, lower, per); break;
                    case 9: result = BitmapBlend.LinearLight(upper, lower, per); break;
                    case 10: result = BitmapBlend.PinLight(upper, lower, per); break;
                    case 11: result = BitmapBlend.ColorDodge(upper, lower, per); break;
                    case 12: result = BitmapBlend.LinearDodge(upper, lower, per); break;
                    case 13: result = BitmapBlend.ColorBurn(upper, lower, per); break;
                    case 14: result = BitmapBlend.LinearBurn(upper, lower, per); break;
                    case 15: result = BitmapBlend.Darken(upper, lower, per); break;
                    case 16: result = BitmapBlend.Lighten(upper, lower, per); break;
                    case 17: result = BitmapBlend.Difference(upper, lower, per); break;
                    case 18: result = BitmapBlend.Exclusion(upper, lower, per); break;
                }

            // The lower bitmap is released once the blend has produced its result.
            lower.Dispose();
            return result;
        }

        public Byte[] ProcessingAudio(Byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
