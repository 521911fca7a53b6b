/*
 * An expression-control effect that carries a single RadianF angle property and leaves media
 * unchanged: both processing methods return their input as is.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;


namespace syreMex.PresetEffects {
    public class Radian : IEffect {
        public string PluginName {
            get {
                return "角度(RadianF)";
            }
        }
        public string Category {
            get {
                return "エクスプレッション制御";
            }
        }
        public bool PresetProperty {
            get {
                return false;
            }
        }
        public MediaType CorrespondingType {
            get {
                // It is declared for both image and video media, unlike the image-only effects.
                return MediaType.Image | MediaType.Video;
            }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host, MediaInfo info) { }

        public IPropertyEditControl[] GetControls() {
            return new IPropertyEditControl[] {
                new RadianFEditControl("角度"),
            };
        }
        public IEffectProperty[] GetDefaultProperty() {
            // The default property shares its name with the edit control created in GetControls.
            return new IEffectProperty[] {
                new RadianFProperty("角度",0,0),
            };
        }
        public KeyFrame[] GetPresetProperty(int index, string propertyName) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is a pass-through that returns the same bitmap instance with no copy, so any
        /// drawing into it happens outside this effect.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            return image;
        }
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
            return audio;
        }

        public void Dispose() { }
    }
}
