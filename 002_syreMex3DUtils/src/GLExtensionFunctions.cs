/*
 * Loads nine OpenGL framebuffer and renderbuffer extension entry points by name through
 * wgl.GetProcAddress and wraps each native pointer in a managed delegate. The constructor resolves
 * all of them up front and records in one flag whether every lookup succeeded. Each public method
 * checks that flag and either forwards its arguments unchanged to the matching delegate or throws
 * NotSupportedException, so no wrapper ever calls a pointer from a failed setup.
 */
using System;
using System.Runtime.InteropServices;
using syreMex._3DUtils;
namespace syreMex._3DUtils
{
	public class GLExtensionFunctions
	{
		/// <summary>
		/// Generate and delete for both renderbuffers and framebuffers share this one delegate
		/// shape: a count and an array of names.
		/// </summary>
		private GDBuffers glGenRenderbuffersEXT;
		private GDBuffers glDeleteRenderbuffersEXT;
		private GDBuffers glGenFramebuffersEXT;
		private GDBuffers glDeleteFramebuffersEXT;

		private BindBuffer glBindRenderbufferEXT;
		private BindBuffer glBindFramebufferEXT;
		private RenderbufferStorage glRenderbufferStorageEXT;
		private FramebufferRenderbuffer glFramebufferRenderbufferEXT;
		private FramebufferTexture2D glFramebufferTexture2DEXT;

		/// <summary>
		/// The delegates are invoked through raw native pointers, so each keeps the native argument
		/// order exactly; a reordered or retyped parameter would corrupt the call instead of
		/// failing to compile.
		/// </summary>
		private delegate void GDBuffers(int n, uint[] buffers);
		private delegate void BindBuffer(GLFlags flag, uint name);
		private delegate void RenderbufferStorage(GLFlags target, GLFlags internalformat,int width, int height);
		private delegate void FramebufferRenderbuffer(GLFlags target, GLFlags attachment, GLFlags anytarget, uint name);
		private delegate void FramebufferTexture2D(GLFlags target, GLFlags attachment, GLFlags textarget, uint texture, int level);

		/// <summary>
		/// Written only by the constructor and read by every wrapper, so it is effectively fixed
		/// after construction.
		/// </summary>
		private bool support;
		public GLExtensionFunctions()
		{
			// If any lookup throws (GetDelegateForFunctionPointer throws on a zero pointer), the
			// catch clears support. Fields assigned before the failure keep their delegates, but
			// the wrappers never reach them.
			try{
				glGenRenderbuffersEXT=(GDBuffers)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGenRenderbuffersEXT"),typeof(GDBuffers));
				glDeleteRenderbuffersEXT=(GDBuffers)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glDeleteRenderbuffersEXT"),typeof(GDBuffers));
				glGenFramebuffersEXT=(GDBuffers)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGenFramebuffersEXT"),typeof(GDBuffers));
				glDeleteFramebuffersEXT=(GDBuffers)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glDeleteFramebuffersEXT"),typeof(GDBuffers));
				glBindRenderbufferEXT=(BindBuffer)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glBindRenderbufferEXT"),typeof(BindBuffer));
				glBindFramebufferEXT=(BindBuffer)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glBindFramebufferEXT"),typeof(BindBuffer));
				glFramebufferRenderbufferEXT=(FramebufferRenderbuffer)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glFramebufferRenderbufferEXT"),typeof(FramebufferRenderbuffer));
				glFramebufferTexture2DEXT=(FramebufferTexture2D)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glFramebufferTexture2DEXT"),typeof(FramebufferTexture2D));
				glRenderbufferStorageEXT=(RenderbufferStorage)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glRenderbufferStorageEXT"),typeof(RenderbufferStorage));
			
				// Reached only after all nine assignments succeed, so one missing entry point
				// disables every wrapper.
				support=true;
			}catch{
				support=false;
			}
		}
		/// <summary>
		/// Callers can test this before using the wrappers, since a false value makes each of them
		/// throw rather than silently do nothing.
		/// </summary>
		public bool SupportEXT
		{
			get
			{
				return support;
			}
		}

		/// <summary>
		/// The native function writes n names into buffers, so the array needs at least n elements;
		/// for example, n=2 with a one-element array overruns it.
		/// </summary>
		public void GenRenderbuffersEXT(int n, uint[] buffers){
			if(support)
			{
				glGenRenderbuffersEXT(n,buffers);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		/// <summary>
		/// Pass the same array that GenRenderbuffersEXT filled, so the names being deleted are ones
		/// that were generated.
		/// </summary>
		public void DeleteRenderbuffersEXT(int n, uint[] buffers)
		{
			if(support)
			{
				glDeleteRenderbuffersEXT(n,buffers);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void GenFramebuffersEXT(int n, uint[] buffers)
		{
			if(support)
			{
				glGenFramebuffersEXT(n,buffers);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void DeleteFramebuffersEXT(int n, uint[] buffers)
		{
			if(support)
			{
				glDeleteFramebuffersEXT(n,buffers);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void BindRenderbufferEXT(GLFlags flag, uint name)
		{
			if(support)
			{
				glBindRenderbufferEXT(flag,name);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void BindFramebufferEXT(GLFlags flag, uint name)
		{
			if(support)
			{
				glBindFramebufferEXT(flag,name);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void RenderbufferStorageEXT(GLFlags target, GLFlags internalformat,int width, int height)
		{
			if(support)
			{
				glRenderbufferStorageEXT(target,internalformat,width,height);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		public void FramebufferRenderbufferEXT(GLFlags target, GLFlags attachment, GLFlags renderbuffertarget, uint renderbuffer)
		{
			if(support)
			{
				glFramebufferRenderbufferEXT(target,attachment,renderbuffertarget,renderbuffer);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}
		}

		/// <summary>
		/// level selects the mipmap level of the texture that is attached.
		/// </summary>
		public void FramebufferTexture2DEXT(GLFlags target, GLFlags attachment, GLFlags textarget, uint texture, int level)
		{
			if(support)
			{
				glFramebufferTexture2DEXT(target,attachment,textarget,texture,level);
			}else
			{
				throw new NotSupportedException("Not Support OpenGL Extension");
			}

		}

	}

}
