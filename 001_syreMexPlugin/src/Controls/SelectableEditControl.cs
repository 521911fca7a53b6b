/*
 * Edits a parameter that picks one entry from a fixed list of strings over a timeline, shown in a
 * drop-down list. GetProperty finds the choice at a frame from the keyframes, and the combo box
 * shows it whenever the cursor moves. User selections are stored through SetProperty, while
 * selections made by code are ignored through cursorChange. A paste is accepted only when its item
 * list matches the default's exactly.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Plugin.Controls
{
	/// <summary>単体選択パラメータ</summary>
	public class SelectableEditControl : PropertyEditSkeleton, Interface.IPropertyEditControl, Interface.IScalingTimeline, Interface.ISynchronizeKeyFrame
	{
		private Property.SelectableProperty def;
		private string n = "";

		/// <summary>
		/// True while code sets SelectedIndex, so the change handler does not store that change as
		/// an edit.
		/// </summary>
		private bool cursorChange = false;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label1;

		/// <summary>新しい SelectableEditControl のインスタンスを生成します</summary>
		/// <param name="name">パラメータの名前</param>
		public SelectableEditControl(string name)
		{
			InitializeComponent();

			n = name;
			label1.Text = n;

			RequestSetKeyFrame = RequestSetKey;

			// The paste converter rebuilds the property under this control's name with a new copy
			// of its item array.
			SetCopyMethod(
				CheckProperty, property =>
				{
					return new Property.SelectableProperty(PropertyName, new List<string>(((Property.SelectableProperty)property).Items).ToArray(), ((Property.SelectableProperty)property).TypeSafeValue);
				});

		}
		/// <summary>このコントロールで編集しているプロパティ名を取得します</summary>
		public string PropertyName
		{
			get { return n; }
		}
		/// <summary>仕切り線の位置を取得・設定します</summary>
		public override int SplitterDistance
		{
			get
			{
				return base.SplitterDistance;
			}
			set
			{
				base.SplitterDistance = value;
				// The combo box is docked right, so the name label fills the space up to 4 pixels
				// before it.
				label1.Width = comboBox1.Left - 4;
			}
		}
		/// <summary>タイムラインのカーソル位置を取得・設定します。編集コントロールのコピー＆ペーストのために使用します</summary>
		public override int CursorPoint
		{
			get { return base.CursorPoint; }
			set
			{
				base.CursorPoint = value;
				cursorChange = true;
				comboBox1.SelectedIndex = (GetProperty(value) as Property.SelectableProperty).TypeSafeValue;
				cursorChange = false;
			}
		}
		/// <summary>フレーム番号を指定してプロパティの情報を取得します</summary>
		/// <param name="index">取得したいプロパティのフレーム番号</param>
		/// <returns>情報を含んだ IEffectProperty のインスタンスを返します</returns>
		public Interface.IEffectProperty GetProperty(int index)
		{
			Utils.KeyFrame frame = GetKeyFrame(index);
			if (frame != null)
			{
				// Only Changeable keyframes between keys switch at the midpoint. Other types and
				// exact hits return the keyframe's own choice.
				if (frame.Type == Utils.KeyFrameType.Changeable && index != frame.Frame)
				{
					Utils.KeyFrame Element2 = GetNextKeyFrame(frame.Frame);

					if (Element2 != null)
					{

						// Uses integer division. Keys at 10 and 15 give half 2, so frame 11 keeps
						// the earlier choice and frames 12 to 14 take the next one.
						int half = (Element2.Frame - frame.Frame) / 2;
						if (half > index - frame.Frame)
						{
							Property.SelectableProperty element = (Property.SelectableProperty)frame.Property;
							// Each result gets a new copy of the item array, so callers never
							// share the keyframe's array.
							return new Property.SelectableProperty(n, new List<string>(element.Items).ToArray(), element.TypeSafeValue);
						}
						else
						{
							Property.SelectableProperty element = (Property.SelectableProperty)Element2.Property;
							return new Property.SelectableProperty(n, new List<string>(element.Items).ToArray(), element.TypeSafeValue);
						}
					}
					else
					{
						Property.SelectableProperty element = (Property.SelectableProperty)frame.Property;
						return new Property.SelectableProperty(n, new List<string>(element.Items).ToArray(), element.TypeSafeValue);
					}
				}
				else
				{
					Property.SelectableProperty element = (Property.SelectableProperty)frame.Property;
					return new Property.SelectableProperty(n, new List<string>(element.Items).ToArray(), element.TypeSafeValue);
				}
			}
			else
			{
				return new Property.SelectableProperty(n, new List<string>(((Property.SelectableProperty)def).Items).ToArray(), ((Property.SelectableProperty)def).TypeSafeValue);
			}
		}
		/// <summary>最初に設定するプロパティ情報を設定します</summary>
		/// <param name="property"></param>
		public void SetDefaultProperty(Interface.IEffectProperty property)
		{
			cursorChange = true;
			def = (Property.SelectableProperty)property;
			// Appends def.Items, so combo indexes match item indexes when the list starts empty.
			// The guard stops this and the selection from being stored.
			comboBox1.Items.AddRange(def.Items);
			comboBox1.SelectedIndex = def.TypeSafeValue;
			cursorChange = false;
		}

		/// <summary>
		/// プロパティ設定要求を処理します
		/// </summary>
		/// <param name="index"></param>
		private void RequestSetKey(int index)
		{
			SetPropertyAt(GetProperty(index), index);
		}
		/// <summary>
		/// データのコピー・貼り付けの際、形式が一致しているかどうかをチェックします。一致していれば、true を返し、一致していなければ false を返します
		/// </summary>
		/// <param name="property">チェックするデータです</param>
		/// <returns>正しい場合は true 、それ以外の場合は false を返します</returns>
		private bool CheckProperty(Interface.IEffectProperty property)
		{
			if (property is Property.SelectableProperty)
			{
				Property.SelectableProperty d = (Property.SelectableProperty)property;

				bool b = false;

				// The items must match in count and, position by position, by Equals. Any
				// difference shows an error and rejects the paste.
				if (d.Items.Length == def.Items.Length)
				{
					for (int i = 0; i < def.Items.Length; i++)
					{
						if (def.Items[i].Equals(d.Items[i]))
						{
						}
						else
						{
							b = true;
							break;
						}
					}
				}
				else
				{
					b = true;
				}
				if (b)
				{
					System.Windows.Forms.MessageBox.Show("項目が違うためコピーできません", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
				return !b;
			}
			return false;
		}
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!cursorChange)
			{
				// The name and items come from def, and the index comes from the combo box.
				SetProperty(new Property.SelectableProperty(def.PropertyName, def.Items, comboBox1.SelectedIndex));
			}
		}

		/// <summary>使用中のリソースをすべてクリーンアップします。</summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.comboBox1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Size = new System.Drawing.Size(416, 24);
			// 
			// comboBox1
			// 
			this.comboBox1.Dock = System.Windows.Forms.DockStyle.Right;
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(61, 0);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 20);
			this.comboBox1.TabIndex = 3;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Left;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 20);
			this.label1.TabIndex = 2;
			// 
			// SelectableEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SelectableEditControl";
			this.Size = new System.Drawing.Size(416, 24);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
