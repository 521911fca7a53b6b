/*
 * Declares a text effect with a single string property whose default is "Text". Its image and
 * audio processing return their input unchanged, so the property has no effect on pixels or
 * samples here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class TextString : IEffect
    {
        public string PluginName
        {
            get { return "テキスト"; }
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
            get { return MediaType.Image; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {

        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]{ 
                new StringEditControl("テキスト"),
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // Single property with the same name as the one control in GetControls. Its value is
            // never read in this class.
            return new IEffectProperty[]{ 
                new StringProperty("テキスト","Text"),
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Returns the same bitmap reference, with no copy, whatever the properties hold.
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            // Audio is passed back as the same array, unchanged.
            return audio;
        }

        public void Dispose()
        {

        }
    }
}
