/*
 * エディタ (ホスト) の代わりのプログラムです。プラグインのエフェクトを一覧し (list)、画像・クリップ・
 * 16 ビット PCM の .wav に 1 フレーム適用して書き出し (run)、編集コントロールとプレビューを表示します (show)。
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.EffectHost {
	public static class Program {
		private const string Usage =
			"使い方:\n" +
			"  EffectHost list <plugin.dll>\n" +
			"  EffectHost run  <plugin.dll> <effect> <input> <output> [--frame N] [--track PATH]... [--single-thread] [Name=value]... [Name@F=value]...\n" +
			"  EffectHost show <plugin.dll> <effect> <input>";

		[STAThread]
		public static int Main(string[] args) {
			// Windows のフォント "MS UI Gothic" の代役 (fonts.conf) を、最初のフォントを作る前に fontconfig に渡します
			Environment.SetEnvironmentVariable("FONTCONFIG_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fonts.conf"));
			try {
				return Run(args, Console.Out);
			} catch (Exception e) {
				while (e is TargetInvocationException && e.InnerException != null) {
					e = e.InnerException;
				}
				Console.Error.WriteLine("エラー: " + e.Message);
				return 1;
			}
		}

		/// <summary>コマンド 1 つを実行します。run は受け取ったプロパティを w に書きます</summary>
		public static int Run(string[] args, TextWriter w) {
			var pos = new List<string>();
			var settings = new List<string>();
			var tracks = new List<string>();
			int frame = 0;
			bool single = false;
			for (int i = 0; i < args.Length; i++) {
				switch (args[i]) {
					case "--frame": frame = int.Parse(args[++i]); break;
					case "--track": tracks.Add(args[++i]); break;
					case "--single-thread": single = true; break;
					default:
						if (pos.Count < (pos.Count == 0 ? 1 : pos[0] == "run" ? 5 : pos[0] == "show" ? 4 : 2)) {
							pos.Add(args[i]);
						} else {
							settings.Add(args[i]);
						}
						break;
				}
			}
			string cmd = pos.Count > 0 ? pos[0] : "";
			if (pos.Count != (cmd == "run" ? 5 : cmd == "show" ? 4 : cmd == "list" ? 2 : -1)) {
				w.WriteLine(Usage);
				return 2;
			}
			Assembly asm = Assembly.LoadFrom(pos[1]);
			if (cmd == "list") {
				// 参照先がプラグインの横にもなく読み込めないプラグイン (Mono での WPF など) のエフェクトは使えないと報告します
				string dir = Path.GetDirectoryName(Path.GetFullPath(pos[1]));
				string missing = string.Join(", ", asm.GetReferencedAssemblies().Where(n => !CanLoad(n, dir)).Select(n => n.Name));
				foreach (Type t in EffectTypes(asm)) {
					if (missing.Length > 0) {
						w.WriteLine("{0}\t読み込めません: {1} がありません", t.Name, missing);
						continue;
					}
					using (IEffect fx = (IEffect)Activator.CreateInstance(t)) {
						w.WriteLine("{0}\t{1}\t{2}\t{3}", t.Name, fx.PluginName, fx.Category, fx.CorrespondingType);
					}
				}
				return 0;
			}
			IEffect effect = FindEffect(asm, pos[2]);
			Host host = new Host { MultiThread = !single };
			string input = pos[3];
			if (input.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) {
				byte[] header;
				byte[] data = ReadWave(input, out header);
				host.Tracks.AddRange(tracks.Select(Track.Load));
				var info = new MediaInfo(data.Length / BitConverter.ToInt16(header, 32), Size.Empty, MediaType.Audio, BitConverter.ToInt32(header, 24));
				using (EffectItem item = new EffectItem(effect, host, info, settings, frame)) {
					IEffectProperty[] p = Print(item.GetProperties(frame), w);
					WriteWave(pos[4], header, effect.ProcessingAudio(data, p));
				}
				return 0;
			}
			Track own = Track.Load(input);
			host.ProjectSize = own.Info.Size;
			host.Tracks.Add(own);
			host.Tracks.AddRange(tracks.Select(Track.Load));
			using (EffectItem item = new EffectItem(effect, host, own.Info, settings, frame)) {
				own.Effects.Add(item);
				if (cmd == "show") {
					Application.EnableVisualStyles();
					Application.Run(new ShowForm(own, item, frame));
					return 0;
				}
				using (Bitmap b = item.Apply(own.GetFrame(frame), Print(item.GetProperties(frame), w))) {
					string ext = Path.GetExtension(pos[4]).ToLowerInvariant();
					b.Save(pos[4], ext == ".bmp" ? ImageFormat.Bmp : ext == ".jpg" ? ImageFormat.Jpeg : ImageFormat.Png);
				}
			}
			return 0;
		}

		private static bool CanLoad(AssemblyName name, string dir) {
			if (File.Exists(Path.Combine(dir, name.Name + ".dll"))) {
				return true;
			}
			try {
				Assembly.Load(name);
				return true;
			} catch (IOException) {
				return false;
			}
		}

		/// <summary>IEffect を実装する公開クラスです</summary>
		private static IEnumerable<Type> EffectTypes(Assembly asm) {
			return asm.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(IEffect).IsAssignableFrom(t));
		}

		/// <summary>クラス名または PluginName でエフェクトを作ります</summary>
		private static IEffect FindEffect(Assembly asm, string name) {
			foreach (Type t in EffectTypes(asm).OrderBy(t => t.Name != name)) {
				IEffect fx = (IEffect)Activator.CreateInstance(t);
				if (t.Name == name || fx.PluginName == name) {
					return fx;
				}
				fx.Dispose();
			}
			throw new ArgumentException("エフェクトが見つかりません: " + name);
		}

		private static IEffectProperty[] Print(IEffectProperty[] property, TextWriter w) {
			foreach (IEffectProperty p in property) {
				IGetString gs = p as IGetString;
				w.WriteLine("{0} = {1}", p.PropertyName, (gs != null ? gs.GetString() : Text(p.Value)).Replace("\r\n", ", "));
			}
			return property;
		}

		/// <summary>ToString を持たない値 (Vertex、配列など) は要素や公開のフィールドとプロパティを並べます</summary>
		private static string Text(object v) {
			string s = Convert.ToString(v);
			if (v == null || s != v.GetType().ToString()) {
				return s;
			}
			if (v is IEnumerable) {
				return "[" + string.Join(", ", ((IEnumerable)v).Cast<object>().Select(Text)) + "]";
			}
			Type t = v.GetType();
			return "{" + string.Join(", ", t.GetFields().Select(f => f.Name + "=" + Text(f.GetValue(v)))
				.Concat(t.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Text(p.GetValue(v, null))))) + "}";
		}

		/// <summary>16 ビット PCM の .wav を読みます。header は data チャンクの中身の前までです</summary>
		public static byte[] ReadWave(string path, out byte[] header) {
			byte[] all = File.ReadAllBytes(path);
			int p = 12;
			while (Encoding.ASCII.GetString(all, p, 4) != "data") {
				p += 8 + BitConverter.ToInt32(all, p + 4);
			}
			header = all.Take(p + 8).ToArray();
			if (Encoding.ASCII.GetString(all, 12, 4) != "fmt " || BitConverter.ToInt16(all, 20) != 1 || BitConverter.ToInt16(all, 34) != 16) {
				throw new NotSupportedException("16 ビット PCM の .wav ではありません: " + path);
			}
			return all.Skip(p + 8).Take(BitConverter.ToInt32(all, p + 4)).ToArray();
		}

		public static void WriteWave(string path, byte[] header, byte[] data) {
			byte[] all = header.Concat(data).ToArray();
			BitConverter.GetBytes(all.Length - 8).CopyTo(all, 4);
			BitConverter.GetBytes(data.Length).CopyTo(all, header.Length - 4);
			File.WriteAllBytes(path, all);
		}
	}
}
