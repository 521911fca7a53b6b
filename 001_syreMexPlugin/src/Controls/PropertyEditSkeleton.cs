/*
 * Keeps a property's keyframes as KeyFramePoint controls in a SortedList keyed by frame, and
 * mirrors every add and remove into the TimelinePanel, where frame = position + x / 10 * scale
 * converts between pixels and frames. The public setters and the mouse, menu and keyboard handlers
 * all change that list first and then raise HistoryRequest with a record built by HistoryFactory;
 * its undo and redo delegates call back into the same private helpers. Between
 * StartRealtimePreview and EndRealtimePreview, records are buffered and merged into one. Copy, cut
 * and paste pass KeyFrame arrays through the clipboard. SetCopyMethod must run before keyframes
 * are loaded, or their point menus lack those items.
 */
#region Imports
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;
using syreMex.History;
#endregion

namespace syreMex.Plugin.Controls
{
	/// <summary>
	/// A user control with a fixed left panel and, on the right, the timeline panel that hosts the
	/// keyframe points, sharing one context menu for actions on the whole track.
	/// </summary>
	public class PropertyEditSkeleton : UserControl
	{
		#region Field
		private IContainer components;
		protected SplitContainer splitContainer1;
		private TimelinePanel timelinePanel1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem キーフレームの位置調整MToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem アイテムとキーフレームを連動SToolStripMenuItem;
		private ToolStripMenuItem すべてのキーフレームを選択AToolStripMenuItem;
		private ToolStripMenuItem すべてのキーフレームを選択AToolStripMenuItem1;
		private ToolStripMenuItem キーフレーム移動範囲の制限LToolStripMenuItem;

		/// <summary>
		/// Subscribers that receive each edit's undo record; it is raised only through
		/// OnHistoryRequest.
		/// </summary>
		private EventHandler<HistoryEventArgs> historyRequest;
		/// <summary>
		/// Called with a frame number when the empty timeline is double-clicked; it may be null,
		/// and the handler checks for that.
		/// </summary>
		private Action<int> requestKey;
		private MouseEventHandler overMouse;
		/// <summary>
		/// Frames per 10-pixel step on the timeline; every pixel-to-frame conversion multiplies by
		/// it.
		/// </summary>
		private int scale = 1;
		/// <summary>
		/// Number of interpolation types the property supports. 0 allows only fixed keyframes, and
		/// 1 to 3 choose the type dialog's labels and which types paste and double-click may
		/// produce.
		/// </summary>
		private int interpolationmode = 1;
		/// <summary>
		/// The type dialog compares InterpolationName1 with this exact default text to decide
		/// whether to use its parameterless constructor.
		/// </summary>
		private string interpolationname1 = "補間モード1";
		private string interpolationname2 = "補間モード2";
		private string interpolationname3 = "補間モード3";
        private int length;
        /// <summary>
        /// Frame at which SetProperty reads or creates a keyframe, and where a paste begins.
        /// </summary>
        private int cursor;
        /// <summary>
        /// Frame shown at pixel 0 of the timeline; added in every pixel-to-frame conversion.
        /// </summary>
        private int position;
        /// <summary>
        /// Mouse X at the start of a drag, in the dragged point's own coordinates.
        /// </summary>
        private int clickPoint;
        private int split;
        /// <summary>
        /// move is true from a left-button press on a point until release; moved records whether
        /// any 10-pixel step happened, so a plain click creates no history.
        /// </summary>
        private bool move;
        private bool moved;
        /// <summary>
        /// While true, SetProperty and SetPropertyAt buffer their records in histories instead of
        /// sending them.
        /// </summary>
        private bool realtime;
        /// <summary>
        /// Set by SetCopyMethod and read when a point's menu is built, so only points created
        /// afterwards get copy, cut and paste items.
        /// </summary>
        private bool cloneable;
        /// <summary>
        /// Keyed by frame, and each key equals its point's Frame. SortedList.Add throws on a
        /// duplicate key, so a frame must be freed before another point takes it.
        /// </summary>
        private SortedList<int, KeyFramePoint> points = new SortedList<int, KeyFramePoint>();
        private List<HistoryEventArgs> histories = new List<HistoryEventArgs>();
        /// <summary>
        /// Current selection in the order it was made. Copy order, paste anchoring and the
        /// shift-range pivot (index 0) depend on this order.
        /// </summary>
        private List<KeyFramePoint> selected = new List<KeyFramePoint>();
        private ToolStripMenuItem キーフレームを貼り付けPToolStripMenuItem;
        /// <summary>
        /// check decides whether clipboard keyframes fit this property, and translate converts each
        /// pasted property; both are set only by SetCopyMethod.
        /// </summary>
        private Func<IEffectProperty, bool> check;
        private Func<IEffectProperty, IEffectProperty> translate;
		#endregion

        public PropertyEditSkeleton()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the split layout and the track menu. The split container forwards key events to
        /// the control, and the timeline panel's click handlers clear the selection or request a
        /// new keyframe.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.splitContainer1 = new SplitContainer();
            this.timelinePanel1 = new TimelinePanel();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.すべてのキーフレームを選択AToolStripMenuItem1 = new ToolStripMenuItem();
            this.キーフレームの位置調整MToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.アイテムとキーフレームを連動SToolStripMenuItem = new ToolStripMenuItem();
            this.キーフレーム移動範囲の制限LToolStripMenuItem = new ToolStripMenuItem();
            this.すべてのキーフレームを選択AToolStripMenuItem = new ToolStripMenuItem();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel2.BackColor = Color.White;
            this.splitContainer1.Panel2.Controls.Add(this.timelinePanel1);
            this.splitContainer1.Size = new Size(498, 21);
            this.splitContainer1.SplitterDistance = 186;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.KeyUp += new KeyEventHandler(this._KeyUp);
            this.splitContainer1.KeyDown += new KeyEventHandler(this._KeyDown);
            // 
            // timelinePanel1
            // 
            this.timelinePanel1.BackColor = Color.White;
            this.timelinePanel1.ContextMenuStrip = this.contextMenuStrip1;
            this.timelinePanel1.CursorPoint = 0;
            this.timelinePanel1.Dock = DockStyle.Fill;
            this.timelinePanel1.Location = new Point(0, 0);
            this.timelinePanel1.Name = "timelinePanel1";
            this.timelinePanel1.Position = 0;
            this.timelinePanel1.Size = new Size(304, 17);
            this.timelinePanel1.TabIndex = 0;
            this.timelinePanel1.TimelineScale = 1;
            this.timelinePanel1.MouseDoubleClick += new MouseEventHandler(this.timelinePanel1_MouseDoubleClick);
            this.timelinePanel1.MouseClick += new MouseEventHandler(this.timelinePanel1_MouseClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.すべてのキーフレームを選択AToolStripMenuItem1,
                this.キーフレームの位置調整MToolStripMenuItem,
                this.toolStripSeparator1,
                this.アイテムとキーフレームを連動SToolStripMenuItem,
                this.キーフレーム移動範囲の制限LToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(224, 98);
            // 
            // すべてのキーフレームを選択AToolStripMenuItem1
            // 
            this.すべてのキーフレームを選択AToolStripMenuItem1.Name = "すべてのキーフレームを選択AToolStripMenuItem1";
            this.すべてのキーフレームを選択AToolStripMenuItem1.Size = new Size(223, 22);
            this.すべてのキーフレームを選択AToolStripMenuItem1.Text = "すべてのキーフレームを選択(&A)";
            this.すべてのキーフレームを選択AToolStripMenuItem1.Click += new EventHandler(this.すべてのキーフレームを選択AToolStripMenuItem_Click);
            // 
            // キーフレームの位置調整MToolStripMenuItem
            // 
            this.キーフレームの位置調整MToolStripMenuItem.Name = "キーフレームの位置調整MToolStripMenuItem";
            this.キーフレームの位置調整MToolStripMenuItem.Size = new Size(223, 22);
            this.キーフレームの位置調整MToolStripMenuItem.Text = "キーフレームの位置調整(&M)";
            this.キーフレームの位置調整MToolStripMenuItem.Click += new EventHandler(this.キーフレームの位置調整MToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(220, 6);
            // 
            // アイテムとキーフレームを連動SToolStripMenuItem
            // 
            this.アイテムとキーフレームを連動SToolStripMenuItem.CheckOnClick = true;
            this.アイテムとキーフレームを連動SToolStripMenuItem.Name = "アイテムとキーフレームを連動SToolStripMenuItem";
            this.アイテムとキーフレームを連動SToolStripMenuItem.Size = new Size(223, 22);
            this.アイテムとキーフレームを連動SToolStripMenuItem.Text = "アイテムとキーフレームを連動(&S)";
            // 
            // キーフレーム移動範囲の制限LToolStripMenuItem
            // 
            this.キーフレーム移動範囲の制限LToolStripMenuItem.Checked = true;
            this.キーフレーム移動範囲の制限LToolStripMenuItem.CheckOnClick = true;
            this.キーフレーム移動範囲の制限LToolStripMenuItem.CheckState = CheckState.Checked;
            this.キーフレーム移動範囲の制限LToolStripMenuItem.Name = "キーフレーム移動範囲の制限LToolStripMenuItem";
            this.キーフレーム移動範囲の制限LToolStripMenuItem.Size = new Size(223, 22);
            this.キーフレーム移動範囲の制限LToolStripMenuItem.Text = "キーフレーム移動範囲の制限(&L)";
            // 
            // すべてのキーフレームを選択AToolStripMenuItem
            // 
            this.すべてのキーフレームを選択AToolStripMenuItem.Name = "すべてのキーフレームを選択AToolStripMenuItem";
            this.すべてのキーフレームを選択AToolStripMenuItem.Size = new Size(32, 19);
            this.すべてのキーフレームを選択AToolStripMenuItem.Text = "すべてのキーフレームを選択(&A)";
            this.すべてのキーフレームを選択AToolStripMenuItem.Click += new EventHandler(this.すべてのキーフレームを選択AToolStripMenuItem_Click);
            // 
            // PropertyEditSkeleton
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "PropertyEditSkeleton";
            this.Size = new Size(498, 21);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region HistoryRequest
        /// <summary>
        /// The synchronized accessors lock on the instance while combining delegates, so adding and
        /// removing subscribers do not race.
        /// </summary>
        public virtual event EventHandler<HistoryEventArgs> HistoryRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { historyRequest += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { historyRequest -= value; }
        }
        #endregion

        #region OverMouse
        private event MouseEventHandler OverMouse
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { overMouse += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { overMouse -= value; }
        }
        #endregion

        #region Interpolation
        /// <summary>
        /// Set by subclasses to 0 through 3; see the interpolationmode field for how each value is
        /// used.
        /// </summary>
        protected int InterpolationMode
        {
            get { return interpolationmode; }
            set { interpolationmode = value; }
        }
        /// <summary>
        /// Labels passed to KeyFrameTypeWindow; how many are used depends on InterpolationMode.
        /// </summary>
        protected string InterpolationName1
        {
            get { return interpolationname1; }
            set { interpolationname1 = value; }
        }
        protected string InterpolationName2
        {
            get { return interpolationname2; }
            set { interpolationname2 = value; }
        }
        protected string InterpolationName3
        {
            get { return interpolationname3; }
            set { interpolationname3 = value; }
        }
        #endregion

        #region StandardProperty
        /// <summary>
        /// Setting it repaints the timeline area.
        /// </summary>
        public virtual int Length
        {
            get { return length; }
            set
            {
                length = value;
                splitContainer1.Panel2.Refresh();
            }
        }

        /// <summary>
        /// Mirrored into the timeline panel so that point placement and this class's frame
        /// arithmetic use the same origin.
        /// </summary>
        public virtual int Position
        {
            get { return position; }
            set
            {
                this.position = value;
                timelinePanel1.Position = value;
            }
        }

        public virtual int CursorPoint
        {
            get { return cursor; }
            set
            {
                this.cursor = value;
                timelinePanel1.CursorPoint = value;
            }
        }
        /// <summary>
        /// The getter reads the splitter itself, so split only remembers the last value set.
        /// </summary>
        public virtual int SplitterDistance
        {
            get { return splitContainer1.SplitterDistance; }
            set
            {
                this.split = value;
                this.splitContainer1.SplitterDistance = value;
            }
        }
		public int TimelineScale
		{
			get { return scale; }
			set
			{
				scale = value;
				timelinePanel1.TimelineScale = value;
			}
		}
		/// <summary>
		/// Stored in the menu item's checked state, which the user can also toggle through
		/// CheckOnClick.
		/// </summary>
		public virtual bool Synchronize
		{
			get { return 	アイテムとキーフレームを連動SToolStripMenuItem.Checked; }
			set { 	アイテムとキーフレームを連動SToolStripMenuItem.Checked = value; }
		}
		public Action<int> RequestSetKeyFrame
		{
			get { return requestKey; }
			set { requestKey = value; }
		}
		#endregion

		/// <summary>
		/// Shifts every keyframe by moved frames and records it. Undo calls BoundKeyFrame with
		/// -moved and redo with moved: moved 5 takes keys 10 and 20 to 15 and 25, and undo returns
		/// them.
		/// </summary>
		public void SynchronizeKeyFrame(int moved)
		{
			BoundKeyFrame(moved);
            Action<int> undo = (f) =>
            {
                BoundKeyFrame(f);
            };
            OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { -moved }, new object[] { moved }, HistoryType.KeyFrameMove));
        }

		/// <summary>
		/// Returned in ascending frame order, because SortedList.Values enumerates by key; an empty
		/// track gives an empty array.
		/// </summary>
		public virtual KeyFrame[] GetKeyFrames()
        {
            KeyFrame[] frames;
            frames = new KeyFrame[points.Count];

            int i = 0;
            foreach (KeyFramePoint point in points.Values)
            {
                frames[i] = point.KeyFrame;
                i++;
            }

            return frames;
        }
        /// <summary>
        /// Adds each keyframe as a new point without recording history and lays out once at the
        /// end. A frame already present makes AddPoint throw; null input does nothing.
        /// </summary>
        public virtual void SetKeyFrames(KeyFrame[] frames)
        {
            if (frames != null)
            {
                for (int i = 0; i < frames.Length; i++)
                {
                    KeyFramePoint point = new KeyFramePoint(frames[i]);
                    AddPoint(point.Frame, ProcessingPoint(point));
                }
                ReLayout();
            }
        }

        /// <summary>
        /// Returns the keyframe at index, or else the nearest one before it. With keys 10, 20 and
        /// 30: 25 gives 20, 20 gives 20, 40 gives 30, and 5 or an empty track gives null.
        /// </summary>
        public KeyFrame GetKeyFrame(int index)
        {
            int[] indexes = new int[points.Count];
            points.Keys.CopyTo(indexes, 0);
            for (int i = 0; i < indexes.Length; i++)
            {
                int subtract = indexes[i] - index;
                if (subtract > 0)
                {
                    if (i > 0)
                    {
                        return points[indexes[i - 1]].KeyFrame;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (subtract == 0)
                {
                    return points[indexes[i]].KeyFrame;
                }
            }
            if (indexes.Length > 0)
            {
                return points[indexes[indexes.Length - 1]].KeyFrame;
            }
            return null;
        }
        /// <summary>
        /// Works only when index is exactly a keyframe's frame. With keys 10, 20 and 30: 20 gives
        /// 30, while 30 and 25 give null.
        /// </summary>
        public KeyFrame GetNextKeyFrame(int index)
        {
            int[] indexes = new int[points.Count];
            points.Keys.CopyTo(indexes, 0);
            int before = Array.IndexOf(indexes, index);
            if (before == -1 || before + 1 >= indexes.Length)
            {
                return null;
            }
            return points[indexes[before + 1]].KeyFrame;
        }
        /// <summary>
        /// The mirror of GetNextKeyFrame: with keys 10, 20 and 30, 20 gives 10, while 10 and 15
        /// give null.
        /// </summary>
        public KeyFrame GetPrevueKeyFrame(int index)
        {
            int[] indexes = new int[points.Count];
            points.Keys.CopyTo(indexes, 0);
            int before = Array.IndexOf(indexes, index);
            if (before == -1 || before < 1)
            {
                return null;
            }
            return points[indexes[before - 1]].KeyFrame;
        }
		
		/// <summary>
		/// Writes the property at the cursor frame. An existing keyframe changes only when its
		/// Value differs by Equals, and the record keeps the old and new property. Otherwise a new
		/// point is created and recorded as a dual record: undo removes it by frame, and redo
		/// re-adds the same point object.
		/// </summary>
		public virtual void SetProperty(IEffectProperty property)
        {
            if (points.ContainsKey(cursor))
            {
                IEffectProperty org = points[cursor].EffectProperty;
                if (!org.Value.Equals(property.Value))
                {
                    this.PropertyChange(cursor, property);
                    // In realtime mode the record is buffered, and a HistoryEventArgs without a
                    // history is raised instead, so subscribers still hear of each change.
                    if (!realtime)
                    {
                        Action<int, IEffectProperty> undo = new Action<int, IEffectProperty>(PropertyChange);
                        OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { cursor, org }, new object[] { cursor, property }, HistoryType.PropertyChange));
                    }
                    else
                    {
                        histories.Add(HistoryFactory.MakeSingle(new Action<int, IEffectProperty>(PropertyChange), new object[] { cursor, org }, new object[] { cursor, property }, HistoryType.PropertyChange));
                        OnHistoryRequest(new HistoryEventArgs((IHistory)null));
                    }
                }
            }
            else
            {
                // New keyframes always start Fixed, whatever the interpolation mode.
                KeyFramePoint point = new KeyFramePoint(cursor, property);
                point.Type = KeyFrameType.Fixed;
                AddPoint(cursor, ProcessingPoint(point));
                ReLayout();
                if (!realtime)
                {
                    OnHistoryRequest(HistoryFactory.MakeDual(new Action<int>(RemovePoint), new Action<int, KeyFramePoint>(AddPoint), new object[] { cursor }, new object[] { cursor, point }, HistoryType.KeyFrameAdd));
                }
                else
                {
                    histories.Add(HistoryFactory.MakeDual(new Action<int>(RemovePoint), new Action<int, KeyFramePoint>(AddPoint), new object[] { cursor }, new object[] { cursor, point }, HistoryType.KeyFrameAdd));
                    OnHistoryRequest(new HistoryEventArgs((IHistory)null));
                }
            }
        }

        /// <summary>
        /// Same as SetProperty, but for the given frame; the cursor is neither read nor changed.
        /// </summary>
        public virtual void SetPropertyAt(IEffectProperty property, int index)
        {
            if (points.ContainsKey(index))
            {
                IEffectProperty org = points[index].EffectProperty;
                if (!org.Value.Equals(property.Value))
                {
                    this.PropertyChange(index, property);
                    if (!realtime)
                    {
                        Action<int, IEffectProperty> undo = new Action<int, IEffectProperty>(PropertyChange);
                        OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { index, org }, new object[] { index, property }, HistoryType.PropertyChange));
                    }
                    else
                    {
                        histories.Add(HistoryFactory.MakeSingle(new Action<int, IEffectProperty>(PropertyChange), new object[] { index, org }, new object[] { index, property }, HistoryType.PropertyChange));
                        OnHistoryRequest(new HistoryEventArgs((IHistory)null));
                    }
                }
            }
            else
            {
                KeyFramePoint point = new KeyFramePoint(index, property);
                point.Type = KeyFrameType.Fixed;
                AddPoint(index, ProcessingPoint(point));
                ReLayout();
                if (!realtime)
                {
                    OnHistoryRequest(HistoryFactory.MakeDual(new Action<int>(RemovePoint), new Action<int, KeyFramePoint>(AddPoint), new object[] { index }, new object[] { index, point }, HistoryType.KeyFrameAdd));
                }
                else
                {
                    histories.Add(HistoryFactory.MakeDual(new Action<int>(RemovePoint), new Action<int, KeyFramePoint>(AddPoint), new object[] { index }, new object[] { index, point }, HistoryType.KeyFrameAdd));
                    OnHistoryRequest(new HistoryEventArgs((IHistory)null));
                }
            }
        }

        /// <summary>
        /// Records made from now on are held until EndRealtimePreview.
        /// </summary>
        public void StartRealtimePreview()
        {
            realtime = true;
        }

        /// <summary>
        /// Merges the buffer into one record built from the first and last entries. For values a→b,
        /// b→c, c→d on one keyframe, undo runs the last entry's undo (back to c) and then the
        /// first's (back to a); redo runs the first's redo (b) and then the last's (d). The record
        /// type is taken from the first entry.
        /// </summary>
        public void EndRealtimePreview()
        {
            if (histories.Count > 0)
            {
                HistoryEventArgs first = histories[0];
                if (histories.Count > 1)
                {
                    HistoryEventArgs last = histories[histories.Count - 1];
                    Action<HistoryEventArgs, HistoryEventArgs> undo = new Action<HistoryEventArgs, HistoryEventArgs>(
                        delegate(HistoryEventArgs f, HistoryEventArgs n)
                        {
                            n.History.Undo();
                            f.History.Undo();
                        });
                    Action<HistoryEventArgs, HistoryEventArgs> redo = new Action<HistoryEventArgs, HistoryEventArgs>(
                        delegate(HistoryEventArgs f, HistoryEventArgs n)
                        {
                            f.History.Redo();
                            n.History.Redo();
                        });
                    OnHistoryRequest(HistoryFactory.MakeDual(undo, redo, new object[] { first, last }, new object[] { first, last }, first.History.Type));
                    // Disposes only the middle entries, indices 1 to Count-2; the first and last
                    // stay referenced by the merged record. With three entries, only index 1 is
                    // disposed.
                    for (int i = histories.Count - 1, j = 1; j < i; j++)
                    {
                        ((IDisposable)histories[j].History).Dispose();
                    }
                }
                else
                {
                    // A single buffered record is sent unchanged.
                    OnHistoryRequest(first);
                }
                histories.Clear();
            }
            // The flag is cleared even when nothing was buffered.
            realtime = false;
        }

		public virtual void ReLayout()
		{
			timelinePanel1.ReLayout();
		}

        /// <summary>
        /// Records a single type change that TypeChange can undo; nothing happens when no keyframe
        /// is at index or the type already matches.
        /// </summary>
        public virtual void ChangeType(int index, KeyFrameType type)
        {
            if (points.ContainsKey(index) && points[index].Type != type)
            {
                KeyFrameType org = points[index].Type;
                TypeChange(index, type);
                Action<int, KeyFrameType> undo = new Action<int, KeyFrameType>(TypeChange);
                OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { index, org }, new object[] { index, type }, HistoryType.KeyFrameTypeChange));
            }
        }

        #region SetCopyMethod
        /// <summary>
        /// Installs the clipboard hooks and inserts a paste item at index 1 of the track menu.
        /// Points made before this call keep menus without copy, cut and paste.
        /// </summary>
        public void SetCopyMethod(Func<IEffectProperty, bool> checkMethod, Func<IEffectProperty, IEffectProperty> tranceMethod)
        {
            check = checkMethod;
            translate = tranceMethod;
            cloneable = true;
            if (contextMenuStrip1 != null)
            {
                キーフレームを貼り付けPToolStripMenuItem = new ToolStripMenuItem("キーフレームを貼り付け(&P)");
                キーフレームを貼り付けPToolStripMenuItem.Name = "キーフレームを貼り付けPToolStripMenuItem";
                キーフレームを貼り付けPToolStripMenuItem.Click += キーフレームを貼り付けPToolStripMenuItem_Click;
                contextMenuStrip1.Items.Insert(1, キーフレームを貼り付けPToolStripMenuItem);
            }
        }
        #endregion
		
		#region BoundKeyFrame
        /// <summary>
        /// All points are removed before any is re-added shifted, because shifting in place would
        /// hit keys still taken. Moving 10 and 20 by +10 would add 20 while the old 20 is still
        /// there, which SortedList.Add rejects. The same point objects are reused, so their menus
        /// and state survive.
        /// </summary>
        private void BoundKeyFrame(int frame)
        {
            KeyFramePoint[] pointArray = new KeyFramePoint[points.Count];
            points.Values.CopyTo(pointArray, 0);
            for (int i = 0; i < pointArray.Length; i++)
            {
                RemovePoint(pointArray[i].Frame);
            }
            for (int i = 0; i < pointArray.Length; i++)
            {
                pointArray[i].Frame += frame;
                AddPoint(pointArray[i].Frame, pointArray[i]);
            }

            timelinePanel1.Refresh();
        }
		#endregion
		#region SelectClear
		/// <summary>
		/// Unmarks every selected point, then empties the list.
		/// </summary>
		private void SelectClear()
		{
            for (int i = 0; i < selected.Count; i++)
            {
                selected[i].Selected = false;
            }
            selected.Clear();
        }
		#endregion
		#region ProcessingPoint
		/// <summary>
		/// Prepares a new point for the panel by setting its size, building its own menu and wiring
		/// its events; every new point needs this before AddPoint. The key handlers pass keystrokes
		/// made while a point has focus on to the control.
		/// </summary>
		private KeyFramePoint ProcessingPoint(KeyFramePoint point)
        {
            point.Width = 11;
            point.Height = timelinePanel1.Height;
            ToolStripMenuItem type = new ToolStripMenuItem("キーフレームタイプの変更(&K)...");
            ToolStripMenuItem delete = new ToolStripMenuItem("キーフレームの削除(&D)");
            type.Click += new EventHandler(キーフレームタイプの変更_Click);
            delete.Click += new EventHandler(キーフレームの削除_Click);
            point.ContextMenuStrip = new ContextMenuStrip();
            // Copy, cut and paste items are added only if SetCopyMethod has already run.
            if (cloneable)
            {
                ToolStripMenuItem copy = new ToolStripMenuItem("キーフレームのコピー(&C)");
                ToolStripMenuItem cut = new ToolStripMenuItem("キーフレームの切り取り(&T)");
                ToolStripMenuItem paste = new ToolStripMenuItem("キーフレームの貼り付け(&P)");
                copy.Click += new EventHandler(キーフレームのコピー_Click);
                cut.Click += new EventHandler(キーフレームの切り取り_Click);
                paste.Click += new EventHandler(キーフレームの貼り付け_Click);

                point.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { type, new ToolStripSeparator(), copy, cut, new ToolStripSeparator(), paste, delete });
            }
            else
            {
                point.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { type, new ToolStripSeparator(), delete });
            }
            point.DoubleClick += new EventHandler(point_DoubleClick);
            point.MouseDown += new MouseEventHandler(point_MouseDown);
            point.MouseMove += new MouseEventHandler(point_MouseMove);
            point.MouseUp += new MouseEventHandler(point_MouseUp);
            point.KeyDown += new KeyEventHandler(_KeyDown);
            point.KeyUp += new KeyEventHandler(_KeyUp);
            return point;
        }
		#endregion
		#region AddPoint(int index, KeyFramePoint point)
		/// <summary>
		/// Updates the list and the panel together so both hold the same points; a duplicate key
		/// throws before the panel is touched.
		/// </summary>
		private void AddPoint(int index, KeyFramePoint point)
		{
			points.Add(index, point);
			timelinePanel1.Add(point);
		}
		#endregion
		#region RemovePoint(int index)
		/// <summary>
		/// If no point sits at index, the indexer throws KeyNotFoundException and neither
		/// collection changes.
		/// </summary>
		private void RemovePoint(int index)
		{
			KeyFramePoint point = points[index];
			timelinePanel1.Remove(point);
			points.Remove(index);
			if (selected.Remove(point))
			{
				point.Selected = false;
			}
		}
		#endregion
		#region PropertyChange(int index, IEffectProperty property)
		private void PropertyChange(int index, IEffectProperty property)
		{
			KeyFramePoint point = points[index];
			point.EffectProperty = property;
			points[index] = point;
		}
		#endregion
		#region TypeChange
		private void TypeChange(int index, KeyFrameType type)
		{
			KeyFramePoint point = points[index];
			point.Type = type;
			points[index] = point;
		}
        /// <summary>
        /// Changes only the points whose type differs and remembers each one's old type. Undo
        /// restores every old type, and redo sets all of them to t. If nothing differs, no record
        /// is made.
        /// </summary>
        private void ChangeType(KeyFramePoint[] ps, KeyFrameType type)
        {
            List<KeyValuePair<KeyFrameType, KeyFramePoint>> list = new List<KeyValuePair<KeyFrameType, KeyFramePoint>>();
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].Type != type)
                {
                    KeyFrameType temp = ps[i].Type;
                    ps[i].Type = type;
                    list.Add(new KeyValuePair<KeyFrameType, KeyFramePoint>(temp, ps[i]));
                }
            }
            if (list.Count > 0)
            {
                Action<KeyValuePair<KeyFrameType, KeyFramePoint>[]> undo = delegate(KeyValuePair<KeyFrameType, KeyFramePoint>[] point) { for (int i = 0; i < point.Length; i++) { point[i].Value.Type = point[i].Key; } };
                Action<KeyValuePair<KeyFrameType, KeyFramePoint>[], KeyFrameType> redo = delegate(KeyValuePair<KeyFrameType, KeyFramePoint>[] point, KeyFrameType t) { for (int i = 0; i < point.Length; i++) { point[i].Value.Type = t; } };
                OnHistoryRequest(HistoryFactory.MakeDual(undo, redo, new object[] { list.ToArray() }, new object[] { list.ToArray(), type }, HistoryType.KeyFrameTypeChange));
            }
        }
		#endregion
        /// <summary>
        /// Takes pairs of (target frame, point) for a drag and for its undo and redo. All moving
        /// keys are removed first so points can swap or overlap frames; each point then goes to its
        /// target, stepping forward past taken frames, so target 20 held by a point that is not
        /// moving becomes 21. Points stay in the panel, and RePositioning places them by their new
        /// Frame.
        /// </summary>
        private void PositionChange(KeyValuePair<int, KeyFramePoint>[] ps)
        {
            timelinePanel1.SuspendLayout();
            for (int i = 0; i < ps.Length; i++)
            {
                points.Remove(ps[i].Value.Frame);
            }

            for (int i = 0; i < ps.Length; i++)
            {
                int set = ps[i].Key;
                while (points.ContainsKey(set))
                {
                    set++;
                }
                ps[i].Value.Frame = set;
                points.Add(set, ps[i].Value);
            }
            timelinePanel1.RePositioning();
            timelinePanel1.ResumeLayout();
        }
        /// <summary>
        /// Without Ctrl, clicking an unselected point replaces the selection, while clicking a
        /// selected one keeps the whole selection so the group can be dragged. With Ctrl, it
        /// toggles the point.
        /// </summary>
        private void SetSelected(KeyFramePoint point, bool add)
        {
            if (!add)
            {
                if (!selected.Contains(point))
                {
                    this.SelectClear();
                    point.Selected = true;
                    selected.Add(point);
                }
            }
            else
            {
                if (selected.Contains(point))
                {
                    point.Selected = false;
                    selected.Remove(point);
                }
                else
                {
                    point.Selected = true;
                    selected.Add(point);
                }
            }
        }
        /// <summary>
        /// Selects every point between the pivot and selectPoint, inclusive, by position in frame
        /// order, pivot first so it stays selected[0] for the next Shift-click. With keys 10, 20,
        /// 30 and 40 and pivot 20: clicking 40 selects 20, 30, 40, and clicking 10 selects 20, 10.
        /// </summary>
        private void SelectOfShift(KeyFramePoint pivot, KeyFramePoint selectPoint)
        {
            this.SelectClear();
            KeyFramePoint[] array = new KeyFramePoint[points.Count];
            points.Values.CopyTo(array, 0);
            int start = Array.IndexOf(array, selectPoint);
            if (pivot.Frame < selectPoint.Frame)
            {
                for (int i = Array.IndexOf(array, pivot); i <= start; i++)
                {
                    array[i].Selected = true;
                    selected.Add(array[i]);
                }
            }
            else
            {
                for (int i = Array.IndexOf(array, pivot); i >= start; i--)
                {
                    array[i].Selected = true;
                    selected.Add(array[i]);
                }
            }
        }
        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (this.historyRequest != null)
            {
                this.historyRequest(this, e);
            }
        }
        private void OnOverMouse(MouseEventArgs e)
        {
            if (this.overMouse != null)
            {
                this.overMouse(this, e);
            }
        }
        /// <summary>
        /// Raises the control's own KeyDown and KeyUp so handlers attached to the control see keys
        /// from its children.
        /// </summary>
        private void _KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }
        private void _KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }
        /// <summary>
        /// A click on the empty timeline clears the selection unless Ctrl or Shift is held.
        /// </summary>
        private void timelinePanel1_MouseClick(object sender, MouseEventArgs e)
        {
            if (PluginUtils.DownCtrl() || PluginUtils.DownShift())
            {
                return;
            }
            this.SelectClear();
        }
        private void timelinePanel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (requestKey != null)
            {
                // Integer division snaps to 10-pixel steps: e.X 35, scale 2, position 100 gives
                // 35/10 = 3, 3*2 = 6, frame 106.
                requestKey(position + e.X / 10 * scale);
            }
            this.SelectClear();
        }
        /// <summary>
        /// Opens the type dialog filled with the right-clicked point's type, then applies the
        /// result to every selected point. point_MouseDown selects on any button, so the clicked
        /// point is included; mode 0 shows an error instead.
        /// </summary>
        private void キーフレームタイプの変更_Click(object sender, EventArgs e)
        {
            if (interpolationmode > 0)
            {
                KeyFramePoint point = (KeyFramePoint)((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
                KeyFrameTypeWindow window = null;
                // The parameterless dialog is used for mode 1 with the default first name.
                // Otherwise the constructor matches the mode number, and a mode above 3 falls back
                // to the parameterless one.
                if (interpolationmode < 2 && interpolationname1 == "補間モード1")
                {
                    window = new KeyFrameTypeWindow();
                }
                else
                {
                    switch (interpolationmode)
                    {
                        case 1:
                            window = new KeyFrameTypeWindow(interpolationname1);
                            break;
                        case 2:
                            window = new KeyFrameTypeWindow(interpolationname1, interpolationname2);
                            break;
                        case 3:
                            window = new KeyFrameTypeWindow(interpolationname1, interpolationname2, interpolationname3);
                            break;
                        default:
                            window = new KeyFrameTypeWindow();
                            break;
                    }
                }
                window.Type = point.Type;
                if (window.ShowDialog() == DialogResult.OK)
                {
                    this.ChangeType(selected.ToArray(), window.Type);
                }
            }
            else
            {
                MessageBox.Show("このプロパティは固定点のみです", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// The clipboard must hold a KeyFrame[] in Serializable format whose first property passes
        /// check. Frames are shifted so the first element lands on the cursor: copied 40, 45 and 52
        /// with the cursor at 100 become 100, 105 and 112.
        /// </summary>
        private void キーフレームの貼り付け_Click(object sender, EventArgs e)
        {
            IDataObject a = Clipboard.GetDataObject();
            object get = a.GetData(DataFormats.Serializable);
            if (get != null && get.GetType().Equals(typeof(KeyFrame[])))
            {
                KeyFrame[] ks = (KeyFrame[])get;
                if (ks.Length > 0)
                {
                    if (check(ks[0].Property))
                    {
                        SelectClear();
                        int start = ks[0].Frame;
                        List<KeyFramePoint> removeList = new List<KeyFramePoint>();
                        List<KeyFramePoint> addList = new List<KeyFramePoint>();
                        for (int i = 0; i < ks.Length; i++)
                        {
                            ks[i].Frame = ks[i].Frame - start + cursor;
                            ks[i].Property = translate(ks[i].Property);
                            // Converts types this property cannot hold: mode 2 turns mode 3 into
                            // mode 2, mode 1 turns modes 2 and 3 into Changeable, and mode 0
                            // forces Fixed.
                            if (interpolationmode == 2 && ks[i].Type == KeyFrameType.InterpolationMode3)
                            {
                                ks[i].Type = KeyFrameType.InterpolationMode2;
                            }
                            else if (interpolationmode == 1 && (ks[i].Type == KeyFrameType.InterpolationMode2 || ks[i].Type == KeyFrameType.InterpolationMode3))
                            {
                                ks[i].Type = KeyFrameType.Changeable;
                            }
                            else if (interpolationmode == 0)
                            {
                                ks[i].Type = KeyFrameType.Fixed;
                            }
                            // Points already at target frames are collected and removed before the
                            // new ones are added, because AddPoint rejects a taken key.
                            if (points.ContainsKey(ks[i].Frame))
                            {
                                removeList.Add(points[ks[i].Frame]);
                            }
                        }
                        for (int i = 0; i < removeList.Count; i++)
                        {
                            RemovePoint(removeList[i].Frame);
                        }
                        for (int i = 0; i < ks.Length; i++)
                        {
                            KeyFramePoint point = ProcessingPoint(new KeyFramePoint(ks[i]));
                            AddPoint(point.Frame, point);
                            addList.Add(point);
                        }
                        ReLayout();

                        // One delegate serves both directions. undomethod true removes the pasted
                        // points and restores the replaced ones; false repeats the paste. Both
                        // records get the same arrays.
                        Action<KeyFramePoint[], KeyFramePoint[], bool> undo = delegate(KeyFramePoint[] removed, KeyFramePoint[] added, bool undomethod)
                        {
                            if (undomethod)
                            {
                                for (int i = 0; i < added.Length; i++)
                                {
                                    RemovePoint(added[i].Frame);
                                }
                                for (int i = 0; i < removed.Length; i++)
                                {
                                    AddPoint(removed[i].Frame, removed[i]);
                                }
                            }
                            else
                            {
                                for (int i = 0; i < removed.Length; i++)
                                {
                                    RemovePoint(removed[i].Frame);
                                }
                                for (int i = 0; i < added.Length; i++)
                                {
                                    AddPoint(added[i].Frame, added[i]);
                                }
                            }
                            ReLayout();
                        };
                        OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { removeList.ToArray(), addList.ToArray(), true }, new object[] { removeList.ToArray(), addList.ToArray(), false }, HistoryType.KeyFramePaste));
                    }
                    else
                    {
                        MessageBox.Show("コピーされたキーフレームは貼り付けることが出来ません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    MessageBox.Show("貼り付けるキーフレームが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else
            {
                MessageBox.Show("クリップボード上のデータはキーフレームではありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Puts the selected KeyFrames on the clipboard in the same format as copy, then removes
        /// the points. Undo re-adds the same objects at their frames, and redo removes them again.
        /// </summary>
        private void キーフレームの切り取り_Click(object sender, EventArgs e)
        {
            KeyFramePoint[] pointArray = selected.ToArray();
            SelectClear();
            KeyFrame[] frames = Array.ConvertAll(pointArray, delegate(KeyFramePoint point) { return point.KeyFrame; });
            Clipboard.SetData(DataFormats.Serializable, frames);
            for (int i = 0; i < pointArray.Length; i++)
            {
                RemovePoint(pointArray[i].Frame);
            }
            Action<KeyFramePoint[], bool> undo = delegate(KeyFramePoint[] point, bool undomethod)
            {
                if (undomethod)
                {
                    for (int i = 0; i < point.Length; i++)
                    {
                        AddPoint(point[i].Frame, point[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < point.Length; i++)
                    {
                        RemovePoint(point[i].Frame);
                    }
                }
            };
            OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { pointArray, true }, new object[] { pointArray, false }, HistoryType.KeyFrameCut));
        }
        /// <summary>
        /// Copies in selection order, not frame order, and paste anchors on the first element of
        /// that array.
        /// </summary>
        private void キーフレームのコピー_Click(object sender, EventArgs e)
        {
            KeyFramePoint[] pointArray = selected.ToArray();
            KeyFrame[] frames = Array.ConvertAll(pointArray, delegate(KeyFramePoint point) { return point.KeyFrame; });
            Clipboard.SetData(DataFormats.Serializable, frames);
        }
        /// <summary>
        /// Works like cut, without touching the clipboard.
        /// </summary>
        private void キーフレームの削除_Click(object sender, EventArgs e)
        {
            KeyFramePoint[] pointArray = selected.ToArray();
            this.SelectClear();
            for (int i = 0; i < pointArray.Length; i++)
            {
                RemovePoint(pointArray[i].Frame);
            }

            Action<KeyFramePoint[], bool> undo = delegate(KeyFramePoint[] point, bool undomethod)
            {
                if (undomethod)
                {
                    for (int i = 0; i < point.Length; i++)
                    {
                        AddPoint(point[i].Frame, point[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < point.Length; i++)
                    {
                        RemovePoint(point[i].Frame);
                    }
                }
            };
            OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { pointArray, true }, new object[] { pointArray, false }, HistoryType.KeyFrameDelete));
        }
        /// <summary>
        /// Steps every selected point's type based on the double-clicked point's type. In mode 3
        /// the cycle is Fixed, Changeable, mode 2, mode 3, Fixed; in mode 1 it is Fixed,
        /// Changeable, Fixed. A type outside the cycle opens the dialog.
        /// </summary>
        private void point_DoubleClick(object sender, EventArgs e)
        {
            if (selected.Count > 0)
            {
                KeyFramePoint point = (KeyFramePoint)sender;
                KeyFrameType next = KeyFrameType.None;
                switch (point.Type)
                {
                    case KeyFrameType.Fixed:
                        if (interpolationmode > 0)
                        {
                            next = KeyFrameType.Changeable;
                        }
                        break;
                    case KeyFrameType.Changeable:
                        if (interpolationmode > 1)
                        {
                            next = KeyFrameType.InterpolationMode2;
                        }
                        else
                        {
                            next = KeyFrameType.Fixed;
                        }
                        break;
                    case KeyFrameType.InterpolationMode2:
                        if (interpolationmode > 2)
                        {
                            next = KeyFrameType.InterpolationMode3;
                        }
                        else
                        {
                            next = KeyFrameType.Fixed;
                        }
                        break;
                    case KeyFrameType.InterpolationMode3:
                        next = KeyFrameType.Fixed;
                        break;
                    default:
                        KeyFrameTypeWindow window = new KeyFrameTypeWindow();
                        window.Type = point.Type;
                        if (window.ShowDialog() == DialogResult.OK)
                        {
                            next = window.Type;
                        }
                        break;
                }
                if (next != KeyFrameType.None)
                {
                    ChangeType(selected.ToArray(), next);
                }
                timelinePanel1.Refresh();
            }
        }
        /// <summary>
        /// Shift without Ctrl extends a range from selected[0], Ctrl toggles, and a plain click
        /// selects. A left press also starts a drag: it records X and sets Tag true on the selected
        /// points until mouse up.
        /// </summary>
        private void point_MouseDown(object sender, MouseEventArgs e)
        {
            KeyFramePoint point = (KeyFramePoint)sender;
            bool AddSelection = PluginUtils.DownCtrl();
            bool shift = PluginUtils.DownShift();
            if (!shift || AddSelection)
            {
                SetSelected(point, AddSelection);
            }
            else
            {
                if (selected.Count > 0 && points.Count > 1)
                {
                    SelectOfShift(selected[0], point);
                }
                else
                {
                    SetSelected(point, false);
                }
            }
            if (e.Button == MouseButtons.Left)
            {
                move = true;
                moved = false;
                clickPoint = e.X;
                for (int i = 0; i < selected.Count; i++)
                {
                    selected[i].Tag = true;
                }
            }
        }
        private void point_MouseMove(object sender, MouseEventArgs e)
        {
            if (move)
            {
                // e.X is relative to the dragged point, which itself moves, so after each step the
                // offset from clickPoint shrinks and clickPoint never needs resetting. Division
                // truncates: 27 px gives 2 steps (20 px), and 9 px gives none.
                int moveDistance = (e.X - clickPoint) / 10;
                if (moveDistance != 0)
                {
                    moveDistance *= 10;
                    for (int i = 0; i < selected.Count; i++)
                    {
                        selected[i].Left = selected[i].Left + moveDistance;
                    }
                    moved = true;
                }
            }
        }
        /// <summary>
        /// When the drag ends, each point's new Left is converted to a frame and applied through
        /// PositionChange. History is recorded only for points whose frame really changed.
        /// </summary>
        private void point_MouseUp(object sender, MouseEventArgs e)
        {
            if (move)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    selected[i].Tag = null;
                }
                move = false;
                if (moved)
                {
                    // Sorted ascending so that selected[0] is the earliest point, the one checked
                    // against frame 0.
                    selected.Sort(delegate(KeyFramePoint x, KeyFramePoint y) { return x.Frame - y.Frame; });
                    Dictionary<KeyFramePoint, KeyValuePair<int, KeyFramePoint>> setDic = new Dictionary<KeyFramePoint, KeyValuePair<int, KeyFramePoint>>();
                    Dictionary<KeyFramePoint, KeyValuePair<int, KeyFramePoint>> prevueDic = new Dictionary<KeyFramePoint, KeyValuePair<int, KeyFramePoint>>();
                    List<KeyValuePair<int, KeyFramePoint>> undoList = new List<KeyValuePair<int, KeyFramePoint>>();
                    List<KeyValuePair<int, KeyFramePoint>> redoList = new List<KeyValuePair<int, KeyFramePoint>>();
                    int push = 0;
                    // With キーフレーム移動範囲の制限LToolStripMenuItem checked, push shifts everything by the
                    // amount the earliest point would fall below frame 0. Left -20, scale 1,
                    // position 0 gives check -2 and push 2, so all points move 2 frames later and
                    // keep their spacing.
                    if (キーフレーム移動範囲の制限LToolStripMenuItem.Checked && selected.Count > 0)
                    {
                        int check = selected[0].Left / 10 * scale + position;
                        if (check < 0)
                        {
                            push = -check;
                        }
                    }
                    for (int i = 0; i < selected.Count; i++)
                    {
                        int frame = selected[i].Frame;
                        int sai = selected[i].Left / 10 * scale + position + push;
                        if (frame != sai)
                        {
                            undoList.Add(new KeyValuePair<int, KeyFramePoint>(selected[i].Frame, selected[i]));
                            redoList.Add(new KeyValuePair<int, KeyFramePoint>(sai, selected[i]));
                        }

                        prevueDic.Add(selected[i], new KeyValuePair<int, KeyFramePoint>(selected[i].Frame, selected[i]));
                        setDic.Add(selected[i], new KeyValuePair<int, KeyFramePoint>(sai, selected[i]));
                    }
                    // Reversing puts the latest frame first, so PositionChange places later points
                    // before earlier ones when it resolves collisions.
                    undoList.Reverse();
                    redoList.Reverse();
                    PositionChange(redoList.ToArray());

                    // A point may be bumped back onto its old frame during placement. Its pairs
                    // are then dropped from both lists so a move that changed nothing is not
                    // recorded. KeyValuePair compares by value, so Remove finds the entry, and for
                    // pairs never added Remove does nothing.
                    for (int i = 0; i < selected.Count; i++)
                    {
                        if (prevueDic[selected[i]].Key == selected[i].Frame)
                        {
                            undoList.Remove(prevueDic[selected[i]]);
                            redoList.Remove(setDic[selected[i]]);
                        }
                    }
                    if (undoList.Count > 0)
                    {
                        Action<KeyValuePair<int, KeyFramePoint>[]> undo = new Action<KeyValuePair<int, KeyFramePoint>[]>(this.PositionChange);
                        // Undo passes the old frames to PositionChange, and redo the new ones.
                        OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { undoList.ToArray() }, new object[] { redoList.ToArray() }, HistoryType.KeyFrameMove));
                    }
                }
                timelinePanel1.Refresh();
            }
        }
        /// <summary>
        /// Selects every point in frame order, after clearing the current selection.
        /// </summary>
        private void すべてのキーフレームを選択AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectClear();

            KeyFramePoint[] pointArray = new KeyFramePoint[points.Count];
            points.Values.CopyTo(pointArray, 0);
            for (int i = 0; i < pointArray.Length; i++)
            {
                pointArray[i].Selected = true;
            }
            selected.AddRange(pointArray);
        }
        /// <summary>
        /// The track menu's paste item runs the same handler as a point's paste item.
        /// </summary>
        private void キーフレームを貼り付けPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            キーフレームの貼り付け_Click(sender, e);
        }
        /// <summary>
        /// Asks for an offset and shifts every keyframe by it through BoundKeyFrame, recording undo
        /// with the negated value. An offset of 0 is ignored, and an empty track shows an error.
        /// </summary>
        private void キーフレームの位置調整MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (points.Count > 0)
            {
                AdjustKeyFrameWindow window = new AdjustKeyFrameWindow();
                if (window.ShowDialog() == DialogResult.OK && window.Adjust != 0)
                {
                    BoundKeyFrame(window.Adjust);
                    Action<int> undo = (f) =>
                    {
                        BoundKeyFrame(f);
                    };
                    OnHistoryRequest(HistoryFactory.MakeSingle(undo, new object[] { -window.Adjust }, new object[] { window.Adjust }, HistoryType.KeyFrameMove));
                }
            }
            else
            {
                MessageBox.Show("キーフレームがありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
