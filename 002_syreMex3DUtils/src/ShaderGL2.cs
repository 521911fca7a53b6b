/*
 * Does the same work as Shader, but through the OpenGL 2.0 core shader functions loaded into a
 * glVersion2 object. The constructor loads them only when npott is true and the leading digit of
 * GL_VERSION is at least 2. From there SetProgram compiles, links and creates the color and depth
 * copy textures, and sets Success. Every other method acts only after that call succeeds. Dispose
 * deletes the program and textures.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;

namespace syreMex._3DUtils
{
	//GLSL関係のメソッドを使用可能にするためのラッパークラス(glCreateProgramを使用する。)
	public class ShaderGL2:IDisposable{
		bool success;
		glVersion2 ext;
		uint[] tex;
		int ts;
		string err = "";
		IntPtr program = IntPtr.Zero;
		
		//コンストラクタ
		public ShaderGL2(bool npott){
			string version = gl.GetString(GLFlags.GL_VERSION);
			if(!string.IsNullOrEmpty(version)){
				// With npott false, ext stays null, so Support is false and SetProgram does
				// nothing.
				if(npott){
					version = version.Trim(' ');
					try{
						// Only the first character after trimming spaces is parsed: "2.1 ..."
						// gives 2. A parse failure is swallowed and leaves ext null.
						if(2 <= int.Parse(version.Substring(0,1))){
							ext = new glVersion2();
						}
					}catch{}
				}
			}
		}
		
		//サポートされているか
		public bool Support{
			get{
				return ext != null && ext.Support;
			}
		}
		
		//初期化成功
		public bool Success{
			get{
				return success;
			}
		}
		
		//エラーログ
		public string ErrorLog{
			get{
				return err;
			}
		}
		
		//サイズ
		public int ShaderBufferSize{
			get{
				return ts;
			}
		}
		
		//GLSLプログラムをセット
		public void SetProgram(string vertex,string fragment,Size s){
			if(ext != null){
				int tint = 0;
				IntPtr vert = ext.CreateShader(GLFlags.GL_VERTEX_SHADER);
				IntPtr frag = ext.CreateShader(GLFlags.GL_FRAGMENT_SHADER);
				tint = vertex.Length;
				ext.ShaderSource(vert,1,ref vertex,ref tint);
				tint = fragment.Length;
				ext.ShaderSource(frag,1,ref fragment,ref tint);
				ext.CompileShader(vert);
				// tint now receives the compile status; 0 sends the method down the failure path,
				// which deletes both shaders and keeps the log in err.
				ext.GetShaderiv(vert,GLFlags.GL_COMPILE_STATUS,ref tint);
				if(tint == 0){
					ext.GetShaderiv(vert,GLFlags.GL_INFO_LOG_LENGTH,ref tint);
					int tint2 = 0;
					ext.GetShaderInfoLog(vert,tint,out tint2,ref err);
					ext.DeleteShader(vert);
					ext.DeleteShader(frag);
					success = false;
					return;
				}
				ext.CompileShader(frag);
				ext.GetShaderiv(frag,GLFlags.GL_COMPILE_STATUS,ref tint);
				if(tint == 0){
					ext.GetShaderiv(frag,GLFlags.GL_INFO_LOG_LENGTH,ref tint);
					int tint2 = 0;
					ext.GetShaderInfoLog(frag,tint,out tint2,ref err);
					ext.DeleteShader(vert);
					ext.DeleteShader(frag);
					success = false;
					return;
				}
				program = ext.CreateProgram();
				ext.AttachShader(program,vert);
				ext.AttachShader(program,frag);
				// Both shaders stay attached, so this deletion is deferred until the program
				// itself is deleted.
				ext.DeleteShader(vert);
				ext.DeleteShader(frag);
				ext.LinkProgram(program);
				// On a link failure the program object is kept, and Dispose deletes it later.
				ext.GetProgramiv(program,GLFlags.GL_LINK_STATUS,ref tint);
				if(tint == 0){
					ext.GetProgramiv(program,GLFlags.GL_INFO_LOG_LENGTH,ref tint);
					int tint2 = 0;
					ext.GetProgramInfoLog(program,tint,out tint2,ref err);
					success = false;
					return;
				}
				tex = new uint[2];
				gl.GenTextures(2,tex);
				if(tex[0] != 0 && tex[1] != 0){
					// Rounds the larger side up to a power of two: 800x600 gives 1024 and 256x256
					// gives 256.
					ts = (int)Math.Pow(2,Math.Ceiling(Math.Log(Math.Max(s.Width,s.Height),2)));
					int tsize = 0;
					gl.BindTexture(GLFlags.GL_TEXTURE_2D,0);
					gl.GetInteger(GLFlags.GL_MAX_TEXTURE_SIZE,out tsize);
					if(tsize == 0){
						tsize = 1024;
					}else{
						int tsize2 = 0;
						// Starting from twice the reported maximum, each pass halves the size and
						// asks a proxy texture whether it is accepted. The search stops at the
						// first accepted size or at 64.
						tsize*=2;
						while(tsize2 == 0 && tsize > 64){
							tsize/=2;
							gl.TexImage2D(GLFlags.GL_PROXY_TEXTURE_2D,0,4,tsize,tsize,0,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,(byte[])null);
							gl.GetTexLevelParameteriv(GLFlags.GL_PROXY_TEXTURE_2D,0,GLFlags.GL_TEXTURE_WIDTH,ref tsize2);
						}
					}
					if(ts <= tsize){
						gl.BindTexture(GLFlags.GL_TEXTURE_2D,tex[0]);
						// Storage only; the next CopyTexSubImage2D copies s.Width by s.Height
						// pixels from the read buffer into the lower-left corner.
						gl.TexImage2D(GLFlags.GL_TEXTURE_2D,0,4,ts,ts,0,GLFlags.GL_RGBA,GLFlags.GL_UNSIGNED_BYTE,IntPtr.Zero);
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MIN_FILTER,GLFlags.GL_NEAREST);
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MAG_FILTER,GLFlags.GL_NEAREST);
						gl.CopyTexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,0,0,s.Width,s.Height);
						gl.BindTexture(GLFlags.GL_TEXTURE_2D,tex[1]);
						// The depth texture gets the same ts square size so CopyTexture can fill
						// both with one size.
						gl.TexImage2D(GLFlags.GL_TEXTURE_2D,0,(int)GLFlags.GL_DEPTH_COMPONENT24,ts,ts,0,GLFlags.GL_DEPTH_COMPONENT,GLFlags.GL_UNSIGNED_INT,IntPtr.Zero);
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MIN_FILTER,GLFlags.GL_NEAREST);
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_MAG_FILTER,GLFlags.GL_NEAREST);
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_DEPTH_TEXTURE_MODE,GLFlags.GL_LUMINANCE);
						// Comparison is off so the shader reads plain depth values, returned as
						// luminance.
						gl.TexParameter(GLFlags.GL_TEXTURE_2D,GLFlags.GL_TEXTURE_COMPARE_MODE,GLFlags.GL_NONE);
						gl.CopyTexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,0,0,s.Width,s.Height);
						success = true;
					}else{
						err = "Texture Size Error";
						success = false;
					}
				}else{
					success = false;
				}
			}
		}

		//プログラムを使用
		public void UseProgram(){
			if(success){
				ext.UseProgram(program);
			}
		}
		
		//プログラムの使用を解除
		public void UnuseProgram(){
			if(success){
				ext.UseProgram(IntPtr.Zero);
			}
		}
		
		//uniform変数をセット
		public void SetUniform(string name,float[] value){
			if(success){
				ext.Uniformfv(ext.GetUniformLocation(program,name),value);
			}
		}

		//uniform変数をセット
		public void SetUniform(string name,int[] value){
			if(success){
				ext.Uniformiv(ext.GetUniformLocation(program,name),value);
			}
		}
		
		//アクティブなテクスチャをセット
		public void ActiveTexture(GLFlags flag){
			if(success){
				ext.ActiveTexture(flag);
			}
		}

		//レンダラーをテクスチャにコピー
		public void CopyTexture(GLFlags renderer,GLFlags depth,Size s){
			if(success){
				// Each copy goes to the texture bound on the unit just activated, so the order of
				// activate, bind and copy matters.
				ActiveTexture(renderer);
				gl.BindTexture(GLFlags.GL_TEXTURE_2D,tex[0]);
				gl.CopyTexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,0,0,s.Width,s.Height);
				ActiveTexture(depth);
				gl.BindTexture(GLFlags.GL_TEXTURE_2D,tex[1]);
				gl.CopyTexSubImage2D(GLFlags.GL_TEXTURE_2D,0,0,0,0,0,s.Width,s.Height);
			}
		}
		
		//破棄
		public void Dispose(){
			if(program != IntPtr.Zero){
				// UnuseProgram unbinds only when success is true; the program is deleted either
				// way.
				UnuseProgram();
				ext.DeleteProgram(program);
			}
			if(tex != null){
				gl.DeleteTextures(2,tex);
			}
		}
	}
}
