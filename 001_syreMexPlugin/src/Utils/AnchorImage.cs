/*
 * 基準点と大きさを伴う画像です。ITimeline.GetImage と IViolateImageEffect が使います。
 * Dispose で画像も破棄します。Image だけを取り出して使う呼び出し側があるため、ファイナライザは持ちません。
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// The class owns the bitmap passed in. Dispose disposes it, and after that Image returns null.
	/// </summary>
	public class AnchorImage : IDisposable {
		private Bitmap image;
		private PointF anchor;
		private Size size;

		public AnchorImage(Bitmap image, PointF anchor, Size size) {
			this.image = image;
			this.anchor = anchor;
			this.size = size;
		}

		public Bitmap Image {
			get { return image; }
		}

		public PointF Anchor {
			get { return anchor; }
		}

		public Size Size {
			get { return size; }
		}

		public void Dispose() {
			// The null check makes a second Dispose call do nothing.
			if (image != null) {
				image.Dispose();
				image = null;
			}
		}
	}

	/// <summary>Win32 の BITMAPINFOHEADER です</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFOHEADER {
		/// <summary>
		/// Win32 reads biSize as the structure's size in bytes. The struct has no constructor, so
		/// the caller fills it in.
		/// </summary>
		public uint biSize;
		public int biWidth;
		/// <summary>
		/// In Win32, a positive height means rows are stored bottom-up, and a negative height means
		/// top-down.
		/// </summary>
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}
}
