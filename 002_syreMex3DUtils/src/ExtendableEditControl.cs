/*
 * A collapsible group row: a toggle image and a name label across the top, and a panel below that
 * stacks child property editors one under another. AddControl puts each child in the panel,
 * subscribes to its history, extend, focus and key events, and recomputes the layout. Timeline
 * state set on the group (length, position, cursor, splitter, scale) is copied to every child, so
 * children always follow the group. The toggle switches the height between the header height and
 * the full stacked height, then raises ExtendMenu so the containers above can lay themselves out
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.History;

namespace syreMex._3DUtils
{
    public class ExtendableEditControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private Panel panel1;
        private int scale = 1;
        /// <summary>
        /// Children in the order they were added; every fan-out property and SynchronizeKeyFrame
        /// walks this list.
        /// </summary>
        private List<IPropertyEditControl> controls = new List<IPropertyEditControl>();

        /// <summary>
        /// extended is true while the panel is shown; restHeight is the header height alone, and
        /// extendHeight is restHeight plus the stacked height of all children.
        /// </summary>
        public bool extended;
        public int restHeight;
        public int extendHeight;

        /// <summary>
        /// Last values given to the fan-out properties, returned by their getters.
        /// </summary>
        private int l;
        private int pos;
        private int split;
        private int cursor;

        public event EventHandler ExtendMenu;
        public event EventHandler<HistoryEventArgs> HistoryRequest;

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Image = global::syreMex._3DUtils.Properties.Resources.e1;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 17);
            this.label1.TabIndex = 0;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(17, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(178, 17);
            this.label2.TabIndex = 1;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(17, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 100);
            this.panel1.TabIndex = 2;
            // 
            // ExtendableEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "ExtendableEditControl";
            this.Size = new System.Drawing.Size(195, 17);
            this.ClientSizeChanged += new System.EventHandler(this.ExtendableEditControl_ClientSizeChanged);
            this.ResumeLayout(false);

        }
        public ExtendableEditControl()
        {
            InitializeComponent();
            restHeight = 17;
            this.Height = restHeight;
        }

        public virtual string PropertyName
        {
            get { return label2.Text; }
            set { label2.Text = value; }
        }

        /// <summary>
        /// Stores the value and pushes it to every child; children added later do not get it until
        /// it is set again.
        /// </summary>
        public virtual int Length
        {
            get { return l; }
            set
            {
                l = value;
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Length = value;
                }
            }
        }

        public virtual int Position
        {
            get { return pos; }
            set
            {
                pos = value;
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Position = value;
                }
            }
        }

        public virtual int CursorPoint
        {
            get { return cursor; }
            set
            {
                cursor = value;
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].CursorPoint = value;
                }
            }
        }

        /// <summary>
        /// Children sit in a panel shifted right by the toggle's width, so each child gets the
        /// value minus that width to keep its splitter on the same screen column as the group's.
        /// With a 17-pixel toggle, 200 becomes 183.
        /// </summary>
        public virtual int SplitterDistance
        {
            get { return split; }
            set
            {
                split = value;
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].SplitterDistance = value - label1.Width;
                }
            }
        }

        /// <summary>
        /// Only children that implement IScalingTimeline get the scale; other children are skipped.
        /// </summary>
        public virtual int TimelineScale
        {
            get { return scale; }
            set
            {
                scale = value;
                for (int i = 0; i < controls.Count; i++)
                {
                    if (controls[i] is IScalingTimeline)
                    {
                        ((IScalingTimeline)controls[i]).TimelineScale = value;
                    }
                }
            }
        }

        /// <summary>
        /// Always true, so a parent that checks this flag always forwards keyframe moves to this
        /// group.
        /// </summary>
        public virtual bool Synchronize
        {
            get { return true; }
        }

        public int ExtendSwitchSize
        {
            get { return label1.Width; }
        }

        /// <summary>
        /// Forwards the move only to children that implement ISynchronizeKeyFrame and report
        /// Synchronize as true.
        /// </summary>
        public virtual void SynchronizeKeyFrame(int moved)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                if (controls[i] is ISynchronizeKeyFrame)
                {
                    ISynchronizeKeyFrame es = (ISynchronizeKeyFrame)controls[i];
                    if (es.Synchronize)
                    {
                        es.SynchronizeKeyFrame(moved);
                    }
                }
            }
        }

        /// <summary>
        /// The control must also be a Control, or the cast below throws after the event handlers
        /// have already been attached. The child's Enter, KeyDown and KeyUp are raised again as
        /// this group's own, so a parent only needs to listen to the group.
        /// </summary>
        public virtual void AddControl(IPropertyEditControl control)
        {
            control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
            if (control is IExtendEvent)
            {
                ((IExtendEvent)control).ExtendMenu += new EventHandler(ExtendableEditControl_ExtendMenu);
            }
            Control c = (Control)control;
            c.Enter += new EventHandler(c_Enter);
            c.KeyDown += new KeyEventHandler(c_KeyDown);
            c.KeyUp += new KeyEventHandler(c_KeyUp);
            panel1.Controls.Add((Control)control);
            controls.Add(control);
            ReLayout();
        }

        /// <summary>
        /// Stacks the panel's children top to bottom at full panel width. Two children 17 pixels
        /// high give a 34-pixel panel and an extendHeight of 51. The group's own Height is not
        /// changed here.
        /// </summary>
        public void ReLayout()
        {
            extendHeight = 0;
            for(int i=0;i<panel1.Controls.Count;i++)
            {
                panel1.Controls[i].Top = extendHeight;
                panel1.Controls[i].Width = panel1.Width;
                extendHeight += panel1.Controls[i].Height;
            }
            panel1.Height = extendHeight;
            extendHeight += restHeight;
        }

        private void OnExtendMenu(object sender, EventArgs e)
        {
            if (ExtendMenu != null)
            {
                ExtendMenu(sender, e);
            }
        }

        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(this, e);
            }
        }

        /// <summary>
        /// The panel fills the width to the right of the toggle, and ReLayout then widens every
        /// child to match.
        /// </summary>
        private void ExtendableEditControl_ClientSizeChanged(object sender, EventArgs e)
        {
            panel1.Width = this.Width - label1.Width;
            ReLayout();
        }

        /// <summary>
        /// Raises ExtendMenu with the group as sender after the height has changed, so a parent can
        /// lay itself out with the new size.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {
            if (extended)
            {
                this.Height = restHeight;
                label1.Image = global::syreMex._3DUtils.Properties.Resources.e1;
                extended = false;
            }
            else
            {
                this.Height = extendHeight;
                label1.Image = global::syreMex._3DUtils.Properties.Resources.e2;
                extended = true;
            }
            OnExtendMenu(this, e);
        }

        private void label2_Click(object sender, EventArgs e)
        {
            OnEnter(e);
        }

        /// <summary>
        /// Sent on again with the group as sender, which hides the child that made the request.
        /// </summary>
        void control_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(e);
        }

        /// <summary>
        /// A nested group has opened or closed. The stacked height is always recomputed, but the
        /// new height is only applied and passed upward while this group is open; a closed group
        /// keeps its header height.
        /// </summary>
        void ExtendableEditControl_ExtendMenu(object sender, EventArgs e)
        {
            ReLayout();
            if (extended)
            {
                this.Height = extendHeight;
                OnExtendMenu(sender, e);
            }
        }

        void c_KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        void c_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        void c_Enter(object sender, EventArgs e)
        {
            OnEnter(e);
        }
    }
}
