using System;
using System.Runtime.InteropServices;
using syreMex._3DUtils;
namespace syreMex._3DUtils
{
	public static class gdi32
	{

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern IntPtr CreateCompatibleDC(
			IntPtr hdc // handle to DC
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern IntPtr CreateDIBSection(
			IntPtr hdc, // handle to device context
			ref Plugin.Utils.BITMAPINFOHEADER lpbmi, // bitmap data
			uint usage, // data type indicator
			ref IntPtr ppvBits, // bit values
			IntPtr hSection, // handle to file mapping object
			uint dwOffset // offset to bitmap bit values
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern IntPtr CreateDIBSection(
			IntPtr hdc, // handle to device context
			ref BITMAPV4HEADER lpbmi, // bitmap data
			uint usage, // data type indicator
			ref IntPtr ppvBits, // bit values
			IntPtr hSection, // handle to file mapping object
			uint dwOffset // offset to bitmap bit values
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern int ChoosePixelFormat(
			IntPtr hdc, // handle to device context
			ref PIXELFORMATDESCRIPTOR ppfd // pixel format
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern int DescribePixelFormat(
			IntPtr hdc, // device context handle
			int ipfd, // pixel format to query
			int cjpfd, // size of buffer
			ref PIXELFORMATDESCRIPTOR ppfd // pixel format buffer
			);

		[DllImport("gdi32.dll",SetLastError=true,EntryPoint="SetPixelFormat")]
		static extern private bool __SetPixelFormat(
			IntPtr hdc,         // device context handle
			int iPixelFormat,   // pixel format
			ref PIXELFORMATDESCRIPTOR ppfd // pixel-format descriptor
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern IntPtr SelectObject(
			IntPtr hdc, // handle to DC
			IntPtr hObject // handle to object
			);

		[DllImport ("gdi32.dll",SetLastError=true)]
		public static extern bool DeleteObject(
			IntPtr hObject // handle to graphic object
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern bool DeleteDC(
			IntPtr hdc  // device-context handle
			);

		[DllImport("gdi32.dll",SetLastError=true)]
		public static extern int GetObject(
			IntPtr hgdiobj,  // handle to graphics object
			int cbBuffer,    // size of buffer for object information
			ref BITMAP lpvObject  // buffer for object information
			);

		public static bool SetPixelFormat(
			IntPtr hdc,         // device context handle
			int iPixelFormat,   // pixel format
			ref PIXELFORMATDESCRIPTOR ppfd // pixel-format descriptor
			)
		{
			kernel32.LoadLibrary("opengl32.dll");
			return __SetPixelFormat(hdc,iPixelFormat,ref ppfd);
		}

	}
}
