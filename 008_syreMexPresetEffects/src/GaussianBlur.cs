/*
 * Applies a Gaussian blur to image and video frames, using a range value and a boolean 高速モード
 * switch edited through the controls from GetControls. ProcessingImage reads the settings by name
 * and turns them into a range and a mode number. It hands the bitmap to BlurMT when the host
 * reports multithreading, or to Blur otherwise.
 */
using System;

using syreMex.Plugin.Interface;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
    public class GaussianBlur : IEffect
    {
        /// <summary>
        /// Host saved by Initialize. ProcessingImage reads its MultiThread flag, so Initialize must
        /// run first.
        /// </summary>
        IHost ho;

        #region IEffect メンバ

        public string PluginName { get { return "ブラー(ガウス)"; } }
        public string Category { get { return "ブラー"; } }
        public bool PresetProperty { get { return false; } }
        public MediaType CorrespondingType { get { return MediaType.Image | MediaType.Video; } }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new Int32EditControl("範囲"),
                new BooleanEditControl("高速モード"),
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { 
                new Int32Property("範囲", 1, 200, 0),
                new BooleanProperty("高速モード", false),
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            // Not supported, since PresetProperty is false.
            throw new NotSupportedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            int range = 1;
            int mode = 1;
            // Settings are matched by name, so their order in the array does not matter, and a
            // missing one keeps its default.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "範囲":
                        // The range is the stored value plus one. A stored 0 gives 1, which
                        // returns the image unblurred; a stored 4 gives a range of 5.
                        range = ((Int32Property)property[i]).TypeSafeValue + 1;
                        break;
                    case "高速モード":
                        if (((BooleanProperty)property[i]).TypeSafeValue)
                        {
                            // Mode 2 is passed when the switch is on, and 1 when it is off.
                            mode = 2;
                        }
                        else
                        {
                            mode = 1;
                        }
                        break;
                }
            }
            if (range > 1)
            {
                if (ho.MultiThread)
                {
                    return BlurMT.GaussianBlur(image, range, mode);
                }
                else
                {
                    return Blur.GaussianBlur(image, range, mode);
                }
            }
            else
                return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }
}
