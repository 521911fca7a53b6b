/*
 * Renders through RenderingContext, Texture and ShaderGL2 into an off screen buffer and reads
 * pixels back. It also checks Matrix4D, Camera and the double and vertex edit controls. Each
 * drawing test makes the context current and resets both matrices, so vertices are given directly
 * in clip space from -1 to 1. It then draws and reads the picture with GetImage. Textures and
 * shaders are created while the context is current and are disposed before it.
 */
using System;
using System.Drawing;
using System.Linq;
using syreMex.History;
using syreMex.Plugin.Utils;
using syreMex._3DUtils;
using Xunit;

namespace syreMex.Tests
{
	// OpenGL は Xvfb 上の Mesa で、WGL の代役 (stubs/wglshim.c) を通して描画される
	public class ThreeDTests
	{
		/// <summary>
		/// Resetting projection and modelview makes the full viewport span -1 to 1 on both axes.
		/// </summary>
		static void Identity()
		{
			gl.MatrixMode(GLFlags.Projection);
			gl.LoadIdentity();
			gl.MatrixMode(GLFlags.Modelview);
			gl.LoadIdentity();
		}

		/// <summary>
		/// Draws a square covering the whole viewport, with texture coordinates 0 to 1 at its
		/// corners.
		/// </summary>
		static void Quad()
		{
			gl.Begin(GLFlags.Polygon);
			gl.TexCoord(0, 0); gl.Vertex3d(-1, -1, 0);
			gl.TexCoord(1, 0); gl.Vertex3d(1, -1, 0);
			gl.TexCoord(1, 1); gl.Vertex3d(1, 1, 0);
			gl.TexCoord(0, 1); gl.Vertex3d(-1, 1, 0);
			gl.End();
			gl.Flush();
		}

		/// <summary>
		/// Reads the whole rendered image and returns one pixel.
		/// </summary>
		static Color Pixel(RenderingContext rc, int x, int y)
		{
			using (Bitmap b = rc.GetImage(rc.Size))
				return b.GetPixel(x, y);
		}

		// 青の背景に赤の三角形 (頂点が上)。OpenGL の行は下から並ぶので、画像では三角形の底辺が上側に来る
		[Fact]
		public void RenderingContextDrawsTriangle()
		{
			using (RenderingContext rc = new RenderingContext(new Size(64, 48)))
			{
				Assert.True(rc.Success);
				rc.SetCurrent();
				Identity();
				gl.ClearColor(0, 0, 1, 1);
				gl.Clear(GLFlags.ColorBufferBit);
				gl.Color3d(1, 0, 0);
				gl.Begin(GLFlags.Polygon);
				gl.Vertex3d(-0.5, -0.5, 0);
				gl.Vertex3d(0.5, -0.5, 0);
				gl.Vertex3d(0, 0.5, 0);
				gl.End();
				gl.Flush();
				rc.SetNullCurrent();
				using (Bitmap b = rc.GetImage(rc.Size))
				{
					Assert.Equal(new Size(64, 48), b.Size);
					Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), b.GetPixel(32, 24).ToArgb());
					// Pixel (20, 14) lies near clip point (-0.36, -0.40), inside the wide lower
					// part of the triangle. Pixel (20, 34) lies near (-0.36, 0.44), left of the
					// narrow top, so it stays blue.
					Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), b.GetPixel(20, 14).ToArgb());
					Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), b.GetPixel(20, 34).ToArgb());
					Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), b.GetPixel(1, 1).ToArgb());
				}
			}
		}

		/// <summary>
		/// Passes the position and texture coordinate through without any matrix.
		/// </summary>
		const string vertex = "void main(){ gl_TexCoord[0] = gl_MultiTexCoord0; gl_Position = gl_Vertex; }";

		// テクスチャを貼ると白い四角形がテクスチャの色になり、色を反転するプログラムを使うと反転した色になる。
		// コンパイルできないプログラムは Success が false になりエラーログを残す
		[Fact]
		public void ShaderAndTextureChangeWhatIsDrawn()
		{
			using (RenderingContext rc = new RenderingContext(new Size(32, 32)))
			using (Bitmap src = new Bitmap(8, 8))
			{
				rc.SetCurrent();
				Identity();
				using (Graphics g = Graphics.FromImage(src))
					g.Clear(Color.FromArgb(200, 100, 50));
				using (Texture texture = new Texture())
				using (ShaderGL2 shader = new ShaderGL2(true))
				{
					gl.Color3d(1, 1, 1);
					Quad();
					// Without a texture, the quad takes the current color, white.
					Assert.Equal(Color.White.ToArgb(), Pixel(rc, 16, 16).ToArgb());

					texture.SetTexture(src);
					texture.BindTexture();
					gl.Enable(GLFlags.GL_TEXTURE_2D);
					Quad();
					// The texture color is modulated by the white vertex color, so it shows
					// unchanged.
					Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), Pixel(rc, 16, 16).ToArgb());

					shader.SetProgram(vertex, "uniform sampler2D tex; void main(){ vec4 c = texture2D(tex, gl_TexCoord[0].st); gl_FragColor = vec4(1.0 - c.rgb, 1.0); }", rc.Size);
					Assert.True(shader.Success, shader.ErrorLog);
					// SetProgram は自分のテクスチャを束縛したまま戻るので、描く前に束縛し直す
					texture.BindTexture();
					shader.UseProgram();
					// Points the sampler at texture unit 0, where the texture is bound.
					shader.SetUniform("tex", new int[] { 0 });
					Quad();
					shader.UnuseProgram();
					// The program inverts each channel: 255 - 200 = 55, 255 - 100 = 155 and 255 -
					// 50 = 205.
					Assert.Equal(Color.FromArgb(55, 155, 205).ToArgb(), Pixel(rc, 16, 16).ToArgb());
				}
				using (ShaderGL2 broken = new ShaderGL2(true))
				{
					// The fragment program names an undeclared identifier, so compilation fails.
					broken.SetProgram(vertex, "void main(){ gl_FragColor = undefined; }", rc.Size);
					Assert.False(broken.Success);
					// Nulls and spaces are trimmed, so a buffer holding only padding does not
					// count as a log.
					Assert.NotEmpty(broken.ErrorLog.Trim('\0', ' '));
				}
				rc.SetNullCurrent();
			}
		}

		// CopyTexImage2D は描いた画面をテクスチャに写す。背景を消して貼ると写した色が出る
		[Fact]
		public void CopyTexImage2DCopiesTheDrawnPicture()
		{
			using (RenderingContext rc = new RenderingContext(new Size(32, 32)))
			{
				rc.SetCurrent();
				Identity();
				gl.ClearColor(200 / 255f, 100 / 255f, 50 / 255f, 1);
				gl.Clear(GLFlags.ColorBufferBit);
				using (Texture texture = new Texture())
				{
					texture.BindTexture();
					// The default minification filter uses mipmaps, and a texture with only level
					// 0 would be incomplete. Switching to linear makes the single level usable.
					gl.TexParameter(GLFlags.GL_TEXTURE_2D, GLFlags.GL_TEXTURE_MIN_FILTER, GLFlags.GL_LINEAR);
					// Copies the 32 × 32 framebuffer, cleared to (200, 100, 50), into the bound
					// texture.
					gl.CopyTexImage2D(GLFlags.GL_TEXTURE_2D, 0, (int)GLFlags.GL_RGBA, 0, 0, 32, 32, 0);
					gl.ClearColor(0, 0, 0, 1);
					gl.Clear(GLFlags.ColorBufferBit);
					gl.Color3d(1, 1, 1);
					gl.Enable(GLFlags.GL_TEXTURE_2D);
					Quad();
					Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), Pixel(rc, 16, 16).ToArgb());
				}
				rc.SetNullCurrent();
			}
		}

		// 変換は呼んだ順に後から適用される。GetMatrix は OpenGL の列優先の並び
		[Fact]
		public void Matrix4DTransformsInCallOrder()
		{
			Matrix4D m = new Matrix4D();
			m.Translate(1, 2, 3);
			m.Rotate(0, 0, 90);
			m.Scale(2, 1, 1);
			Vertex v = m.Transform(new Vertex(1, 0, 0));
			// The steps apply to the vertex in call order. Translating gives (2, 2, 3), and a 90
			// degree turn about Z maps (x, y) to (-y, x), giving (-2, 2, 3). Scaling X by 2 then
			// gives (-4, 2, 3).
			Assert.Equal(new[] { -4.0, 2, 3 }, new[] { v.X, v.Y, v.Z }.Select(d => Math.Round(d, 9)));

			Matrix4D t = new Matrix4D();
			t.Translate(1, 2, 3);
			// Column major order puts the translation in elements 12 to 14.
			Assert.Equal(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 }, t.GetMatrix());

			// Camera は Matrix4D で回転と拡大縮小をする: Y 軸まわりの 90 度で (0,0,1) は (1,0,0) へ
			Camera c = new Camera(new Vertex(0, 0, 1), new Vertex(), new Vertex(0, 1, 0), 45, 1);
			c.RotateAt(new Vertex(), new VertexRotation(0, 90, 0));
			Assert.Equal(new[] { 1.0, 0, 0 }, new[] { c.Location.X, c.Location.Y, c.Location.Z }.Select(d => Math.Round(d, 9)));
			c.ScaleAt(new Vertex(1, 1, 1), new Vertex(2, 2, 2));
			// Scaling by 2 about (1, 1, 1) sends X = 2 to 1 + 2 × (2 - 1) = 3.
			Assert.Equal(3, c.Matrix.Transform(new Vertex(2, 2, 2)).X, 9);
		}

		/// <summary>
		/// Reads the arguments as frame, value pairs; an odd trailing value is ignored.
		/// </summary>
		static KeyFrame[] Keys(KeyFrameType type, params double[] frameValue)
		{
			return Enumerable.Range(0, frameValue.Length / 2).Select(i => new KeyFrame { Frame = (int)frameValue[i * 2], Type = type, Property = new DoubleProperty("", frameValue[i * 2 + 1], 1000, -1000) }).ToArray();
		}

		// キー (0,0) (10,100) (20,0)、既定値 7 で上限 60: CatmullRom とスプラインの結果は上限に抑えられる
		[Theory]
		[InlineData(KeyFrameType.Fixed, 0)]
		[InlineData(KeyFrameType.Changeable, 50)]
		[InlineData(KeyFrameType.InterpolationMode2, 56.25)]
		[InlineData(KeyFrameType.InterpolationMode3, 60)]
		public void DoubleEditControlInterpolatesBetweenKeys(KeyFrameType type, double at5)
		{
			using (DoubleEditControl c = new DoubleEditControl("d"))
			{
				c.SetDefaultProperty(new DoubleProperty("d", 7, 60, -1000));
				// Without keys, the default is returned.
				Assert.Equal(7, ((DoubleProperty)c.GetProperty(5)).TypeSafeValue);
				c.SetKeyFrames(Keys(type, 0, 0, 10, 100, 20, 0));
				DoubleProperty p = (DoubleProperty)c.GetProperty(5);
				// The Catmull-Rom value 56.25 is under the limit and kept. The spline's 68.75
				// exceeds 60 and is cut to it.
				Assert.Equal(at5, p.TypeSafeValue, 6);
				// The name and limits come from the default property, not from the keys' ±1000.
				Assert.Equal(new object[] { "d", 60.0, -1000.0 }, new object[] { p.PropertyName, p.Max, p.Min });
				// A value read exactly at a key is expected to be the key's 100, even though it
				// exceeds the limit of 60.
				Assert.Equal(100, ((DoubleProperty)c.GetProperty(10)).TypeSafeValue);
			}
		}

		// 軸ごとのキーは 1 つのキーにまとめて渡し、キーのない軸は既定値になる
		[Fact]
		public void VertexEditControlCombinesAxes()
		{
			VertexProperty def = new VertexProperty("v", new Vertex(1, 2, 3), new Vertex(100, 100, 100), new Vertex(-100, -100, -100));
			XYZKeyFrames xyz = new XYZKeyFrames { X = Keys(KeyFrameType.Changeable, 0, 0, 10, 10), Y = new KeyFrame[0], Z = Keys(KeyFrameType.Fixed, 0, -4, 10, 8) };
			using (VertexEditControl a = new VertexEditControl("v", "X", "Y", "Z"))
			using (VertexEditControl b = new VertexEditControl("v", "X", "Y", "Z"))
			{
				a.SetDefaultProperty(def);
				// The three axis arrays travel as one key whose property wraps the XYZKeyFrames.
				a.SetKeyFrames(new[] { new KeyFrame { Property = new KeyFramesProperty<XYZKeyFrames>(xyz) } });
				b.SetDefaultProperty(def);
				// b is loaded from a's output, so the loop also checks the round trip.
				b.SetKeyFrames(a.GetKeyFrames());
				foreach (VertexEditControl c in new[] { a, b })
				{
					VertexProperty p = (VertexProperty)c.GetProperty(5);
					// At frame 5, X is halfway from 0 to 10, Y has no keys and keeps 2, and Fixed
					// Z holds -4 until frame 10. The limits come from the default.
					Assert.Equal(new object[] { "v", 5.0, 2.0, -4.0, 100.0, -100.0 }, new object[] { p.PropertyName, p.X, p.Y, p.Z, p.ZMax, p.XMin });
				}
			}
		}

		// 長さ・位置は子へ渡り、子の履歴はグループから同じ記録として届き、Undo / Redo で子のキーを戻す
		[Fact]
		public void ExtendableEditControlPassesStateAndHistoryOn()
		{
			using (ExtendableEditControl group = new ExtendableEditControl())
			using (DoubleEditControl child = new DoubleEditControl("d"))
			{
				child.SetDefaultProperty(new DoubleProperty("d", 0, 10, -10));
				group.AddControl(child);
				group.Length = 100;
				group.Position = 5;
				// Setting the group's length and position is expected to reach the child.
				Assert.Equal(new[] { 100, 5 }, new[] { child.Length, child.Position });

				object sender = null;
				HistoryEventArgs received = null;
				group.HistoryRequest += (s, e) => { sender = s; received = e; };
				child.SetPropertyAt(new DoubleProperty("d", 4, 10, -10), 3);
				// The child's record is raised with the group as sender.
				Assert.Same(group, sender);
				Assert.Equal(4, ((DoubleProperty)child.GetProperty(3)).TypeSafeValue);
				received.History.Undo();
				// Undo removes the key that was added at frame 3.
				Assert.Empty(child.GetKeyFrames());
				received.History.Redo();
				Assert.Equal(4, ((DoubleProperty)child.GetProperty(3)).TypeSafeValue);
			}
		}
	}
}
