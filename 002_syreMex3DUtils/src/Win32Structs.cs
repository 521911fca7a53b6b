/*
 * Declares two Win32 structures with sequential layout so they can be marshalled to native calls
 * field for field. One is a pixel format descriptor whose constructor fills in its size and
 * version. The other is a version 4 bitmap header.
 */
using System;
using System.Runtime.InteropServices;

namespace syreMex._3DUtils
{
	/// <summary>
	/// PIXELFORMATDESCRIPTOR structure (40 bytes)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PIXELFORMATDESCRIPTOR
	{
		/// <summary>
		/// Sequential layout keeps the fields in declared order when marshalling, so their order
		/// and types must match the Win32 definition.
		/// </summary>
		public ushort nSize;
		public ushort nVersion;
		public uint dwFlags;
		public byte iPixelType;
		public byte cColorBits;
		public byte cRedBits;
		public byte cRedShift;
		public byte cGreenBits;
		public byte cGreenShift;
		public byte cBlueBits;
		public byte cBlueShift;
		public byte cAlphaBits;
		public byte cAlphaShift;
		public byte cAccumBits;
		public byte cAccumRedBits;
		public byte cAccumGreenBits;
		public byte cAccumBlueBits;
		public byte cAccumAlphaBits;
		public byte cDepthBits;
		public byte cStencilBits;
		public byte cAuxBuffers;
		public byte iLayerType;
		public byte bReserved;
		public uint dwLayerMask;
		public uint dwVisibleMask;
		public uint dwDamageMask;

		/// <summary>
		/// nSize にこの構造体のサイズ、nVersion に version を入れて作成します
		/// </summary>
		public PIXELFORMATDESCRIPTOR(int version)
		{
			// Marshal.SizeOf measures the marshalled layout, so nSize follows the fields instead
			// of a fixed number.
			nSize = (ushort)Marshal.SizeOf(typeof(PIXELFORMATDESCRIPTOR));
			nVersion = (ushort)version;
		}
	}

	/// <summary>
	/// BITMAPV4HEADER structure (108 bytes)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPV4HEADER
	{
		/// <summary>
		/// Win32 reads bV4Size as this structure's size in bytes.
		/// </summary>
		public uint bV4Size;
		public int bV4Width;
		public int bV4Height;
		public ushort bV4Planes;
		public ushort bV4BitCount;
		public uint bV4V4Compression;
		public uint bV4SizeImage;
		public int bV4XPelsPerMeter;
		public int bV4YPelsPerMeter;
		public uint bV4ClrUsed;
		public uint bV4ClrImportant;
		/// <summary>
		/// In Win32, the four masks apply when bV4V4Compression is BI_BITFIELDS.
		/// </summary>
		public uint bV4RedMask;
		public uint bV4GreenMask;
		public uint bV4BlueMask;
		public uint bV4AlphaMask;
		public uint bV4CSType;
		public CIEXYZTRIPLE bV4Endpoints;
		public uint bV4GammaRed;
		public uint bV4GammaGreen;
		public uint bV4GammaBlue;
	}
}
