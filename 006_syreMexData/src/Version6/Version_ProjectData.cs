using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version6{
	///Effect data
	[Serializable] public class EffectData{
		///Name of effect.
		public string EffectName = "";
		///Is enable.
		public bool Enable = true;
		///Property of effect.
		public System.Collections.Generic.Dictionary<string,KeyFrame[]> Propertys;
		public int Turn;
		///Unique code of effect.
		public int EffectCode;
		public ExpressionData Expression;
		public bool EnableExpression;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.EffectData(EffectData data){
			syreMex.Data.EffectData added = new syreMex.Data.EffectData();
			added.EffectName = data.EffectName;
			added.Enable = data.Enable;
			added.Property = data.Propertys;
			added.Turn = data.Turn;
			added.EffectCode = data.EffectCode;
			added.Expression = (syreMex.Data.ExpressionData)data.Expression;
			added.EnableExpression = data.EnableExpression;
			return added;
		}
	}

	///Directory
	[Serializable] public class DirectoryData{
		///Name of the directory.
		public string Name = "";
		///Depth of the directory.
		public int Depth;
		///Turn of the directory.
		public int Turn;
		public DirectoryData[] Children;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.DirectoryData(DirectoryData data)
		{
			syreMex.Data.DirectoryData added = new syreMex.Data.DirectoryData();
			added.Name = added.BaseName = data.Name;
			added.Depth = data.Depth;
			added.Turn = data.Turn;
			added.Children = new syreMex.Data.DirectoryData[data.Children.Length];
			for(int i = 0;i < added.Children.Length;i++){
				added.Children[i] = (syreMex.Data.DirectoryData)data.Children[i];
			}
			return added;
		}
	}

	///Inputdata
	[Serializable] public class InputData{
		///Memory Filename
		public string Filename = "";
		///Last access plugin.
		public string PluginName = "";
		///Item of this input.
		public System.Collections.Generic.List<InputChildData> ChildrenData;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.InputData(InputData data){
			syreMex.Data.InputData added = new syreMex.Data.InputData();
			added.Filename = data.Filename;
			added.PluginName = data.PluginName;
			added.ChildrenData = new System.Collections.Generic.List<syreMex.Data.InputChildData>();
			for(int i = 0;i < data.ChildrenData.Count;i++){
				added.ChildrenData.Add((syreMex.Data.InputChildData)data.ChildrenData[i]);
			}
			return added;
		}
	}
	///Inputchileddata
	[Serializable] public class InputChildData{
		public string PluginName = "";
		///For look for in a project.
		public long InputCode;
		///Type of item.
		public MediaType Type;
		///Name of this data.
		public string ItemName = "";
		///Dirs of This file(Saved) - MxN
		public string ItemDir = "";
		public int Turn;
		public int Depth;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.InputChildData(InputChildData data){
			syreMex.Data.InputChildData added = new syreMex.Data.InputChildData();
			added.PluginName = data.PluginName;
			added.InputCode = data.InputCode;
			added.Type = data.Type;
			added.ItemName = data.ItemName;
			added.ItemDir = data.ItemDir;
			added.Turn = data.Turn;
			added.Depth = data.Depth;
			return added;
		}
	}
}
