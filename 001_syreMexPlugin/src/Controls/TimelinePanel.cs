/*
 * Draws a frame ruler in which each frame step is a 10-pixel column, and places keyframe marker
 * labels on it. Setting Position (the first visible frame), TimelineScale (frames per column) or
 * CursorPoint repaints the control. Paint draws the grid, then coloured spans between neighbouring
 * key frames, then the cursor. The marker list is sorted by Frame before every layout pass, so
 * neighbours in the list are neighbours in time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace syreMex.Plugin.Controls
{
    public partial class TimelinePanel : UserControl
    {
        public TimelinePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Frames per 10-pixel column; every pixel formula divides by it, so a zero scale throws
        /// DivideByZeroException.
        /// </summary>
        private int scale = 1;

        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;

                this.Refresh();
                this.RePositioning();
            }
        }

        private int position;

        private int cursor;
        public int CursorPoint
        {
            get
            {
                return cursor;
            }
            set
            {
                cursor = value;

                this.Refresh();
            }
        }


        private List<KeyFramePoint> points = new List<KeyFramePoint>();

        public void Add(KeyFramePoint point)
        {
            points.Add(point);
            this.ReLayout();
        }

        public void Remove(KeyFramePoint point)
        {
            points.Remove(point);
            this.ReLayout();
        }

        /// <summary>
        /// Rebuilds the child controls from the list after Add or Remove. Each term of Left is
        /// divided separately: with scale 2, Position 10 and Frame 17, Left is (17/2 - 10/2) * 10 =
        /// (8 - 5) * 10 = 30 pixels.
        /// </summary>
        public void ReLayout()
        {
            this.Controls.Clear();
            points.Sort((KeyFramePoint x, KeyFramePoint y) => { return x.Frame - y.Frame; });

            for (int i = 0; i < points.Count; i++)
            {
                points[i].Left = ((points[i].Frame / scale) - (position / scale)) * 10;
            }

            this.Controls.AddRange(points.ToArray());
        }

        /// <summary>
        /// Moves the existing markers without rebuilding them, and leaves any marker whose Tag
        /// holds boolean true at its current Left.
        /// </summary>
        public void RePositioning()
        {
            points.Sort((KeyFramePoint x, KeyFramePoint y) => { return x.Frame - y.Frame; });

            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].Tag == null || (!(points[i].Tag is bool)) || !((bool)points[i].Tag))
                {
                    points[i].Left = ((points[i].Frame / scale) - (position / scale)) * 10;
                }
            }
        }

        public int TimelineScale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                this.Refresh();
                this.RePositioning();
            }
        }

        private void TimelinePanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // x walks the columns and f counts the frame step drawn in each, starting one past the
            // first visible step. Every step divisible by 5 gets an 11-pixel grey band, so with
            // Position 0 and scale 1 the band is at x = 40.
            for (int x = 0, f = position / scale + 1; x < this.Width; x += 10, f++)
            {
                if (f % 5 <= 0)
                {
                    g.FillRectangle(Brushes.LightGray, x, 0, 11, this.Height);
                }

                g.DrawLine(Pens.Black, x, 0, x, this.Height);
            }

            this.RePositioning();

            // Each key frame's Type colours the span from it to the next key frame: blue for
            // Changeable, red for mode 2 and green for mode 3. Other types draw nothing, and a
            // single key frame has no span.
            if (points.Count > 1)
            {
                KeyFramePoint current = points[0];
                using (Brush changeable = new SolidBrush(Color.FromArgb(128, 64, 64, 255)))
                using (Brush interp2 = new SolidBrush(Color.FromArgb(128, 255, 64, 64)))
                using (Brush interp3 = new SolidBrush(Color.FromArgb(128, 64, 255, 64)))
                {
                    for (int i = 1; i < points.Count; i++)
                    {
                        int tmpFrame = current.Frame;
                        switch (current.Type)
                        {
                            case Utils.KeyFrameType.Changeable:
                                current = points[i];
                                g.FillRectangle(changeable, ((tmpFrame / scale) - (position / scale)) * 10, 0, ((current.Frame / scale) - (tmpFrame / scale)) * 10, this.Height);
                                break;
                            case Utils.KeyFrameType.InterpolationMode2:
                                current = points[i];
                                g.FillRectangle(interp2, ((tmpFrame / scale) - (position / scale)) * 10, 0, ((current.Frame / scale) - (tmpFrame / scale)) * 10, this.Height);
                                break;
                            case Utils.KeyFrameType.InterpolationMode3:
                                current = points[i];
                                g.FillRectangle(interp3, ((tmpFrame / scale) - (position / scale)) * 10, 0, ((current.Frame / scale) - (tmpFrame / scale)) * 10, this.Height);
                                break;
                            default:
                                current = points[i];
                                break;
                        }
                    }
                }

            }

            {
                // Like the markers, each term is divided separately, so cursor 7 with Position 2
                // and scale 2 gives (3 - 1) * 10 = 20. The block is drawn whenever some part of
                // its 11 pixels can fall inside the control.
                int point = ((cursor / scale) - (position / scale)) * 10;
                if (point > -11 && point < this.Width)
                {
                    Brush cursorBrush = new SolidBrush(Color.FromArgb(127, 255, 64, 127));
                    g.FillRectangle(cursorBrush, point, 0, 11, this.Height);
                    cursorBrush.Dispose();
                }
            }
        }
    }

    public class KeyFramePoint : Label
    {
        private bool selected;

        public KeyFramePoint(Utils.KeyFrame frame)
        {
            Frame = frame.Frame;
            Type = frame.Type;
            EffectProperty = frame.Property;
            BackColor = Color.Gray;
        }

        public KeyFramePoint(int frame, Interface.IEffectProperty property)
        {
            Frame = frame;
            EffectProperty = property;
            BackColor = Color.Gray;
        }

        /// <summary>
        /// 呼び出すたびに新しい KeyFrame を返します。クリップボードや貼り付けで書き換えられても、この点は
        /// 変わりません。
        /// </summary>
        public Utils.KeyFrame KeyFrame
        {
            get { return new Utils.KeyFrame { Frame = Frame, Property = EffectProperty, Type = Type }; }
        }

        public Interface.IEffectProperty EffectProperty
        {
            get;
            set;
        }

        /// <summary>
        /// 選択の表示だけを切り替えます。選択の状態は PropertyEditSkeleton が持ちます。
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                BackColor = value ? Color.OrangeRed : Color.Gray;
            }
        }

        public int Frame
        {
            get;
            set;
        }

        public Utils.KeyFrameType Type
        {
            get;
            set;
        }
    }
}
