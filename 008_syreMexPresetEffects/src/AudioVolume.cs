/*
 * Scales 16-bit audio samples by a volume percentage taken from a single integer property, where
 * 100 leaves the sound unchanged. The host reads the effect's name, category and media type from
 * the properties, builds the editor from GetControls, seeds values from GetDefaultProperty and
 * passes them back into ProcessingAudio.
 */
using System;
using syreMex.History;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects {
	public class AudioVolume : syreMex.Plugin.Interface.IEffect {
		#region 実装
		public string PluginName {
			get {
				return "ボリューム";
			}
		}

		public string Category {
			get {
				return "オーディオ";
			}
		}

		public bool PresetProperty {
			get {
				return false;
			}
		}

		public MediaType CorrespondingType {
			get {
				return MediaType.Audio;
			}
		}

		public void Initialize(IHost host, MediaInfo info) {}

		public IPropertyEditControl[] GetControls() {
			return new IPropertyEditControl[]{
				new syreMex.Plugin.Controls.Int32EditControl("ボリューム")
			};
		}

		public IEffectProperty[] GetDefaultProperty() {
			return new IEffectProperty[]{
				new Int32Property("ボリューム", 100, 200, 0)
			};
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
			double vol = ((Int32Property)property[0]).TypeSafeValue;
			
			// At exactly 100 the input array itself is returned untouched, with no copying or
			// rounding.
			if (vol == 100) return audio;
			// Zero or below returns a fresh zero-filled array of the same length, which is
			// silence, and leaves the input as it was.
			if (vol <= 0) return new byte[audio.Length];
			
			// The raw bytes are reinterpreted as 16-bit samples, two bytes per sample, by copying
			// them into a short array.
			short[] buf = new short[audio.Length / 2];
			Buffer.BlockCopy(audio, 0, buf, 0, audio.Length);
			// vol is a double, so vol / 100 is not integer division. At 150 a sample of 30000
			// becomes 45000 and is clamped to 32767; a sample of -3 becomes -4.5, which rounds to
			// even as -4.
			for (int i = 0; i < buf.Length; i++)
				buf[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(buf[i] * (vol / 100), 0, MidpointRounding.ToEven)));
			// The scaled samples are written back over the caller's array, so the input buffer is
			// modified in place and returned.
			Buffer.BlockCopy(buf, 0, audio, 0, audio.Length);
			
			return audio;
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) {
			throw new NotSupportedException();
		}

		public System.Drawing.Bitmap ProcessingImage(System.Drawing.Bitmap image, IEffectProperty[] property) {
			throw new NotSupportedException();
		}

		public void Dispose() {}
		#endregion
	}
}
