/*
 * Stores a named bitmap as PNG-encoded bytes rather than a live Bitmap, and decodes a fresh copy
 * on every read. A null image is kept as null data and read back as null.
 */
using System;

using syreMex.Plugin.Interface;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
	[Serializable]
	class ImageProperty : IEffectProperty
	{
		#region Field
		byte[] data;
		string n = "";
		#endregion
		
		public ImageProperty(string name, Bitmap defaultProp)
		{
			this.n = name;
			if(defaultProp != null)
			{
				MemoryStream ms = new MemoryStream();
				defaultProp.Save(ms, ImageFormat.Png);
				data = ms.ToArray();
                ms.Dispose();
			}
			else
				data = null;
		}
		
		#region IEffectProperty メンバ

		public string PropertyName
		{
			get { return n; }
		}

		public object Value
		{
			get
			{
				return TypeSafeValue;
			}
			set
			{
				// A non-Bitmap value becomes null and clears the stored data.
				TypeSafeValue = value as Bitmap;
			}
		}

		public Bitmap TypeSafeValue
		{
			get
			{
				if(data != null)
				{
					using(MemoryStream ms = new MemoryStream(data))
					using(Bitmap bmp = new Bitmap(ms))
                    {
                        // Copies the decoded bitmap so the result stays usable after the stream
                        // and the temporary bitmap are disposed. The caller owns the copy.
                        return new Bitmap(bmp);
                    }
				}
				else
					return null;
			}
			set
			{
				if(value != null)
				{
					MemoryStream ms = new MemoryStream();
					value.Save(ms, ImageFormat.Png);
					data = ms.ToArray();
                    ms.Dispose();
				}
				else
					data = null;
					
			}
		}
		#endregion
	}
}
