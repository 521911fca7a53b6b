/*
 * Applies each preset effect to small generated images, a four-frame clip folder or a wav file,
 * using the same arguments the run command takes. The tests are driven by three tables. Cases uses
 * default settings and, where marked, also compares multithreaded and single-threaded output.
 * Rules uses other settings. Lists holds properties that cannot be written as strings, which are
 * applied through EffectItem directly. Input files are created on first use in one temporary
 * directory shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using syreMex.EffectHost;
using syreMex.Plugin.Interface;
using syreMex.PresetEffects;
using Xunit;

namespace syreMex.Tests
{
    // 008 と 003 の各エフェクトを、代わりのホストの run と同じ手順で小さな画像・クリップ・wav に適用し、
    // エフェクトの目的を確かめる
    public class EffectTests
    {
        /// <summary>
        /// The directory is created once when the class is first used, and the GUID gives it a
        /// fresh name on each test run.
        /// </summary>
        static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "effects" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The preset effects DLL must be copied beside the test assembly.
        /// </summary>
        static readonly string Dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "syreMexPresetEffects.dll");

        // テスト用の 16x16 の画像 (paper だけ 48x24)
        static readonly Dictionary<string, Func<int, int, Color>> Images = new Dictionary<string, Func<int, int, Color>>
        {
            ["edge"] = (x, y) => x < 8 ? Color.Black : Color.White,
            ["speck"] = (x, y) => x < 8 ? (x == 3 && y == 8 ? Color.FromArgb(20, 20, 20) : Color.Black) : Color.White,
            ["grad"] = (x, y) => Color.FromArgb(x * 16, y * 16, 128),
            ["grey"] = (x, y) => Color.FromArgb(128, 128, 128),
            ["tones"] = (x, y) => x < 5 ? Color.Black : x < 11 ? Color.FromArgb(128, 128, 128) : Color.White,
            ["blob"] = (x, y) => x >= 5 && x <= 10 && y >= 5 && y <= 10 ? Color.Red : Color.Transparent,
            ["dot"] = (x, y) => x == 8 && y == 8 ? Color.White : Color.Black,
            ["rg"] = (x, y) => x < 8 ? Color.Red : Color.Lime,
            ["dull"] = (x, y) => x < 8 ? Color.Black : Color.FromArgb(100, 50, 0),
            ["blue"] = (x, y) => Color.Blue,
            ["paper"] = (x, y) => Color.White,
        };
        // クリップ (フォルダ) のフレーム 0..3 の色
        static readonly Color[] Clip = { Color.Red, Color.Lime, Color.Blue, Color.White };

        internal static Bitmap Make(string key)
        {
            // The paper image is 48x24 so centred text has room around it. Every other image is
            // 16x16.
            var b = new Bitmap(key == "paper" ? 48 : 16, key == "paper" ? 24 : 16);
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    b.SetPixel(x, y, Images[key](x, y));
            return b;
        }

        // 入力のファイル (clip はフレームのフォルダ) を作ってそのパスを返す
        internal static string Input(string key)
        {
            // The clip is a folder of frames, so its path has no extension.
            string path = Path.Combine(Dir, key + (key == "clip" ? "" : ".png"));
            // The lock is needed because Run is also called from EffectHostTests, which xUnit may
            // run in parallel with this class. Checking for the file inside the lock means the
            // first caller creates it and later callers reuse it.
            lock (Dir)
            {
                if (key == "clip" && !Directory.Exists(path))
                    for (int f = 0; f < Clip.Length; f++)
                        using (var b = new Bitmap(16, 16))
                        using (var g = Graphics.FromImage(b))
                        {
                            g.Clear(Clip[f]);
                            // CreateDirectory returns the existing folder on later frames, so
                            // frames 0.png to 3.png end up side by side.
                            b.Save(Path.Combine(Directory.CreateDirectory(path).FullName, f + ".png"));
                        }
                else if (key != "clip" && !File.Exists(path))
                    using (var b = Make(key))
                        b.Save(path);
            }
            return path;
        }

        // run と同じく Program.Run で適用し、表示されたプロパティを返す。%key は入力のパスになる
        internal static string Run(string fx, string input, string args, out Bitmap output, string dll = null)
        {
            string path = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".png");
            var w = new StringWriter();
            // Settings are split on spaces, so a value cannot contain one. A token such as %grey
            // becomes the path of grey.png, for example after --track.
            var a = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s[0] == '%' ? Input(s.Substring(1)) : s);
            // The arguments are run, the DLL, the effect class name, the input and the output
            // path, followed by the settings. Exit code 0 is required.
            Assert.Equal(0, Program.Run(new[] { "run", dll ?? Dll, fx, Input(input), path }.Concat(a).ToArray(), w));
            // Loading through a MemoryStream leaves the output file unlocked, because a Bitmap
            // opened from a file keeps that file locked.
            output = new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
            return w.ToString();
        }

        /// <summary>
        /// Pixels are taken row by row: index i maps to (i % Width, i / Width), so on a 16-wide
        /// image index 17 is (1,1).
        /// </summary>
        static int[] Argb(Bitmap b) => Enumerable.Range(0, b.Width * b.Height).Select(i => b.GetPixel(i % b.Width, i / b.Width).ToArgb()).ToArray();
        static Color At(Bitmap b, int x, int y) => b.GetPixel(x, y);
        /// <summary>
        /// Counts the pixels whose HSL brightness is below one half.
        /// </summary>
        static int Dark(Bitmap b) => Argb(b).Count(v => Color.FromArgb(v).GetBrightness() < 0.5f);

        class Case
        {
            public string Input, Args;
            public Action<Bitmap, Bitmap> Check;
            /// <summary>
            /// Marks the cases whose output is also compared with a --single-thread run.
            /// </summary>
            public bool MT;
        }

        static Case K(string input, string args, Action<Bitmap, Bitmap> check, bool mt = false) =>
            new Case { Input = input, Args = args, Check = check, MT = mt };

        // エフェクトのクラス名 → 入力、設定、目的の確認 (入力, 出力)、MultiThread の両方の経路を持つか
        static readonly Dictionary<string, Case> Cases = new Dictionary<string, Case>
        {
            // 色を 2^階調 段階に減らし、近傍で最も多い色で塗る
            ["Artistic"] = K("grad", "階調=1", (i, o) => Assert.All(Argb(o).SelectMany(BitConverter.GetBytes), c => Assert.True(c == 64 || c == 192)), true),
            // 弱い差 (点) はならし、強い差 (縁) は残す
            ["BilateralBlur"] = K("speck", "範囲=2 輪郭=20", (i, o) => { Assert.InRange(At(o, 3, 8).R, 1, 19); Assert.Equal(0, At(o, 7, 8).R); Assert.Equal(255, At(o, 8, 8).R); }, true),
            // 選んだトラックのフレームと加算する
            ["Blend"] = K("edge", "--track %grey ブレンド=1 ブレンドモード=1", (i, o) => { Assert.Equal(128, At(o, 0, 0).R); Assert.Equal(255, At(o, 15, 0).R); }, true),
            // 赤だけをぼかす
            ["ChannelBlur"] = K("edge", "赤=3", (i, o) => { var c = At(o, 7, 8); Assert.True(c.R > 0); Assert.Equal(0, c.G); Assert.Equal(0, c.B); }, true),
            // 輝度を色の輪に写す: 黒は位相 0 の赤、灰色 128 は位相 180 付近の青緑
            ["ColorRemap"] = K("tones", "", (i, o) => { Assert.Equal(Color.Red.ToArgb(), At(o, 0, 0).ToArgb()); var c = At(o, 7, 0); Assert.True(c.R == 0 && c.G > 150 && c.B > 150, c.ToString()); }, true),
            // 明るい点からビームの向き (角度 0 で斜めの 2 本) に光の筋を伸ばす
            ["Cross"] = K("dot", "長さ=5", (i, o) => { Assert.True(At(o, 10, 10).R > 0); Assert.True(At(o, 6, 10).R > 0); Assert.Equal(0, At(o, 10, 8).R); }, true),
            // 自分のトラックの前のフレームを縮めて消失点に描く
            ["DemonMirror"] = K("clip", "--frame 3", (i, o) => { Assert.Equal(Color.Blue.ToArgb(), At(o, 8, 8).ToArgb()); Assert.Equal(Color.White.ToArgb(), At(o, 0, 0).ToArgb()); }),
            // 画素を入れ替えて散らす: 色の集まりは変わらない
            ["Diffusion"] = K("grad", "範囲=3", (i, o) => { Assert.NotEqual(Argb(i), Argb(o)); Assert.Equal(Argb(i).OrderBy(v => v), Argb(o).OrderBy(v => v)); }),
            // 稲妻を描く
            ["Discharge"] = K("dot", "中心点=8,8 長さ=10", (i, o) => Assert.True(Argb(o).Count(v => (v & 0xFFFFFF) != 0) > 5)),
            // 文字を描く: 既定は中央揃え
            ["DrawText"] = K("paper", "テキスト=WW", (i, o) => { Assert.True(Dark(o) > 5); Assert.Equal(Dark(o), Dark(o.Clone(new Rectangle(10, 4, 28, 16), o.PixelFormat))); }),
            // 自分のトラックの前のフレームを重ねる (フレーム 2 は青、1 は緑)
            ["Echo"] = K("clip", "--frame 2 重ね順=0", (i, o) => { var c = At(o, 8, 8); Assert.True(c.G > 50 && c.B > 100, c.ToString()); }),
            // 8 点の多角形の外を透明にする
            ["EightPointGarbageMat"] = K("grad", "右上=8,0 右中央=8,8 右下=8,16", (i, o) => { Assert.Equal(0, At(o, 12, 8).A); Assert.Equal(255, At(o, 3, 8).A); }, true),
            // 文字を位置 (左上) から描く
            ["ExDrawText"] = K("paper", "テキスト=WW 位置=2,2", (i, o) => { Assert.True(Dark(o) > 5); Assert.True(Dark(o.Clone(new Rectangle(0, 0, 8, 16), o.PixelFormat)) > 0); }),
            // 灰色のノイズを描く
            ["FractalNoise"] = K("edge", "", (i, o) => { Assert.All(Argb(o).Select(Color.FromArgb), c => Assert.True(c.R == c.G && c.G == c.B)); Assert.True(Argb(o).Distinct().Count() > 10); }),
            // 四隅を動かして変形する: 右半分へ何も写らない
            ["FreeTransform"] = K("grad", "右上=8,0 右下=8,16", (i, o) => { Assert.Equal(0, At(o, 12, 8).A); Assert.Equal(255, At(o, 3, 8).A); }, true),
            // 縁をぼかす
            ["GaussianBlur"] = K("edge", "範囲=2", (i, o) => { Assert.InRange(At(o, 7, 8).R, 1, 254); Assert.InRange(At(o, 8, 8).R, 1, 254); }, true),
            // ぼかした像をスクリーンで重ね、明るい所の周りを光らせる
            ["Glow"] = K("edge", "範囲=2", (i, o) => { Assert.True(At(o, 7, 8).R > 0); Assert.Equal(0, At(o, 0, 8).R); }, true),
            // 灰色の粒を重ねる
            ["Grain"] = K("blue", "量=2000", (i, o) => { Assert.All(Argb(o).Select(Color.FromArgb), c => Assert.Equal(c.R, c.G)); Assert.True(Argb(o).Distinct().Count() > 10); }),
            // 不透明部分の周りに色の縁を付ける
            ["Inflate"] = K("blob", "サイズ=2", (i, o) => { Assert.Equal(Color.White.ToArgb(), At(o, 4, 7).ToArgb()); Assert.Equal(Color.Red.ToArgb(), At(o, 7, 7).ToArgb()); Assert.Equal(0, At(o, 0, 0).A); }, true),
            // 角度 90 で左から半分を消す
            ["LinearWipe"] = K("grad", "変換終了=50", (i, o) => { Assert.Equal(0, At(o, 0, 8).A); Assert.Equal(255, At(o, 15, 8).A); }, true),
            // 縁をぼかす (半径 1 を 3 回)
            ["LoopBlur"] = K("edge", "強さ=3", (i, o) => Assert.InRange(At(o, 7, 8).R, 1, 254), true),
            // 明るさの範囲の画素を透明にする
            ["LuminousKey"] = K("edge", "明るさ=0 閾値=20", (i, o) => { Assert.Equal(0, At(o, 0, 0).A); Assert.Equal(255, At(o, 15, 0).A); }),
            // 不透明部分をサイズだけ広げる: 6x6 が 8x8 に
            ["MatChorke"] = K("blob", "サイズ=1 反転処理=false", (i, o) => Assert.Equal(64, Argb(o).Count(v => v >> 24 != 0)), true),
            // ブロックごとに同じ色
            ["Mosaic"] = K("grad", "ブロックサイズ=4", (i, o) => { Assert.Equal(At(o, 4, 4), At(o, 7, 7)); Assert.NotEqual(At(o, 7, 7), At(o, 8, 8)); }, true),
            // 黒→シャドウ、中間→ミッドトーン (SaddleBrown)、白→ハイライト
            ["MultiTone"] = K("tones", "", (i, o) => { Assert.Equal(Color.Black.ToArgb(), At(o, 0, 0).ToArgb()); var c = At(o, 7, 0); Assert.True(c.R > c.G && c.G > c.B, c.ToString()); Assert.Equal(Color.White.ToArgb(), At(o, 15, 0).ToArgb()); }, true),
            // 縁をぼかす (箱型)
            ["NormalBlur"] = K("edge", "範囲=2", (i, o) => { Assert.InRange(At(o, 7, 8).R, 1, 254); Assert.InRange(At(o, 8, 8).R, 1, 254); }, true),
            // 点を円形に広げる
            ["OutOfFocus"] = K("dot", "範囲=3", (i, o) => { Assert.True(At(o, 10, 8).R > 0); Assert.True(At(o, 8, 10).R > 0); }, true),
            // 各バイトを 2^(閾値+1) 刻みの段の上端にする
            ["Posterization"] = K("grad", "閾値=4", (i, o) => Assert.All(Argb(o).SelectMany(BitConverter.GetBytes), c => Assert.Equal(31, c % 32))),
            // 中心から放射状にぼかす: 隅が変わる
            ["RadialBlur"] = K("grad", "", (i, o) => Assert.NotEqual(At(i, 0, 0), At(o, 0, 0)), true),
            // 真上から時計回りに半分を消す
            ["RadialWipe"] = K("grad", "変換終了=50", (i, o) => { Assert.Equal(0, At(o, 15, 8).A); Assert.Equal(255, At(o, 0, 8).A); }, true),
            // セピア色に染める
            ["Sepia"] = K("grey", "", (i, o) => { var c = At(o, 8, 8); Assert.True(c.R > c.G && c.G > c.B, c.ToString()); }),
            // 花火の粒 (赤) を描く
            ["SimpleRandomExplosion"] = K("blue", "発射頻度=2000", (i, o) => Assert.Contains(Argb(o), v => Color.FromArgb(v).R > 128)),
            // 自分のトラックの別のフレームを使う: 速さ 0.5 のフレーム 1 は位置 0.5 でフレーム 0 (赤) と 1 (緑) の間
            ["TimeWarp"] = K("clip", "--frame 1 スピード=0.5", (i, o) => { var c = At(o, 8, 8); Assert.True(c.R > 64 && c.G > 64, c.ToString()); }, true),
            // 中心の周りを渦状にずらす
            ["Twist"] = K("grad", "回転角=90", (i, o) => { Assert.Equal(At(i, 8, 8), At(o, 8, 8)); Assert.NotEqual(Argb(i), Argb(o)); }, true),
            // 黒を透明にし、色を最大 255 に引き延ばす
            ["UnMultiple"] = K("dull", "", (i, o) => { Assert.Equal(0, At(o, 0, 0).A); var c = At(o, 15, 0); Assert.Equal(255, c.R); Assert.InRange(c.A, 99, 101); }, true),
            // 色ベクトルが近い画素を透明にする
            ["VectorKey"] = K("rg", "色=Red 類似度=99 許容長さ=10", (i, o) => { Assert.Equal(0, At(o, 0, 0).A); Assert.Equal(255, At(o, 15, 0).A); }, true),
            // 色 (既定は黒) を透明にする
            ["ColorKey"] = K("edge", "", (i, o) => { Assert.Equal(0, At(o, 0, 0).A); Assert.Equal(255, At(o, 15, 0).A); }),
        };

        // 既定とは別の設定での規則: エフェクトのクラス名 → 入力、設定、確認
        static readonly Dictionary<string, Case> Rules = new Dictionary<string, Case>
        {
            // 比較(明) を半分だけ混ぜても白い画素は暗くならない
            ["Blend"] = K("edge", "--track %grey ブレンド=1 ブレンドモード=16 ブレンド率=50", (i, o) => Assert.True(At(o, 15, 0).R > 128, At(o, 15, 0).ToString())),
            // 入力がゼロなら初期位相 (0) の色、カラー1 の赤で塗る
            ["ColorRemap"] = K("tones", "入力=8", (i, o) => Assert.Equal(Color.Red.ToArgb(), At(o, 8, 8).ToArgb())),
            // 不透明度は段にしない: 透明な画素は透明なまま
            ["Posterization"] = K("blob", "閾値=4", (i, o) => Assert.Equal(0, At(o, 0, 0).A)),
        };

        /// <summary>
        /// MemberData needs one object array per row, so each key becomes a single-argument row.
        /// </summary>
        public static IEnumerable<object[]> RuleNames => Rules.Keys.Select(k => new object[] { k });

        [Theory, MemberData(nameof(RuleNames))]
        public void EffectKeepsItsRule(string fx)
        {
            Case c = Rules[fx];
            Run(fx, c.Input, c.Args, out Bitmap o);
            // The check compares against a freshly generated copy of the input.
            c.Check(Make(c.Input), o);
        }

        public static IEnumerable<object[]> Names => Cases.Keys.Select(k => new object[] { k });
        public static IEnumerable<object[]> MultiThreadNames => Cases.Where(c => c.Value.MT).Select(c => new object[] { c.Key });

        [Theory, MemberData(nameof(Names))]
        public void EffectDoesWhatItIsFor(string fx)
        {
            Case c = Cases[fx];
            Run(fx, c.Input, c.Args, out Bitmap o);
            // A clip has no single input image, so its checks get null and read only the output.
            c.Check(c.Input == "clip" ? null : Make(c.Input), o);
        }

        [Theory, MemberData(nameof(MultiThreadNames))]
        public void MultiThreadOnAndOffGiveTheSameImage(string fx)
        {
            Case c = Cases[fx];
            Run(fx, c.Input, c.Args, out Bitmap mt);
            // The same settings with --single-thread added must give the same pixels, in the same
            // order.
            Run(fx, c.Input, c.Args + " --single-thread", out Bitmap st);
            Assert.Equal(Argb(mt), Argb(st));
        }

        // エクスプレッション制御のエフェクトは画像をそのまま通し、設定した値を受け取る
        [Theory]
        [InlineData("BooleanCheck", "チェックボックス=true", "チェックボックス = True")]
        [InlineData("ColorPanel", "色=Red", "R=255, G=0, B=0")]
        [InlineData("Position", "ポジション=3,4", "ポジション = {X=3, Y=4}")]
        [InlineData("Radian", "角度=45", "角度 = 45")]
        [InlineData("Slider", "スライダ=2.5", "スライダ = 2.5")]
        [InlineData("TextString", "テキスト=abc", "テキスト = abc")]
        [InlineData("TrackSelector", "--track %grey トラック選択=1", "トラック選択 = 1")]
        [InlineData("Measure", "サイズ=3,4", "サイズ = {Width=3, Height=4}")]
        [InlineData("VertexRadian", "3軸回転=10,20,30", "XAngle=10, YAngle=20, ZAngle=30")]
        public void ExpressionControlPassesImageAndDeliversValue(string fx, string args, string received)
        {
            // The effect's received value must appear in the printed text, and the output must
            // equal the generated input pixel for pixel.
            Assert.Contains(received, Run(fx, "grad", args, out Bitmap o));
            Assert.Equal(Argb(Make("grad")), Argb(o));
        }

        // 100 を超えると大きくし、short の範囲に収める
        [Theory]
        [InlineData(50, new short[] { 500, -1000, 2, 10000 })]
        [InlineData(200, new short[] { 2000, -4000, 6, short.MaxValue })]
        public void AudioVolumeScalesSamples(int volume, short[] expected)
        {
            short[] samples = { 1000, -2000, 3, 20000 };
            string input = Path.Combine(Dir, "in.wav"), output = Path.Combine(Dir, "out.wav");
            using (var w = new BinaryWriter(File.Create(input)))
            {
                // RIFF size 36 + 8 counts the header after the first chunk header plus 8 data
                // bytes. The fmt chunk describes 16 bytes of PCM with format 1, mono, 44100 Hz, a
                // byte rate of 88200 (44100 times 2 bytes), a block align of 2 and 16 bits per
                // sample.
                w.Write("RIFF".ToCharArray()); w.Write(36 + 8); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16);
                // The 8 data bytes hold the 4 samples of 2 bytes each.
                w.Write("data".ToCharArray()); w.Write(8);
                foreach (short s in samples) w.Write(s);
            }
            Assert.Equal(0, Program.Run(new[] { "run", Dll, "AudioVolume", input, output, "ボリューム=" + volume }, new StringWriter()));
            byte[] data = Program.ReadWave(output, out _);
            // At 50, each sample is halved, and 3 becomes 2 after 1.5 is rounded. At 200, each
            // sample is doubled, and 40000 is clamped to 32767.
            Assert.Equal(expected, Enumerable.Range(0, 4).Select(k => BitConverter.ToInt16(data, k * 2)));
        }

        // 003 の SampleEffect: WGL の代役を通して OpenGL で多角形を描き、4 つの頂点の色が四隅に出る
        [Fact]
        public void SampleEffectRendersItsVertexColoursThroughOpenGL()
        {
            // This test loads a different DLL. Each corner pixel is matched to its nearest named
            // colour by the sum of channel differences, and sorting must return the named list, so
            // each of the four colours appears at exactly one corner.
            Run("SampleEffect", "grad", "", out Bitmap o, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtendableEditControlTest.dll"));
            Color[] named = { Color.Blue, Color.Red, Color.Green, Color.White };
            var corners = new[] { At(o, 1, 1), At(o, 14, 1), At(o, 1, 14), At(o, 14, 14) }
                .Select(c => named.OrderBy(n => Math.Abs(n.R - c.R) + Math.Abs(n.G - c.G) + Math.Abs(n.B - c.B)).First());
            Assert.Equal(named, corners.OrderBy(c => Array.IndexOf(named, c)));
            // The outermost pixel lies outside the drawn polygon and stays transparent.
            Assert.Equal(0, At(o, 0, 0).A);
        }

        // 値を文字列で書けないリスト・行列のプロパティは、run と同じ手順の途中で既定値を置き換える
        static Bitmap Apply(string fx, string input, bool mt, int index, IEffectProperty def)
        {
            var host = new Host { MultiThread = mt };
            var track = new Track(Make(input));
            host.ProjectSize = track.Info.Size;
            host.Tracks.Add(track);
            // The effect is created by class name from the assembly that holds Sepia.
            var effect = (IEffect)Activator.CreateInstance(typeof(Sepia).Assembly.GetType("syreMex.PresetEffects." + fx));
            using (var item = new EffectItem(effect, host, track.Info, new string[0], 0))
            {
                // The default is replaced before GetProperties(0), and there are no keyframes, so
                // frame 0 reads the new value.
                item.Controls[index].SetDefaultProperty(def);
                return item.Apply(track.GetFrame(0), item.GetProperties(0));
            }
        }

        // 有効な点 1 つ (input→output) と無効な点 3 つのカーブ
        static IEffectProperty Curve(string name, float input, float output) => new PropertyListProperty<ColorCurveProperty>(name,
            new[] { new ColorCurveProperty("ポイント1", input, output, true) }.Concat(Enumerable.Range(2, 3).Select(k => new ColorCurveProperty("ポイント" + k, k * 51, k * 51, false))));

        // エフェクトのクラス名 → 入力、置き換えるコントロールの番号と既定値、目的の確認
        static readonly Dictionary<string, (string Input, int Index, Func<IEffectProperty> Def, Action<Bitmap> Check)> Lists =
            new Dictionary<string, (string, int, Func<IEffectProperty>, Action<Bitmap>)>
        {
            // 3x3 の平均: 縁の両側が 1/3 と 2/3 になる
            ["ConvolutionMatrix"] = ("edge", 0, () => new ConvolutionMatrixProperty("行列",
                new Matrix5D(Enumerable.Range(0, 5).Select(k => Enumerable.Range(0, 5).Select(j => k % 4 != 0 && j % 4 != 0 ? 1.0 : 0).ToArray()).ToArray()), 9, 0, false, false),
                o => { Assert.Equal(85, At(o, 7, 8).R); Assert.Equal(170, At(o, 8, 8).R); }),
            // RGB のトーンカーブ (64→192) で灰色 128 が明るくなる
            ["RGBACurve"] = ("grey", 0, () => Curve("RGB", 64, 192), o => Assert.True(At(o, 8, 8).R > 200)),
            // 明度のカーブ (128→200) で灰色が明るくなり、灰色のまま
            ["HLSCurve"] = ("grey", 1, () => Curve("明度", 128, 200), o => { var c = At(o, 8, 8); Assert.True(c.R > 180 && c.R == c.G && c.G == c.B, c.ToString()); }),
        };

        /// <summary>
        /// Each key of Lists becomes a one-argument row for MemberData.
        /// </summary>
        public static IEnumerable<object[]> ListNames => Lists.Keys.Select(k => new object[] { k });

        [Theory, MemberData(nameof(ListNames))]
        public void ListAndMatrixEffectsDoWhatTheyAreFor(string fx)
        {
            var c = Lists[fx];
            // Def is called once for each run, so the two runs do not share a property object.
            Bitmap mt = Apply(fx, c.Input, true, c.Index, c.Def()), st = Apply(fx, c.Input, false, c.Index, c.Def());
            c.Check(mt);
            Assert.Equal(Argb(mt), Argb(st));
        }
    }
}
