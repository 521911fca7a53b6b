/*
 * Two effects that change nothing and exist only to hold values: a SizeF and a three-axis
 * rotation. Both pass image and audio straight through, and neither uses the host or media info.
 * Their single property, edited through the matching control, carries the value. They report
 * MediaType.Image rather than VideoImage.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Windows.Forms;
using syreMex._3DUtils;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// Holds one SizeF value; the image is never altered.
    /// </summary>
    public class Measure : IEffect, IDisposable
    {

        #region IEffect メンバ

        public string PluginName
        {
            get
            {
                return "サイズ(SizeF)";
            }
        }

        public string Category
        {
            get
            {
                return "エクスプレッション制御";
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

        public MediaType CorrespondingType
        {
            get
            {
                return global::syreMex.Plugin.Utils.MediaType.Image;
            }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new SizeFOrPointFEditControl("サイズ",SoPEditType.Size)
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The bounds span the whole float range, so no width or height is clamped.
            return new IEffectProperty[] { 
                new SizeFProperty("サイズ", new SizeF(), float.MaxValue,float.MinValue,float.MaxValue,float.MinValue)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the input bitmap itself, so processing costs nothing.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            return image;
        }

        /// <summary>
        /// Unlike the other effects here, audio is returned as is instead of throwing.
        /// </summary>
        public Byte[] ProcessingAudio(Byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }

    /// <summary>
    /// Holds one X, Y, Z rotation value; like Measure it leaves image and audio untouched.
    /// </summary>
    public class VertexRadian : IEffect, IDisposable
    {

        #region IEffect メンバ

        public string PluginName
        {
            get
            {
                return "3軸回転";
            }
        }

        public string Category
        {
            get
            {
                return "エクスプレッション制御";
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

        public MediaType CorrespondingType
        {
            get
            {
                return global::syreMex.Plugin.Utils.MediaType.Image;
            }
        }

        public void Initialize(IHost host, MediaInfo info)
        {
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new VertexRotationEditControl("3軸回転","X","Y","Z")
            };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // Starts with all six numeric arguments at zero.
            return new IEffectProperty[] { 
                new VertexRotationProperty("3軸回転", 0, 0, 0, 0, 0, 0)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            return image;
        }

        public Byte[] ProcessingAudio(Byte[] audio, IEffectProperty[] property)
        {
            return audio;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion
    }

}
