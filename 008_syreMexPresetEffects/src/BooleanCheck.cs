/*
 * Declares an effect for every media type that carries one boolean property named "チェックボックス",
 * defaulting to false, and leaves image and audio untouched. The edit control and the default
 * property share that name, which ties the control to the stored value.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class BooleanCheck:IEffect
    {
        public string PluginName
        {
            get { return "チェックボックス"; }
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
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new BooleanEditControl("チェックボックス")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]
            {
                new BooleanProperty("チェックボックス",false)
            };
        }

        /// <summary>
        /// PresetProperty returns false, so there are no preset keyframes, and this path throws
        /// instead of returning an empty array.
        /// </summary>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the same bitmap instance unchanged; the checkbox value is never read here.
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
