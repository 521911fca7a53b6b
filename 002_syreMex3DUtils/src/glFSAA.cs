/*
 * Loads the two WGL extension functions needed to read the extension string and to pick a
 * multisampled pixel format, and wraps them. Unlike the shader wrappers, these methods return
 * false or an empty string when loading failed instead of throwing, so the multisampling check in
 * the rendering context simply falls through to the plain format.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace syreMex._3DUtils
{
	/// <summary>
	/// Wrapper for the WGL multisample pixel format functions.
	/// </summary>
	public class glFSAA
	{
		#region Deligates

		private delegate bool Choose(nint hdc, int[] piAttribIList, float[] pfAttribFList, uint nMaxFormats, ref int piFormats, ref uint nNumFormats);

		private delegate nint GetExtensionsString();

		#endregion

		#region Unsafe Functions
		Choose wglChoosePixelFormatARB = null;
		GetExtensionsString wglGetExtensionsStringEXT = null;
		#endregion
		//=============================================
		#region Variables

		bool support = false;
		
		#endregion
		//=============================================
		#region constructor
		/// <summary>
		/// Loads the WGL function pointers.
		/// </summary>
		public glFSAA()
		{
			#region create WGL delegate functions
			// Both addresses must resolve; a zero address makes GetDelegateForFunctionPointer
			// throw and support stays false.
			try
			{
				wglChoosePixelFormatARB = (Choose)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("wglChoosePixelFormatARB"), typeof(Choose));
				wglGetExtensionsStringEXT = (GetExtensionsString)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("wglGetExtensionsStringEXT"), typeof(GetExtensionsString));
				support = true;
			}
			catch
			{
				support = false;
			}
			#endregion
		}
		#endregion

		//=============================================
		#region Properties
		/// <summary>
		/// Whether the WGL extension functions are available.
		/// </summary>
		public bool Support
		{
			get { return support; }
		}
		#endregion
		//=============================================
		#region wrapping functions
		/// <summary>
		/// wglChoosePixelFormatARB
		/// </summary>
		public bool ChoosePixelFormatARB(nint hdc, int[] piAttribIList, float[] pfAttribFList, uint nMaxFormats, ref int piFormats, ref uint nNumFormats)
		{
			if (support)
			{
				// piFormats receives at most nMaxFormats format indices (one when called with 1),
				// and nNumFormats receives the number found; the bool is the native success
				// result.
				return wglChoosePixelFormatARB(hdc, piAttribIList, pfAttribFList, nMaxFormats, ref piFormats, ref nNumFormats);
			}
			return false;
		}
		/// <summary>
		/// Returns the WGL extension string.
		/// </summary>
		public string GetExtensionsStringExt()
		{
			if (support)
			{
				// The pointer addresses a native null-terminated string, which is copied into a
				// managed string as ANSI.
				IntPtr buf = wglGetExtensionsStringEXT();
				return Marshal.PtrToStringAnsi(buf);
			}
			return "";
		}
		#endregion

		

		
	}
}
