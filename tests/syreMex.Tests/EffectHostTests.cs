using System;
using System.Drawing;
using System.IO;
using syreMex.EffectHost;
using Xunit;

namespace syreMex.Tests
{
    // 代わりのホスト (stubs/EffectHost) がエディタの役を果たすこと: キーフレームの補間値がエフェクトに届き、
    // 動かせないプラグインは一覧で報告される
    public class EffectHostTests
    {
        // 0 と 10 のリニアのキーフレームの間、--frame 5 の値 7 がモザイクに届く
        [Fact]
        public void KeyframedValueReachesEffectInterpolatedAtFrame()
        {
            string printed = EffectTests.Run("Mosaic", "grad", "ブロックサイズ@0=2 ブロックサイズ@10=12 --frame 5", out Bitmap o);
            Assert.Contains("ブロックサイズ = 7", printed);
            Assert.Equal(o.GetPixel(0, 0), o.GetPixel(6, 6));
            Assert.NotEqual(o.GetPixel(6, 6), o.GetPixel(7, 7));
        }

        // 004 の WPF のエフェクトは Mono では動かない: list は 4 つとも読み込めないと報告する
        [Fact]
        public void ListReportsWpfEffectsAsNotLoadable()
        {
            var w = new StringWriter();
            Assert.Equal(0, Program.Run(new[] { "list", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eltenix.WpfBmpEffects.dll") }, w));
            string[] lines = w.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            Assert.All(lines, l => Assert.Contains("読み込めません: PresentationCore", l));
        }
    }
}
