/*
 * Implements an image effect plugin that lets the host edit two values, an integer "範囲" and a
 * boolean "画面外に拡散", and hands each frame to PixelDiffusion. ProcessingImage reads both values from
 * the property array, turns the integer into a zone size, and picks one of two PixelDiffusion
 * routines based on the boolean. If the zone works out to 1 or less, the frame comes back
 * untouched. Audio also passes through unchanged, and Initialize and Dispose hold no state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Interface;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Stateless plugin: no member is kept between calls, so each ProcessingImage call depends only
    /// on its arguments.
    /// </summary>
    public class Diffusion : IEffect, IDisposable
    {
        #region IPlugin メンバ

        public string PluginName
        {
            get { return "拡散"; }
        }

        public string Category
        {
            get { return "スタイライズ"; }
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

        /// <summary>
        /// The control labels match the names in GetDefaultProperty, and ProcessingImage reads the
        /// values back by those same names.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return (new IPropertyEditControl[] { 
                new Int32EditControl("範囲"), 
                new BooleanEditControl("画面外に拡散")
            });
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return (new IEffectProperty[] { 
                new Int32Property("範囲", 10, 1000, 0), 
                new BooleanProperty("画面外に拡散", false)
            });
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Matches properties by name. If a name is missing, its local keeps its default (zone 0,
        /// outImage false), and with zone 0 the image is returned unchanged.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            int zone = 0;
            bool outImage = false;
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "範囲":
                        // The stored range is shifted up by one, so a stored 10 gives zone 11 and
                        // a stored 0 gives zone 1.
                        zone = ((Int32Property)property[i]).TypeSafeValue + 1;
                        break;
                    case "画面外に拡散":
                        outImage = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            // A zone of 1 (stored value 0) does not reach PixelDiffusion, because only zones of 2
            // or more cause any spreading here.
            if (zone > 1)
            {
                if (!outImage)
                {
                    return PixelDiffusion.Diffusion(image, zone);
                }
                else
                {
                    return PixelDiffusion.DiffusionOutImage(image, zone);
                }
            }
            else
            {
                // The same Bitmap instance is returned, not a copy.
                return image;
            }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion
    }
}
