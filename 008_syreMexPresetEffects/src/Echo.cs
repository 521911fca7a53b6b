/*
 * Draws an echo (trail) effect on video frames by layering earlier frames of the same track, each
 * fainter than the last, behind or in front of the current frame. On the first frame it uses
 * reflection on the host's timelines to find the timeline entry that holds this instance, and it
 * caches that entry for later calls. The entry's enable flag is switched off while earlier frames
 * are fetched and restored afterwards. The echo frames are then composited with a ColorMatrix
 * alpha scale. Audio passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// エコーエフェクトです
    /// </summary>
    public class Echo : IEffect
    {
        #region IEffect メンバ

        /// <summary>
        /// プラグインの名前を返します
        /// </summary>
        public string PluginName
        {
            get { return "エコー"; }
        }

        /// <summary>
        /// エフェクトのカテゴリを返します
        /// </summary>
        public string Category
        {
            get { return "時間"; }
        }

        /// <summary>
        /// エフェクトの一時設定ファイルが存在するかどうかを返します
        /// (PresetDataプロパティを読み込む場合は無視されます)
        /// </summary>
        public bool PresetProperty
        {
            get { return false; }
        }

        /// <summary>
        /// 処理できるメディアの種類を返します
        /// </summary>
        public MediaType CorrespondingType
        {
            get { return MediaType.Video | MediaType.Audio; }
        }

        /// <summary>
        /// Timeline that contains this effect instance. Once it is set, ProcessingImage skips the
        /// reflective search on every later frame.
        /// </summary>
        private ITimeline track = null;
        /// <summary>
        /// Field named "enable" on the timeline's effect-entry type. It is read, cleared and
        /// restored around each batch of frame fetches.
        /// </summary>
        private FieldInfo enableField = null;
        /// <summary>
        /// Effect-entry object whose "ef" field refers to this instance; enableField is read and
        /// written on this object.
        /// </summary>
        private object thisEffect = null;
        private IHost ho = null;
        /// <summary>
        /// Latched when the timeline search fails while the effect is enabled. After that, every
        /// ProcessingImage call returns its input untouched, and nothing shown here resets it.
        /// </summary>
        private bool err = false;

        /// <summary>
        /// プラグインを初期化します
        /// </summary>
        /// <param name="host">ホスト情報</param>
        public void Initialize(IHost host, MediaInfo info)
        {
            // The host is kept so that ProcessingImage can call GetTimeline on the first frame.
            ho = host;
        }

        /// <summary>
        /// エフェクトのプロパティで使用するコントロールを返します
        /// </summary>
        /// <returns>プロパティで使用するコントロール情報</returns>
        public IPropertyEditControl[] GetControls()
        {
            // These eight names must match those in GetDefaultProperty and the switch in
            // ProcessingImage, which looks properties up by name alone.
            IPropertyEditControl[] controls = new IPropertyEditControl[8];
            controls[0] = new Int32EditControl("エコーの数");
            controls[1] = new Int32EditControl("エコーの間隔");
            controls[2] = new SingleEditControl("開始強度");
            controls[3] = new SingleEditControl("減衰");
            controls[4] = new SelectableEditControl("重ね順");
            controls[5] = new BooleanEditControl("エフェクト");
            controls[6] = new BooleanEditControl("有効");
            controls[7] = new GetCursorPointControl("フレーム位置");
            return controls;
        }

        /// <summary>
        /// エフェクトのデフォルトプロパティを返します
        /// </summary>
        /// <returns></returns>
        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] pro = new IEffectProperty[8];
            pro[0] = new Int32Property("エコーの数", 5, int.MaxValue, 0);
            pro[1] = new Int32Property("エコーの間隔", 1, int.MaxValue, 1);
            pro[2] = new SingleProperty("開始強度", 1f, 1f, 0f);
            pro[3] = new SingleProperty("減衰", 0.33333f, 1f, 0f);
            // Option index 0 is 前 and 1 is 後ろ. ProcessingImage treats 1 as drawing the echoes
            // under the current frame, and any other value as drawing them over it.
            pro[4] = new SelectableProperty("重ね順", new string[] { "前", "後ろ" }, 1);
            pro[5] = new BooleanProperty("エフェクト", false);
            pro[6] = new BooleanProperty("有効", true);
            pro[7] = new Int32Property("フレーム位置", 0, int.MaxValue, 0);
            return pro;
        }

        /// <summary>
        /// プリセットファイルから読み込んだエフェクトのプロパティを返します
        /// </summary>
        /// <param name="index">処理番号</param>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns></returns>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 画像を処理します
        /// </summary>
        /// <param name="image">処理する画像</param>
        /// <param name="property">エフェクトのプロパティ</param>
        /// <returns>エフェクトが適用された画像</returns>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            #region プロパティ読み込み

            if (err)
            {
                return image;
            }

            // A property missing from the array leaves its local at 0 or false. With 有効 missing,
            // for example, ena stays false and the frame is returned unchanged.
            int pos = 0, echoCount = 0, interval = 0, type = 0;
            float opacity = 0f, fade = 0f;
            bool pre = false, ena = false;

            for (int i = 0; i < property.Length; i++)
            {
                // Properties are matched by name, and unknown names are ignored. Each cast assumes
                // the property class that GetDefaultProperty creates for that name.
                switch (property[i].PropertyName)
                {
                    case "エコーの数":
                        echoCount = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "エコーの間隔":
                        interval = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "開始強度":
                        opacity = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "減衰":
                        fade = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "重ね順":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "エフェクト":
                        pre = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "有効":
                        ena = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "フレーム位置":
                        pos = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                }
            }

            #endregion

            #region タイムラインの取得

            // Searches every timeline for the effect entry whose "ef" field is this very object.
            // The result is stored in track and thisEffect so the search runs only until it
            // succeeds.
            if (track == null)
            {
                ITimeline[] list = ho.GetTimeline();
                MethodInfo mi = null;
                FieldInfo fi = null;
                for (int i = 0; i < list.Length; i++)
                {
                    // The GetEffect MethodInfo is taken from the first timeline's runtime type and
                    // reused to invoke GetEffect on every later timeline.
                    if (mi == null)
                    {
                        MethodInfo[] mis = list[i].GetType().GetMethods();
                        for (int j = 0; j < mis.Length; j++)
                        {
                            if ("GetEffect".Equals(mis[j].Name))
                            {
                                mi = mis[j];
                                break;
                            }
                        }
                    }

                    // GetEffect is called with no arguments, and its result is handled as a
                    // one-dimensional Array of entries.
                    Array effectArray = (Array)mi.Invoke(list[i], null);
                    int effectCount = effectArray.GetLength(0);
                    for (int j = 0; j < effectCount; j++)
                    {
                        if (fi == null)
                        {
                            // Public and non-public instance fields are searched once, on the
                            // first entry's type, for "ef" and "enable". The loop stops early as
                            // soon as both are found.
                            FieldInfo[] fis = effectArray.GetValue(j).GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                            for (int k = 0; k < fis.Length; k++)
                            {
                                if ("ef".Equals(fis[k].Name))
                                {
                                    fi = fis[k];
                                }
                                else if ("enable".Equals(fis[k].Name))
                                {
                                    enableField = fis[k];
                                }

                                if (fi != null && enableField != null)
                                {
                                    break;
                                }
                            }
                        }

                        // Reference comparison: GetValue returns object, so == matches only the
                        // entry that holds this exact instance, not another Echo.
                        if (fi.GetValue(effectArray.GetValue(j)) == this)
                        {
                            track = list[i];
                            thisEffect = effectArray.GetValue(j);
                            break;
                        }
                    }

                    // Stops scanning the remaining timelines once the owning one is found.
                    if (track != null)
                    {
                        break;
                    }
                }
            }

            #endregion

            // When no timeline matches and the effect is disabled, nothing is latched, so the
            // search runs again on the next frame.
            if (track != null)
            {
                if (ena)
                {
                    #region エコー処理
                    
                    // The entry's enable flag is cleared while earlier frames are requested from
                    // the track. The finally block puts back the saved value even if fetching or
                    // drawing throws.
                    bool x = (bool)enableField.GetValue(thisEffect);
                    enableField.SetValue(thisEffect, false);

                    try
                    {
                        #region イメージの取得

                        List<KeyValuePair<float, Bitmap>> res = new List<KeyValuePair<float, Bitmap>>();
                        float op = opacity;
                        int count = 0;
                        // Echoes start one frame before the current one. Example: pos 10, interval
                        // 1, opacity 1, fade 0.33333 and five echoes give frames 9, 8, 7, 6 and 5
                        // with alphas of about 0.333, 0.111, 0.037, 0.0123 and 0.0041.
                        pos--;
                        // The loop ends on whichever comes first: alpha falling to 0.00005 or
                        // below, running past frame 0, or reaching echoCount. Fade 0.1 stops after
                        // four echoes (0.0001 passes, 0.00001 does not). Fade 0 yields none, and
                        // at frame 2 with interval 1 only frames 1 and 0 are taken.
                        while ((op *= fade) > 0.00005f && pos > -1 && count < echoCount)
                        {
                            res.Add(new KeyValuePair<float, Bitmap>(op, track.GetImage(pos, pre).Image));
                            pos -= interval;
                            count++;
                        }

                        // After reversing, the list runs from oldest and faintest to newest.
                        res.Reverse();

                        #endregion

                        #region 重ね合わせ

                        // The output is a new 32-bit ARGB bitmap of the input's size, so the
                        // echoes are drawn onto a transparent background.
                        Bitmap ret = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                        using (Graphics gra = Graphics.FromImage(ret))
                        {
                            using (ImageAttributes ia = new ImageAttributes())
                            {
                                ColorMatrix cm = new ColorMatrix();

                                // With the colour diagonal at 1, Matrix33 alone scales alpha. Each
                                // DrawImage therefore blends its frame at the opacity stored in
                                // Matrix33.
                                cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = cm.Matrix44 = 1f;

                                // For type 1, echoes are painted oldest first, so newer echoes
                                // cover older ones, and the current frame at full opacity goes on
                                // top.
                                if (type == 1)
                                {
                                    for (int i = 0; i < res.Count; i++)
                                    {
                                        ia.ClearColorMatrix();
                                        cm.Matrix33 = res[i].Key;
                                        ia.SetColorMatrix(cm);
                                        gra.DrawImage(res[i].Value, new Rectangle(0, 0, ret.Width, ret.Height), 0, 0, ret.Width, ret.Height, GraphicsUnit.Pixel, ia);
                                        // Each fetched echo bitmap is disposed as soon as it has
                                        // been drawn.
                                        res[i].Value.Dispose();
                                    }

                                    ia.ClearColorMatrix();
                                    cm.Matrix33 = opacity;
                                    ia.SetColorMatrix(cm);
                                    gra.DrawImage(image, new Rectangle(0, 0, ret.Width, ret.Height), 0, 0, ret.Width, ret.Height, GraphicsUnit.Pixel, ia);
                                    // The input bitmap is disposed here; the caller gets ret in
                                    // its place.
                                    image.Dispose();
                                }
                                else
                                {
                                    // The list is put back in newest-first order. The current
                                    // frame is drawn first, and the echoes are laid over it so
                                    // that the oldest, faintest one ends on top.
                                    res.Reverse();

                                    ia.ClearColorMatrix();
                                    cm.Matrix33 = opacity;
                                    ia.SetColorMatrix(cm);
                                    gra.DrawImage(image, new Rectangle(0, 0, ret.Width, ret.Height), 0, 0, ret.Width, ret.Height, GraphicsUnit.Pixel, ia);
                                    image.Dispose();

                                    for (int i = 0; i < res.Count; i++)
                                    {
                                        ia.ClearColorMatrix();
                                        cm.Matrix33 = res[i].Key;
                                        ia.SetColorMatrix(cm);
                                        gra.DrawImage(res[i].Value, new Rectangle(0, 0, ret.Width, ret.Height), 0, 0, ret.Width, ret.Height, GraphicsUnit.Pixel, ia);
                                        res[i].Value.Dispose();
                                    }
                                }
                            }
                        }

                        return ret;

                        #endregion
                    }
                    finally
                    {
                        enableField.SetValue(thisEffect, x);
                    }

                    #endregion
                }
            }
            else if (ena)
            {
                // The error is shown once, and err then makes all later frames bypass the effect.
                MessageBox.Show("タイムラインが見つかりませんでした。エコーを停止します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                err = true;
            }

            // The input is reached unchanged when the effect is disabled or the timeline was not
            // found.
            return image;
        }

        /// <summary>
        /// 音声を処理します
        /// </summary>
        /// <param name="audio">処理する音声</param>
        /// <param name="property">エフェクトのプロパティ</param>
        /// <returns>エフェクトが適用された音声</returns>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            // Audio is returned untouched even though CorrespondingType includes Audio.
            return audio;
        }

        /// <summary>
        /// リソースを解放します
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
