/*
 * Wraps a bilateral blur as a host effect driven by two float settings, "範囲" and "輪郭". The host
 * calls Initialize first to hand over the IHost. ProcessingImage later reads that IHost to choose
 * between BlurMT.BilateralBlur and Blur.BilateralBlur. GetControls and GetDefaultProperty supply
 * editors and defaults keyed by the same two names. Audio processing and preset keyframes throw
 * NotImplementedException.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.PresetEffects
{
    public class BilateralBlur : IEffect
    {
        /// <summary>
        /// Set only by Initialize, and ProcessingImage dereferences it, so Initialize must run
        /// before any image is processed.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "ブラー(バイラテラル)"; }
        }

        public string Category
        {
            get { return "ブラー"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.All; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]{
                new SingleEditControl("範囲"),
                new SingleEditControl("輪郭")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The arguments read as name, value, maximum, minimum, the same order
            // ColorCurveEditControl uses for SingleProperty. So "範囲" defaults to 1 within 0..200
            // and "輪郭" defaults to 20 within 0..300.
            return new IEffectProperty[]{
                new SingleProperty("範囲", 1, 200, 0),
                new SingleProperty("輪郭", 20, 300, 0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Both values start at 0. A property missing from the array leaves its value at 0,
            // which skips the blur below, and names not listed in the switch are ignored.
            float range = 0, contour = 0;

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "範囲":
                        range = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "輪郭":
                        contour = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            // Either value at zero or below skips the blur. For example, 範囲 = 0 with 輪郭 = 20
            // returns the same Bitmap instance unchanged.
            if (range > 0 && contour > 0)
            {
                if (ho.MultiThread)
                {
                    return BlurMT.BilateralBlur(image, range, contour);
                }
                else
                {
                    return Blur.BilateralBlur(image, range, contour);
                }
            }
            else
            {
                return image;
            }
        }

        public void Dispose()
        {
        }
    }
}
