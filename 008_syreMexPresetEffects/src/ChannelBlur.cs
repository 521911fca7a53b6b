/*
 * Blurs chosen colour channels of a bitmap. Four integer properties each give a blur amount for
 * one channel. ProcessingImage walks the property array and runs a Gaussian blur on one channel
 * for each nonzero value. Initialize must run first, because it stores the host whose MultiThread
 * flag picks the threaded or single-threaded blur.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
    public class ChannelBlur : IEffect
    {
        /// <summary>
        /// Host given to Initialize. Each ProcessingImage call reads its MultiThread flag.
        /// </summary>
        IHost ho;

        public string PluginName
        {
            get { return "ブラー(チャンネル)"; }
        }

        public string Category
        {
            get { return "ブラー"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public Plugin.Utils.MediaType CorrespondingType
        {
            get { return Plugin.Utils.MediaType.Image |
                        Plugin.Utils.MediaType.Video; }
        }

        public void Initialize(IHost host, Plugin.Utils.MediaInfo info)
        {
            this.ho = host;
        }

        /// <summary>
        /// These labels must equal the PropertyName strings in GetDefaultProperty and the case
        /// labels in ProcessingImage, because values are matched by name.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]{ 
                new Int32EditControl("赤"),
                new Int32EditControl("緑"),
                new Int32EditControl("青"),
                new Int32EditControl("アルファ"),
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]{ 
                new Int32Property("赤",0,200,0),
                new Int32Property("緑",0,200,0),
                new Int32Property("青",0,200,0),
                new Int32Property("アルファ",0,200,0),
            };
        }

        public Plugin.Utils.KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            int inte;
            // Steps run in the order of the property array. Each blur receives the output of the
            // previous one, so channels are blurred one after another. Names without a case are
            // ignored.
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "赤":
                        // The stored value gets 1 added before use. A value of 0 gives 1 and is
                        // skipped by the next check, while a value of 4 passes 5 to the blur.
                        inte = ((Int32Property)property[i]).TypeSafeValue + 1;
                        if (inte <= 1) continue;
                        // The last argument selects the channel: 2 here for red, 1 for green, 0
                        // for blue and 3 for alpha. This matches the blue, green, red, alpha byte
                        // order of 32bpp GDI+ pixels.
                        if (ho.MultiThread)
                            image = BlurMT.ChannelGaussianBlur(image, inte, 2);
                        else
                            image = Blur.ChannelGaussianBlur(image, inte, 2);
                        break;
                    case "緑":
                        inte = ((Int32Property)property[i]).TypeSafeValue + 1;
                        if (inte <= 1) continue;
                        if (ho.MultiThread)
                            image = BlurMT.ChannelGaussianBlur(image, inte, 1);
                        else
                            image = Blur.ChannelGaussianBlur(image, inte, 1);
                        break;
                    case "青":
                        inte = ((Int32Property)property[i]).TypeSafeValue + 1;
                        if (inte <= 1) continue;
                        if (ho.MultiThread)
                            image = BlurMT.ChannelGaussianBlur(image, inte, 0);
                        else
                            image = Blur.ChannelGaussianBlur(image, inte, 0);
                        break;
                    case "アルファ":
                        inte = ((Int32Property)property[i]).TypeSafeValue + 1;
                        if (inte <= 1) continue;
                        if (ho.MultiThread)
                            image = BlurMT.ChannelGaussianBlur(image, inte, 3);
                        else
                            image = Blur.ChannelGaussianBlur(image, inte, 3);
                        break;
                }
            }
            return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
