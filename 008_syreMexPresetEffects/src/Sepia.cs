/*
 * Tints an image sepia through a GDI+ ColorMatrix, blended over the original by an opacity value.
 * Initialize builds the matrix and ImageAttributes once. ProcessingImage sets the matrix's alpha
 * scale, draws into a new 32-bit ARGB bitmap and returns that bitmap. Dispose releases the
 * ImageAttributes.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using System.Drawing.Imaging;
using System.Drawing;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.PresetEffects
{
    public class Sepia : IEffect
    {
        /// <summary>
        /// Created in Initialize and reused by every ProcessingImage call, so Initialize must run
        /// first; the matrix is rewritten on each call.
        /// </summary>
        private ImageAttributes ia;
        private ColorMatrix cm;
        

        public string PluginName
        {
            get { return "セピア"; }
        }

        public string Category
        {
            get { return "色調変換"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Image; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ia = new ImageAttributes();
            this.cm = new ColorMatrix();
            // Each output channel is a weighted sum of input red, green and blue. Red uses the
            // luma weights 0.299/0.587/0.114, green uses those weights times 0.86, and blue uses
            // them times 0.7. A white pixel becomes about (255, 219, 179).
            this.cm.Matrix00 = 0.299f;
            this.cm.Matrix01 = 0.25714f;
            this.cm.Matrix02 = 0.2093f;
            this.cm.Matrix10 = 0.587f;
            this.cm.Matrix11 = 0.50482f;
            this.cm.Matrix12 = 0.4109f;
            this.cm.Matrix20 = 0.114f;
            this.cm.Matrix21 = 0.09804f;
            this.cm.Matrix22 = 0.0798f;
            this.cm.Matrix33 = this.cm.Matrix44 = 1;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new SingleEditControl("不透明度")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new SingleProperty("不透明度",100,100,0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Only the first property is read, and it must be the opacity SingleProperty; a value
            // of 0 returns the input bitmap itself.
            float oppa = ((SingleProperty)property[0]).TypeSafeValue;
            if (oppa == 0)
            {
                return image;
            }
            Bitmap r = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(r);
            // Below full opacity the original is drawn first, so the partly transparent sepia draw
            // blends over it. At 100 the sepia covers it fully, so this step is skipped.
            if (oppa != 100)g.DrawImage(image, new Point());
            this.ia.ClearColorMatrix();
            // The alpha scale runs from 0 to 1; for example, opacity 40 gives 0.4.
            this.cm.Matrix33 = (oppa / 100f);
            this.ia.SetColorMatrix(this.cm);
            g.DrawImage(image, new Rectangle(0, 0, r.Width, r.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, this.ia);
            g.Dispose();
            return r;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            if (this.ia != null)
            {
                ia.Dispose();
            }
        }
    }
}
