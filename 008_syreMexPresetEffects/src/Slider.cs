/*
 * Leaves audio and images unchanged and only exposes one floating-point slider property to the
 * host. Initialize and Dispose do nothing, and the class keeps no state.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    public class Slider : IEffect
    {
        public string PluginName
        {
            get { return "スライダ(Single)"; }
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
            get { return MediaType.Audio | MediaType.Video | MediaType.Image; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new SingleEditControl("スライダ") };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The single property's name matches the edit control from GetControls. Its value is
            // never read by this class.
            return new IEffectProperty[] { new SingleProperty("スライダ", 0, float.MaxValue, float.MinValue) };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Both processing methods hand back the very object they receive, so the effect has no
        /// visible result on media.
        /// </summary>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            return image;
        }

        public void Dispose()
        {
        }
    }
}
