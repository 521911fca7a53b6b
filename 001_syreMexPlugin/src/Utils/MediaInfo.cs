/*
 * メディアの種類と情報です。MediaInfo は長さ (フレーム数)、大きさ、種類、フレームレートを保持します。
 * 引数なしで作ったものは Initialize の前に読まれる空の情報です。
 */
using System;
using System.Drawing;

namespace syreMex.Plugin.Utils {
	/// <summary>メディアの種類。組み合わせて対応する種類を表します</summary>
	[Flags]
	public enum MediaType {
		/// <summary>
		/// Each kind is its own bit, so the combined values are 3 and 7. A check for one kind uses
		/// &amp;, for example (VideoImage &amp; Video) != 0.
		/// </summary>
		Image = 1,
		Video = 2,
		Audio = 4,
		VideoImage = Video | Image,
		All = Image | Video | Audio,
	}

	[Serializable]
	public class MediaInfo {
		private int length;
		private Size size;
		private MediaType type;
		private double rate;

		/// <summary>
		/// The fields stay at their defaults: length 0, an empty size, rate 0 and a Type of 0,
		/// which matches no named kind.
		/// </summary>
		public MediaInfo() { }

		public MediaInfo(int length, Size size, MediaType type, double rate) {
			this.length = length;
			this.size = size;
			this.type = type;
			this.rate = rate;
		}

		public int Length {
			get { return length; }
		}

		public Size Size {
			get { return size; }
		}

		public MediaType Type {
			get { return type; }
		}

		public double Rate {
			get { return rate; }
		}
	}

	/// <summary>他のトラックを TimelineProperty で使うエフェクトに付けます</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class UseTimelineAttribute : Attribute { }
}
