/*
 * An image and video effect that changes no pixels: it exposes one PointF position property
 * starting at the origin, edited through the shared size-or-point control in point mode.
 * Initialize keeps no host or media state, and image and audio processing return their inputs
 * unchanged. The control and the default property use the same name string, so they refer to the
 * same property.
 */
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
    public class Position : IEffect
    {
        public string PluginName
        {
            get { return "ポジション(PointF)"; }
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
            get { return MediaType.Image | MediaType.Video; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
        }

        public IPropertyEditControl[] GetControls()
        {
            // SoPEditType.Point selects point editing on a control that also handles sizes.
            return new IPropertyEditControl[] { new SizeFOrPointFEditControl("ポジション", SoPEditType.Point) };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The four limits are float.MaxValue and float.MinValue, so the position range is as
            // wide as a float allows.
            return new IEffectProperty[] { new PointFProperty("ポジション", new PointF(0, 0), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue) };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // The bitmap is passed back unmodified, and no property values are read.
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public void Dispose() { }
    }
}
