/*
 * Masks an image with an eight-point polygon whose points are PointF properties, with optional
 * edge blur and inversion. Initialize stores the host and the media info. The stored size sets the
 * default points, which are the frame's corners and edge midpoints, and also the size of the mask
 * bitmap. The host's MultiThread flag chooses between the MaskingMT/BlurMT helpers and the
 * Masking/Blur helpers. ProcessingImage reads the properties by name, draws a blue-and-black mask
 * from the polygon, blurs it if asked, and hands it with the image to the mask helper.
 */
using System;
using syreMex.Plugin.Interface;
using System.Drawing;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing.Drawing2D;

namespace syreMex.PresetEffects
{
    public class EightPointGarbageMat : IEffect
    {
        /// <summary>
        /// Set by Initialize; ProcessingImage reads its MultiThread flag, so Initialize must run
        /// first.
        /// </summary>
        private IHost ho;
        /// <summary>
        /// Holds a default MediaInfo until Initialize replaces it; GetDefaultProperty and the mask
        /// bitmap both read its Size.
        /// </summary>
        MediaInfo inf = new MediaInfo();
        public string Category
        {
            get { return "マスク"; }
        }

        public string PluginName
        {
            get { return "8点ガーベージマット"; }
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
            this.inf = info;
            this.ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] ctls = new IPropertyEditControl[]
            {
                new SizeFOrPointFEditControl("左上",SoPEditType.Point),
                new SizeFOrPointFEditControl("上中央",SoPEditType.Point),
                new SizeFOrPointFEditControl("右上",SoPEditType.Point),
                new SizeFOrPointFEditControl("左中央",SoPEditType.Point),
                new SizeFOrPointFEditControl("右中央",SoPEditType.Point),
                new SizeFOrPointFEditControl("左下",SoPEditType.Point),
                new SizeFOrPointFEditControl("下中央",SoPEditType.Point),
                new SizeFOrPointFEditControl("右下",SoPEditType.Point),
                new BooleanEditControl("反転"),
                new Int32EditControl("境界をぼかす")
            };
            return ctls;
        }

        /// <summary>
        /// Points sit on the frame border and use float division, so a 1920x1081 frame puts 左中央 at
        /// (0, 540.5) and 下中央 at (960, 1081).
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new PointFProperty("左上",new PointF(0,0)),
                new PointFProperty("上中央",new PointF(inf.Size.Width/2f,0)),
                new PointFProperty("右上",new PointF(inf.Size.Width,0)),
                new PointFProperty("左中央",new PointF(0,inf.Size.Height/2f)),
                new PointFProperty("右中央",new PointF(inf.Size.Width,inf.Size.Height/2f)),
                new PointFProperty("左下",new PointF(0,inf.Size.Height)),
                new PointFProperty("下中央",new PointF(inf.Size.Width/2f,inf.Size.Height)),
                new PointFProperty("右下",new PointF(inf.Size.Width,inf.Size.Height)),
                new BooleanProperty("反転",false),
                new Int32Property("境界をぼかす",0,30,0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            PointF p1 = new PointF();
            PointF p2=new PointF();
            PointF p3 = new PointF();
            PointF p4=new PointF();
            PointF p5 = new PointF();
            PointF p6=new PointF();
            PointF p7 = new PointF();
            PointF p8=new PointF();
            bool reverse = false;
            int blur = 0;
            // Properties are matched by name, not position. A name missing from the array leaves
            // its point at (0,0), reverse false or blur 0, and unknown names are ignored.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    // The numbering starts at the top-right so that the polygon order used below
                    // walks the border in one direction.
                    case "右上":
                        p1 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "上中央":
                        p2 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "左上":
                        p3 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "右中央":
                        p4 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "左中央":
                        p5 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "右下":
                        p6 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "下中央":
                        p7 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "左下":
                        p8 = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "反転":
                        reverse = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "境界をぼかす":
                        blur =((Int32Property)property[i]).TypeSafeValue;
                        break;
                }
            }
            // The mask takes the media size stored by Initialize, not the size of the incoming
            // image.
            using (Bitmap r = new Bitmap(inf.Size.Width, inf.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(r))
            using (GraphicsPath p = new GraphicsPath(FillMode.Winding))
            {
                // The order visits top-right, top-centre, top-left, left-centre, bottom-left,
                // bottom-centre, bottom-right, then right-centre, so the default points cover the
                // whole frame. Winding mode fills every enclosed region, even where moved points
                // make the outline cross itself.
                p.AddPolygon(new PointF[] { p1, p2, p3, p5, p8, p7, p6, p4 });
                // When not inverted, the area outside the polygon is blue and the area inside is
                // black; inverting swaps the two colours.
                if (reverse==false)
                {
                    g.Clear(Color.Blue);
                    g.FillPath(Brushes.Black, p);
                }
                else
                {
                    g.Clear(Color.Black);
                    g.FillPath(Brushes.Blue, p);
                }
                // Both branches return, so the single-threaded code below runs only when
                // MultiThread is false.
                if (ho.MultiThread)
                {
                    // A blur of 0 skips the Gaussian pass and masks with the hard-edged polygon.
                    if (blur != 0)
                    {
                        return MaskingMT.Mask(image, BlurMT.ChannelGaussianBlur(r, blur, 0));
                    }
                    else
                    {
                        return MaskingMT.Mask(image, r);
                    }
                }

                if (blur != 0)
                {
                    return Masking.Mask(image, Blur.ChannelGaussianBlur(r, blur, 0));
                }
                else
                {
                    return Masking.Mask(image, r);
                }
            }
        }

        public void Dispose()
        {}
    }
}
