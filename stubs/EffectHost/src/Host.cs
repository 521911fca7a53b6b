/*
 * エディタ (ホスト) の代わりです。エディタはこのリポジトリになく作り直さないため、プラグインを読み込んで
 * エフェクトを呼ぶのに要る部分だけをここで行います: IHost、トラック (ITimeline)、トラック上のエフェクト。
 * トラックは GetEffect() を持ち、その要素はフィールド ef と enable を持ちます (DemonMirror、Echo、
 * TimeWarp がリフレクションで使います)。
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.EffectHost {
	/// <summary>エディタの代わりの IHost です。トラック 0 はエフェクトを置いたクリップ、1 以降は --track のトラックです</summary>
	public class Host : IHost {
		public readonly List<Track> Tracks = new List<Track>();

		public bool MultiThread { get; set; } = true;

		public Size ProjectSize { get; set; }

		public double ProjectFrameRate {
			get { return 30; }
		}

		public ITimeline[] GetTimeline() {
			return Tracks.ToArray();
		}
	}

	/// <summary>エディタのトラックの代わりです。画像 1 枚、またはフォルダの画像を名前順に並べたクリップを位置 0 に置きます</summary>
	public class Track : ITimeline {
		private readonly Bitmap[] frames;
		public readonly List<EffectItem> Effects = new List<EffectItem>();

		public Track(params Bitmap[] frames) {
			this.frames = frames;
			Info = new MediaInfo(frames.Length, frames[0].Size, frames.Length > 1 ? MediaType.Video : MediaType.Image, 30);
		}

		public static Track Load(string path) {
			string[] files = Directory.Exists(path) ? Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new[] { path };
			return new Track(files.Select(f => {
				using (Bitmap b = new Bitmap(f)) {
					return PluginUtils.ConvertBitmap(b);
				}
			}).ToArray());
		}

		public int StartPoint {
			get { return 0; }
		}

		public int EndPoint {
			get { return frames.Length - 1; }
		}

		public int MediaPosition {
			get { return 0; }
		}

		public MediaInfo Info { get; private set; }

		public EffectItem[] GetEffect() {
			return Effects.ToArray();
		}

		/// <summary>フレームの複製を返します。クリップの外は端のフレームです</summary>
		public Bitmap GetFrame(int frame) {
			return PluginUtils.ConvertBitmap(frames[Math.Max(0, Math.Min(frame, frames.Length - 1))]);
		}

		public AnchorImage GetImage(int frame, bool applyEffect) {
			Bitmap b = GetFrame(frame);
			if (applyEffect) {
				foreach (EffectItem e in GetEffect()) {
					if (e.enable) {
						b = e.Apply(b, e.GetProperties(frame));
					}
				}
			}
			return new AnchorImage(b, PointF.Empty, b.Size);
		}
	}

	/// <summary>クリップに置いたエフェクト 1 つとその編集コントロールです</summary>
	public class EffectItem : IDisposable {
		public IEffect ef;
		public bool enable = true;
		public readonly IPropertyEditControl[] Controls;

		/// <summary>
		/// エディタと同じ順に準備します: Initialize、GetDefaultProperty、GetControls、Name=value を既定値へ、
		/// SetDefaultProperty、Name@F=value をキーフレーム (Changeable) へ、最後に Length と CursorPoint。
		/// </summary>
		public EffectItem(IEffect effect, IHost host, MediaInfo info, IEnumerable<string> settings, int frame) {
			ef = effect;
			ef.Initialize(host, info);
			IEffectProperty[] defaults = ef.GetDefaultProperty();
			Controls = ef.GetControls();
			var keys = new List<KeyValuePair<int, string>>();
			foreach (string s in settings) {
				int eq = s.IndexOf('='), at = s.LastIndexOf('@', Math.Max(eq, 0));
				string name = s.Substring(0, at < 0 ? Math.Max(eq, 0) : at);
				int i = Array.FindIndex(defaults, d => d.PropertyName == name);
				if (eq < 0 || i < 0) {
					throw new ArgumentException("プロパティが見つかりません: " + s);
				}
				if (at < 0) {
					SetValue(defaults[i], s.Substring(eq + 1));
				} else {
					keys.Add(new KeyValuePair<int, string>(i, s.Substring(at + 1)));
				}
			}
			for (int i = 0; i < Controls.Length; i++) {
				Controls[i].SetDefaultProperty(defaults[i]);
			}
			foreach (var g in keys.GroupBy(k => k.Key)) {
				Controls[g.Key].SetKeyFrames(g.Select(k => {
					int eq = k.Value.IndexOf('=');
					int f = int.Parse(k.Value.Substring(0, eq));
					IEffectProperty p = Controls[g.Key].GetProperty(f);
					SetValue(p, k.Value.Substring(eq + 1));
					return new KeyFrame { Frame = f, Property = p, Type = KeyFrameType.Changeable };
				}).ToArray());
			}
			foreach (IPropertyEditControl c in Controls) {
				c.Length = Math.Max(info.Length, frame + 1);
				c.CursorPoint = frame;
			}
		}

		/// <summary>値の型の TypeConverter で文字列から値を設定します。変換できない型は "1, 2" をコンストラクタの引数にします</summary>
		public static void SetValue(IEffectProperty property, string text) {
			property.Value = Parse(property.Value.GetType(), text);
		}

		private static object Parse(Type type, string text) {
			TypeConverter tc = TypeDescriptor.GetConverter(type);
			if (tc.CanConvertFrom(typeof(string))) {
				return tc.ConvertFromInvariantString(text);
			}
			string[] parts = text.Split(',');
			var ctor = type.GetConstructors().First(c => c.GetParameters().Length == parts.Length);
			return ctor.Invoke(ctor.GetParameters().Select((p, i) => Parse(p.ParameterType, parts[i].Trim())).ToArray());
		}

		/// <summary>各コントロールがフレームについて返すプロパティ (既定値とキーフレームから)</summary>
		public IEffectProperty[] GetProperties(int frame) {
			return Controls.Select(c => c.GetProperty(frame)).ToArray();
		}

		/// <summary>画像を処理します。IViolateImageEffect ならその ProcessingImage を呼びます。入力の画像はここで手放します</summary>
		public Bitmap Apply(Bitmap image, IEffectProperty[] property) {
			IViolateImageEffect v = ef as IViolateImageEffect;
			Bitmap ret = v != null ? v.ProcessingImage(new AnchorImage(image, PointF.Empty, image.Size), property).Image : ef.ProcessingImage(image, property);
			if (ret != image) {
				image.Dispose();
			}
			return ret;
		}

		public void Dispose() {
			ef.Dispose();
			foreach (IPropertyEditControl c in Controls) {
				((Control)c).Dispose();
			}
		}
	}
}
