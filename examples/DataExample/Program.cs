/*
 * Command-line example for project data. When the first path does not exist, it saves a generated
 * one-composition project there first, so the load that follows always reads a file from disk. It
 * then prints each composition's settings, every track with its span and material type, and each
 * effect with its keyframes. When a second path is given, it saves the loaded project there. It
 * returns 1 for too few arguments or a failed load and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using syreMex.Data;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.Examples
{
	/// <summary>
	/// syreMexDataの使用例です。プロジェクトファイル(形式1～10)を読み込んで合成動画・トラック・エフェクトを表示し、
	/// 2つ目のパスがあれば最新の形式で保存します。ファイルがなければ小さなプロジェクトを作って保存します。
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			if(args.Length < 1)
			{
				Console.WriteLine("使い方: DataExample <プロジェクトファイル> [最新形式での保存先]");
				return 1;
			}
			if(!File.Exists(args[0]))
			{
				DataController.Save(args[0], MakeProject());
				Console.WriteLine("作成しました: " + args[0] + " (形式" + DataController.newVersion + ")");
			}
			ProjectData project = DataController.Load(args[0]);
			// A null from Load is taken as an unreadable file, and nothing is printed or saved.
			if(project == null)
			{
				Console.WriteLine("読み込めませんでした: " + args[0]);
				return 1;
			}
			Console.WriteLine("プロジェクト: " + project.ProjectName);
			foreach(CompositionData composition in project.Compositions)
			{
				CompositionSetting s = composition.Setting;
				Console.WriteLine("合成動画: " + s.CompositionName + " " + s.CompositionSize.Width + "x" + s.CompositionSize.Height + " " + s.FrameRate + "fps " + s.Length + "フレーム " + s.Renderer);
				foreach(TimeLineData timeline in composition.Timelines)
				{
					Console.WriteLine("  トラック: " + timeline.TimelineName + " [" + timeline.StartPosition + "-" + timeline.EndPosition + "] " + timeline.Material.GetType().Name);
					foreach(EffectData effect in timeline.Effects)
					{
						Console.WriteLine("    エフェクト: " + effect.EffectName + (effect.Enable ? "" : " (無効)"));
						foreach(KeyValuePair<string, KeyFrame[]> property in effect.Property)
						{
							// Each property prints as its keyframes joined by commas, each in the
							// form frame=value(type); the generated project gives two entries for
							// Size, one at frame 0 and one at frame 30.
							Console.WriteLine("      " + property.Key + ": " + string.Join(", ", Array.ConvertAll(property.Value, k => k.Frame + "=" + k.Property.Value + "(" + k.Type + ")")));
						}
					}
				}
			}
			if(args.Length > 1)
			{
				// 形式4以前のファイルにはディレクトリ情報がないので空のルートを与えます
				if(project.Directory == null) project.Directory = new DirectoryData { Children = new DirectoryData[0] };
				DataController.Save(args[1], project);
				Console.WriteLine("保存しました: " + args[1] + " (形式" + DataController.newVersion + ")");
			}
			return 0;
		}

		/// <summary>合成動画1つ、トラック1つ、キーフレーム付きのエフェクト1つのプロジェクトを作ります。</summary>
		static ProjectData MakeProject()
		{
			// One expression object is shared by the effect and by the material.
			ExpressionData expression = new ExpressionData("", "", "", "", false);
			EffectData effect = new EffectData { EffectName = "Mosaic", Expression = expression, Property = new Dictionary<string, KeyFrame[]>() };
			// Two keyframes for Size, at frames 0 and 30, both inside the 60-frame track; the
			// first is Changeable and the second is Fixed.
			effect.Property["Size"] = new KeyFrame[] {
				new KeyFrame { Frame = 0, Property = new Int32Property("Size", 1, 100), Type = KeyFrameType.Changeable },
				new KeyFrame { Frame = 30, Property = new Int32Property("Size", 16, 100), Type = KeyFrameType.Fixed } };
			// The track ends at 60 with duration 60, matching the composition Length of 60 frames
			// at 30 fps, that is two seconds. SpecialData, Inputs, Directory children and TabTurn
			// are given empty rather than left null, as Main also does for Directory before saving
			// a loaded project.
			TimeLineData timeline = new TimeLineData { TimelineName = "画像", Filename = "image.png", EndPosition = 60, Duration = 60,
				Material = new GDIMaterialData(new MaterialData { Expression = expression }), Effects = new EffectData[] { effect }, SpecialData = new Dictionary<string, object>() };
			CompositionSetting setting = new CompositionSetting { CompositionName = "合成1", CompositionSize = new Size(640, 480), FrameRate = 30, Length = 60,
				RendererSetting = new GDIRendererSetting(Color.Black, false) };
			return new ProjectData { ProjectName = "例", Compositions = new CompositionData[] { new CompositionData { Timelines = new TimeLineData[] { timeline }, Setting = setting } },
				Inputs = new InputData[0], Directory = new DirectoryData { Children = new DirectoryData[0] }, TabTurn = new KeyValuePair<long, int>[0] };
		}
	}
}
