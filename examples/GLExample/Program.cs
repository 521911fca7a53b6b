/*
 * Renders an image through a GLSL program that blends each pixel toward its luma by amount, in an
 * offscreen rendering context the size of the image, and saves the result as PNG. Render gives
 * null when the context or the shader cannot be set up, and Main then returns 2; too few arguments
 * return 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex._3DUtils;

namespace syreMex.Examples
{
	/// <summary>
	/// RenderingContext, Texture, ShaderGL2 の使用例です。入力画像をテクスチャにして GLSL プログラムを通して描き、
	/// GetImage で取り出した画像を PNG に書き出します。
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Positions pass through without any projection, so the quad's corners at -1 and 1 cover
		/// the whole viewport, and texture coordinate set 0 reaches the fragment shader.
		/// </summary>
		const string vertex = @"
void main(){
	gl_TexCoord[0] = gl_MultiTexCoord0;
	gl_Position = gl_Vertex;
}";
		// テクスチャの色を明度 (0.299R+0.587G+0.114B) で置き換え、強さ amount で元の色と混ぜる
		const string fragment = @"
uniform sampler2D tex;
uniform float amount;
void main(){
	vec4 c = texture2D(tex, gl_TexCoord[0].st);
	float l = dot(c.rgb, vec3(0.299, 0.587, 0.114));
	gl_FragColor = vec4(mix(c.rgb, vec3(l), amount), c.a);
}";

		static int Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.WriteLine("使い方: GLExample <入力画像> <出力.png> [モノクロの強さ 0～1 (既定 1)]");
				return 1;
			}
			// mix is linear, so amount 0 keeps the color and 1 gives full gray. At 0.5, pure red
			// (1, 0, 0), whose luma is 0.299, becomes about (0.65, 0.15, 0.15); values outside 0
			// to 1 extrapolate. Alpha is always kept.
			float amount = args.Length > 2 ? float.Parse(args[2]) : 1;
			using(Bitmap image = new Bitmap(args[0]))
			using(Bitmap result = Render(image, amount))
			{
				if(result == null)
				{
					Console.Error.WriteLine("OpenGL を使用できません");
					return 2;
				}
				result.Save(args[1], ImageFormat.Png);
			}
			return 0;
		}

		/// <summary>
		/// image と同じ大きさのコンテキストに、画面全体を覆う四角形としてテクスチャを描きます
		/// </summary>
		static Bitmap Render(Bitmap image, float amount)
		{
			using(RenderingContext rc = new RenderingContext(image.Size))
			{
				// When the context fails, nothing is made current; the using block still disposes
				// it.
				if(!rc.Success) return null;
				rc.SetCurrent();
				using(Texture texture = new Texture())
				using(ShaderGL2 shader = new ShaderGL2(true))
				{
					// The program is compiled and linked here, and Success is read only after this
					// call.
					shader.SetProgram(vertex, fragment, image.Size);
					if(!shader.Success)
					{
						Console.Error.WriteLine("シェーダのエラー: " + shader.ErrorLog);
						return null;
					}
					gl.ClearColor(0, 0, 0, 0);
					gl.Clear(GLFlags.ColorBufferBit);
					texture.SetTextureCood(image);
					texture.BindTexture();
					shader.UseProgram();
					// The sampler is given texture unit 0 and amount a one-element array, after
					// UseProgram has made the program active.
					shader.SetUniform("tex", new int[] { 0 });
					shader.SetUniform("amount", new float[] { amount });
					// OpenGL の行は下から上へ並ぶので、画像の先頭行を下端に置くと GetImage で元の向きに戻る
					gl.Begin(GLFlags.Polygon);
					gl.TexCoord(texture.Left, texture.Bottom); gl.Vertex3d(-1, -1, 0);
					gl.TexCoord(texture.Right, texture.Bottom); gl.Vertex3d(1, -1, 0);
					gl.TexCoord(texture.Right, texture.Top); gl.Vertex3d(1, 1, 0);
					gl.TexCoord(texture.Left, texture.Top); gl.Vertex3d(-1, 1, 0);
					gl.End();
					gl.Flush();
					shader.UnuseProgram();
				}
				// The texture and shader blocks have already closed, so they were disposed while
				// the context was still current; the context is released before the pixels are
				// read back.
				rc.SetNullCurrent();
				return rc.GetImage(image.Size);
			}
		}
	}
}
