/*
 * Reduces the color levels of a frame in place by snapping every color byte to the top of its
 * band. The band width is set by a single threshold value.
 */
using System;

using syreMex.Plugin.Interface;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
	public class Posterization : IEffect
	{
		#region IEffect メンバ

		public string PluginName{get{return "ポスタリゼーション";}}
		public string Category{get{return "色調変換";}}
		public bool PresetProperty{get{return false;}}
		public MediaType CorrespondingType{get{return MediaType.Image|MediaType.Video;}}
		public void Initialize(IHost host, MediaInfo info)
		{
		}

		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[]{new Int32EditControl("閾値")};
		}

		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[]{new Int32Property("閾値",4,8,0)};
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new NotSupportedException();
		}

		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			int thr = ((Int32Property)property[0]).TypeSafeValue;
			
			if(thr > 0)
			{
				// The band width is 2 shifted left by the threshold, so a threshold of 4 gives 32.
				thr = 2<<thr;
				byte[] temp = new byte[image.Width*image.Height*4];
				// Locks the pixels as 32-bit ARGB, so each pixel is four bytes in the copied
				// buffer.
				BitmapData bmpdata=image.LockBits(new Rectangle(new Point(), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				Marshal.Copy(bmpdata.Scan0, temp, 0, temp.Length);
				
				for(int p = 0;p < temp.Length;p++)
				{
					// Every fourth byte is alpha in the in-memory B, G, R, A order, so
					// transparency is left unchanged.
					if(p % 4 == 3) continue;
					// With a band of 32, a byte of 100 becomes 100 - 4 + 31 = 127.
					temp[p] = (byte)(temp[p]-(temp[p]%thr)+(thr-1));
				}
			
				Marshal.Copy(temp, 0, bmpdata.Scan0, temp.Length);
				image.UnlockBits(bmpdata);
			}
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
