using System;
using System.Runtime.InteropServices;
using System.Security;

namespace syreMex._3DUtils
{
	public static class wgl
	{

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="wglCreateContext")]
		public static extern IntPtr CreateContext(
			IntPtr hdc // handle to DC
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="wglMakeCurrent")]
		public static extern bool MakeCurrent(
			IntPtr hdc,  // handle to DC
			IntPtr hglrc // handle to OpenGL rendering context
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="wglDeleteContext")]
		public static extern bool DeleteContext(
			IntPtr hglrc // handle to OpenGL rendering context
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="wglGetProcAddress")]
		public static extern IntPtr GetProcAddress(
			string lpszProc // name of the extension function (NULL if not supported)
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("gdi32.dll",SetLastError=true,EntryPoint="SwapBuffers")]
		public static extern bool SwapBuffers(
			IntPtr hdc // handle to DC
			);

	}
}
