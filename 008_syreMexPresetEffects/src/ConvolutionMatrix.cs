/*
 * Exposes a 5×5 convolution as a video effect: one matrix editor, one ConvolutionMatrixProperty
 * default under the same name, and ProcessingImage, which hands the matrix, divisor, offset and
 * alpha flag to a convolution routine. Initialize must run before ProcessingImage, because the
 * host stored there decides between the multi-threaded ConvolutionMT path and the single-threaded
 * Convolution path.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class ConvolutionMatrix:IEffect
    {
        private IHost ho;

        public string PluginName
        {
            get { return "コンボリューション行列"; }
        }

        public string Category
        {
            get { return "スタイライズ"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public syreMex.Plugin.Utils.MediaType CorrespondingType
        {
            get { return MediaType.Video; }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
            ho = host;
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] {
                new MatrixEditControl("行列")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] {
                new ConvolutionMatrixProperty("行列")
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Only the first property is read, and it must be a ConvolutionMatrixProperty; the
            // array from GetDefaultProperty has exactly that one entry.
            ConvolutionMatrixProperty p = (ConvolutionMatrixProperty)property[0];

            // The host's MultiThread setting is read on every call, so a change takes effect from
            // the next processed frame.
            if (ho.MultiThread)
            {
                return ConvolutionMT.ConvolutionImage(image, p.Matrix, p.Divide, p.Offset, p.Alpha);
            }
            else
            {
                return Convolution.ConvolutionImage(image, p.Matrix, p.Divide, p.Offset, p.Alpha);
            }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            
        }

        #endregion
    }
}
