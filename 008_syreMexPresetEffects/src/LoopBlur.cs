/*
 * Blurs a frame by running a radius-1 blur several times in a row. The strength value gives the
 * number of passes, and the host's threading flag chooses between BlurMT and Blur. Initialize must
 * store the host before processing.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;

namespace syreMex.PresetEffects
{
    public class LoopBlur : IEffect, IDisposable
    {
        IHost ho;
        #region IEffect メンバ

        public string PluginName
        {
            get
            {
                return "ブラー(ループ)";
            }
        }

        public string Category
        {
            get
            {
                return "ブラー";
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

        public MediaType CorrespondingType
        {
            get
            {
                return global::syreMex.Plugin.Utils.MediaType.VideoImage;
            }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new Int32EditControl("強さ")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { 
                new Int32Property("強さ",1,20, 0), 
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // The strength is read by position, relying on it being the only and first property
            // from GetDefaultProperty.
            int str = ((Int32Property)property[0]).TypeSafeValue;

            // A strength of 1 or less returns the image unchanged; 2 runs two passes, 20 runs
            // twenty.
            if (str>1)
                if (ho.MultiThread)
                    for (int i = 0; i < str; i++)
                        image = BlurMT.NormalBlur(image, 1);
                else
                    for (int i = 0; i < str; i++)
                        image = Blur.NormalBlur(image, 1);

            return image;
        }

        public Byte[] ProcessingAudio(Byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
