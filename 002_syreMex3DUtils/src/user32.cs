using System;
using System.Runtime.InteropServices;

namespace syreMex._3DUtils
{
	public static class user32
	{

		[DllImport("user32.dll",SetLastError=true)]
		public static extern IntPtr GetDC(
			IntPtr hWnd // handle to window
			);
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(
			IntPtr hWnd, // handle to window
			IntPtr hDC // handle to DC
			);

	}
}
