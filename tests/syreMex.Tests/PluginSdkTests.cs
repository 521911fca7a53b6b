/*
 * Exercises the plugin SDK: explicit conversions between property types, value equality, the
 * interpolation helpers in PluginUtils, the key frame logic and undo history of the edit controls,
 * copy and paste through their context menus, and the stepped Parallel.For. The edit control tests
 * give a control its default property first and then its key frames, and read values back with
 * GetProperty. History records are caught from the HistoryRequest event and replayed with Undo and
 * Redo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
	public class PluginSdkTests
	{
		// float から int への変換は切り捨て、int に収まらない上限・下限は int の端に合わせる
		[Fact]
		public void ConversionsTruncateAndClampLimits()
		{
			// The float value -2.7 truncates toward zero to -2. The max of float.MaxValue does not
			// fit in int and becomes int.MaxValue, the min of -1.5 becomes -1, and the name
			// carries over.
			Int32Property i = (Int32Property)new SingleProperty("s", -2.7f, float.MaxValue, -1.5f);
			Assert.Equal(new object[] { "s", -2, int.MaxValue, -1 }, new object[] { i.PropertyName, i.TypeSafeValue, i.Max, i.Min });
			SingleProperty s = (SingleProperty)new Int32Property("i", 7, 10, 3);
			Assert.Equal(new[] { 7f, 10f, 3f }, new[] { s.TypeSafeValue, s.Max, s.Min });

			PointProperty p = (PointProperty)new PointFProperty("p", new PointF(1.9f, -3.5f));
			Assert.Equal(new Point(1, -3), p.TypeSafeValue);
			Assert.Equal(new[] { int.MaxValue, int.MinValue, int.MaxValue, int.MinValue }, new[] { p.XMax, p.XMin, p.YMax, p.YMin });
			// The arguments after the size are width max, width min, height max and height min.
			// 1e10 clamps to int.MaxValue, while 0.5 and 100.7 truncate to 0 and 100.
			SizeProperty z = (SizeProperty)new SizeFProperty("z", new SizeF(4.99f, 2.5f), 1e10f, 0.5f, 100.7f, 0);
			Assert.Equal(new[] { 4, 2, int.MaxValue, 0, 100, 0 }, new[] { z.Width, z.Height, z.WidthMax, z.WidthMin, z.HeightMax, z.HeightMin });
			// Converting back cannot restore the dropped fractions, so 4.99 × 2.5 comes back as 4
			// × 2.
			Assert.Equal(new SizeF(4, 2), ((SizeFProperty)z).TypeSafeValue);

			// Value folds whole turns into degrees: 2 × 360 + 45 = 765, with the 0.8 degree
			// dropped.
			RadianProperty r = (RadianProperty)new RadianFProperty("r", 2, 45.8f);
			Assert.Equal(new[] { 2, 45, 765 }, new[] { r.Rotate, r.Angle, (int)r.Value });
		}

		// Value は値で比べる: 名前付きの色と同じ ARGB の色は等しい
		[Fact]
		public void ValuesCompareByValue()
		{
			Assert.Equal(new ColorProperty("a", Color.White).Value, new ColorProperty("b", Color.FromArgb(255, 255, 255)).Value);
			// The values are equal although only the second property has explicit limits, so
			// limits are not part of Value.
			Assert.Equal(new PointFProperty("a", new PointF(1, 2)).Value, new PointFProperty("b", new PointF(1, 2), 5, 0, 5, 0).Value);
		}

		[Fact]
		public void InterpolationAtAndBetweenKeys()
		{
			// This is linear between (10, 0) and (20, 100): frame 15 is halfway, giving 50.
			Assert.Equal(50.0, PluginUtils.CalcParameter(10, 0.0, 20, 100.0, 15), 6);
			// A quarter of the way to ±10 is ±2.5. The expected 3 and -3 show that integer results
			// round halves away from zero.
			Assert.Equal(new[] { 3, -3 }, new[] { PluginUtils.CalcParameter(0, 0, 4, 10, 1), PluginUtils.CalcParameter(0, 0, 4, -10, 1) });
			Assert.Equal(new Point(5, -5), PluginUtils.CalcParameter(0, new Point(0, 0), 4, new Point(10, -10), 2));
			// CatmullRom はキーで端の値を取り、等間隔の直線上の点なら直線を返す
			Assert.Equal(10.0, PluginUtils.CatmullRom(0.0, 10, 20, 30, 5, 15, 5), 6);
			Assert.Equal(20.0, PluginUtils.CatmullRom(0.0, 10, 20, 30, 5, 15, 15), 6);
			Assert.Equal(15.0, PluginUtils.CatmullRom(0.0, 10, 20, 30, 5, 15, 10), 6);
			// At the midpoint the Catmull-Rom weights are (-1, 9, 9, -1) / 16, so (0 + 0 + 900 -
			// 0) / 16 = 56.25.
			Assert.Equal(56.25, PluginUtils.CatmullRom(0.0, 0, 100, 0, 0, 10, 5), 6);
			// 両端の 2 次微分が 0 のスプライン: (0,0) (10,100) (20,0) (30,100) はキーを通り、5 で 75、15 で 50、範囲外は端の値
			Assert.Equal(new double[] { 0, 75, 100, 50, 100, 100 }, new[] { -1, 5, 10, 15, 30, 40 }.Select(x => PluginUtils.Spline(3, new[] { 0, 10, 20, 30 }, new double[] { 0, 100, 0, 100 }, x)));
			// 3 点 (0,0) (10,100) (20,0) の 5 では 68.75
			int[] f = { 0, 10, 20 };
			// The integer overload rounds the spline's 68.75 to 69.
			Assert.Equal(69, PluginUtils.Spline(2, f, new[] { 0, 100, 0 }, 5));
			// Each component is splined on its own: widths 0, 100, 0 give 68.75 and heights stay
			// 0.
			Assert.Equal(new SizeF(68.75f, 0), PluginUtils.Spline(2, f, new[] { new SizeF(0, 0), new SizeF(100, 0), new SizeF(0, 0) }, 5));
		}

		/// <summary>
		/// Builds a control with default 7 and keys 0, 100, 0 at frames 0, 10 and 20, all of one
		/// type. The limits of ±1000 keep every value in range.
		/// </summary>
		static SingleEditControl Control3Keys(KeyFrameType type)
		{
			SingleEditControl c = new SingleEditControl("値");
			c.SetDefaultProperty(new SingleProperty("値", 7, 1000, -1000));
			c.SetKeyFrames(new[] { 0, 10, 20 }.Select(f => new KeyFrame { Frame = f, Type = type, Property = new SingleProperty("値", f == 10 ? 100 : 0, 1000, -1000) }).ToArray());
			return c;
		}

		/// <summary>
		/// At frame 5, Fixed holds the previous key's 0 and Changeable interpolates linearly to 50.
		/// The two interpolation modes give the Catmull-Rom and three point spline values checked
		/// in InterpolationAtAndBetweenKeys.
		/// </summary>
		[Theory]
		[InlineData(KeyFrameType.Fixed, 0)]
		[InlineData(KeyFrameType.Changeable, 50)]
		[InlineData(KeyFrameType.InterpolationMode2, 56.25)]
		[InlineData(KeyFrameType.InterpolationMode3, 68.75)]
		public void EditControlInterpolatesByKeyFrameType(KeyFrameType type, double at5)
		{
			using (SingleEditControl c = Control3Keys(type))
			{
				Assert.Equal((float)at5, ((SingleProperty)c.GetProperty(5)).TypeSafeValue, 3);
				Assert.Equal(100f, ((SingleProperty)c.GetProperty(10)).TypeSafeValue);
				// Past the last key, that key's value is held.
				Assert.Equal(0f, ((SingleProperty)c.GetProperty(25)).TypeSafeValue);
			}
		}

		[Fact]
		public void SetPropertyAtCursorIsUndoneAndRedone()
		{
			using (SingleEditControl c = new SingleEditControl("値"))
			{
				List<HistoryEventArgs> records = new List<HistoryEventArgs>();
				c.HistoryRequest += (s, e) => records.Add(e);
				c.SetDefaultProperty(new SingleProperty("値", 0, 100, 0));
				c.CursorPoint = 5;
				// With no key at the cursor, the first call adds one. The second call with the
				// same value is expected to record nothing, and the third records a change.
				c.SetProperty(new SingleProperty("値", 42, 100, 0));
				c.SetProperty(new SingleProperty("値", 42, 100, 0));
				c.SetProperty(new SingleProperty("値", 43, 100, 0));
				Func<string> state = () => string.Join(",", c.GetKeyFrames().Select(k => k.Frame + ":" + k.Property.Value));
				Assert.Equal("5:43", state());
				Assert.Equal(new[] { HistoryType.KeyFrameAdd, HistoryType.PropertyChange }, records.Select(r => r.History.Type).ToArray());

				// Records are undone newest first. Undoing the add removes the key, so frame 5
				// falls back to the default 0.
				records[1].History.Undo();
				Assert.Equal("5:42", state());
				records[0].History.Undo();
				Assert.Equal("", state());
				Assert.Equal(0f, ((SingleProperty)c.GetProperty(5)).TypeSafeValue);
				records[0].History.Redo();
				records[1].History.Redo();
				Assert.Equal("5:43", state());
			}
		}

		/// <summary>
		/// First throws if no item carries this text, so a renamed menu item fails the test here.
		/// </summary>
		static ToolStripItem Item(ContextMenuStrip menu, string text)
		{
			return menu.Items.Cast<ToolStripItem>().First(i => i.Text == text);
		}

		// すべて選択してコピーし、別のコントロールのカーソル位置 (100) から貼り付ける。Int32 のキーは Single に変換される
		[Fact]
		public void KeyFramesCopiedPasteIntoAnotherControl()
		{
			using (Int32EditControl from = new Int32EditControl("数"))
			using (SingleEditControl to = new SingleEditControl("値"))
			{
				from.SetDefaultProperty(new Int32Property("数", 0, 100, 0));
				from.SetKeyFrames(new[] { new KeyFrame { Frame = 40, Type = KeyFrameType.Changeable, Property = new Int32Property("数", 10, 100, 0) }, new KeyFrame { Frame = 45, Type = KeyFrameType.Fixed, Property = new Int32Property("数", 20, 100, 0) } });
				to.SetDefaultProperty(new SingleProperty("値", 0, 100, 0));
				to.CursorPoint = 100;
				int pasted = 0;
				to.HistoryRequest += (s, e) => pasted++;

				// Reaches the timeline by position: the control's first child is a SplitContainer,
				// and its Panel2 holds the timeline. The timeline's own menu selects all keys, and
				// the menu of its first child copies them.
				Control timeline = ((SplitContainer)from.Controls[0]).Panel2.Controls[0];
				Item(timeline.ContextMenuStrip, "すべてのキーフレームを選択(&A)").PerformClick();
				Item(timeline.Controls[0].ContextMenuStrip, "キーフレームのコピー(&C)").PerformClick();
				Item(((SplitContainer)to.Controls[0]).Panel2.Controls[0].ContextMenuStrip, "キーフレームを貼り付け(&P)").PerformClick();

				// The whole paste arrives as one history record.
				Assert.Equal(1, pasted);
				// Keys keep their offset from the first copied key (40→100, 45→105) and their
				// types. They take the target's property name, and the Int32 values 10 and 20
				// become Single.
				Assert.Equal(new[] { "100 Changeable 値 10", "105 Fixed 値 20" }, to.GetKeyFrames().Select(k => k.Frame + " " + k.Type + " " + k.Property.PropertyName + " " + ((SingleProperty)k.Property).TypeSafeValue));
			}
		}

		// 4 つおきの添字だけを処理し、戻ったときにはすべて終わっている
		[Fact]
		public void SteppedParallelForVisitsEveryStep()
		{
			int[] buffer = new int[4001];
			// The step visits 3, 7, …, 3999, and the next value 4003 is past the end. Index 4000
			// (4000 % 4 == 0) must stay 0.
			syreMex.Plugin.Threading.Parallel.For(3, buffer.Length, i => buffer[i] += i, i => i + 4);
			Assert.Equal(Enumerable.Range(0, buffer.Length).Select(i => i % 4 == 3 ? i : 0), buffer);
		}
	}
}
