/*
 * Plugin effect that reads a range, an aperture-shape index and a base value from its named
 * properties. It hands the image to Blur.OutOfFocus, or to BlurMT.OutOfFocus when the host asks
 * for multithreading. When the range is 0 or less, or the base is 1 or less, the input Bitmap is
 * returned untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Threading;
using syreMex._3DUtils;


namespace syreMex.PresetEffects
{
     /// <summary>
     /// ガウシアンぼかしでは再現しにくいピンボケなどを疑似再現します。
     /// n総和Base^n*100の距離内にある自分も含めたn距離にある画素ほど影響度が大きくなるような
     /// 浮動小数計算で対象ピクセルの加重平均を算出し、その値を設定する事でブラー処理を行います。
     /// </summary>
    public class OutOfFocus : System.IDisposable, IEffect
    {
        public string PluginName { get { return "ブラー(ピンぼけ)"; } }
        public string Category { get { return "ブラー"; } }
        public bool PresetProperty { get { return false; } }
        public MediaType CorrespondingType { get { return MediaType.Video | MediaType.Image; } }
        /// <summary>
        /// Host stored by Initialize. ProcessingImage reads its MultiThread flag, so Initialize
        /// must run first.
        /// </summary>
        private IHost ho = null;
        
        //Effectの場合ほとんどの関数が使われないが把握できる自信がないので
        //必須でも最低限必要な処理しかかかれていない。

        #region PropertyEdit関連
        public void Initialize(IHost host, MediaInfo info)
        {
            this.ho = host;
        }
        public IPropertyEditControl[] GetControls()
        {
            IPropertyEditControl[] controls = new IPropertyEditControl[3];
            controls[0] = new Int32EditControl("範囲");
            controls[1] = new SelectableEditControl("絞り形状");
            controls[2] = new DoubleEditControl("基底");
            return controls;
        }


        /// <summary>
        /// These names must match the case labels in ProcessingImage, since values are picked up by
        /// name. The shape list's position becomes the type passed on: 0 for the first entry
        /// through 4 for the last.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            return new IEffectProperty[] { new Int32Property("範囲",5,100,0)
                                         , new SelectableProperty("絞り形状",new string[] { "円形", "三角形", "四角形", "五角形", "六角形" },0)
                                         , new DoubleProperty("基底",1.02,1.1,1)
                                         };
        }
        #endregion

        public KeyFrame[] GetPresetProperty(int index, string propertyName) { throw new NotImplementedException(); }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            // Fallbacks used when a property is missing from the array. A later property with the
            // same name overwrites an earlier one.
            int size = 6;
            int type = 0;
            double Base = 1.02;
            for (int i = 0; i < property.Length; i++) {
                switch (property[i].PropertyName) {
                    case "範囲":
                        size = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "絞り形状":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "基底":
                        Base = ((DoubleProperty)property[i]).TypeSafeValue;
                        break;
                }
            }
            // The blur runs only with a positive range and a base above 1. For example, base 1 or
            // range 0 returns the same Bitmap object unchanged.
            if (size > 0 && Base > 1) {
                if (ho.MultiThread) 
                    return BlurMT.OutOfFocus(image, size, type, Base);
                else
                    return Blur.OutOfFocus(image, size, type, Base);                
            }
            else 
                return image;
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
