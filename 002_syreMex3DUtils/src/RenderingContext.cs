using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex._3DUtils
{
	/// <summary>
	///	Manages a GLRenderingContext and, where supported, a GLRenderingContextEXT, and returns rendered images.
	/// </summary>
	public class RenderingContext : IDisposable
	{
		#region variables

		GLRenderingContext context = null;
		GLRenderingContextEXT contextEXT = null;

		bool success = false;
		#endregion
		//=============================================
		#region constructor,destructor

		/// <summary>
		/// Creates and initializes the OpenGL context.
		/// </summary>
		/// <param name="size">size of the rendering area</param>
		public RenderingContext(Size size)
			: this(size, false)
		{
		}

		/// <summary>
		/// Creates and initializes the OpenGL context.
		/// </summary>
		/// <param name="size">size of the rendering area</param>
		/// <param name="multiSumpling">request multisampling</param>
		public RenderingContext(Size size, bool multiSumpling)
		{
			context = new GLRenderingContext(size, multiSumpling);

			if(context.Success)
			{
				success = true;
				contextEXT = new GLRenderingContextEXT(size, context);
				if (!contextEXT.Success)
				{
					contextEXT.Dispose();
					contextEXT = null;
				}
			}
			else
			{
				success = false;
			}

		}
		#endregion
		//=============================================
		#region Properties

		/// <summary>
		/// true when the extended context is in use.
		/// </summary>
		public bool SupportEXT
		{
			get { return contextEXT != null; }
		}
		/// <summary>
		/// true when multisampling was enabled.
		/// </summary>
		public bool FSAA
		{
			get { return context.FSAA; }
		}
		/// <summary>
		/// true when the OpenGL context was created.
		/// </summary>
		public bool Success
		{
			get { return success; }
		}
		/// <summary>
		/// Size of the OpenGL rendering context.
		/// </summary>
		public Size Size
		{
			get { return context.Size; }
		}
		#endregion
		//=============================================
		#region functions
		/// <summary>
		/// Returns the rendered image.
		/// </summary>
		public Bitmap GetImage(Size size)
		{
			if (contextEXT == null)
				return context.GetImage(size);
			return contextEXT.GetImage(size);
		}
		/// <summary>
		/// Makes the OpenGL context current.
		/// </summary>
		public bool SetCurrent()
		{
			if (contextEXT == null)
				return context.SetCurrent();
			return contextEXT.SetCurrent();
		}
		/// <summary>
		/// Releases the current OpenGL context.
		/// </summary>
		public bool SetNullCurrent()
		{
			if (contextEXT == null)
				return context.SetNullCurrent();
			return contextEXT.SetNullCurrent();
		}
		#endregion
		//=============================================
		#region IDisposable Member
		/// <summary>
		/// Releases the contexts.
		/// </summary>
		public void Dispose()
		{
			if (context != null)
				context.Dispose();
			if (contextEXT != null)
				contextEXT.Dispose();
		}

		#endregion
	}
}
