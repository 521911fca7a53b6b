/*
 * Declares an effect for every media type whose only role is to hold one TimelineProperty named
 * "トラック選択", built with the host. Image and audio pass through unchanged.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.PresetEffects
{
    public class TrackSelector:IEffect
    {
        /// <summary>
        /// Set by Initialize and passed to the TimelineProperty in GetDefaultProperty, so
        /// Initialize must be called before defaults are requested.
        /// </summary>
        private IHost ho;

        public string PluginName
        {
            get { return "トラック選択"; }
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
            get { return MediaType.All; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new TimelineEditControl("トラック選択",MediaType.All)
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new TimelineProperty("トラック選択",ho)
            };
        }

        /// <summary>
        /// With PresetProperty false there are no preset keyframes, so this throws instead of
        /// returning any.
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the same bitmap instance; the selected track is never read during processing.
        /// </summary>
        public System.Drawing.Bitmap ProcessingImage(System.Drawing.Bitmap image, IEffectProperty[] property)
        {
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        public void Dispose()
        {
        }
    }
}
