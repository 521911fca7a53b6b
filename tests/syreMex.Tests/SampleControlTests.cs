/*
 * Builds the nested key frame data of a vertex color array control by hand. It checks that the
 * data survives a GetKeyFrames / SetKeyFrames round trip and interpolates per vertex. The outer
 * container holds one key whose property is a container per vertex, and its children hold the axis
 * and color keys.
 */
using System.Drawing;
using ExtendableEditControlTest;
using syreMex._3DUtils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
	public class SampleControlTests
	{
		/// <summary>
		/// Every key made here is Changeable, so values between keys are linear.
		/// </summary>
		static KeyFrame Key(int frame, syreMex.Plugin.Interface.IEffectProperty property)
		{
			return new KeyFrame { Frame = frame, Property = property, Type = KeyFrameType.Changeable };
		}

		/// <summary>
		/// The defaults are three vertices at (i, i, i), all blue.
		/// </summary>
		static VertexColorArrayEditControl NewControl()
		{
			VertexColorArrayEditControl c = new VertexColorArrayEditControl("頂点", 0);
			VertexColorProperty[] vc = new VertexColorProperty[3];
			for(int i = 0; i < vc.Length; i++) vc[i] = new VertexColorProperty("", new Vertex(i, i, i), Color.Blue);
			c.SetDefaultProperty(new VertexColorArrayProperty("頂点", vc));
			return c;
		}

		[Fact]
		public void VertexColorArrayCarriesNestedKeyFramesOfItsChildren()
		{
			// 2番目の頂点: X座標 0→200、色 黒→(200,100,0) をフレーム0から10で
			KeyFrameContainer child = new KeyFrameContainer("頂点 2");
			XYZKeyFrames xyz = new XYZKeyFrames { X = new[] { Key(0, new DoubleProperty("X座標", 0, 1000, -1000)), Key(10, new DoubleProperty("X座標", 200, 1000, -1000)) } };
			child.AddKeyFrames("頂点", new[] { Key(0, new KeyFramesProperty<XYZKeyFrames>(xyz)) });
			child.AddKeyFrames("頂点カラー", new[] { Key(0, new ColorProperty("頂点カラー", Color.Black)), Key(10, new ColorProperty("頂点カラー", Color.FromArgb(200, 100, 0))) });
			KeyFrameContainer array = new KeyFrameContainer("頂点");
			array.AddKeyFrames("頂点 2", new[] { Key(0, child) });

			using(VertexColorArrayEditControl src = NewControl())
			using(VertexColorArrayEditControl dst = NewControl())
			{
				// The whole array's keys travel as one key at frame 0 that holds the container.
				src.SetKeyFrames(new[] { Key(0, array) });
				KeyFrame[] got = src.GetKeyFrames();
				KeyFrameContainer gotChild = (KeyFrameContainer)((KeyFrameContainer)got[0].Property).GetKeyFrames("頂点 2")[0].Property;
				Assert.Equal(new[] { 0, 10 }, System.Array.ConvertAll(gotChild.GetKeyFrames("頂点カラー"), k => k.Frame));

				dst.SetKeyFrames(got);
				VertexColorArrayProperty p = (VertexColorArrayProperty)dst.GetProperty(5);
				Assert.Equal(3, p.Vertexs.Length);
				Assert.Equal("頂点 2", p[1].PropertyName);
				// Frame 5 is halfway, so X going 0→200 gives 100. Y has no keys and keeps vertex
				// 1's default of 1.
				Assert.Equal(100, p[1].Vertex.X, 6);
				Assert.Equal(1, p[1].Vertex.Y, 6);
				// Each channel moves halfway too: going from black to (200, 100, 0) gives (100,
				// 50, 0).
				Assert.Equal(Color.FromArgb(100, 50, 0).ToArgb(), p[1].Color.ToArgb());
				// キーフレームのない頂点は既定値のまま
				Assert.Equal(2, p[2].Vertex.X, 6);
				Assert.Equal(Color.Blue.ToArgb(), p[2].Color.ToArgb());
			}
		}
	}
}
