/*
 * Groups sub-editors under one header row: a check box switches the whole group on or off, and an
 * arrow label folds the stacked panel open or shut. Timeline settings written to it are stored and
 * passed on to every child. The children's history requests, fold changes, focus and key events
 * are passed up. Enable changes made by the user are recorded as undo entries, and LoadStart and
 * LoadEnd suppress that recording.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.History;

namespace syreMex.PresetEffects
{
	partial class SelectableExtendEditControl:UserControl
	{
		List<IPropertyEditControl> controls = new List<IPropertyEditControl>();
		public SelectableExtendEditControl()
		{
			InitializeComponent();
			// 17 is the header row height, which is also the folded height.
			restHeight = 17;
			Height = restHeight;
		}

		public event EventHandler ExtendMenu;

		public event EventHandler<HistoryEventArgs> HistoryRequest;

		public virtual string PropertyName
		{
			get
			{
				return checkBox1.Text;
			}
			set
			{
				checkBox1.Text = value;
			}
		}

		private int l;
		public virtual int Length
		{
			get
			{
				return l;
			}
			set
			{
				l = value;
				for (int a = 0; a < controls.Count; a++) {
					controls[a].Length = value;
				}
			}
		}

		int pos;
		public virtual int Position
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
				for (int a = 0; a < controls.Count; a++) {
					controls[a].Position = value;
				}
			}
		}

		int cursor;
		public virtual int CursorPoint
		{
			get
			{
				return cursor;
			}
			set
			{
				cursor = value;
				for (int a = 0; a < controls.Count; a++) {
					controls[a].CursorPoint = value;
				}
			}
		}

		int split = 0;
		public virtual int SplitterDistance
		{
			get
			{
				return split;
			}
			set
			{
				split = value;
				for (int a = 0; a < controls.Count; a++) {
					// Children sit in panel1, indented by label1's width, so 200 becomes 183.
					controls[a].SplitterDistance = value - label1.Width;
				}
			}
		}

		int scale = 0;
		/// <summary>
		/// 縮尺を変更する場合のタイムラインの倍率。
		/// </summary>
		public virtual int TimelineScale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
				for (int a = 0; a < controls.Count; a++) {
					var c =controls[a] as IScalingTimeline;
					if (c != null) {
						c.TimelineScale = value;
					}
				}
			}
		}

		/// <summary>
		/// キーフレームの連動を行うかどうか
		/// </summary>
		public virtual bool Synchronize
		{
			get
			{
				return true;
			}
		}

		public bool EnableProperty
		{
			get
			{
				return checkBox1.Checked;
			}
			set
			{
				// Outside LoadStart and LoadEnd this fires checkBox1_CheckedChanged, which also
				// records an undo entry when the value changes.
				checkBox1.Checked = value;
				EnablePropertyChange(value);
			}
		}

		/// <summary>
		/// キーフレーム同期
		/// </summary>
		/// <param name="moved"></param>
		public void SynchronizeKeyFrame(int moved)
		{
			for (int a = 0; a < controls.Count; a++) {
				var c = controls[a];
				if (c is ISynchronizeKeyFrame) {
					var sync = (ISynchronizeKeyFrame)c;
					if (sync.Synchronize) {
						sync.SynchronizeKeyFrame(moved);
					}
				}
			}
		}
		/// <summary>
		/// サブ項目を追加する
		/// </summary>
		/// <param name="control"></param>
		public void AddControl(IPropertyEditControl control)
		{
			control.HistoryRequest += SelectableExtendEditControl_HistoryRequest;
			if (control is IExtendEvent) {
				((IExtendEvent)control).ExtendMenu += SelectableExtendEditControl_ExtendMenu;
			}
			// The control must be a Control. It goes into panel1 and into the list in the same
			// order. ReLayout updates extendHeight but not Height, so an unfolded group keeps its
			// old height.
			var ctrl = (Control)control;
			ctrl.Enter += c_Enter;
			ctrl.KeyDown += c_KeyDown;
			ctrl.KeyUp += c_KeyUp;
			panel1.Controls.Add((Control)control);
			controls.Add(control);
			ReLayout();
		}

		/// <summary>
		/// サブ項目の位置を調整する
		/// </summary>
		public void ReLayout()
		{
			// Stacks children top to bottom in panel1 order; children 20 and 23 high give a
			// 43-high panel and an unfolded height of 60.
			extendHeight = 0;
			for (int a = 0; a < panel1.Controls.Count; a++) {
				panel1.Controls[a].Top = extendHeight;
				panel1.Controls[a].Width = panel1.Width;
				extendHeight += panel1.Controls[a].Height;
			}
			panel1.Height = extendHeight;
			extendHeight += restHeight;
		}

		public void LoadStart()
		{
			loading = true;
		}

		public void LoadEnd()
		{
			loading = false;
		}

		/// <summary>
		/// エフェクトを有効、無効化する
		/// </summary>
		/// <param name="en"></param>
		private void EnablePropertyChange(bool en)
		{
			if (en) {
				panel1.Enabled = true;
				label1.Enabled = true;
			} else {
				panel1.Enabled = false;
				// Disabling also folds the group and raises ExtendMenu so the owner can relayout.
				if (extended) {
					Height = restHeight;
					label1.Image = Properties.Resources.e1;
					extended = false;
					OnExtendMenu(this,EventArgs.Empty);
				}
				label1.Enabled = false;
			}
			// Setting Checked with loading on keeps checkBox1_CheckedChanged from recording a
			// second entry. This also lets undo and redo replay this method without adding new
			// entries.
			bool wasLoading = loading;
			loading = true;
			checkBox1.Checked = en;
			loading = wasLoading;
		}

		void OnExtendMenu(object sender, EventArgs e)
		{
			if (ExtendMenu != null) {
				ExtendMenu(sender, e);
			}
		}

		void OnHistoryRequest(HistoryEventArgs e)
		{
			if (HistoryRequest != null) {
				HistoryRequest(this, e);
			}
		}

		void SelectableExtendEditControl_ClientSizeChanged(object sender, EventArgs e)
		{
			// Keeps panel1 indented by label1's width before restacking the children to the new
			// width.
			panel1.Width = Width - label1.Width;
			ReLayout();
		}

		void label1_Click(object sender, EventArgs e)
		{
			if (extended) {
				Height = restHeight;
				label1.Image = Properties.Resources.e1;
				extended = false;
			} else {
				Height = extendHeight;
				label1.Image = Properties.Resources.e2;
				extended = true;
			}
			// ExtendMenu tells the owner the height changed.
			OnExtendMenu(this,e);
			OnEnter(e);
		}

		int restHeight;
		int extendHeight;
		bool extended;

		void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (!loading) {
				EnablePropertyChange(checkBox1.Checked);
				// The entry calls EnablePropertyChange with the previous state to undo and the new
				// state to redo.
				OnHistoryRequest(HistoryFactory.MakeSingle(new Action<bool>(EnablePropertyChange), new object[]{!checkBox1.Checked}, new object[]{checkBox1.Checked},HistoryType.PresetEffectEnable));
			}
		}

		void checkBox1_Click(object sender, EventArgs e)
		{
			OnEnter(e);
		}

		bool loading;

		void SelectableExtendEditControl_HistoryRequest(object sender, HistoryEventArgs e)
		{
			OnHistoryRequest(e);
		}

		void SelectableExtendEditControl_Enter(object sender, EventArgs e)
		{
			OnEnter(e);
		}

		void SelectableExtendEditControl_ExtendMenu(object sender, EventArgs e)
		{
			// A child changed height: the stack is rebuilt, and only an unfolded group resizes and
			// passes the event up.
			ReLayout();
			if (extended) {
				Height = extendHeight;
				OnExtendMenu(sender,e);
			}
		}

		void c_KeyUp(object sender, KeyEventArgs e)
		{
			this.OnKeyUp(e);
		}

		void c_KeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		void c_Enter(object sender, EventArgs e)
		{
			OnEnter(e);
		}
	}
}
