/*
 * Runs Mosaic through EffectTests.Run with two keyframes, then checks the printed interpolated
 * value and the resulting block size.
 */
using System.Drawing;
using Xunit;

namespace syreMex.Tests
{
    // 代わりのホスト (stubs/EffectHost) がエディタの役を果たすこと: キーフレームの補間値がエフェクトに届く
    public class EffectHostTests
    {
        // 0 と 10 のリニアのキーフレームの間、--frame 5 の値 7 がモザイクに届く
        [Fact]
        public void KeyframedValueReachesEffectInterpolatedAtFrame()
        {
            string printed = EffectTests.Run("Mosaic", "grad", "ブロックサイズ@0=2 ブロックサイズ@10=12 --frame 5", out Bitmap o);
            Assert.Contains("ブロックサイズ = 7", printed);
            // With blocks of 7 pixels, (0,0) and (6,6) fall in the first block and (7,7) starts
            // the next.
            Assert.Equal(o.GetPixel(0, 0), o.GetPixel(6, 6));
            Assert.NotEqual(o.GetPixel(6, 6), o.GetPixel(7, 7));
        }
    }
}
