/*
 * Applies a plain blur to image and video frames with a single range setting. It uses BlurMT when
 * the host reports multithreading, and Blur otherwise.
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
    public class NormalBlur : IEffect
    {
        IHost ho;

        #region IEffect メンバ

        public string PluginName { get { return "ブラー(ぼかし)"; } }
        public string Category { get { return "ブラー"; } }
        public bool PresetProperty { get { return false; } }
		public MediaType CorrespondingType{ get{return MediaType.Image|MediaType.Video;} }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new Int32EditControl("範囲") };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { new Int32Property("範囲", 1, 1000, 0) };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            // Not supported, matching PresetProperty being false.
            throw new NotSupportedException();
        }

		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			// Reads the first property by position, so the array must follow GetDefaultProperty's
			// order. The range is the stored value plus one: 0 gives 1 and returns the image as
			// is, and 9 gives 10.
			int range = ((Int32Property)property[0]).TypeSafeValue+1;
			if(range > 1)
			{
                // ho is set in Initialize, which must run before this.
                if (ho.MultiThread)
                {
                    return BlurMT.NormalBlur(image, range);
                }
                else
                {
                    return Blur.NormalBlur(image, range);
                }
			}else
				return image;
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			// Audio is not handled; CorrespondingType covers image and video only.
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
