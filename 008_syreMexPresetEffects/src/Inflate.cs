/*
 * Grows or shrinks the non-transparent area of a frame by a square of a given radius and fills the
 * changed area with a chosen colour, optionally blurring its edge. The pixels are copied into a
 * byte array, and InflateImage (dilation) or ReductionImage (erosion) writes a binary alpha mask.
 * That mask replaces the image, is optionally Gaussian-blurred, and is coloured from its alpha.
 * Finally the untouched original is drawn back on top unless only the range is to be shown. Each
 * step has a single-thread loop and a per-row delegate for Parallel.For, chosen by the host's
 * MultiThread flag.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Threading;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// 膨張エフェクトです
    /// </summary>
    public class Inflate : IEffect
    {
        #region IEffect メンバ

        /// <summary>
        /// プラグインの名前を返します
        /// </summary>
        public string PluginName
        {
            get { return "膨張"; }
        }

        /// <summary>
        /// エフェクトのカテゴリを返します
        /// </summary>
        public string Category
        {
            get { return "スタイライズ"; }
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
        /// Host whose MultiThread flag picks the parallel or sequential path in every pass.
        /// </summary>
        private IHost ho = null;

        /// <summary>
        /// プラグインを初期化します
        /// </summary>
        /// <param name="host">ホスト情報</param>
        public void Initialize(syreMex.Plugin.Interface.IHost host, MediaInfo info)
        {
            ho = host;
        }

        /// <summary>
        /// エフェクトのプロパティで使用するコントロールを返します
        /// </summary>
        /// <returns>プロパティで使用するコントロール情報</returns>
        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] controls = new IPropertyEditControl[5];
            controls[0] = new Int32EditControl("サイズ");
            controls[1] = new ColorEditControl("色");
            controls[2] = new SingleEditControl("境界をぼかす");
            controls[3] = new BooleanEditControl("範囲のみ表示");
            controls[4] = new SelectableEditControl("範囲検出方法");
            return controls;
        }

        /// <summary>
        /// エフェクトのデフォルトプロパティを返します
        /// </summary>
        /// <returns></returns>
        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] pro = new IEffectProperty[5];
            // The sign of サイズ picks the operation: positive values inflate, negative values shrink
            // by the absolute value, and 0 changes the shape only when 範囲のみ表示 is on.
            pro[0] = new Int32Property("サイズ", 1, int.MaxValue, int.MinValue);
            pro[1] = new ColorProperty("色", Color.White);
            pro[2] = new SingleProperty("境界をぼかす", 0f, 100f, 0f);
            pro[3] = new BooleanProperty("範囲のみ表示", false);
            // In both InflateImage and ReductionImage, option 0 loops over transparent pixels and
            // option 1 loops over opaque ones. The resulting shape is the same, so only the cost
            // differs with how much of the frame is transparent.
            pro[4] = new SelectableProperty("範囲検出方法", new string[] { "透明部分検出", "不透明部分検出" }, 0);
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

            // Missing properties leave size 0 and line false, which returns the frame unchanged.
            int size = 0, type = 0;
            float blur = 0f;
            bool line = false;
            Color lineColor = new Color();

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "サイズ":
                        size = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "色":
                        lineColor = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "境界をぼかす":
                        blur = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "範囲のみ表示":
                        line = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "範囲検出方法":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            #endregion

            // Size 0 with line set reaches ReductionImage with radius 0. Both of its branches then
            // give mask alpha 255 exactly where the source alpha is non-zero.
            if (size > 0 || line)
            {
                #region 膨張

                Action<int> func = null;

                int w = image.Width;
                int h = image.Height;
                // Bytes per row. Format32bppArgb rows are exactly width × 4 bytes, which is what
                // the flat arrays and all index arithmetic assume.
                int b = w << 2;
                byte[] data = new byte[w * h * 4];
                // The mask starts all zero. The dilate and erode passes write only alpha bytes, so
                // the colour channels stay 0 until the colouring pass.
                byte[] mask = new byte[data.Length];

                // An unmodified copy of the frame is kept for the final blend, because the image
                // itself is overwritten with the mask.
                Bitmap res = (Bitmap)image.Clone();
                // In memory each 32bpp ARGB pixel is stored as B, G, R, A, so alpha sits at offset
                // 3 of every 4 bytes. This is why all scans start at index 3.
                BitmapData bd = image.LockBits(new Rectangle(new Point(0, 0), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(bd.Scan0, data, 0, data.Length);

                if (size > 0)
                {
                    InflateImage(w, h, size, type, data, mask);
                }
                else
                {
                    ReductionImage(w, h, -size, type, data, mask);
                }

                // The frame now holds the shape only: black pixels with alpha 255 inside the grown
                // or shrunk area and 0 outside.
                Marshal.Copy(mask, 0, bd.Scan0, mask.Length);
                image.UnlockBits(bd);

                #region 画像をぼかす

                // Blurring the mask softens its alpha edge before it is coloured; 3 is passed as
                // the blur routine's third argument.
                if (blur > 0f)
                {
                    if (ho.MultiThread)
                    {
                        image = BlurMT.ChannelGaussianBlur(image, blur, 3);
                    }
                    else
                    {
                        image = Blur.ChannelGaussianBlur(image, blur, 3);
                    }
                }

                #endregion

                #region 膨張部分の色塗り

                // data receives the possibly blurred mask, while mask still holds the unblurred
                // result from the inflate or reduction pass.
                bd = image.LockBits(new Rectangle(new Point(0, 0), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                Marshal.Copy(bd.Scan0, data, 0, data.Length);

                byte r = lineColor.R, g = lineColor.G, bb = lineColor.B;

                if (ho.MultiThread)
                {
                    // Each row derives its own start index from yCounter, so rows do not depend on
                    // one another and can run in any order.
                    if (func == null)
                    {
                        func = new Action<int>(
                                    delegate(int yCounter)
                                    {
                                        int xyCur = yCounter * b + 3;
                                        for (int x = 0; x < w; x++)
                                        {
                                            // Pixels with non-zero blurred alpha get the chosen
                                            // colour and take that alpha, which carries a soft
                                            // edge when blur is on. All other pixels keep what
                                            // mask already holds.
                                            if (data[xyCur] != 0)
                                            {
                                                mask[xyCur - 3] = bb;
                                                mask[xyCur - 2] = g;
                                                mask[xyCur - 1] = r;
                                                mask[xyCur] = data[xyCur];
                                            }

                                            xyCur += 4;
                                        }
                                    }
                                );
                    }
                    Parallel.For(0, h, func);
                }
                else
                {
                    // The sequential version walks one running index across all rows, which works
                    // because rows have no padding.
                    int xyCur = 3;
                    for (int y = 0; y < h; y++)
                    {
                        for (int x = 0; x < w; x++)
                        {
                            if (data[xyCur] != 0)
                            {
                                mask[xyCur - 3] = bb;
                                mask[xyCur - 2] = g;
                                mask[xyCur - 1] = r;
                                mask[xyCur] = data[xyCur];
                            }

                            xyCur += 4;
                        }
                    }
                }

                // The coloured shape is written over the frame before unlocking.
                Marshal.Copy(mask, 0, bd.Scan0, mask.Length);

                #endregion
                
                #region 元のイメージをブレンド

                image.UnlockBits(bd);

                // Unless only the range is shown, the original is drawn over the coloured shape,
                // so after inflating just the coloured border around it remains visible.
                if (!line)
                {
                    using (Graphics gra = Graphics.FromImage(image))
                    {
                        gra.DrawImage(res, new PointF(0, 0));
                    }
                }

                // The clone has been drawn or is no longer needed, so it is released in both
                // cases.
                res.Dispose();

                #endregion

                // The returned bitmap is the input modified in place, or whatever the blur routine
                // returned.
                return image;

                #endregion
            }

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
            return audio;
        }

        /// <summary>
        /// リソースを解放します
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region 膨張処理

        /// <summary>
        /// Dilates the alpha &gt; 0 region of data by a (2·size+1)-square and marks the result as
        /// alpha 255 in mask. Pixels outside the image never count as opaque.
        /// </summary>
        private void InflateImage(int width, int height, int size, int type, byte[] data, byte[] mask)
        {
            int w = width << 2;
            // Type 0 visits transparent pixels and searches their window for any opaque one,
            // stopping at the first hit. The other type visits opaque pixels and stamps their
            // whole window.
            if (type == 0)
            {
                #region 膨張 [透明部分検出]

                if (ho.MultiThread)
                {
                    // Each row writes only the alpha bytes of its own pixels, so parallel rows
                    // never touch the same byte.
                    Action<int> test = new Action<int>(
                                          delegate(int yCounter)
                                          {
                                              int xyCur = yCounter * w + 3;
                                              for (int x = 0; x < width; x++)
                                              {
                                                  if (data[xyCur] == 0)
                                                  {
                                                      bool s = false;
                                                      // The cursor walks up size rows and left size
                                                      // columns, and afterwards always returns to the
                                                      // centre. Example with width 10 (w = 40), size 1 and
                                                      // pixel (5,2): it starts at 103, moves up to 63,
                                                      // then left to 59, scans to 71, and steps back 2×4
                                                      // to 63. It ends at 183, then steps back 2×40 to
                                                      // 103.
                                                      xyCur -= (w * size);
                                                      int dy = -size;
                                                      for (int ny = yCounter - size; dy <= size; dy++, ny++)
                                                      {
                                                          // Rows outside the image are skipped, but the cursor
                                                          // still advances by w. This keeps the final dy × w
                                                          // correction exact even when it briefly points
                                                          // outside the array.
                                                          if (ny > -1 && ny < height)
                                                          {
                                                              xyCur -= (size << 2);
                                                              int dx = -size;
                                                              for (int nx = x - size; dx <= size; dx++, nx++)
                                                              {
                                                                  // The column bounds test comes before the read.
                                                                  // Positions left or right of the image, which would
                                                                  // otherwise wrap into a neighbouring row or fall
                                                                  // outside the array, are therefore never read.
                                                                  if (nx > -1 && nx < width && data[xyCur] != 0)
                                                                  {
                                                                      s = true;
                                                                      break;
                                                                  }

                                                                  xyCur += 4;
                                                              }

                                                              // Whether the scan finished (dx = size + 1) or broke
                                                              // at dx = k, the cursor sits dx columns right of
                                                              // centre, so this returns it to the centre column.
                                                              xyCur -= (dx << 2);
                                                          }

                                                          if (s)
                                                          {
                                                              break;
                                                          }

                                                          xyCur += w;
                                                      }

                                                      // Likewise, dy rows below the starting row cancel
                                                      // out, whether the row loop completed or broke
                                                      // early.
                                                      xyCur -= (dy * w);

                                                      if (s)
                                                      {
                                                          mask[xyCur] = 255;
                                                      }
                                                  }
                                                  else
                                                  {
                                                      // Opaque pixels always stay in the grown shape.
                                                      mask[xyCur] = 255;
                                                  }

                                                  xyCur += 4;
                                              }
                                          }
                                       );
                    Parallel.For(0, height, test);
                }
                else
                {
                    // Same search as the parallel delegate, with one running index across all
                    // rows.
                    int xyCur = 3;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            if (data[xyCur] == 0)
                            {
                                bool s = false;
                                xyCur -= (w * size);
                                int dy = -size;
                                for (int ny = y - size; dy <= size; dy++, ny++)
                                {
                                    if (ny > -1 && ny < height)
                                    {
                                        xyCur -= (size << 2);
                                        int dx = -size;
                                        for (int nx = x - size; dx <= size; dx++, nx++)
                                        {
                                            if (nx > -1 && nx < width && data[xyCur] != 0)
                                            {
                                                s = true;
                                                break;
                                            }

                                            xyCur += 4;
                                        }

                                        xyCur -= (dx << 2);
                                    }

                                    if (s)
                                    {
                                        break;
                                    }

                                    xyCur += w;
                                }

                                xyCur -= (dy * w);

                                if (s)
                                {
                                    mask[xyCur] = 255;
                                }
                            }
                            else
                            {
                                mask[xyCur] = 255;
                            }

                            xyCur += 4;
                        }
                    }
                }

                #endregion
            }
            else
            {
                #region 膨張 [不透明部分検出]

                if (ho.MultiThread)
                {
                    // Stamping writes into up to size rows above and below, which may belong to
                    // other parallel iterations. Every such write stores the same value, 255.
                    Action<int> test2 = new Action<int>(
                                          delegate(int yCounter)
                                          {
                                              int xyCur = yCounter * w + 3;
                                              for (int x = 0; x < width; x++)
                                              {
                                                  if (data[xyCur] != 0)
                                                  {
                                                      int ny = yCounter - size;
                                                      // ny and ys may start negative near the top. Rows
                                                      // above the image are skipped while ny and ys still
                                                      // advance, and the loop breaks at the first row
                                                      // below the image.
                                                      int ys = ny * w + 3;
                                                      for (int dy = -size; dy <= size; dy++)
                                                      {
                                                          if (ny > -1)
                                                          {
                                                              if (ny >= height)
                                                              {
                                                                  break;
                                                              }

                                                              int nx = x - size;
                                                              // cs points at the alpha byte of column nx in row
                                                              // ny. Columns left of the image are skipped, and the
                                                              // scan stops at the right edge.
                                                              int cs = ys + (nx << 2);
                                                              for (int dx = -size; dx <= size; dx++)
                                                              {
                                                                  if (nx > -1)
                                                                  {
                                                                      if (nx >= width)
                                                                      {
                                                                          break;
                                                                      }

                                                                      mask[cs] = 255;
                                                                  }

                                                                  nx++;
                                                                  cs += 4;
                                                              }
                                                          }

                                                          ny++;
                                                          ys += w;
                                                      }
                                                  }

                                                  xyCur += 4;
                                              }
                                          }
                                       );
                    Parallel.For(0, height, test2);
                }
                else
                {
                    int xyCur = 3;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            if (data[xyCur] != 0)
                            {
                                // Sequential form of the stamping pass. Its cost grows with the
                                // number of opaque pixels times the window area.
                                for (int dy = -size, ny = y - size, ys = ny * w + 3; dy <= size; dy++, ny++, ys += w)
                                {
                                    if (ny > -1)
                                    {
                                        if (ny >= height)
                                        {
                                            break;
                                        }

                                        for (int dx = -size, nx = x - size, cs = ys + (nx << 2); dx <= size; dx++, nx++, cs += 4)
                                        {
                                            if (nx > -1)
                                            {
                                                if (nx >= width)
                                                {
                                                    break;
                                                }

                                                mask[cs] = 255;
                                            }
                                        }
                                    }
                                }
                            }

                            xyCur += 4;
                        }
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Erodes the alpha &gt; 0 region by a (2·size+1)-square: an opaque pixel stays only if no
        /// in-image transparent pixel lies in its window. Pixels outside the image do not count as
        /// transparent, so the image border itself does not erode.
        /// </summary>
        private void ReductionImage(int width, int height, int size, int type, byte[] data, byte[] mask)
        {
            int w = width << 2;
            // Here type 1 searches from opaque pixels and type 0 clears from transparent ones. In
            // both methods, type 0 therefore iterates transparent pixels and type 1 opaque ones.
            if (type == 1)
            {
                #region 縮小 [透明部分検出]

                if (ho.MultiThread)
                {
                    Action<int> test = new Action<int>(
                                          delegate(int yCounter)
                                          {
                                              int xyCur = yCounter * w + 3;
                                              for (int x = 0; x < width; x++)
                                              {
                                                  // Only opaque pixels can survive. Transparent ones
                                                  // keep the zero the mask started with.
                                                  if (data[xyCur] != 0)
                                                  {
                                                      bool s = false;
                                                      xyCur -= (w * size);
                                                      int dy = -size;
                                                      for (int ny = yCounter - size; dy <= size; dy++, ny++)
                                                      {
                                                          if (ny > -1 && ny < height)
                                                          {
                                                              xyCur -= (size << 2);
                                                              int dx = -size;
                                                              for (int nx = x - size; dx <= size; dx++, nx++)
                                                              {
                                                                  if (nx > -1 && nx < width && data[xyCur] == 0)
                                                                  {
                                                                      s = true;
                                                                      break;
                                                                  }

                                                                  xyCur += 4;
                                                              }

                                                              xyCur -= (dx << 2);
                                                          }

                                                          if (s)
                                                          {
                                                              break;
                                                          }

                                                          xyCur += w;
                                                      }

                                                      xyCur -= (dy * w);

                                                      // The opaque pixel is kept only when the whole
                                                      // window was scanned without finding a transparent
                                                      // pixel.
                                                      if (!s)
                                                      {
                                                          mask[xyCur] = 255;
                                                      }
                                                  }

                                                  xyCur += 4;
                                              }
                                          }
                                       );
                    Parallel.For(0, height, test);
                }
                else
                {
                    int xyCur = 3;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            if (data[xyCur] != 0)
                            {
                                bool s = false;
                                xyCur -= (w * size);
                                int dy = -size;
                                for (int ny = y - size; dy <= size; dy++, ny++)
                                {
                                    if (ny > -1 && ny < height)
                                    {
                                        xyCur -= (size << 2);
                                        int dx = -size;
                                        for (int nx = x - size; dx <= size; dx++, nx++)
                                        {
                                            if (nx > -1 && nx < width && data[xyCur] == 0)
                                            {
                                                s = true;
                                                break;
                                            }

                                            xyCur += 4;
                                        }

                                        xyCur -= (dx << 2);
                                    }

                                    if (s)
                                    {
                                        break;
                                    }

                                    xyCur += w;
                                }

                                xyCur -= (dy * w);

                                if (!s)
                                {
                                    mask[xyCur] = 255;
                                }
                            }

                            xyCur += 4;
                        }
                    }
                }

                #endregion
            }
            else
            {
                #region 縮小 [不透明部分検出]

                // The mask is first made fully opaque, and then each transparent pixel clears its
                // window. This order matters: filling afterwards would undo the clearing.
                if (ho.MultiThread)
                {
                    Action<int> test = new Action<int>(
                                          delegate(int i)
                                          {
                                              mask[i] = 255;
                                          }
                                       );
                    // The extra delegate advances the index by 4, which mirrors the sequential
                    // loop: alpha bytes 3, 7, 11 and so on.
                    Parallel.For(3, mask.Length, test,
                                 delegate(int i)
                                 {
                                     return i + 4;
                                 }
                                );

                    Action<int> test2 = new Action<int>(
                                          delegate(int yCounter)
                                          {
                                              int xyCur = yCounter * w + 3;
                                              for (int x = 0; x < width; x++)
                                              {
                                                  // Each transparent pixel sets alpha 0 across its
                                                  // whole window, including itself.
                                                  if (data[xyCur] == 0)
                                                  {
                                                      int ny = yCounter - size;
                                                      int ys = ny * w + 3;
                                                      for (int dy = -size; dy <= size; dy++)
                                                      {
                                                          if (ny > -1)
                                                          {
                                                              if (ny >= height)
                                                              {
                                                                  break;
                                                              }

                                                              int nx = x - size;
                                                              int cs = ys + (nx << 2);
                                                              for (int dx = -size; dx <= size; dx++)
                                                              {
                                                                  if (nx > -1)
                                                                  {
                                                                      if (nx >= width)
                                                                      {
                                                                          break;
                                                                      }

                                                                      // Overlapping windows from parallel rows may write
                                                                      // the same bytes, but every write stores 0.
                                                                      mask[cs] = 0;
                                                                  }

                                                                  nx++;
                                                                  cs += 4;
                                                              }
                                                          }

                                                          ny++;
                                                          ys += w;
                                                      }
                                                  }

                                                  xyCur += 4;
                                              }
                                          }
                                       );
                    Parallel.For(0, height, test2);
                }
                else
                {
                    // Sequential fill of every alpha byte with 255 before the clearing pass.
                    for (int i = 3; i < mask.Length; i += 4)
                    {
                        mask[i] = 255;
                    }

                    int xyCur = 3;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Sequential clearing pass. Its cost grows with the number of
                            // transparent pixels times the window area.
                            if (data[xyCur] == 0)
                            {
                                for (int dy = -size, ny = y - size, ys = ny * w + 3; dy <= size; dy++, ny++, ys += w)
                                {
                                    if (ny > -1)
                                    {
                                        if (ny >= height)
                                        {
                                            break;
                                        }

                                        for (int dx = -size, nx = x - size, cs = ys + (nx << 2); dx <= size; dx++, nx++, cs += 4)
                                        {
                                            if (nx > -1)
                                            {
                                                if (nx >= width)
                                                {
                                                    break;
                                                }

                                                mask[cs] = 0;
                                            }
                                        }
                                    }
                                }
                            }

                            xyCur += 4;
                        }
                    }
                }

                #endregion
            }
        }

        #endregion
    }
}
