/*
 * Blurs an image around a centre point, either radially or rotationally, through the Blur or
 * BlurMT helpers chosen by the host's MultiThread flag. Initialize stores the host and media info,
 * and the default centre is the middle of the frame. ProcessingImage reads the kind, centre, range
 * and fast-mode flag by name. It returns the helper's result, or the input bitmap unchanged when
 * the range gives no blur.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using System.Drawing;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.PresetEffects
{
    public class RadialBlur : IEffect
    {
        private IHost ho;
        MediaInfo inf = new MediaInfo();

        public string PluginName
        {
            get { return "ブラー(放射状)"; }
        }

        public string Category
        {
            get { return "ブラー"; }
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
            return new IPropertyEditControl[]
            {
                new SelectableEditControl("種類"),
                new SizeFOrPointFEditControl("中心点",SoPEditType.Point),
                new SingleEditControl("範囲"),
                new BooleanEditControl("高速モード")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            IEffectProperty[] properties = new IEffectProperty[]
            {
                new SelectableProperty("種類",new string[]{"回転","放射"},1),
                new PointFProperty("中心点",new PointF((float)inf.Size.Width/2,(float)inf.Size.Height/2)),
                new SingleProperty("範囲",3,20,0),
                new BooleanProperty("高速モード",false)
            };
            return properties;
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // These defaults apply when a property is absent: type 1, range 0 (which means no
            // blur), speed 1 and centre (0,0).
            int type = 1;
            float angle = 0;
            int speed = 1;
            PointF p = new PointF();
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "種類":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        // Here continue ends the switch and moves on to the next property, just as
                        // break would.
                        continue;
                    case "中心点":
                        p = ((PointFProperty)property[i]).TypeSafeValue;
                        continue;
                    case "範囲":
                        // The range is shifted up by one so that 0 becomes 1, which the angle > 1
                        // test below treats as no blur; a range of 3 becomes 4.
                        angle = ((SingleProperty)property[i]).TypeSafeValue + 1;
                        continue;
                    case "高速モード":
                        // Fast mode passes 2 instead of 1 as the helpers' last argument.
                        if (((BooleanProperty)property[i]).TypeSafeValue) speed = 2;
                        else speed = 1;
                        continue;
                }
            }
            if (angle > 1)
            {
                if (ho.MultiThread)
                {
                    // Index 1, the second entry "放射" in the default option list, picks RadialBlur;
                    // any other index, including 0 for "回転", picks RotateBlur.
                    if (type == 1) image = BlurMT.RadialBlur(image, angle, p, speed);
                    else image = BlurMT.RotateBlur(image, angle, p, speed);
                }
                else
                {
                    if (type == 1) image = Blur.RadialBlur(image, angle, p, speed);
                    else image = Blur.RotateBlur(image, angle, p, speed);
                }
            }
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
