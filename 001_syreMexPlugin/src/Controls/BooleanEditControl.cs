/*
 * Edits an on/off property on a keyframed timeline through a single checkbox labelled with the
 * property name. GetProperty chooses the value for a frame, and CursorPoint shows that value in
 * the checkbox. Toggles made by the user go to SetProperty.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	public partial class BooleanEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {

		string n = "";
		BooleanProperty def;
		/// <summary>
		/// Set while CursorPoint updates the checkbox, so the CheckedChanged it triggers is not
		/// taken as a user edit.
		/// </summary>
		bool cursorChange;

		public BooleanEditControl(string name) : base(){
			InitializeComponent();
			n = name;
			checkBox1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			SetCopyMethod(property => property is BooleanProperty, property => new BooleanProperty(PropertyName, ((BooleanProperty)property).TypeSafeValue));
		}

		public string PropertyName {
			get { return n; }
		}

		public override int CursorPoint {
			get {
				return base.CursorPoint;
			}
			set {
				base.CursorPoint = value;
				cursorChange = true;
				checkBox1.Checked = ((BooleanProperty)GetProperty(value)).TypeSafeValue;
				cursorChange = false;
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			if (kf != null) {
				// Between Changeable key frames, the value switches at the midpoint. With keys at
				// 10 and 21 the half gap is 5, so frame 15 keeps the first value and frame 16
				// takes the next one. Other types hold their value until the next key frame.
				if (kf.Type == KeyFrameType.Changeable && index != kf.Frame) {
					KeyFrame next = GetNextKeyFrame(kf.Frame);
					if (next != null) {
						int tText = (next.Frame - kf.Frame) / 2;
						if (index - kf.Frame > tText) {
							return new BooleanProperty(n, ((BooleanProperty)(next.Property)).TypeSafeValue);
						} else {
							return new BooleanProperty(n, ((BooleanProperty)(kf.Property)).TypeSafeValue);
						}
					} else {
						return new BooleanProperty(n, ((BooleanProperty)(kf.Property)).TypeSafeValue);
					}
				} else {
					return new BooleanProperty(n, ((BooleanProperty)(kf.Property)).TypeSafeValue);
				}
			} else {
				// With no key frames, falls back to the value from SetDefaultProperty.
				return new BooleanProperty(n, this.def.TypeSafeValue);
			}

		}

		public void SetDefaultProperty(IEffectProperty property) {
			this.def = (BooleanProperty)property;
		}

		private void RequestSetKey(int index) {
			base.SetPropertyAt(GetProperty(index), index);
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e) {
			if (!cursorChange) {
				base.SetProperty(new BooleanProperty(n, checkBox1.Checked));
			}
		}

	}
}
