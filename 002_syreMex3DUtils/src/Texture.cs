/*
 * Uploads a Bitmap into one GL 2D texture, resizing it first when size limits or power-of-two
 * rules require. The constructor creates the texture name and probes the largest accepted square
 * size with proxy textures. It then detects non-power-of-two and BGRA support, and with
 * non-power-of-two support it probes a second limit of the form 2^n-1. SetTexture stretches the
 * image to the target size, while SetTextureCood pads it into a power-of-two square and reports
 * the used fraction through Top and Right. Both hand the final bitmap to SetDataTex, which reuses
 * existing storage when the size matches the previous upload.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace syreMex._3DUtils{
	//テクスチャクラス
	public class Texture:IDisposable{
		int maxTexSize;//テクスチャのサイズの最大値
		int npottMaxTexSize;//ARBのテクスチャが非二乗でもいいときのテクスチャのサイズの最大値
		uint[] name = new uint[1];//テクスチャ番号
		/// <summary>
		/// The four coordinates span 0 to 1; only SetTextureCood's padding path makes top and right
		/// smaller than 1.
		/// </summary>
		double top = 1;//テクスチャのTOP
		double bottom;//テクスチャのBOTTOM
		double left;//テクスチャのLEFT
		double right = 1;//テクスチャのRIGHT
		bool ext;//非二乗テクスチャが使用できるか
		bool csf;//強制的に二乗で扱うか
		/// <summary>
		/// Starts at 0x0, so the first upload of any image allocates storage through TexImage2D.
		/// </summary>
		Size prevSize = new Size();//前回画像が交換された時、画像のサイズに変化があったか検出のため使用する。
		bool nr;//EXT_BGRAが使用可能かどうか。
		
		//コンストラクタ
		public Texture(){
			gl.GenTextures(1,name);
			gl.GetInteger(GLFlags.GL_MAX_TEXTURE_SIZE,out maxTexSize);
			if(maxTexSize == 0){
				maxTexSize = 1024;
			}else{
				int tsize = 0;
				// Doubling first makes the first proxy query test the reported maximum; halving
				// stops at the first accepted size or at 64.
				maxTexSize*=2;
				while(tsize == 0 && maxTexSize > 64){
					maxTexSize/=2;
					gl.TexImage2D(GLFlags.GL_PROXY_TEXTURE_2D,0,4,maxTexSize,maxTexSize,0,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,(byte[])null);
					gl.GetTexLevelParameteriv(GLFlags.GL_PROXY_TEXTURE_2D,0,GLFlags.GL_TEXTURE_WIDTH,ref tsize);
				}
			}
			try{
				string extension = gl.GetString(GLFlags.GL_EXTENSIONS);
				if(!string.IsNullOrEmpty(extension)){
					if(extension.Contains("GL_ARB_texture_non_power_of_two")){
						ext = true;
					}
					if(extension.Contains("GL_EXT_bgra")){
						nr = true;
					}
				}
			}catch{
				// Reached only if reading the extension string throws; then a GL_VERSION starting
				// with "2.0" enables non-power-of-two use, and nr stays false.
				try{
					string version = gl.GetString(GLFlags.GL_VERSION);
					if(!string.IsNullOrEmpty(version)){
						version = version.Trim(' ');
						if("2.0".Equals(version.Substring(0,3))){
							ext = true;
						}
					}
				}catch{}
			}
			if(ext){
				// Each pass maps n to (n+1)/2-1. With maxTexSize 4096, the first tested size is
				// 4095, then 2047 and 1023, until the proxy accepts one or the value falls to 63
				// or below.
				npottMaxTexSize = maxTexSize * 2 - 1;
				int tsize = 0;
				while(tsize == 0 && npottMaxTexSize > 63){
					npottMaxTexSize += 1;
					npottMaxTexSize /= 2;
					npottMaxTexSize -= 1;
					gl.TexImage2D(GLFlags.GL_PROXY_TEXTURE_2D,0,4,npottMaxTexSize,npottMaxTexSize,0,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,(byte[])null);
					gl.GetTexLevelParameteriv(GLFlags.GL_PROXY_TEXTURE_2D,0,GLFlags.GL_TEXTURE_WIDTH,ref tsize);
				}
			}
		}
		
		///一辺の最大サイズ
		public int MaxTextureSize{
			get{
				return maxTexSize;
			}
		}
		
		//非二乗テクスチャを使用可能かどうか。
		public bool NonPowerOfTwoTexture{
			get{
				return ext;
			}
		}
		
		//TOP
		public double Top{
			get{
				return top;
			}
		}
		//BOTTOM
		public double Bottom{
			get{
				return bottom;
			}
		}
		//LEFT
		public double Left{
			get{
				return left;
			}
		}
		//RIGHT
		public double Right{
			get{
				return right;
			}
		}
		
		//二乗に圧縮・拡大するかどうか。
		public void CompulsionSizeFit(bool value){
			// Takes effect on the next SetTexture or SetTextureCood call.
			csf = value;
		}
		
		
		//テクスチャにセットする
		public void SetTexture(Bitmap image){
			bool ch = false;
			top = right = 1;
			bottom = left = 0;
			// The power-of-two path is taken when non-power-of-two textures are unavailable or
			// forced by CompulsionSizeFit(true).
			if(!ext || csf){
				int tsize = Math.Max(image.Width,image.Height);
				// An image larger than the limit is stretched into a maxTexSize square, and its
				// aspect ratio is not kept.
				if(maxTexSize < tsize){
					tsize = maxTexSize;
					Bitmap nim = new Bitmap(tsize,tsize,PixelFormat.Format32bppArgb);
					Graphics g = Graphics.FromImage(nim);
					try{
						g.DrawImage(image,new Rectangle(new Point(),nim.Size),new Rectangle(new Point(),image.Size),GraphicsUnit.Pixel);
					}finally{
						if(g != null)((IDisposable)g).Dispose();
					}
					image = nim;
					ch = true;
				}else{
					double d = Math.Log(image.Width,2);
					double q = Math.Log(image.Height,2);
					// Resizes unless both sides are equal powers of two, since d != q also catches
					// non-square images. For example, 300x200 is stretched to 512x512, while
					// 256x256 passes through.
					if(d - Math.Floor(d) > 0 || q - Math.Floor(q) > 0 || d != q){
						tsize = (int)Math.Pow(2,Math.Ceiling(Math.Log(tsize,2)));
						Bitmap nim = new Bitmap(tsize,tsize,PixelFormat.Format32bppArgb);
						Graphics g = Graphics.FromImage(nim);
						try{
							g.DrawImage(image,new Rectangle(new Point(),nim.Size),new Rectangle(new Point(),image.Size),GraphicsUnit.Pixel);
						}finally{
							if(g != null)((IDisposable)g).Dispose();
						}
						image = nim;
						ch = true;
					}
				}
			}else if(npottMaxTexSize < image.Width || npottMaxTexSize < image.Height){
				Bitmap nim = new Bitmap(maxTexSize,maxTexSize,PixelFormat.Format32bppArgb);
				Graphics g = Graphics.FromImage(nim);
				try{
					g.DrawImage(image,new Rectangle(new Point(),nim.Size),new Rectangle(new Point(),image.Size),GraphicsUnit.Pixel);
				}finally{
					if(g != null)((IDisposable)g).Dispose();
				}
				image = nim;
				ch = true;
			}
			SetData(image);
			// Only the temporary bitmap made here is disposed; the caller's image is left alone.
			if(ch)image.Dispose();
		}

		//二乗ではないテクスチャの一部を指定してテクスチャにする			
		public void SetTextureCood(Bitmap image){
			top = right = 1;
			bottom = left = 0;
			if(!ext || csf){
				int tsize = Math.Max(image.Width,image.Height);
				// Oversized images are stretched, so the coordinates stay at the full 0 to 1
				// range.
				if(maxTexSize < tsize){
					tsize = maxTexSize;
					Bitmap nim = new Bitmap(tsize,tsize,PixelFormat.Format32bppArgb);
					Graphics g = Graphics.FromImage(nim);
					try{
						g.DrawImage(image,new Rectangle(new Point(),nim.Size),new Rectangle(new Point(),image.Size),GraphicsUnit.Pixel);
					}finally{
						if(g != null)((IDisposable)g).Dispose();
					}
					SetData(nim);
					nim.Dispose();
					return;
				}else{
					double d = Math.Log(image.Width,2);
					double q = Math.Log(image.Height,2);
					if(d - Math.Floor(d) > 0 || q - Math.Floor(q) > 0 || d != q){
						tsize = (int)Math.Pow(2,Math.Ceiling(Math.Log(tsize,2)));
						Bitmap nim = new Bitmap(tsize,tsize,PixelFormat.Format32bppArgb);
						Graphics g = Graphics.FromImage(nim);
						try{
							// Nearest-neighbor with DrawImage at a point copies the image at its
							// own size into the top-left corner, leaving the rest of the square
							// empty.
							g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
							g.DrawImage(image,new Point());
						}finally{
							if(g != null)((IDisposable)g).Dispose();
						}
						SetData(nim);
						nim.Dispose();
						// Example: 300x200 padded into 512 gives top 200/512, about 0.39, and
						// right 300/512, about 0.59.
						top = 1.0/tsize * image.Height;
						right = 1.0/tsize * image.Width;
						return;
					}else{
						SetData(image);
						return;
					}
				}
			}else if(npottMaxTexSize < image.Width || npottMaxTexSize < image.Height){
				Bitmap nim = new Bitmap(maxTexSize,maxTexSize,PixelFormat.Format32bppArgb);
				Graphics g = Graphics.FromImage(nim);
				try{
					g.DrawImage(image,new Rectangle(new Point(),nim.Size),new Rectangle(new Point(),image.Size),GraphicsUnit.Pixel);
				}finally{
					if(g != null)((IDisposable)g).Dispose();
				}
				SetData(nim);
				nim.Dispose();
				return;
			}
			SetData(image);
		}
		
		//テクスチャを束縛
		public void BindTexture(){
			gl.BindTexture(GLFlags.GL_TEXTURE_2D,name[0]);
		}
		
		//Textureにデータをセットする。
		private void SetData(Bitmap image){
			SetDataTex(image);
		}
		
		//Textureにデータをセットする(EXTが未使用の場合)。
		private void SetDataTex(Bitmap image){
			// The locked bytes are in B,G,R,A order, and rows are exactly width*4 bytes because
			// each pixel takes 4 bytes.
			BitmapData bdat = image.LockBits(new Rectangle(new Point(),image.Size),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			if(!nr){
				// Without BGRA support, the copied bytes have B and R swapped so they can be
				// uploaded as RGBA.
				byte[] bytes = new byte[image.Width*image.Height*4];
				System.Runtime.InteropServices.Marshal.Copy(bdat.Scan0,bytes,0,bytes.Length);
				for(int i = 0;i<bytes.Length;i+=4){
					byte tmp = bytes[i];
					bytes[i] = bytes[i+2];
					bytes[i+2] = tmp;
				}
				gl.BindTexture(GLFlags.GL_TEXTURE_2D,name[0]);
				// A same-sized image replaces the texels in place without reallocating; filters
				// are set only when storage is newly made.
				if(prevSize.Width == image.Width && prevSize.Height == image.Height){
					gl.TexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,prevSize.Width,prevSize.Height,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,bytes);
				}else{
					gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MAG_FILTER,GLFlags.GL_LINEAR);
					gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MIN_FILTER,GLFlags.GL_LINEAR);
					gl.TexImage2D(GLFlags.GL_TEXTURE_2D,0,4,image.Width,image.Height,0,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,bytes);
					prevSize = image.Size;
				}
			}else{
				gl.BindTexture(GLFlags.GL_TEXTURE_2D,name[0]);
				if(prevSize.Width == image.Width && prevSize.Height == image.Height){
					gl.TexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,prevSize.Width,prevSize.Height,GLFlags.GL_BGRA_EXT,GLFlags.GL_UNSIGNED_BYTE,bdat.Scan0);
				}else{
					gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MAG_FILTER,GLFlags.GL_LINEAR);
					gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MIN_FILTER,GLFlags.GL_LINEAR);
					gl.TexImage2D(GLFlags.GL_TEXTURE_2D,0,4,image.Width,image.Height,0,GLFlags.GL_BGRA_EXT,GLFlags.GL_UNSIGNED_BYTE,bdat.Scan0);
					prevSize = image.Size;
				}
			}
			// The bitmap stays locked until after the upload because the BGRA path hands Scan0
			// straight to GL.
			image.UnlockBits(bdat);
		}
		
		//破棄
		public void Dispose(){
			// Deletes the one texture name that the constructor generated.
			gl.DeleteTextures(1,name);
		}
	}
}
