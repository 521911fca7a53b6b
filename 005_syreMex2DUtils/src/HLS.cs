/*
 * Converts colors between 8-bit RGB and a hue, lightness and saturation triple held as floats. The
 * byte constructor scales each channel to 0–1. It takes lightness from the midpoint of the largest
 * and smallest channel, saturation from their spread, and hue in degrees from which channel is
 * largest. ToRgb reverses this: it rebuilds the highest and lowest channel levels and samples a
 * piecewise hue ramp at three offsets. Both directions share private helpers for picking extremes,
 * wrapping angles and rounding to bytes.
 */
using System.Drawing;
using syreMex._2DUtils;
using syreMex.Plugin;

namespace syreMex._2DUtils {
    /// <summary>
    /// 色相(Hue)・輝度(Luminance)・彩度(Saturation)を表現するクラスです。
    /// </summary>
    public class HLS {
        /// <summary>
        /// For gray input the channels are equal, so h and s keep their default 0, which ToRgb
        /// reads as monochrome.
        /// </summary>
        private float h, l, s;

        /// <summary>
        /// Color型の値からHLS型のインスタンスを生成します。
        /// </summary>
        /// <param name="c">色情報が格納されたColor型の値</param>
        /// <returns>生成されたインスタンス</returns>
        public HLS(Color c)
            : this(c.R, c.G, c.B) {
        }

        /// <summary>
        /// RGB色空間の要素からHLS型のインスタンスを生成します。
        /// </summary>
        /// <param name="r">色情報が格納されたRGB色空間の要素</param>
        /// <param name="g">
        /// <param name="b">
        /// <returns>生成されたインスタンス</returns>
        public HLS(byte r, byte g, byte b) {
            float red = (float)r / 255;
            float green = (float)g / 255;
            float blue = (float)b / 255;

            float max = this.Max(red, green, blue);
            float min = this.Min(red, green, blue);

            // Example: r=255, g=0, b=0 gives max 1 and min 0, so l is 0.5.
            this.l = (max + min) / 2;

            if (max != min) {
                float diff = max - min;

                // The spread is divided by the distance to the nearer end of the lightness range;
                // for pure red, l is 0.5, so s = 1/(1+0) = 1.
                if (this.l > 0.5f) {
                    this.s = diff / (2.0f - max - min);
                } else {
                    this.s = diff / (max + min);
                }
                // The largest channel picks a 120-degree sector, and the other two set the offset
                // within it. For r=255, g=128, b=0 the hue is about 30; a negative result such as
                // -30 wraps to 330. On a tie, red wins over green, so yellow gives 60.
                if (red == max) {
                    this.h = this.Rotate(((max - blue) - (max - green)) / diff * 60);
                } else if (green == max) {
                    this.h = this.Rotate((2 + ((max - red) - (max - blue)) / diff) * 60);
                } else {
                    this.h = this.Rotate((4 + ((max - green) - (max - red)) / diff) * 60);
                }
            }
        }

        /// <summary>
        /// 色相です。
        /// </summary>
        public float H {
            get { return this.h; }
            set { this.h = value; }
        }

        /// <summary>
        /// 輝度です。
        /// </summary>
        public float L {
            get { return this.l; }
            set { this.l = value; }
        }

        /// <summary>
        /// 彩度です。
        /// </summary>
        public float S {
            get { return this.s; }
            set { this.s = value; }
        }

        /// <summary>
        /// HLSからRGBに値を変換したColor型の値を得ます。
        /// </summary>
        /// <returns>RGB値を格納したColor型</returns>
        public Color ToRgb() {
            // max is the highest channel level and min mirrors it around l; for l=0.5 and s=1 both
            // branches give max 1 and min 0.
            float max = 0.0f;
            if (this.l > 0.5f) {
                max = this.l * (1.0f - this.s) + this.s;
            } else {
                max = this.l * (1.0f + this.s);
            }
            float min = 2.0f * this.l - max;

            // 彩度が0だったらモノトーン確定
            if (this.s == 0.0f) {
                int mono = this.RoundToEven(this.l * 255);
                return Color.FromArgb(mono, mono, mono);
            }

            // Red samples h+120, green h and blue h-120. For h=0 these are 120, 0 and 240, which
            // gives 255, 0 and 0.
            return Color.FromArgb(
                this.ToRGBElement(max, min, this.Rotate(this.h + 120)),
                this.ToRGBElement(max, min, this.h),
                this.ToRGBElement(max, min, this.Rotate(this.h - 120)));
        }

        /// <summary>
        /// 最大値を求めます。
        /// </summary>
        /// <param name="a">浮動小数点数</param>
        /// <param name="b">浮動小数点数</param>
        /// <param name="c">浮動小数点数</param>
        /// <returns>最大値</returns>
        private float Max(float a, float b, float c) {
            if (a > b) {
                if (a > c) {
                    return a;
                } else {
                    return c;
                }
            } else {
                if (b > c) {
                    return b;
                } else {
                    return c;
                }
            }
        }

        /// <summary>
        /// 最小値を求めます。
        /// </summary>
        /// <param name="a">浮動小数点数</param>
        /// <param name="b">浮動小数点数</param>
        /// <param name="c">浮動小数点数</param>
        /// <returns>最小値</returns>
        private float Min(float a, float b, float c) {
            if (a < b) {
                if (a < c) {
                    return a;
                } else {
                    return c;
                }
            } else {
                if (b < c) {
                    return b;
                } else {
                    return c;
                }
            }
        }

        /// <summary>
        /// RGB色空間の要素を求めます。
        /// </summary>
        /// <param name="max">最大値</param>
        /// <param name="min">最小値</param>
        /// <param name="th">色相</param>
        /// <returns>RGB値の色空間の要素</returns>
        private int ToRGBElement(float max, float min, float th) {
            // The ramp rises over 0–60, holds at max over 60–180, falls over 180–240 and stays at
            // min from 240. Example: th=30, max 1, min 0 gives 127.5, which rounds to 128.
            if (th < 60) {
                return this.RoundToEven((min + (max - min) * th / 60) * 255);
            } else if (th < 180) {
                return this.RoundToEven(max * 255);
            } else if (th < 240) {
                return this.RoundToEven((min + (max - min) * (240 - th) / 60) * 255);
            } else {
                return this.RoundToEven(min * 255);
            }
        }

        /// <summary>
        /// float型の値をRGB値の間にある範囲の最も近いint型の値に直します。
        /// 0.5ちょうどだった場合は偶数の値に直します。
        /// </summary>
        /// <param name="value">RGB色空間の要素</param>
        /// <returns>元の値に一番近い値</returns>
        private int RoundToEven(float value) {
            // 0～255の外側の値を指示していたら強制的に0～255の値に直す
            if (value >= 255) {
                return 255;
            } else if (value <= 0) {
                return 0;
            }

            // 偶数への丸めを行う
            int roundValue = (int)value;
            // A fraction of exactly 0.5 goes to the even neighbour: 127.5 becomes 128 and 126.5
            // becomes 126.
            if (value - roundValue > 0.5 || (value - roundValue == 0.5 && roundValue % 2 == 1)) {
                return roundValue + 1;
            }
            return roundValue;
        }

        /// <summary>
        /// 角度を0～360度の角度に収めた値を得ます。
        /// </summary>
        /// <param name="value">角度</param>
        /// <returns>角度の値</returns>
        private float Rotate(float value) {
            // Only one wrap is applied, so inputs between -360 and 720 land in 0–360; exactly 360
            // is kept, and ToRGBElement treats it like 0.
            if (value > 360) {
                return value - 360;
            } else if (value < 0) {
                return value + 360;
            }
            return value;
        }
    }
}
