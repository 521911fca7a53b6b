/*
 * Thickens or thins the alpha mask of a 32-bit image by a signed pixel radius. It grows or shrinks
 * the region whose alpha is non-zero over a square neighbourhood. ProcessingImage reads the three
 * named properties and copies the locked pixels into a byte array. It then runs InflateImage and
 * ReductionImage between that array and a zeroed mask array, in the order the sign of the size
 * picks, and copies only the mask's alpha bytes back. Colour channels keep their values, and the
 * resulting alpha is always either 0 or 255. Initialize must store the host first, because its
 * MultiThread flag picks between Parallel.For and plain loops in all three steps.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Threading;
using syreMex.History;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// 透明部分と不透明部分の収縮と膨張を利用し、指定されたサイズ分だけ
    /// 透明または、不透明の領域サイズを大きくさせます。
    /// </summary>
    public class MatChorke : System.IDisposable, IEffect
    {
        public string PluginName { get { return "マットチョーク"; } }
        public string Category { get { return "チャンネル"; } }
        public bool PresetProperty { get { return false; } }
        public MediaType CorrespondingType { get { return MediaType.Video | MediaType.Image; } }
        /// <summary>
        /// Host given to Initialize; it stays null until then, and ProcessingImage and both helpers
        /// read its MultiThread flag.
        /// </summary>
        private IHost ho = null;
        
        //Effectの場合ほとんどの関数が使われないが把握できる自信がないので
        //必須でも最低限必要な処理しかかかれていない。

        #region PropertyEdit関連
        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }
        public IPropertyEditControl[] GetControls()
        {
            // The control labels use the same strings as the property names in GetDefaultProperty
            // and the case labels in ProcessingImage.
            IPropertyEditControl[] controls = new IPropertyEditControl[3];
            controls[0] = new Int32EditControl("サイズ");
            controls[1] = new BooleanEditControl("反転処理");
            controls[2] = new SelectableEditControl("範囲検出方法");

            return controls;
        }


        /// <summary>
        /// ProcessingImage finds these by name. Renaming one here without changing its case label
        /// leaves the matching local at its fallback: size 0, no reversal, type 0.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            return new IEffectProperty[] { new Int32Property("サイズ", 1, int.MaxValue, int.MinValue)
                                         , new BooleanProperty("反転処理", true)
                                         , new SelectableProperty("範囲検出方法" , new string[]{"透明部分検出","不透明部分検出"},0)
                                         };
        }
        #endregion

        public KeyFrame[] GetPresetProperty(int index, string propertyName) { throw new NotImplementedException(); }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            int size = 0;
            int type = 0;
            bool rev = false;
            // Properties are matched by name, not by position. A missing one keeps the fallback
            // above, and a later duplicate overwrites an earlier one.
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "サイズ":
                        size = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "反転処理":
                        rev = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "範囲検出方法":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            //マスクを作る
            int width = image.Width;
            int height = image.Height;
            // Bytes per row. At 32 bits per pixel a row is width*4 bytes with no padding, so the
            // alpha of pixel (w, h) sits at h*line + w*4 + 3.
            int line = width << 2;
            Bitmap mBmp;
            BitmapData bmpData;
            {
                // Both buffers hold width*height pixels of 4 bytes. mask starts all zero, and the
                // helpers only write its alpha bytes (offset 3 of each pixel), which are the only
                // bytes copied back.
                byte[] data = new byte[width * height * 4];
                byte[] mask = new byte[data.Length];
                mBmp = (Bitmap)image.Clone();
                // Format32bppArgb stores each pixel as blue, green, red, alpha bytes, which is why
                // every alpha index below is a multiple of 4 plus 3. The lock is held until
                // UnlockBits at the end.
                bmpData = image.LockBits(new Rectangle(new Point(), image.Size),
                                                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, data, 0, data.Length);
                
                // A non-negative size grows the opaque region first; with reversal it then shrinks
                // it by the same radius. Example with size 1: a lone transparent pixel inside an
                // opaque area becomes opaque when grown and stays opaque after shrinking, because
                // all its neighbours are then opaque. Size 0 only turns every non-zero alpha into
                // 255 and leaves zero alpha at 0.
                if (size >= 0) {
                    InflateImage(width, height, size, type, data, mask);
                    if (rev) {
                        // The second pass reads the first pass's mask, so it writes into a new
                        // zeroed array instead of the one it is reading.
                        byte[] tmp = new byte[mask.Length];
                        ReductionImage(width, height, size, type, mask, tmp);
                        mask = tmp;
                    }
                }
                else {
                    // A negative size reverses the order: it shrinks by the absolute radius, then
                    // grows back if reversal is on. Example with size -1: the shrink removes a
                    // lone opaque pixel, and growing afterwards cannot restore it because no
                    // opaque pixel is left near it.
                    size = -size;
                    ReductionImage(width, height, size, type, data, mask);
                    if (rev) {
                        byte[] tmp = new byte[mask.Length];
                        InflateImage(width, height, size, type, mask, tmp);
                        mask = tmp;
                    }
                }
                // Copies each pixel's mask alpha into data and leaves the colour bytes alone. The
                // parallel version computes each row's start from h because rows may run in any
                // order. The sequential one keeps adding 4, since width pixels of 4 bytes make
                // exactly one line.
                if (ho.MultiThread) {
                    Parallel.For(0, height, h => {
                        int index = h * line + 3;
                        for (int w = 0; w < width; w++) {
                            data[index] = mask[index];
                            index += 4;
                        }
                    });
                }
                else {
                    for (int h = 0, index = 3; h < height; h++) {
                        for (int w = 0; w < width; w++) {
                            data[index] = mask[index];
                            index += 4;
                        }
                    }
                }

                // mask.Length equals data.Length on every path, so the whole locked buffer is
                // rewritten.
                System.Runtime.InteropServices.Marshal.Copy(data, 0, bmpData.Scan0, mask.Length);
            }
            // The same Bitmap is changed in place and returned.
            image.UnlockBits(bmpData);
            mBmp.Dispose();
            return image;
        }

        /// <summary>
        /// Writes 255 into the mask alpha of each pixel that is non-zero in data itself or has a
        /// non-zero alpha within size columns and rows of it. That region is a square of side
        /// 2*size+1, clipped to the image. Nothing else is written, so the caller must pass a
        /// zeroed mask. Type 0 scans the square around each transparent pixel and stops at the
        /// first opaque one; other types stamp the square around each opaque pixel. Both give the
        /// same mask and differ only in which pixels drive the work.
        /// </summary>
        private void InflateImage(int width, int height, int size, int type, byte[] data, byte[] mask) {
            int line = width << 2;
            if (type == 0)          //透明部分検出
            {
                if (ho.MultiThread) {
                    Parallel.For(0, height, h => {
                        int index = h * line + 3;
                        for (int w = 0; w < width; w++) {
                            if (data[index] == 0) //対象が透明部ならば
                            {                                                               
                                bool isOpaque = false;
                                // The index walks to the square's top row and left column and then
                                // back. When the column loop finishes, x is size+1 and index is
                                // centre + 4*size + 4, so subtracting x*4 returns to the centre.
                                // After a break at column k, index is centre + 4*k and the same
                                // subtraction works. The row correction after the loop does the
                                // same with y, so the centre pixel is the one written.
                                index -= line * size;                           //さしあたって処理に必要のない走査位置を飛ばす(高速化)
                                int y = -size;
                                for (; y <= size; y++) {                       //周囲の指定された範囲の色から
                                    int tempY = h + y;
                                    // Rows outside the image are not read, but index still
                                    // advances by one line below, which keeps the next row
                                    // aligned.
                                    if (tempY > -1 && tempY < height) {           //端の部分の処理が自動的に透明になるように範囲内であるかの
                                        index -= (size << 2);
                                        int x = -size;
                                        for (; x <= size; x++) {
                                            int tempX = w + x;
                                            if (tempX > -1 && tempX < width) {
                                                if (data[index] != 0) {      //有効な範囲で不透明部を見つけたならば
                                                    isOpaque = true;                    //ループを中断する
                                                    break;
                                                }
                                            }
                                            index += 4;
                                        }
                                        index -= x << 2;
                                    }
                                    if (isOpaque)
                                        break;
                                    index += line;
                                }
                                index -= line * y;
                                if (isOpaque)               //周囲に有効な不透明部があるならば、
                                    mask[index] = 255;      //不透明として処理する。
                            }
                            else
                                mask[index] = 255;          //そもそも不透明部ならば不透明として処理する。
                            index += 4;
                        }
                    });
                }
                else {
                    // In the sequential pass index is never reset per row, because one row is
                    // exactly line bytes.
                    for (int h = 0, index = 3; h < height; h++) {
                        for (int w = 0; w < width; w++) {
                            if (data[index] == 0) //対象が透明部ならば
                            {
                                bool isOpaque = false;
                                index -= line * size;                           //さしあたって処理に必要のない走査位置を飛ばす(高速化)
                                int y = -size;
                                for (; y <= size; y++) {                       //周囲の指定された範囲の色から
                                    int tempY = h + y;
                                    if (tempY > -1 && tempY < height) {           //端の部分が透明である事が前提なので端にかかる部分は無視する。
                                        index -= (size << 2);
                                        int x = -size;
                                        for (; x <= size; x++) {
                                            int tempX = w + x;
                                            if (tempX > -1 && tempX < width) {
                                                if (data[index] != 0) {      //範囲内で不透明部を見つけたならば
                                                    isOpaque = true;                    //ループを中断する
                                                    break;
                                                }
                                            }
                                            index += 4;
                                        }
                                        index -= x << 2;
                                    }
                                    if (isOpaque)
                                        break;
                                    index += line;
                                }
                                index -= line * y;
                                if (isOpaque)               //周囲に有効な不透明部があるならば、
                                    mask[index] = 255;      //不透明として処理する。
                            }
                            else
                                mask[index] = 255;          //そもそも不透明部ならば不透明として処理する。
                            index += 4;
                        }
                    }
                }
            }
            else                    //不透明部分検出
            {
                if (ho.MultiThread) {
                    Parallel.For(0, height, h => {
                        // tmpH tracks only the centre pixel. The stamping loop uses its own
                        // indexes, so tmpH just advances by 4 per column.
                        int tmpH = h * line + 3;
                        for (int w = 0; w < width; w++) {
                            if (data[tmpH] != 0) {
                                // The stamp starts at row h-size. Rows above the image are skipped
                                // while tempY and index still advance. The first row at or past
                                // height ends the loop, since every later row is further out.
                                // Example with h = 0 and size 2: rows -2 and -1 are skipped and
                                // rows 0 to 2 are stamped.
                                for (int y = -size, tempY = h - size, index = tempY * line; y <= size; y++) {
                                    if (tempY > -1) {
                                        if (tempY >= height) break;
                                        // The +3 targets the alpha byte. Columns left of the image
                                        // are skipped, and the first column at or past width ends
                                        // the row.
                                        for (int x = -size, tempX = w - size, tmpIndex = index + (tempX << 2) + 3; x <= size; x++) {
                                            if (tempX > -1) {
                                                if (tempX >= width) break;
                                                mask[tmpIndex] = 255;
                                            }
                                            tempX++;
                                            tmpIndex += 4;
                                        }
                                    }
                                    tempY++;
                                    index += line;
                                }
                            }
                            tmpH += 4;
                        }
                    });
                }
                else {
                    for (int h = 0, index = 3; h < height; h++) {
                        for (int w = 0; w < width; w++) {
                            if (data[index] != 0) {
                                // This is the same clipped stamp as the parallel branch, with
                                // tmpIndex as the row start already offset to the alpha byte.
                                for (int y = -size, tempY = h - size, tmpIndex = tempY * line + 3; y <= size; y++) {
                                    if (tempY > -1) {
                                        if (tempY >= height) break;
                                        for (int x = -size, tmpX = w - size, tmpIndex2 = tmpIndex + (tmpX << 2); x <= size; x++) {
                                            if (tmpX > -1) {
                                                if (tmpX >= width) break;
                                                mask[tmpIndex2] = 255;
                                            }
                                            tmpX++;
                                            tmpIndex2 += 4;
                                        }
                                    }
                                    tempY++;
                                    tmpIndex += line;
                                }
                            }
                            index += 4;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the region: the mask alpha becomes 255 only where the pixel and every in-image
        /// pixel within size columns and rows of it have non-zero alpha in data, and 0 elsewhere.
        /// Pixels outside the image are ignored, so the border does not eat into an opaque edge.
        /// Type 1 scans from each opaque pixel and needs a zeroed mask. Other types set every mask
        /// alpha to 255 and then stamp 0 around each transparent pixel, which gives the same mask.
        /// </summary>
        private void ReductionImage(int width, int height, int size, int type, byte[] data, byte[] mask) {
            int line = width << 2;
            if (type == 1)          //不透明部分検出
            {
                if (ho.MultiThread) {
                    Parallel.For(0, height, h => {
                        int index = h * line + 3;
                        for (int w = 0; w < width; w++) {
                            if (data[index] != 0)  //対象が不透明部ならば
                            {                                                               
                                bool hasInvisible = false;
                                index -= line * size;                           //さしあたって処理に必要のない走査位置を飛ばす(高速化)
                                int y = -size;
                                for (; y <= size; y++) {                       //周囲の指定された範囲の色から
                                    int tempY = h + y;
                                    if (tempY > -1 && tempY < height) {           //端の部分が不透明である事が前提なので端にかかる部分は無視する。
                                        index -= (size << 2);
                                        int x = -size;
                                        for (; x <= size; x++) {
                                            int tempX = w + x;
                                            if (tempX > -1 && tempX < width) {
                                                // The scan stops at the first transparent pixel,
                                                // since one is enough to drop the centre.
                                                if (data[index] == 0) {      //範囲内で透明部を見つけたならば
                                                    hasInvisible = true;                //ループを中断する
                                                    break;
                                                }
                                            }
                                            index += 4;
                                        }
                                        index -= x << 2;
                                    }
                                    if (hasInvisible)
                                        break;
                                    index += line;
                                }
                                index -= line * y;
                                // A pixel is kept only if its scan found no transparent pixel.
                                // Transparent pixels are never scanned, so their mask alpha stays
                                // 0.
                                if (!hasInvisible)               //周囲に有効な透明部が無いならば、
                                    mask[index] = 255;      //不透明として処理する。
                            }
                            index += 4;
                        }
                    });
                }
                else {
                    for (int h = 0, index = 3; h < height; h++) {
                        for (int w = 0; w < width; w++) {
                            if (data[index] != 0)  //対象が不透明部ならば
                            {
                                bool hasInvisible = false;
                                index -= line * size;                           //さしあたって処理に必要のない走査位置を飛ばす(高速化)
                                int y = -size;
                                for (; y <= size; y++) {                       //周囲の指定された範囲の色から
                                    int tempY = h + y;
                                    if (tempY > -1 && tempY < height) {           //端の部分が不透明である事が前提なので端にかかる部分は無視する。
                                        index -= (size << 2);
                                        int x = -size;
                                        for (; x <= size; x++) {
                                            int tempX = w + x;
                                            if (tempX > -1 && tempX < width) {
                                                if (data[index] == 0) {      //範囲内で透明部を見つけたならば
                                                    hasInvisible = true;                //ループを中断する
                                                    break;
                                                }
                                            }
                                            index += 4;
                                        }
                                        index -= x << 2;
                                    }
                                    if (hasInvisible)
                                        break;
                                    index += line;
                                }
                                index -= line * y;
                                if (!hasInvisible)       //周囲に有効な透明部が無いならば、
                                    mask[index] = 255;   //不透明として処理する。
                            }
                            index += 4;
                        }
                    }
                }
            }
            else                    //透明部分検出
            {
                if (ho.MultiThread) {
                    // Every alpha byte must start at 255 before zeros are stamped, or the whole
                    // mask would stay transparent. The sequential branch does the same with a loop
                    // stepping 4 from index 3.
                    Parallel.For(3, mask.Length, delegate(int i){
                        mask[i] = 255;
                    }, i => i + 4);
                    Parallel.For(0, height, h => {
                        int tmpH = h * line + 3;
                        for (int w = 0; w < width; w++) {
                            if (data[tmpH] == 0) {
                                // For each transparent pixel, clears the alpha of the clipped
                                // square around it, with the same row and column clipping as the
                                // growth stamp.
                                for (int y = -size, tempY = h - size, index = tempY * line; y <= size; y++) {
                                    if (tempY > -1) {
                                        if (tempY >= height) break;
                                        for (int x = -size, tempX = w - size, tmpIndex = index + (tempX << 2) + 3; x <= size; x++) {
                                            if (tempX > -1) {
                                                if (tempX >= width) break;
                                                mask[tmpIndex] = 0;
                                            }
                                            tempX++;
                                            tmpIndex += 4;
                                        }
                                    }
                                    tempY++;
                                    index += line;
                                }
                            }
                            tmpH += 4;
                        }
                    });
                }
                else {
                    // Starting at 3 and stepping 4 touches only alpha bytes.
                    for (int count = 3; count < mask.Length; count+=4 ) { mask[count] = 255; }

                    for (int h = 0, index = 3; h < height; h++) {
                        for (int w = 0; w < width; w++) {
                            if (data[index] == 0) {
                                for (int y = -size, tempY = h - size, tmpIndex = tempY * line; y <= size; y++) {
                                    if (tempY > -1) {
                                        if (tempY >= height) break;
                                        for (int x = -size, tmpX = w - size, tmpIndex2 = tmpIndex + (tmpX << 2) + 3; x <= size; x++) {
                                            if (tmpX > -1) {
                                                if (tmpX >= width) break;
                                                mask[tmpIndex2] = 0;
                                            }
                                            tmpX++;
                                            tmpIndex2 += 4;
                                        }
                                    }
                                    tempY++;
                                    tmpIndex += line;
                                }
                            }
                            index += 4;
                        }
                    }
                }
            }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
