/*
 * Edits one property made of two numbers across keyframes, either a PointF or a SizeF as chosen by
 * the editType given to the constructor. GetProperty builds the value at a frame from the
 * keyframes held by the base class. It interpolates between them and clamps the result to the
 * bounds stored by SetDefaultProperty, so SetDefaultProperty must run before any value is shown or
 * edited. The row normally shows the two numbers as labels: dragging a label changes its number
 * live between StartRealtimePreview and EndRealtimePreview, while a press without movement swaps
 * in text boxes whose values are committed with Enter. Every value sent to SetProperty is first
 * clamped to the same bounds.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.History;

namespace syreMex.Plugin.Controls
{
	/// <summary>
	/// SizeFOrPointFの編集を行うControlのためのクラス
	/// </summary>
	public partial class SizeFOrPointFEditControl : PropertyEditSkeleton,IPropertyEditControl,IScalingTimeline,ISynchronizeKeyFrame
	{
		/// <summary>
		/// Property name from the constructor; every property this control builds carries it.
		/// </summary>
		private String n = "";
		/// <summary>
		/// Fixed for the control's lifetime; every branch below casts keyframe properties by it, so
		/// a keyframe of the other kind makes those casts throw InvalidCastException.
		/// </summary>
		private SoPEditType type;
		/// <summary>
		/// Offsets taken at mouse-down: the shown value minus the mouse coordinate, so adding the
		/// current coordinate during a move gives the dragged value.
		/// </summary>
		private float clickPointX, clickPointY;
		/// <summary>
		/// Bounds and default value for Size mode; only SetDefaultProperty assigns it, and only
		/// when type is Size, so it stays null in Point mode.
		/// </summary>
		private SizeFProperty sdef;
		/// <summary>
		/// Bounds and default value for Point mode; only SetDefaultProperty assigns it, and only
		/// when type is Point.
		/// </summary>
		private PointFProperty pdef;
		/// <summary>
		/// move1 and move2 mark whether the first or the second number follows the mouse; moved
		/// turns true on the first drag step, so mouse-up can tell a drag from a plain click.
		/// </summary>
		private bool move1, move2, moved;
		private bool sync;
		/// <summary>
		/// SizeFOrPointFEditControlを初期化する
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="editType">PointFまたはSizeFの編集をするか情報</param>
		public SizeFOrPointFEditControl(String name,SoPEditType editType)
		{
			this.InitializeComponent();
			n = name;
			label1.Text = name;
			this.type = editType;
			// When a keyframe is requested at a frame, the value GetProperty computes there is
			// stored, so adding a key leaves the output at that frame unchanged.
			RequestSetKeyFrame = RequestSetKey;
			// Copying between properties goes through CheckProperty to accept a source and
			// TranslateProperty to fit it into this control's bounds.
			SetCopyMethod(CheckProperty, TranslateProperty);

			this.InterpolationMode = 3;
			// The names are listed in the same order as the Changeable, InterpolationMode2 and
			// InterpolationMode3 branches of GetProperty.
			InterpolationName1 = "リニア";
			InterpolationName2 = "CatmullRom";
			InterpolationName3 = "スプライン";
		}
		/// <summary>
		/// 名前固定内部用の値同期用
		/// </summary>
		private bool ValueSync
		{
			get
			{
				return sync;
			}
			set
			{
				// When on, pressing either number label drags both numbers by the same horizontal
				// movement; the name area turns coral while the link is on.
				this.sync = value;
				if (value)
				{
					this.splitContainer1.Panel1.BackColor = System.Drawing.Color.Coral;
				}
				else
				{
					this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
				}
			}
		}
		/// <summary>
		/// プロパティ名を取得する
		/// </summary>
		public String PropertyName
		{
			get { return n; }
		}

		public override int SplitterDistance
		{
			get
			{
				return base.SplitterDistance;
			}
			set
			{
				base.SplitterDistance = value;
				// Lays the fields out right to left from the splitter; with the designer sizes
				// (text boxes 33 wide, label2 17) a distance of 200 puts textBox1 at 106, label2
				// at 142, textBox2 at 162, and label1 gets width 101.
				textBox1.Left = value - textBox1.Width - label2.Width - textBox2.Width - 11;
				label3.Left = textBox1.Left;
				label2.Left = textBox1.Left + textBox1.Width + 3;
				textBox2.Left = label2.Left + label2.Width + 3;
				label4.Left = textBox2.Left;
				label1.Width = textBox1.Left - 5;
			}
		}
		/// <summary>
		/// 動画カーソルが動いた位置にての処理
		/// </summary>
		public override int CursorPoint
		{
			get
			{
				return base.CursorPoint;
			}
			set
			{
				// Shows the value at the new frame in both labels and text boxes, then closes text
				// editing, discarding any typed text not yet sent with Enter.
				base.CursorPoint = value;
				if (type == SoPEditType.Size)
				{
					SizeF size = ((SizeFProperty)this.GetProperty(value)).TypeSafeValue;
					this.textBox1.Text = this.label3.Text = size.Width.ToString();
					this.textBox2.Text = this.label4.Text = size.Height.ToString();
				}
				else
				{
					PointF point = ((PointFProperty)this.GetProperty(value)).TypeSafeValue;
					this.textBox1.Text = this.label3.Text = point.X.ToString();
					this.textBox2.Text = this.label4.Text = point.Y.ToString();
				}

				this.label3.Visible = true;
				this.textBox1.Visible = false;
				this.label4.Visible = true;
				this.textBox2.Visible = false;
			}
		}

		/// <summary>
		/// 層に適したプロパティを返す
		/// </summary>
		/// <param name="index">層番号</param>
		/// <returns>プロパティ</returns>
		public IEffectProperty GetProperty(int index)
		{
			KeyFrame frame = this.GetKeyFrame(index);
			// Without a keyframe there is nothing to interpolate from, so the stored default is
			// returned (final else).
			if (frame != null)
			{
				// Exactly on a keyframe, or on a Fixed one, the keyframe's own value is returned
				// as is (the else below).
				if (frame.Type != KeyFrameType.Fixed && index != frame.Frame)
				{
					switch (frame.Type)
					{
						case KeyFrameType.Changeable:
							// Blends toward the next keyframe through CalcParameter; after the
							// last keyframe the value is held. Unlike the curve branches, this
							// result is not clamped here.
							KeyFrame next = GetNextKeyFrame(frame.Frame);
							if (next != null)
							{
								if (type == SoPEditType.Point)
								{
									return new PointFProperty(
										n,
										PluginUtils.CalcParameter(frame.Frame, ((PointFProperty)frame.Property).TypeSafeValue, next.Frame, ((PointFProperty)next.Property).TypeSafeValue, index),
										pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								else
								{
									return new SizeFProperty(
										n,
										PluginUtils.CalcParameter(frame.Frame, ((SizeFProperty)frame.Property).TypeSafeValue, next.Frame, ((SizeFProperty)next.Property).TypeSafeValue, index),
										sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
							}
							else
							{
								if (type == SoPEditType.Point)
								{
									return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								else
								{
									return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
							}
						case KeyFrameType.InterpolationMode2:
							KeyFrame next2 = GetNextKeyFrame(frame.Frame);
							if (next2 != null)
							{
								// Catmull-Rom needs a keyframe on each side of the segment;
								// missing neighbours are replaced by the segment's own ends.
								// Example: keys only at 0 and 30, index 10: prevue becomes the key
								// at 0 and nextnext the key at 30.
								KeyFrame nextnext = GetNextKeyFrame(next2.Frame);
								KeyFrame prevue = GetPrevueKeyFrame(frame.Frame);
								if (nextnext == null)
								{
									nextnext = next2;
								}
								if (prevue == null)
								{
									prevue = frame;
								}
								if (type == SoPEditType.Point)
								{
									PointF p = PluginUtils.CatmullRom(
										((PointFProperty)prevue.Property).TypeSafeValue,
										((PointFProperty)frame.Property).TypeSafeValue,
										((PointFProperty)next2.Property).TypeSafeValue,
										((PointFProperty)nextnext.Property).TypeSafeValue,
										frame.Frame, next2.Frame, index);
									// A curve can overshoot its keyframe values, so each component
									// is clamped to the default's bounds.
									if (p.X < pdef.XMin)
									{
										p.X = pdef.XMin;
									}
									else if (p.X > pdef.XMax)
									{
										p.X = pdef.XMax;
									}
									if (p.Y < pdef.YMin)
									{
										p.Y = pdef.YMin;
									}
									else if (p.Y > pdef.YMax)
									{
										p.Y = pdef.YMax;
									}
									return new PointFProperty(n, p, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								// Reached only in Size mode, because the Point branch above always
								// returns.
								SizeF s = PluginUtils.CatmullRom(
										((SizeFProperty)prevue.Property).TypeSafeValue,
										((SizeFProperty)frame.Property).TypeSafeValue,
										((SizeFProperty)next2.Property).TypeSafeValue,
										((SizeFProperty)nextnext.Property).TypeSafeValue,
										frame.Frame, next2.Frame, index);
								if (s.Width < sdef.WidthMin)
								{
									s.Width = sdef.WidthMin;
								}
								else if (s.Width > sdef.WidthMax)
								{
									s.Width = sdef.WidthMax;
								}
								if (s.Height < sdef.HeightMin)
								{
									s.Height = sdef.HeightMin;
								}
								else if (s.Height > sdef.HeightMax)
								{
									s.Height = sdef.HeightMax;
								}
								return new SizeFProperty(n, s, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
							}
							else
							{
								if (type == SoPEditType.Point)
								{
									return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								else
								{
									return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
							}
						case KeyFrameType.InterpolationMode3:
							// This mode fits one curve through all keyframes, so a key far from
							// index can still change the value here. It needs more than two keys;
							// with exactly two it falls back to the Catmull-Rom path, and with one
							// it holds that key's value.
							KeyFrame[] keyFrames = base.GetKeyFrames();
							if (keyFrames.Length > 2)
							{
								if (type == SoPEditType.Point)
								{
									// Frame numbers and values are taken in the same array order;
									// the count passed is one less than the number of keyframes.
									PointF f = PluginUtils.Spline(keyFrames.Length - 1, Array.ConvertAll<KeyFrame, int>(keyFrames, delegate(KeyFrame x) { return x.Frame; }), Array.ConvertAll<KeyFrame, PointF>(keyFrames, delegate(KeyFrame x) { return ((PointFProperty)x.Property).TypeSafeValue; }), index);
									if (f.X < pdef.XMin)
									{
										f.X = pdef.XMin;
									}
									else if (f.X > pdef.XMax)
									{
										f.X = pdef.XMax;
									}
									if (f.Y < pdef.YMin)
									{
										f.Y = pdef.YMin;
									}
									else if (f.Y > pdef.YMax)
									{
										f.Y = pdef.YMax;
									}
									return new PointFProperty(n, f, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								else
								{
									SizeF f = PluginUtils.Spline(keyFrames.Length - 1, Array.ConvertAll<KeyFrame, int>(keyFrames, delegate(KeyFrame x) { return x.Frame; }), Array.ConvertAll<KeyFrame, SizeF>(keyFrames, delegate(KeyFrame x) { return ((SizeFProperty)x.Property).TypeSafeValue; }), index);
									if (f.Width < sdef.WidthMin)
									{
										f.Width = sdef.WidthMin;
									}
									else if (f.Width > sdef.WidthMax)
									{
										f.Width = sdef.WidthMax;
									}
									if (f.Height < sdef.HeightMin)
									{
										f.Height = sdef.HeightMin;
									}
									else if (f.Height > sdef.HeightMax)
									{
										f.Height = sdef.HeightMax;
									}
									return new SizeFProperty(n, f, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
							}
							else if (keyFrames.Length > 1)
							{
								// Same Catmull-Rom path as InterpolationMode2, including the
								// neighbour substitution.
								KeyFrame next3 = GetNextKeyFrame(frame.Frame);
								if (next3 != null)
								{
									KeyFrame nextnext = GetNextKeyFrame(next3.Frame);
									KeyFrame prevue = GetPrevueKeyFrame(frame.Frame);
									if (nextnext == null)
									{
										nextnext = next3;
									}
									if (prevue == null)
									{
										prevue = frame;
									}
									if (type == SoPEditType.Point)
									{
										PointF p = PluginUtils.CatmullRom(
										((PointFProperty)prevue.Property).TypeSafeValue,
										((PointFProperty)frame.Property).TypeSafeValue,
										((PointFProperty)next3.Property).TypeSafeValue,
										((PointFProperty)nextnext.Property).TypeSafeValue,
										frame.Frame, next3.Frame, index);
										if (p.X < pdef.XMin)
										{
											p.X = pdef.XMin;
										}
										else if (p.X > pdef.XMax)
										{
											p.X = pdef.XMax;
										}
										if (p.Y < pdef.YMin)
										{
											p.Y = pdef.YMin;
										}
										else if (p.Y > pdef.YMax)
										{
											p.Y = pdef.YMax;
										}
										return new PointFProperty(n, p, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
									}
									SizeF s = PluginUtils.CatmullRom(
										((SizeFProperty)prevue.Property).TypeSafeValue,
										((SizeFProperty)frame.Property).TypeSafeValue,
										((SizeFProperty)next3.Property).TypeSafeValue,
										((SizeFProperty)nextnext.Property).TypeSafeValue,
										frame.Frame, next3.Frame, index);
									if (s.Width < sdef.WidthMin)
									{
										s.Width = sdef.WidthMin;
									}
									else if (s.Width > sdef.WidthMax)
									{
										s.Width = sdef.WidthMax;
									}
									if (s.Height < sdef.HeightMin)
									{
										s.Height = sdef.HeightMin;
									}
									else if (s.Height > sdef.HeightMax)
									{
										s.Height = sdef.HeightMax;
									}
									return new SizeFProperty(n, s, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
								else
								{
									if (type == SoPEditType.Point)
									{
										return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
									}
									else
									{
										return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
									}
								}
							}
							else
							{
								// Only one keyframe exists, so its value is held.
								if (type == SoPEditType.Point)
								{
									return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
								}
								else
								{
									return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
								}
							}
						default:
							// Any other keyframe type holds the keyframe's value until the next
							// key.
							if (type == SoPEditType.Point)
							{
								return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
							}
							else
							{
								return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
							}
					}
				}
				else
				{
					if (type == SoPEditType.Point)
					{
						return new PointFProperty(n, ((PointFProperty)frame.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
					}
					else
					{
						return new SizeFProperty(n, ((SizeFProperty)frame.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
					}
				}
			}
			else
			{
				if (type == SoPEditType.Point)
				{
					// A new property carrying the default value and bounds.
					return new PointFProperty(n, pdef.TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
				}
				else
				{
					return new SizeFProperty(n, sdef.TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
				}
			}
		}
		/// <summary>
		/// プロパティの数値を設定する
		/// </summary>
		/// <param name="property">数値の設定</param>
		public void SetDefaultProperty(IEffectProperty property)
		{
			// Accepts either the PointProperty or PointFProperty form (SizeProperty or
			// SizeFProperty in Size mode) and always stores the F form. Any other type makes the
			// cast throw, and only the field for the current mode is set.
			if (type == SoPEditType.Point)
			{
				if (property is PointProperty)
				{
					pdef = (PointFProperty)(PointProperty)property;
				}
				else
				{
					pdef = (PointFProperty)property;
				}
			}
			else
			{
				if (property is SizeProperty)
				{
					sdef = (SizeFProperty)(SizeProperty)property;
				}
				else
				{
					sdef = (SizeFProperty)property;
				}
			}
		}
		/// <summary>
		/// キーフレームを設定する
		/// </summary>
		/// <param name="frames">キーフレーム</param>
		public override void SetKeyFrames(KeyFrame[] frames)
		{
			// Converts in place, so the caller's KeyFrame objects get their Property replaced; the
			// base class then only holds the F forms that GetProperty casts to. Other property
			// types are left untouched.
			for (int i = 0; i < frames.Length; i++)
			{
				if (frames[i].Property is PointProperty)
				{
					frames[i].Property = (PointFProperty)(PointProperty)frames[i].Property;
				}
				else if(frames[i].Property is SizeProperty)
				{
					frames[i].Property=(SizeFProperty)(SizeProperty)frames[i].Property;
				}
			}
			base.SetKeyFrames(frames);
		}
		private void RequestSetKey(int index)
		{
			this.SetPropertyAt(this.GetProperty(index), index);
		}
		/// <summary>
		/// Accepts only a property of this control's kind, in either form, and returns false
		/// otherwise. A source whose bounds are wider than this control's is still accepted, but a
		/// warning is shown first.
		/// </summary>
		private bool CheckProperty(IEffectProperty property)
		{
			if (type == SoPEditType.Point)
			{
				PointFProperty aP = null;
				if (property is PointProperty)
				{
					aP = (PointFProperty)(PointProperty)property;
				}
				else if (property is PointFProperty)
				{
					aP = (PointFProperty)property;
				}
				if (aP != null)
				{
					if (pdef.XMax < aP.XMax || pdef.XMin > aP.XMin || pdef.YMax < aP.YMax || pdef.YMin > aP.YMin)
					{
						System.Windows.Forms.MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				SizeFProperty aP = null;
				if (property is SizeProperty)
				{
					aP = (SizeFProperty)(SizeProperty)property;
				}
				else if (property is SizeFProperty)
				{
					aP = (SizeFProperty)property;
				}
				if (aP != null)
				{
					if (sdef.WidthMax < aP.WidthMax || sdef.WidthMin > aP.WidthMin || sdef.HeightMax < aP.HeightMax || sdef.HeightMin > aP.HeightMin)
					{
						System.Windows.Forms.MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					}
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Clamps the copied value into this control's bounds and rebuilds it with this control's
		/// name and bounds, so the source's own bounds are dropped. A property of another kind
		/// makes the cast throw, so only what CheckProperty accepts may be passed.
		/// </summary>
		private IEffectProperty TranslateProperty(IEffectProperty property)
		{
			// In Point mode these hold X and Y.
			float width = 0, height = 0;
			if (type == SoPEditType.Point)
			{
				PointFProperty p = null;
				if (property is PointProperty)
				{
					p = (PointFProperty)(PointProperty)property;
				}
				else
				{
					p = (PointFProperty)property;
				}
				width = p.X;
				height = p.Y;
				if (width > pdef.XMax)
				{
					width = pdef.XMax;
				}
				else if (width < pdef.XMin)
				{
					width = pdef.XMin;
				}
				if (height > pdef.YMax)
				{
					height = pdef.YMax;
				}
				else if (height < pdef.YMin)
				{
					height = pdef.YMin;
				}
				return new PointFProperty(this.PropertyName, new System.Drawing.PointF(width, height), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
			}
			else
			{
				SizeFProperty s = null;
				if (property is SizeProperty)
				{
					s = (SizeFProperty)(SizeProperty)property;
				}
				else
				{
					s = (SizeFProperty)property;
				}
				width = s.Width;
				height = s.Height;
				if (width > sdef.WidthMax)
				{
					width = sdef.WidthMax;
				}
				else if (width < sdef.WidthMin)
				{
					width = sdef.WidthMin;
				}
				if (height > sdef.HeightMax)
				{
					height = sdef.HeightMax;
				}
				else if (height < sdef.HeightMin)
				{
					height = sdef.HeightMin;
				}
				return new SizeFProperty(n, new System.Drawing.SizeF(width, height), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
			}
		}
		/// <summary>
		/// Shared by both text boxes. It commits only on Enter and only when both boxes parse as
		/// Single in the current culture; otherwise the boxes stay open. A value out of range is
		/// clamped and written back so the user sees it: with WidthMax 100, typing 150 gives 100.
		/// </summary>
		private void _KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			float width, height;
			if (e.KeyCode == System.Windows.Forms.Keys.Enter && Single.TryParse(this.textBox1.Text, out width) && Single.TryParse(this.textBox2.Text, out height))
			{
				if (type == SoPEditType.Point)
				{
					if (width > pdef.XMax)
					{
						width = pdef.XMax;
						this.textBox1.Text = width.ToString();
					}
					else if (width < pdef.XMin)
					{
						width = pdef.XMin;
						this.textBox1.Text = width.ToString();
					}
					if (height > pdef.YMax)
					{
						height = pdef.YMax;
						this.textBox2.Text = height.ToString();
					}
					else if (height < pdef.YMin)
					{
						height = pdef.YMin;
						this.textBox2.Text = height.ToString();
					}
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(width, height), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				else
				{
					if (width > sdef.WidthMax)
					{
						width = sdef.WidthMax;
						this.textBox1.Text = width.ToString();
					}
					else if (width < sdef.WidthMin)
					{
						width = sdef.WidthMin;
						this.textBox1.Text = width.ToString();
					}
					if (height > sdef.HeightMax)
					{
						height = sdef.HeightMax;
						this.textBox2.Text = height.ToString();
					}
					else if (height < sdef.HeightMin)
					{
						height = sdef.HeightMin;
						this.textBox2.Text = height.ToString();
					}
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(width, height), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				// The labels take the committed texts and text editing closes.
				this.label3.Text = this.textBox1.Text;
				this.label4.Text = this.textBox2.Text;

				this.label3.Visible = true;
				this.textBox1.Visible = false;
				this.label4.Visible = true;
				this.textBox2.Visible = false;
			}
		}
		private void label_Click(object sender, EventArgs e)
		{
			// Raises Enter for the row, the same as the drag handlers do before starting.
			base.OnEnter(e);
		}
		private void label1_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the name toggles linking of the two numbers.
			this.ValueSync = !sync;
		}

		/// <summary>
		/// label2 is the "×" between the numbers; dragging it moves both at once, horizontal
		/// movement to the first number and vertical movement to the second. Single.Parse throws
		/// FormatException if a label does not hold a number.
		/// </summary>
		private void label2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnEnter(EventArgs.Empty);
			move1 = true;
			move2 = true;
			moved = false;
			// Example: label3 shows 100 and the press is at e.X 10, so clickPointX is 90; moving
			// to e.X 25 gives 115.
			clickPointX = Single.Parse(label3.Text) - e.X;
			clickPointY = Single.Parse(label4.Text) - e.Y;
			StartRealtimePreview();
		}

		private void label2_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// MouseMove also fires with no button held; the flags limit updates to a press that
			// began on label2.
			if (move1 & move2)
			{
				float width = clickPointX + e.X;
				float height = clickPointY + e.Y;
				if (type == SoPEditType.Size)
				{
					if (width > sdef.WidthMax)
					{
						width = sdef.WidthMax;
					}
					else if (width < sdef.WidthMin)
					{
						width = sdef.WidthMin;
					}
					if (height > sdef.HeightMax)
					{
						height = sdef.HeightMax;
					}
					else if (height < sdef.HeightMin)
					{
						height = sdef.HeightMin;
					}
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(width, height), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				else
				{
					if (width > pdef.XMax)
					{
						width = pdef.XMax;
					}
					else if (width < pdef.XMin)
					{
						width = pdef.XMin;
					}
					if (height > pdef.YMax)
					{
						height = pdef.YMax;
					}
					else if (height < pdef.YMin)
					{
						height = pdef.YMin;
					}
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(width, height), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				label3.Text = width.ToString();
				label4.Text = height.ToString();
				moved = true;
			}
		}

		/// <summary>
		/// After a real drag, the label values are committed and copied into the text boxes; the
		/// preview ends either way.
		/// </summary>
		private void label2_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			move1 = false;
			move2 = false;
			if (moved)
			{
				if (type == SoPEditType.Size)
				{
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(Single.Parse(label3.Text), Single.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				else
				{
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(Single.Parse(label3.Text), Single.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				textBox1.Text = label3.Text;
				textBox2.Text = label4.Text;
			}
			EndRealtimePreview();
		}

		/// <summary>
		/// Starts a horizontal drag of the first number. With linking on, the second number is
		/// started too, with its offset also taken from e.X, so both move by the same amount.
		/// </summary>
		private void label3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnEnter(EventArgs.Empty);
			move1 = true;
			moved = false;
			clickPointX = Single.Parse(label3.Text) - e.X;
			if (sync)
			{
				move2 = true;
				clickPointY = Single.Parse(label4.Text) - e.X;
			}
			StartRealtimePreview();
		}

		/// <summary>
		/// Mirror of label3_MouseDown for the second number; the drag is horizontal as well, so e.X
		/// drives the height or Y.
		/// </summary>
		private void label4_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnEnter(EventArgs.Empty);
			move2 = true;
			moved = false;
			clickPointY = Single.Parse(label4.Text) - e.X;
			if (sync)
			{
				move1 = true;
				clickPointX = Single.Parse(label3.Text) - e.X;
			}
			StartRealtimePreview();
		}

		private void label_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (move1)
			{
				// With both flags set, the first SetProperty pairs the new first number with the
				// old second one from label4. label3 is then updated, so the second SetProperty
				// combines both new values; a linked move therefore calls SetProperty twice.
				float width = clickPointX + e.X;
				if (type == SoPEditType.Size)
				{
					if (width > sdef.WidthMax)
					{
						width = sdef.WidthMax;
					}
					else if (width < sdef.WidthMin)
					{
						width = sdef.WidthMin;
					}
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(width, Single.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				else
				{
					if (width > pdef.XMax)
					{
						width = pdef.XMax;
					}
					else if (width < pdef.XMin)
					{
						width = pdef.XMin;
					}
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(width, Single.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				// The label text is what the other axis and mouse-up read back, so it must be
				// updated before the second number is handled.
				label3.Text = width.ToString();
				moved = true;
			}
			if (move2)
			{
				float height = clickPointY + e.X;
				if (type == SoPEditType.Size)
				{
					if (height > sdef.HeightMax)
					{
						height = sdef.HeightMax;
					}
					else if (height < sdef.HeightMin)
					{
						height = sdef.HeightMin;
					}
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(Single.Parse(label3.Text), height), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				else
				{
					if (height > pdef.YMax)
					{
						height = pdef.YMax;
					}
					else if (height < pdef.YMin)
					{
						height = pdef.YMin;
					}
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(Single.Parse(label3.Text), height), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				label4.Text = height.ToString();
				moved = true;
			}
		}

		/// <summary>
		/// Shared by label3 and label4. A drag commits the shown values; a press without movement
		/// opens text editing instead, with focus on the first box.
		/// </summary>
		private void label_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			move1 = false;
			move2 = false;
			if (moved)
			{
				if (type == SoPEditType.Size)
				{
					base.SetProperty(new SizeFProperty(this.PropertyName, new System.Drawing.SizeF(Single.Parse(label3.Text), Single.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
				}
				else
				{
					base.SetProperty(new PointFProperty(this.PropertyName, new System.Drawing.PointF(Single.Parse(label3.Text), Single.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
				}
				textBox1.Text = label3.Text;
				textBox2.Text = label4.Text;
			}
			else
			{
				_MouseClick(sender, e);
				textBox1.Focus();
			}
			EndRealtimePreview();
		}

		/// <summary>
		/// Enters text editing by copying the label texts into the boxes and showing the boxes in
		/// place of the labels; also wired directly to both labels' MouseClick.
		/// </summary>
		private void _MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (moved)
			{
				return;
			}
			this.textBox1.Text = label3.Text;
			this.textBox2.Text = label4.Text;
			this.textBox1.Visible = true;
			this.label3.Visible = false;
			this.textBox2.Visible = true;
			this.label4.Visible = false;
		}
	}
}
