/*
 * An image and video effect that changes no media: it exposes one color property, black by
 * default, and passes both images and audio through untouched. The editor control from GetControls
 * and the default property from GetDefaultProperty use the same name string, so they refer to the
 * same property.
 */
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
    public class ColorPanel : IEffect
    {
        public string PluginName
        {
            get { return "色"; }
        }

        public string Category
        {
            get { return "エクスプレッション制御"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            // Combining both flags with bitwise OR declares the effect for image and video media.
            get { return MediaType.Image | MediaType.Video; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new ColorEditControl("色") };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { new ColorProperty("色", Color.Black) };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            // No preset keyframes are returned, consistent with PresetProperty being false.
            return null;
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // The input bitmap is returned as the same instance, unchanged.
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public void Dispose() { }
    }
}
