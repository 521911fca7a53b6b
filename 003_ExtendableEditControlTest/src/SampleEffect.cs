/*
 * Draws one coloured polygon with OpenGL and returns the rendered pixels as an image, moved by
 * anchor, position, rotation and scale properties. Initialize builds a RenderingContext at the
 * project size and sets depth test, alpha test, blending and a perspective projection.
 * ProcessingImage(AnchorImage) reads the properties by name, rebuilds the context if the project
 * size has changed, draws the polygon and wraps the result in a new AnchorImage. The names given
 * in GetControls and GetDefaultProperty must match the switch labels in ProcessingImage. The field
 * rc is shared by Initialize, ProcessingImage and Dispose, and null there means no drawing
 * happens; the Bitmap and audio paths throw NotSupportedException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex._3DUtils;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace ExtendableEditControlTest
{
    public class SampleEffect : IEffect , IViolateImageEffect 
    {
        /// <summary>
        /// Kept so ProcessingImage can read the current ProjectSize on every call.
        /// </summary>
        IHost ho;
        RenderingContext rc;
        /// <summary>
        /// Size the current context was built with, compared against host.ProjectSize to detect a
        /// project resize.
        /// </summary>
        Size rcSize = new Size();
		public SampleEffect()
		{
		}
		
		#region IEffect メンバ

		public string PluginName
		{
			get
			{
				return "入れ子プロパティテスト";
			}
		}

		public string Category
		{
			get
			{
				return "サンプル";
			}
		}

        public MediaType CorrespondingType
        {
            get
            {
                return MediaType.Video | MediaType.Image;
            }
        }

        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }

		public void Initialize(IHost host, MediaInfo info)
		{
            this.ho = host;



            // If creation fails, rc is disposed and set to null, and ProcessingImage then hands
            // back its input without drawing.
            rc = new RenderingContext(host.ProjectSize);
            rcSize = host.ProjectSize;
            
            if (rc.Success)
            {
                // GL state calls act on the current context, so SetCurrent must come first, and
                // SetNullCurrent releases the context once setup is done.
                rc.SetCurrent();
                // DepthTest 有効化
                gl.Enable(GLFlags.DepthTest);
                gl.DepthFunc(GLFlags.LessOrEqual);

                // アルファテスト
                gl.AlphaFunc(GLFlags.Greater, 0);
                gl.Enable(GLFlags.AlphaTest);

                // なんか透明
                gl.Enable(GLFlags.Blend);

                // プロジェクション行列
                gl.MatrixMode(GLFlags.Projection);
                gl.LoadIdentity();
                // Aspect ratio is fixed at 1 here; the width/height correction is applied later
                // through m.Scale(1, sizeRate, 1) in ProcessingImage.
                glu.Perspective(61.5, 1, 1, Int32.MaxValue);
                rc.SetNullCurrent();
            }
            else
            {
                MessageBox.Show("レンダリングコンテキストの作成に失敗しました。OpenGLが使用できない可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                rc.Dispose();
                rc = null;
            }
		}

		/// <summary>
		/// The array control is built with one extra vertex, so it holds 3 + 1 = 4 vertex editors,
		/// matching the four entries in GetDefaultProperty.
		/// </summary>
		public IPropertyEditControl[] GetControls()
		{
            return new IPropertyEditControl[] { 
                new VertexEditControl("アンカーポイント", "X座標", "Y座標", "Z座標"),
                new VertexEditControl("位置", "X座標", "Y座標", "Z座標"),
                new VertexRotationEditControl("回転", "X回転", "Y回転", "Z回転"),
                new VertexEditControl("スケール", "X座標", "Y座標", "Z座標"),
                new VertexColorArrayEditControl("頂点",1)};
		}

		public IEffectProperty[] GetDefaultProperty()
		{
            // Four corners of a square from (-1,-1) to (1,1), each with its own colour;
            // VertexColorEditControl.SetDefaultProperty never reads these element names.
            VertexColorProperty[] vc = new VertexColorProperty[4];
            vc[0] = new VertexColorProperty("VertexColorPropertyの", new Vertex(-1, -1, 0), Color.Blue);
            vc[1] = new VertexColorProperty("名前は", new Vertex(-1, 1, 0), Color.Red);
            vc[2] = new VertexColorProperty("セットするときに無視されるので", new Vertex(1, 1, 0), Color.Green);
            vc[3] = new VertexColorProperty("何でもOK", new Vertex(1, -1, 0), Color.White);

			// Scale defaults to 100 because ProcessingImage divides each axis by 100, so 100 gives
			// a factor of 1.0.
			return new IEffectProperty[]{
                new VertexProperty("アンカーポイント", new Vertex(),new Vertex(Int32.MaxValue,Int32.MaxValue,Int32.MaxValue),new Vertex(Int32.MinValue,Int32.MinValue,Int32.MinValue)),
                new VertexProperty("位置", new Vertex(),new Vertex(Int32.MaxValue,Int32.MaxValue,Int32.MaxValue),new Vertex(Int32.MinValue,Int32.MinValue,Int32.MinValue)),
                new VertexRotationProperty("回転",0,0,0,0,0,0),
                new VertexProperty("スケール", new Vertex(100,100,100),new Vertex(Int32.MaxValue,Int32.MaxValue,Int32.MaxValue),new Vertex(Int32.MinValue,Int32.MinValue,Int32.MinValue)),
                new VertexColorArrayProperty("頂点",vc)};
		}

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotSupportedException();
        }

		#endregion

		#region IEffect メンバ

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IEffect メンバ

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            throw new NotSupportedException();
        }

		#endregion

		#region IDisposable メンバ

		/// <summary>
		/// rc is null here if context creation failed in Initialize or during a resize.
		/// </summary>
		public void Dispose()
		{
            if (rc != null)
            {
                rc.Dispose();
            }
		}

		#endregion

        #region IViolateImageEffect メンバ


        /// <summary>
        /// The input pixels are never drawn; the output is rendered entirely from the properties.
        /// </summary>
        public AnchorImage ProcessingImage(AnchorImage image, IEffectProperty[] property)
        {
            if (rc != null)
            {
                Vertex anchor = default(Vertex);
                Vertex position = default(Vertex);
                Vertex scale = default(Vertex);
                VertexRotation rotation = default(VertexRotation);
                VertexColorArrayProperty array = null;

                // Properties are matched only by name, and any unknown name is ignored, so the
                // names must stay in sync with GetDefaultProperty.
                for (int i = 0; i < property.Length; i++)
                {
                    switch (property[i].PropertyName)
                    {
                        case "アンカーポイント":
                            anchor = ((VertexProperty)property[i]).TypeSafeValue;
                            break;
                        case "位置":
                            position = ((VertexProperty)property[i]).TypeSafeValue;
                            break;
                        case "回転":
                            rotation = ((VertexRotationProperty)property[i]).TypeSafeValue;
                            break;
                        case "スケール":
                            scale = ((VertexProperty)property[i]).TypeSafeValue;
                            break;
                        case "頂点":
                            array = (VertexColorArrayProperty)property[i];
                            break;
                    }
                }

                image.Dispose();

                // When the project size changes, the context is rebuilt with the same GL setup as
                // Initialize so that the output matches the new size.
                if (!rcSize.Equals(ho.ProjectSize))
                {
                    rc.Dispose();
                    rcSize = ho.ProjectSize;
                    rc = new RenderingContext(rcSize);

                    if (rc.Success)
                    {
                        rc.SetCurrent();
                        // DepthTest 有効化
                        gl.Enable(GLFlags.DepthTest);
                        gl.DepthFunc(GLFlags.LessOrEqual);

                        // アルファテスト
                        gl.AlphaFunc(GLFlags.Greater, 0);
                        gl.Enable(GLFlags.AlphaTest);

                        // なんか透明
                        gl.Enable(GLFlags.Blend);

                        // プロジェクション行列
                        gl.MatrixMode(GLFlags.Projection);
                        gl.LoadIdentity();
                        glu.Perspective(61.5, 1, 1, Int32.MaxValue);
                        rc.SetNullCurrent();
                    }
                    else
                    {
                        MessageBox.Show("レンダリングコンテキストの作成に失敗しました。OpenGLが使用できない可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        rc.Dispose();
                        rc = null;
                        return image;
                    }
                }

                rc.SetCurrent();

                gl.Clear(GLFlags.ColorBufferBit | GLFlags.DepthBufferBit);
                gl.ClearColor(0,0,0,0);

                // モデルビュー行列
                gl.MatrixMode(GLFlags.Modelview);
                gl.LoadIdentity();
                // Camera sits at z = 2 and looks at the origin, with +Y as up.
                glu.LookAt(0, 0, 2, 0, 0, 0, 0, 1, 0);

                // Example: a 1920x1080 project gives 1920 / 1080 ≈ 1.78, so Y is stretched by that
                // factor to offset the square projection.
                double sizeRate = (double)rcSize.Width / rcSize.Height;
                // Calls are applied in this order: shift by the negated anchor, rotate, scale by
                // percent (for example 50 becomes 0.5), move to the position, then correct for
                // aspect.
                Matrix4D m = new Matrix4D();
                m.Translate(-anchor.X, -anchor.Y, -anchor.Z);
                m.Rotate(rotation.XAngle, rotation.YAngle, rotation.ZAngle);
                m.Scale(scale.X / 100, scale.Y / 100, scale.Z / 100);
                m.Translate(position.X, position.Y, position.Z);
                m.Scale(1, sizeRate, 1);

                gl.MultMatrix(m.GetMatrix());

                // One polygon with a vertex for each array element; colour bytes are mapped to
                // 0–1, so 255 becomes 1.0 and 128 becomes about 0.502.
                gl.Begin(GLFlags.Polygon);
                for (int i = 0; i < array.Vertexs.Length; i++)
                {
                    Color color = array[i].Color;
                    Vertex vertex = array[i].Vertex;
                    gl.Color4d(color.R / 255d, color.G / 255d, color.B / 255d, color.A / 255d);
                    gl.Vertex3d(vertex.X, vertex.Y, vertex.Z);
                }
                gl.End();
                gl.Flush();

                rc.SetNullCurrent();
                // The output is anchored at (0,0) and sized to the current context size.
                return new AnchorImage(rc.GetImage(rcSize), new PointF(), rcSize);
            }
            // Without a context the input image is returned as it came in.
            return image;
        }

        #endregion
    }
}
