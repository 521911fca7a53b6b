/*
 * Creates an off-screen OpenGL context. It takes the device context of a Panel that is never
 * shown, sets a pixel format on it and builds a rendering context. When multisampling is
 * requested, a small plain context is created first so the WGL extension functions can be loaded
 * and asked for a multisampled format, halving the sample count until one is found. Otherwise, or
 * if that attempt fails, the classic descriptor-based format is used. The context is released
 * after construction, so callers call SetCurrent, draw, read pixels with GetImage and finally
 * Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace syreMex._3DUtils
{
	/// <summary>
	/// OpenGL rendering context on a hidden panel.
	/// </summary>
	public class GLRenderingContext : IDisposable
	{
		#region constants
		const int TRUE = 1;

		const int WGL_DRAW_TO_WINDOW_ARB = 0x2001;
		const int WGL_ACCELERATION_ARB = 0x2003;
		const int WGL_SUPPORT_OPENGL_ARB = 0x2010;
		const int WGL_DOUBLE_BUFFER_ARB = 0x2011;
		const int WGL_PIXEL_TYPE_ARB = 0x2013;
		const int WGL_COLOR_BITS_ARB = 0x2014;
		const int WGL_ALPHA_BITS_ARB = 0x201B;
		const int WGL_DEPTH_BITS_ARB = 0x2022;
		const int WGL_FULL_ACCELERATION_ARB = 0x2027;
		const int WGL_TYPE_RGBA_ARB = 0x202B;
		const int WGL_SAMPLE_BUFFERS_ARB = 0x2041;
		const int WGL_SAMPLES_ARB = 0x2042;

		const uint PFD_DOUBLEBUFFER = 0x00000001;
		const uint PFD_DRAW_TO_WINDOW = 0x00000004;
		const uint PFD_SUPPORT_OPENGL = 0x00000020;
		const int PFD_TYPE_RGBA = 0;
		const int PFD_MAIN_PLANE = 0;
		#endregion

		#region variables
		/// <summary>
		/// Device context of the panel and the rendering context built on it; hRC stays zero when
		/// creation failed.
		/// </summary>
		IntPtr hDC = IntPtr.Zero;
		IntPtr hRC = IntPtr.Zero;
		Size s = new Size();

		/// <summary>
		/// whether the context was created
		/// </summary>
		bool success = false;
		/// <summary>
		/// True only when the multisampled format was set on hDC.
		/// </summary>
		bool fsaa = false;
		/// <summary>
		/// Kept so its handle can be used when the device context is released, and so it is
		/// disposed together with this object.
		/// </summary>
		Panel canvas = null;
		#endregion

		#region constructor,destructor
		/// <summary>
		/// Creates the OpenGL context.
		/// </summary>
		/// <param name="size">size of the rendering area</param>
		public GLRenderingContext(Size size)
			: this(size, false)
		{
		}

		/// <summary>
		/// Creates the OpenGL context.
		/// </summary>
		/// <param name="size">size of the rendering area</param>
		/// <param name="multiSampling">true: try multisampling, false: no multisampling</param>
		public GLRenderingContext(Size size, bool multiSampling)
		{
			s = size;
			canvas = new Panel();
			canvas.Size = size;
			hDC = user32.GetDC(canvas.Handle);

			if(hDC != IntPtr.Zero)
			{
				wgl.SwapBuffers(hDC);//initialize
				PIXELFORMATDESCRIPTOR pixfmt = GetPixelFormatDescriptor();

				if (multiSampling)
				{
					// The dummy uses the two-argument path with false, so it cannot re-enter this
					// branch; it is made current before glFSAA loads its function addresses.
					using (GLRenderingContext dummyRC = new GLRenderingContext(new Size(64, 64)))
					{
						dummyRC.SetCurrent();

						glFSAA glfsaa = new glFSAA();
						if (glfsaa.Support)
						{
							string extensions = glfsaa.GetExtensionsStringExt();
							// GetExtensionsStringExt returns an empty string when loading failed,
							// so this test also fails in that case.
							if (extensions.Contains("WGL_ARB_pixel_format") && extensions.Contains("WGL_ARB_multisample"))
							{
								// Key/value pairs ended by a 0,0 pair; color, alpha and depth bits
								// come from the same descriptor that the fallback path uses.
								int[] attribute = new int[]{
								WGL_SUPPORT_OPENGL_ARB,TRUE,
								WGL_DRAW_TO_WINDOW_ARB,TRUE,
								WGL_ACCELERATION_ARB,WGL_FULL_ACCELERATION_ARB,
								WGL_PIXEL_TYPE_ARB,WGL_TYPE_RGBA_ARB,
								WGL_COLOR_BITS_ARB,pixfmt.cColorBits,
								WGL_ALPHA_BITS_ARB,pixfmt.cAlphaBits,
								WGL_DEPTH_BITS_ARB,pixfmt.cDepthBits,
								WGL_DOUBLE_BUFFER_ARB,TRUE,
								WGL_SAMPLE_BUFFERS_ARB,TRUE,
								WGL_SAMPLES_ARB,16,
								0,0};

								// WGL_SAMPLES_ARB is the tenth pair, so its key sits at index 18
								// and its value at index 19.
								const int samplesIndex = 19;
								int pf = 0;
								uint nums = 0;
								// Tries 16, 8, 4 and 2 samples in turn and stops at the first
								// count that yields a format. If none does, the value ends at 1
								// and the check below fails. For example, when 16 finds nothing
								// and 8 does, the loop breaks with 8 and pf holds that format.
								for (; attribute[samplesIndex] >= 2; attribute[samplesIndex] >>= 1)
								{
									bool valid = glfsaa.ChoosePixelFormatARB(dummyRC.hDC, attribute, null, 1, ref pf, ref nums);
									if (valid && nums > 0) break;
								}
								if (attribute[samplesIndex] >= 2)
								{
									// The chosen format index is described into pixfmt, so
									// SetPixelFormat receives a descriptor that matches that
									// format.
									gdi32.DescribePixelFormat(hDC, pf, System.Runtime.InteropServices.Marshal.SizeOf(typeof(PIXELFORMATDESCRIPTOR)), ref pixfmt);
									if (gdi32.SetPixelFormat(hDC, pf, ref pixfmt))
										fsaa = true;
								}
							}
						}
						// Released before the using block disposes the dummy context.
						dummyRC.SetNullCurrent();
					}
				}
				// Fallback path, also taken after a failed multisample attempt.
				if (!fsaa)
				{
					int format = gdi32.ChoosePixelFormat(hDC, ref pixfmt);
					gdi32.SetPixelFormat(hDC, format, ref pixfmt);
				}
				hRC = wgl.CreateContext(hDC);
				if (hRC != IntPtr.Zero)
				{
					// Made current only long enough to set up the projection matrix, then released
					// at once.
					wgl.MakeCurrent(hDC, hRC);

					gl.MatrixMode(GLFlags.GL_PROJECTION);
					gl.LoadIdentity();
					glu.Perspective(1e2, 1, 1, 2147483647.0);

					wgl.MakeCurrent(hDC, IntPtr.Zero);

					success = true;
				}
				else
					success = false;
			}
			else
				success = false;
		}
		#endregion
		//=============================================
		#region Properties

		/// <summary>
		/// true when the context was created.
		/// </summary>
		public bool Success
		{
			get { return success; }
		}

		/// <summary>
		/// true when a multisampled pixel format was set.
		/// </summary>
		public bool FSAA
		{
			get { return fsaa; }
		}
		/// <summary>
		/// size of the rendering area
		/// </summary>
		public Size Size
		{
			get { return s; }
		}
		#endregion
		//=============================================
		#region functions

		/// <summary>
		/// get GDI+ Image from OpenGL RenderingContext
		/// </summary>
		public Bitmap GetImage(Size size)
		{
			// The read region is centered in the context: with a 640x480 context and a 320x240
			// request, the origin passed to ReadPixels is (160, 120).
			Bitmap ret = new Bitmap(size.Width, size.Height);
			BitmapData ary = ret.LockBits(new Rectangle(new Point(), size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// The context is made current here and is still current when the method returns.
			wgl.MakeCurrent(hDC, hRC);
			gl.ReadBuffer(GLFlags.GL_BACK);
			// Alignment 1 with BGRA unsigned bytes gives rows of exactly width*4 bytes, which
			// matches the stride of the locked 32bpp bitmap.
			gl.PixelStore(GLFlags.GL_PACK_ALIGNMENT, 1);
			gl.ReadPixels((s.Width - size.Width) >> 1, (s.Height - size.Height) >> 1, size.Width, size.Height, GLFlags.GL_BGRA_EXT, GLFlags.GL_UNSIGNED_BYTE, ary.Scan0);
			ret.UnlockBits(ary);
			return ret;
		}
		/// <summary>
		/// SetCurrent
		/// </summary>
		/// <returns></returns>
		public bool SetCurrent()
		{
			return wgl.MakeCurrent(hDC, hRC);
		}
		/// <summary>
		/// Releases the current context.
		/// </summary>
		/// <returns></returns>
		public bool SetNullCurrent()
		{
			return wgl.MakeCurrent(hDC, IntPtr.Zero);
		}

		/// <summary>
		/// Builds the pixel format descriptor.
		/// </summary>
		PIXELFORMATDESCRIPTOR GetPixelFormatDescriptor()
		{
			// These bit depths also fill the color, alpha and depth entries of the ARB attribute
			// list in the constructor.
			PIXELFORMATDESCRIPTOR result = new PIXELFORMATDESCRIPTOR(1);
			result.dwFlags = PFD_DOUBLEBUFFER | PFD_SUPPORT_OPENGL | PFD_DRAW_TO_WINDOW;
			result.iPixelType = PFD_TYPE_RGBA;
			result.cAlphaBits = 8;
			result.cAccumBits = 32;
			result.cAccumAlphaBits = 8;
			result.cColorBits = 24;
			result.cDepthBits = 24;
			result.iLayerType = PFD_MAIN_PLANE;

			return result;
		}
		#endregion
		//=============================================
		#region IDisposable Member

		/// <summary>
		/// Releases the context.
		/// </summary>
		public void Dispose()
		{
			// The context is released before it is deleted; the device context is given back
			// through the panel's handle before the panel itself is disposed.
			wgl.MakeCurrent(hDC, IntPtr.Zero);
			if (hRC != IntPtr.Zero)
			{
				wgl.DeleteContext(hRC);
				hRC = IntPtr.Zero;
			}
			if (canvas != null)
			{
				if (hDC != IntPtr.Zero)
				{
					user32.ReleaseDC(canvas.Handle, hDC);
					hDC = IntPtr.Zero;
				}
				canvas.Dispose();
			}
		}
		#endregion
		//=============================================
	}
}
