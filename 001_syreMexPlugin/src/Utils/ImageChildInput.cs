/*
 * Presents a media input as a still-image child of a parent input, tagged with a numeric code.
 * Name, file, length and frames are read straight from the wrapped input. GetMediaInfo keeps the
 * wrapped input's length, size and rate but reports the type as Image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Utils {
	class ImageChildInput : IMediaInput, IInputChild {
		long c;
		IMediaInput inp;
		IMediaInput p;

		#region IMediaInput メンバ

		public ImageChildInput(IMediaInput parent, IMediaInput input, long code)
			: base() {
			p = parent;
			inp = input;
			c = code;
		}

		public string PluginName {
			get { return inp.PluginName; }
		}

		public string FileName {
			get { return inp.FileName; }
		}

		public string CorrespondingType {
			get { return inp.CorrespondingType; }
		}

		public void Initialize(IHost host) {
		}

		/// <summary>
		/// Ignores the file name and succeeds whenever a wrapped input was supplied.
		/// </summary>
		public bool LoadFile(string file) {
			return inp != null;
		}

		public MediaInfo GetMediaInfo() {
			MediaInfo c = inp.GetMediaInfo();
			return new MediaInfo(c.Length, c.Size, MediaType.Image, c.Rate);
		}

		public int GetLength() {
			return inp.GetLength();
		}

		public Bitmap GetFrame(int index) {
			return inp.GetFrame(index);
		}

		public byte[] GetAudio() {
			throw new NotSupportedException();
		}

		public byte[] GetFrameAudio(int index) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Does nothing, so the wrapped and parent inputs are not disposed through this object.
		/// </summary>
		public void Dispose() { }

		#endregion

		#region IInputChild メンバ

		public long InputCode {
			get { return c; }
		}

		public IMediaInput Parent {
			get { return p; }
		}

		#endregion
	}
}
