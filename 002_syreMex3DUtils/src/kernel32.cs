/*
 * Declares the Windows LoadLibrary import, which loads a native module by file name and returns
 * its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace syreMex._3DUtils
{
	public static class kernel32
	{

		[DllImport("kernel32.dll",SetLastError=true)]
		public static extern IntPtr LoadLibrary(
			string lpFileName // file name of module
			);

	}
}
