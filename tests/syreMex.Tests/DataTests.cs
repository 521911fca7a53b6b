/*
 * Checks that project data survives DataController.Save and Load, that files in the older formats
 * 1 to 9 load and can be saved again in the current format, and that unreadable input gives null.
 * MakeProject builds the one fixture every test starts from, and AssertProject checks the fields
 * that every loader must carry over. For an old format, ToVersion converts the fixture into that
 * format's ProjectData by reflection, and WriteBox wraps it in a DataBox tagged with the version
 * number. Each test writes only to its own temporary file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using syreMex.Data;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
	public class DataTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates an empty file when the instance is built, and xUnit builds a new
		/// instance for each test, so tests never share this file.
		/// </summary>
		readonly string path = Path.GetTempFileName();

		/// <summary>
		/// xUnit calls Dispose after each test, so the temporary file is removed even when an
		/// assertion failed.
		/// </summary>
		public void Dispose()
		{
			File.Delete(path);
		}

		// 合成動画1つ(2秒, 30fps)、トラック1つ、キーフレーム2つのエフェクト1つ。形式1用の Timelines と ProjectSetting も持つ
		static ProjectData MakeProject()
		{
			// One ExpressionData instance is shared by the effect, the material and the text
			// material.
			ExpressionData expression = new ExpressionData("", "", "", "", false);
			EffectData effect = new EffectData { EffectName = "Mosaic", Expression = expression, Property = new Dictionary<string, KeyFrame[]>() };
			// AssertProject expects exactly these two keys, flattened as 0, 1, Changeable, 30, 16,
			// Fixed, so changing a frame, value or type here means changing that expectation too.
			effect.Property["Size"] = new[] {
				new KeyFrame { Frame = 0, Property = new Int32Property("Size", 1, 100), Type = KeyFrameType.Changeable },
				new KeyFrame { Frame = 30, Property = new Int32Property("Size", 16, 100), Type = KeyFrameType.Fixed } };
			// EndPosition 60 matches the composition Length of 60 frames, which is 2 seconds at 30
			// fps, the same as ProjectSetting.Time.
			TimeLineData timeline = new TimeLineData { TimelineName = "track", EndPosition = 60, Effects = new[] { effect },
				Material = new GDIMaterialData(new MaterialData { Expression = expression }), SpecialData = new Dictionary<string, object>() };
			// This entry is how the old-format test tells which formats keep SpecialData values:
			// only versions 6 and later are expected to bring it back.
			timeline.SpecialData["text"] = new TextMaterialData(false, expression, new Dictionary<string, KeyFrame[]>(), new TextAnimatorData[0]);
			CompositionSetting setting = new CompositionSetting { CompositionName = "p", CompositionSize = new Size(64, 48), FrameRate = 30, Length = 60,
				RendererSetting = new GDIRendererSetting(Color.Red, false) };
			InputData input = new InputData { Filename = "a.avi", ChildrenData = new List<InputChildData> { new InputChildData { InputCode = 7, Type = MediaType.Video } } };
			// ToVersion copies fields by name, so the root-level Timelines and ProjectSetting
			// exist for the old ProjectData types that have those fields instead of Compositions.
			return new ProjectData { ProjectName = "p", Compositions = new[] { new CompositionData { Timelines = new[] { timeline }, Setting = setting } },
				Inputs = new[] { input }, Directory = new DirectoryData { Children = new DirectoryData[0] }, TabTurn = new KeyValuePair<long, int>[0],
				Timelines = new[] { timeline }, ProjectSetting = new ProjectSetting { ProjectName = "p", ProjectSize = new Size(64, 48), FrameRate = 30, Time = 2,
					RendererSetting = new GDIRendererSetting(Color.Red) } };
		}

		/// <summary>
		/// Several values go into one object array per assertion so that a mismatch shows them all
		/// at once. Colours are compared through ToArgb because Color.Equals also compares whether
		/// a colour is named, which would set Color.Red apart from an equal ARGB value.
		/// </summary>
		static void AssertProject(ProjectData p)
		{
			CompositionSetting setting = p.Compositions.Single().Setting;
			// Only Compositions is read, so loading an old format must produce a composition from
			// that format's data for this to pass.
			Assert.Equal(new object[] { "p", "p", new Size(64, 48), 60, Color.Red.ToArgb() },
				new object[] { p.ProjectName, setting.CompositionName, setting.CompositionSize, setting.Length, setting.RendererSetting.BackColor.ToArgb() });
			TimeLineData timeline = p.Compositions[0].Timelines.Single();
			Assert.Equal("track", timeline.TimelineName);
			Assert.IsType<GDIMaterialData>(timeline.Material);
			KeyFrame[] keys = timeline.Effects.Single().Property["Size"];
			Assert.Equal("Mosaic", timeline.Effects[0].EffectName);
			// The boxed ints and enum values are compared with Equals element by element, in key
			// order.
			Assert.Equal(new object[] { 0, 1, KeyFrameType.Changeable, 30, 16, KeyFrameType.Fixed },
				keys.SelectMany(k => new object[] { k.Frame, k.Property.Value, k.Type }));
		}

		[Fact]
		public void SavedProjectLoadsBack()
		{
			// This round trip in the current format also checks what AssertProject leaves out: the
			// text material kept in SpecialData and the media type of the input's child.
			DataController.Save(path, MakeProject());
			ProjectData p = DataController.Load(path);
			AssertProject(p);
			Assert.IsType<TextMaterialData>(p.Compositions[0].Timelines[0].SpecialData["text"]);
			Assert.Equal(MediaType.Video, p.Inputs.Single().ChildrenData.Single().Type);
		}

		// VersionN.ProjectData の各フィールドを同名のルートのフィールドからキャスト演算子で作ります(Inputs は空)
		static object ToVersion(object value, Type type)
		{
			// Values that are null or already of the target type, such as strings and Size, pass
			// through unchanged. Arrays are rebuilt element by element, and any other value goes
			// through an op_Explicit declared on its own type whose return type is the target. If
			// there is no such operator, First throws.
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsArray)
			{
				// The new array is created with the target element type, so FieldInfo.SetValue
				// gets the exact array type the old field declares.
				Array source = (Array)value, result = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					result.SetValue(ToVersion(source.GetValue(i), type.GetElementType()), i);
				return result;
			}
			return value.GetType().GetMethods().First(m => m.Name == "op_Explicit" && m.ReturnType == type).Invoke(null, new[] { value });
		}

		/// <summary>
		/// Uses a two-layer layout: the project is first serialized into a byte array, and that
		/// array then goes into the file inside a DataBox together with its version number.
		/// </summary>
		static void WriteBox(string path, int version, object data)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream payload = new MemoryStream();
			formatter.Serialize(payload, data);
			using (FileStream fs = File.Create(path))
				formatter.Serialize(fs, new DataBox { Data = payload.ToArray(), Version = version });
		}

		[Theory]
		[InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)] [InlineData(7)] [InlineData(8)] [InlineData(9)]
		public void OldFormatLoadsAndUpgrades(int version)
		{
			ProjectData root = MakeProject();
			// With Inputs emptied, the old objects carry no inputs, and AssertProject does not
			// look at them.
			root.Inputs = new InputData[0];
			Type type = typeof(ProjectData).Assembly.GetType("syreMex.Data.Version" + version + ".ProjectData");
			object old = Activator.CreateInstance(type);
			// Every public field of the old type needs a public field of the same name on the
			// current ProjectData. Otherwise GetField returns null and GetValue throws.
			foreach (var field in type.GetFields())
				field.SetValue(old, ToVersion(typeof(ProjectData).GetField(field.Name).GetValue(root), field.FieldType));
			WriteBox(path, version, old);

			ProjectData p = DataController.Load(path);
			AssertProject(p);
			// For formats 1 to 5 the key must be absent, but SpecialData itself must still be
			// non-null after loading, because ContainsKey is called on it.
			Assert.Equal(version >= 6, p.Compositions[0].Timelines[0].SpecialData.ContainsKey("text"));
			// 読み込んだものは最新の形式で保存し直せる(形式4以前にはディレクトリがない)
			p.Directory = p.Directory ?? new DirectoryData { Children = new DirectoryData[0] };
			// The loaded project is saved over the same file and read again, so the upgraded data
			// is checked a second time in the current format.
			DataController.Save(path, p);
			AssertProject(DataController.Load(path));
		}

		// 読み込みに失敗すると出るメッセージボックスを閉じ、出たことを確かめる
		static ProjectData LoadClosingMessage(string file)
		{
			// The handler closes every open form whenever the message loop goes idle, and records
			// that a form was there. ToArray takes a snapshot first because closing a form changes
			// Application.OpenForms during enumeration.
			bool shown = false;
			EventHandler close = (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) { shown = true; f.Close(); } };
			Application.Idle += close;
			try
			{
				ProjectData data = DataController.Load(file);
				// If Load returned null without showing a box, this assertion fails.
				Assert.True(shown);
				return data;
			}
			finally
			{
				// Unsubscribing in finally keeps the handler from closing forms after this call
				// returns, even when an assertion threw.
				Application.Idle -= close;
			}
		}

		// プロジェクト・ファイルにない型 (ここでは System.Version) を持つファイルも読み込まない
		[Fact]
		public void LoadGivesNullForMissingJunkUnknownVersionAndForeignTypes()
		{
			// Covers a file that does not exist, then a text file that is not a serialized
			// DataBox.
			Assert.Null(LoadClosingMessage(path + ".missing"));
			File.WriteAllText(path, "no project");
			Assert.Null(LoadClosingMessage(path));
			// A version number above the known formats, holding Version10 data. Plain Load is used
			// here because this case is expected to return null without showing a box.
			WriteBox(path, 11, (syreMex.Data.Version10.ProjectData)MakeProject());
			Assert.Null(DataController.Load(path));
			ProjectData foreign = MakeProject();
			// System.Version serializes without trouble, so Save succeeds and only Load has to
			// refuse the file.
			foreign.Compositions[0].Timelines[0].SpecialData["version"] = new Version(1, 2);
			DataController.Save(path, foreign);
			Assert.Null(LoadClosingMessage(path));
		}
	}
}
