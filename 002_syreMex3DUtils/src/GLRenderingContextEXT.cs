/*
 * Wraps an existing GL rendering context with an off-screen framebuffer object so that drawing
 * lands in renderbuffers instead of the window. The framebuffer has an RGBA color renderbuffer and
 * a 24-bit depth renderbuffer, both sized at construction. The constructor makes the context
 * current, checks the extension string, builds and attaches both renderbuffers, then unbinds them,
 * and Success reports whether that whole chain finished. Callers draw between SetCurrent and
 * SetNullCurrent, read a centered region back with GetImage, and free the GL objects with Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace syreMex._3DUtils{
	//フレームバッファリングを使った描画用クラス。
	public class GLRenderingContextEXT:IDisposable{
		/// <summary>
		/// Holds the single framebuffer name; renderName index 0 is the color renderbuffer and
		/// index 1 the depth renderbuffer.
		/// </summary>
		uint[] frameName;
		uint[] renderName;
		bool success;
		bool fsaa;
		GLRenderingContext cont;
		GLExtensionFunctions extMethod;
		/// <summary>
		/// Framebuffer size fixed by the constructor; GetImage centers its read region inside it.
		/// </summary>
		Size s = new Size();
		
		//コンストラクタ
		public GLRenderingContextEXT(Size size,GLRenderingContext context){
			s = size;
			cont = context;
			// GetString and the Gen calls act on whichever context is current, so this context
			// must be made current first.
			context.SetCurrent();
			string extension = gl.GetString(GLFlags.GL_EXTENSIONS);
			if(extension.Contains("GL_EXT_framebuffer_object")){
				extMethod = new GLExtensionFunctions();
				if(extMethod.SupportEXT){
    				renderName = new uint[2];
    				extMethod.GenRenderbuffersEXT(2,renderName);
    				// A name of 0 means generation failed, so success stays false and no
    				// framebuffer is created.
    				if(renderName[0] != 0 && renderName[1] != 0){
    					frameName = new uint[1];
    					extMethod.GenFramebuffersEXT(1,frameName);
    					if(frameName[0] != 0){
    						extMethod.BindFramebufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,frameName[0]);
    						extMethod.BindRenderbufferEXT(GLFlags.GL_RENDERBUFFER_EXT,renderName[0]);
    						extMethod.RenderbufferStorageEXT(GLFlags.GL_RENDERBUFFER_EXT,GLFlags.GL_RGBA,size.Width,size.Height);
    						extMethod.FramebufferRenderbufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,GLFlags.GL_COLOR_ATTACHMENT0_EXT,GLFlags.GL_RENDERBUFFER_EXT,renderName[0]);
    						extMethod.BindRenderbufferEXT(GLFlags.GL_RENDERBUFFER_EXT,renderName[1]);
    						extMethod.RenderbufferStorageEXT(GLFlags.GL_RENDERBUFFER_EXT,GLFlags.GL_DEPTH_COMPONENT24,size.Width,size.Height);
    						extMethod.FramebufferRenderbufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,GLFlags.GL_DEPTH_ATTACHMENT_EXT,GLFlags.GL_RENDERBUFFER_EXT,renderName[1]);
    						// Binding 0 to both targets restores the default framebuffer, so
    						// building this object does not redirect later drawing.
    						extMethod.BindFramebufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,0);
    						extMethod.BindRenderbufferEXT(GLFlags.GL_RENDERBUFFER_EXT,0);
    						success = true;
    					}else{
    						success = false;
    					}
    				}else{
    					success = false;
    				}
				}else{
					success = false;
				}
			}else{
				success = false;
			}
		}
		
		//このレンダリングコンテキストが使用可能かどうか。
		public bool Success{
			get{
				return success;
			}
		}
		
		//このレンダリングコンテキストのサイズ。
		public Size Size{
			get{
				return s;
			}
		}
		
		
		//currentでフレームバッファを使用し描画した画像をサイズsで切り抜き取得する。
		public Bitmap GetImage(Size size){
			Bitmap dst = new Bitmap(size.Width,size.Height);
			// 32bpp ARGB keeps its bytes in memory as B,G,R,A, which matches GL_BGRA_EXT with
			// unsigned bytes, so ReadPixels can write straight into Scan0.
			BitmapData bdat = dst.LockBits(new Rectangle(new Point(),size),ImageLockMode.WriteOnly,PixelFormat.Format32bppArgb);
			cont.SetCurrent();
			extMethod.BindFramebufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,frameName[0]);
			gl.PixelStore(GLFlags.GL_PACK_ALIGNMENT,1);
			gl.ReadBuffer(GLFlags.GL_COLOR_ATTACHMENT0_EXT);
			// The origin centers the request: with s 640x480 and size 400x300 the read starts at
			// (120,90).
			gl.ReadPixels((s.Width-size.Width)>>1,(s.Height-size.Height)>>1,size.Width,size.Height,GLFlags.GL_BGRA_EXT,GLFlags.GL_UNSIGNED_BYTE,bdat.Scan0);
			dst.UnlockBits(bdat);
			return dst;
		}
		
		//コンテキストをカレントにしてフレームバッファをバインドする。(描画部分の変更)
		public bool SetCurrent(){
			// Framebuffer bindings belong to a context, so the context is made current before the
			// bind; the method returns true unconditionally.
			cont.SetCurrent();
			extMethod.BindFramebufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,frameName[0]);
			return true;
		}
		
		//コンテキストのカレント状態を解除しフレームバッファのバインドを解除する。(描画部分の変更)
		public bool SetNullCurrent(){
			// Unbinds while the context is still current, then releases it.
			extMethod.BindFramebufferEXT(GLFlags.GL_FRAMEBUFFER_EXT,0);
			cont.SetNullCurrent();
			return true;
		}
		
		//コンテキストを破棄します。
		public void Dispose(){
			// The null checks skip deletion when the constructor stopped before allocating names;
			// whenever either array exists, extMethod was created.
			if(frameName != null){
				extMethod.DeleteFramebuffersEXT(1,frameName);
			}
			if(renderName != null){
				extMethod.DeleteRenderbuffersEXT(2,renderName);
			}
		}
	}
}
