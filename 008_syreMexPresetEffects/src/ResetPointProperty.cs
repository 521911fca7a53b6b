/*
 * Holds a named boolean that SimpleRandomExplosion reads as its reset flag.
 */
using System;

using syreMex.Plugin.Interface;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
	[Serializable]
	public class ResetPointProperty : IEffectProperty
	{
		#region Field
		bool reset;
		string n = "";
		#endregion
		
		public ResetPointProperty(string name, bool def)
		{
			this.n = name;
            reset = def;
		}
		
		#region IEffectProperty メンバ

		public string PropertyName
		{
			get { return n; }
		}

		public object Value
		{
			get
			{
				return reset;
			}
			set
			{
				// Unboxes directly: a non-bool value throws InvalidCastException, and null throws
				// NullReferenceException.
				reset = (bool)value;
			}
		}

		public bool TypeSafeValue
		{
			get
			{
                return reset;
			}
			set
			{
                reset = value;					
			}
		}
		#endregion
	}
}
