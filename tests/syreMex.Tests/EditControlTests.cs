/*
 * Drives the plugin edit controls directly. Each test sets a default property and keyframes, then
 * reads GetProperty at chosen frames to see interpolation, holding, angle conversion or the raw
 * frame. The timeline tests use a Host stub whose three tracks differ only in media type. They
 * check which tracks the control lists, how a selection reads back by frame, how the recorded
 * history undoes it, and how TimelineProperty serializes without its host.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
	public class EditControlTests
	{
		/// <summary>
		/// Builds one keyframe from its frame, type and property value.
		/// </summary>
		static KeyFrame Key(int frame, KeyFrameType type, IEffectProperty property)
		{
			return new KeyFrame { Frame = frame, Type = type, Property = property };
		}

		// 0 から 10 へリニアに透明な黒から白 (3 では各成分 76.5 を四捨五入)、それより前は既定の赤
		[Fact]
		public void ColorInterpolatesLinearChannels()
		{
			using (ColorEditControl c = new ColorEditControl("色"))
			{
				c.SetDefaultProperty(new ColorProperty("色", Color.Red));
				c.SetKeyFrames(new[] { Key(0, KeyFrameType.Changeable, new ColorProperty("色", Color.FromArgb(0, 0, 0, 0))), Key(10, KeyFrameType.Fixed, new ColorProperty("色", Color.White)) });
				Func<int, int> at = f => ((ColorProperty)c.GetProperty(f)).TypeSafeValue.ToArgb();
				// Before the first key, GetProperty returns the default red. From the last key on,
				// the last value holds, so frames 10 and 20 both give -1, which is ToArgb of
				// opaque white.
				Assert.Equal(new[] { Color.Red.ToArgb(), Color.FromArgb(77, 77, 77, 77).ToArgb(), -1, -1 }, new[] { at(-1), at(3), at(10), at(20) });
			}
		}

		// 文字列と反転ボタンは補間せず次のキーフレームまで保つ
		[Fact]
		public void StringAndReverseHoldUntilNextKey()
		{
			using (StringEditControl s = new StringEditControl("テキスト"))
			using (ReverseEditControl r = new ReverseEditControl("表示"))
			{
				s.SetDefaultProperty(new StringProperty("テキスト", "Text"));
				s.SetKeyFrames(new[] { Key(0, KeyFrameType.Fixed, new StringProperty("テキスト", "a")), Key(10, KeyFrameType.Fixed, new StringProperty("テキスト", "b")) });
				// Frame 9 still gives "a" even though the next key is one frame away. Frame 12,
				// past the last key, gives "b".
				Assert.Equal(new[] { "Text", "a", "b" }, new[] { -1, 9, 12 }.Select(f => ((StringProperty)s.GetProperty(f)).TypeSafeValue));

				r.SetDefaultProperty(new BooleanProperty("表示", false));
				r.SetKeyFrames(new[] { Key(0, KeyFrameType.Changeable, new BooleanProperty("表示", true)), Key(10, KeyFrameType.Fixed, new BooleanProperty("表示", false)) });
				// The Changeable type on the first key still does not make the boolean blend:
				// frame 9 stays true until the key at 10.
				Assert.Equal(new[] { false, true, false }, new[] { -1, 9, 12 }.Select(f => ((BooleanProperty)r.GetProperty(f)).TypeSafeValue));
			}
		}

		// 小数の角度のキーフレームは整数の角度に変換して持つ (小数点以下は切り捨て)
		[Fact]
		public void RadianTakesFloatingPointKeyFrames()
		{
			using (RadianEditControl c = new RadianEditControl("角度"))
			{
				c.SetDefaultProperty(new RadianProperty("角度", 0, 0));
				c.SetKeyFrames(new[] { Key(0, KeyFrameType.Fixed, new RadianFProperty("角度", 1, 30.5f)) });
				// GetProperty gives the angle as one number: 1 times 360 plus 30 from 30.5 gives
				// 390.
				Assert.Equal(390, c.GetProperty(0).Value);
			}
		}

		// キーフレームがあっても値は描画するフレームそのもの
		[Fact]
		public void CursorPointGivesTheFrame()
		{
			using (GetCursorPointControl c = new GetCursorPointControl("フレーム"))
			{
				// The arguments are value, max and min in this order, as the Max and Min asserted
				// below show. The key's value of 3 is ignored.
				c.SetDefaultProperty(new Int32Property("フレーム", 0, int.MaxValue, 0));
				c.SetKeyFrames(new[] { Key(0, KeyFrameType.Fixed, new Int32Property("フレーム", 3, int.MaxValue, 0)) });
				// Frame 37 comes back as the value, while the range comes from the default
				// property.
				Int32Property p = (Int32Property)c.GetProperty(37);
				Assert.Equal(new[] { 37, int.MaxValue, 0 }, new[] { p.TypeSafeValue, p.Max, p.Min });
			}
		}

		/// <summary>
		/// Only Info is used. The positions are zero and GetImage returns null, so nothing here may
		/// render a track.
		/// </summary>
		class Track : ITimeline
		{
			public MediaInfo Info { get; set; }
			public int StartPoint => 0;
			public int EndPoint => 0;
			public int MediaPosition => 0;
			public AnchorImage GetImage(int frame, bool applyEffect) => null;
		}

		class Host : IHost
		{
			/// <summary>
			/// The tracks are listed as 1, 2 and 3 in the order Image, Audio, Video. A VideoImage
			/// filter drops the audio track 2.
			/// </summary>
			public ITimeline[] Tracks = new[] { MediaType.Image, MediaType.Audio, MediaType.Video }.Select(t => new Track { Info = new MediaInfo(10, new Size(4, 4), t, 30) }).ToArray();
			public bool MultiThread => true;
			public Size ProjectSize => new Size(4, 4);
			public double ProjectFrameRate => 30;
			public ITimeline[] GetTimeline() => Tracks;
		}

		// 一覧は種類の合うトラックだけ。選んだトラックが Timeline から返り、その記録の Undo で未選択に戻る
		[Fact]
		public void TimelineChosenComesBackThroughProperty()
		{
			Host host = new Host();
			using (TimelineEditControl c = new TimelineEditControl("ブレンド", MediaType.VideoImage))
			{
				HistoryEventArgs record = null;
				c.HistoryRequest += (s, e) => record = e;
				c.SetDefaultProperty(new TimelineProperty("ブレンド", host));
				// The selection made below is recorded from frame 4 on: frame 7 reads the track
				// and frame 3 reads none.
				c.CursorPoint = 4;
				// The combo box is found by the control's layout, as the first child
				// SplitContainer's Panel1. A change to that layout breaks this lookup.
				ComboBox box = ((SplitContainer)c.Controls[0]).Panel1.Controls.OfType<ComboBox>().Single();
				// Index 0 is the "none" entry, so index 2 selects "トラック 3", which is
				// host.Tracks[2].
				Assert.Equal(new object[] { "なし", "トラック 1", "トラック 3" }, box.Items.Cast<object>());
				box.SelectedIndex = 2;

				TimelineProperty p = (TimelineProperty)c.GetProperty(7);
				Assert.Same(host.Tracks[2], p.Timeline);
				// Index echoes the frame passed to GetProperty.
				Assert.Equal(7, p.Index);
				Assert.Null(((TimelineProperty)c.GetProperty(3)).Timeline);
				// record holds the args of the last HistoryRequest, raised when the selection
				// changed.
				record.History.Undo();
				Assert.Null(((TimelineProperty)c.GetProperty(7)).Timeline);
			}
		}

		// ホストはシリアル化されず、読み戻したプロパティはトラックの番号だけを持つ
		[Fact]
		public void TimelinePropertySerializesWithoutHost()
		{
			BinaryFormatter f = new BinaryFormatter();
			using (MemoryStream m = new MemoryStream())
			{
				// Arguments 2 and 5 come back as Value and Index. The nested Host class is not
				// marked serializable, so this Serialize call would throw if the property tried to
				// write its host.
				f.Serialize(m, new TimelineProperty("t", new Host(), 2, 5));
				m.Position = 0;
				TimelineProperty p = (TimelineProperty)f.Deserialize(m);
				Assert.Equal(new object[] { 2, 5, null }, new object[] { p.Value, p.Index, p.Timeline });
			}
		}
	}
}
