using System;
using System.Runtime.InteropServices;

namespace syreMex._3DUtils
{

	using GLuint=UInt32;
	using GLint=Int32;
	using GLenum=UInt32;
	using GLclampf=Single;

	using GLdouble=Double;
	using GLdclampf=Double;

	using GLsizei=Int32;

	using GLboolean=Boolean;
	using GLfloat=Single;

	using GLbitfield=UInt32;

    using System.Security;
	public static class gl
	{

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glClearColor")]
		public static extern void ClearColor(
			GLclampf red,   // red clear value
			GLclampf green, // green clear value
			GLclampf blue,  // blue clear value
			GLclampf alpha  // alpha clear value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glClear")]
		public static extern void Clear(
			GLFlags mask  // indicates buffers to be cleared
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glColor3d")]
		public static extern void Color3d(
			GLdouble red, // new red value
			GLdouble green, // new green value
			GLdouble blue // new blue value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glColor4d")]
		public static extern void	Color4d(
			GLdouble red,   // new red value
			GLdouble green, // new green value
			GLdouble blue,  // new blue value
			GLdouble alpha  // new alpha value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glBegin")]
		public static extern void Begin(
			GLFlags mode   // primitive that will be created from vertices
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glEnd")]
		public static extern void End();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glVertex3d")]
		public static extern void Vertex3d(
			GLdouble x,     // new x-coordinate of vertex
			GLdouble y, // new y-coordinate of vertex
			GLdouble z      // new z-coordinate of vertex
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glNormal3d")]
		public static extern void Normal3d(
			GLdouble nx, // new x-coordinate of normal
			GLdouble ny, // new y-coordinate of normal
		GLdouble nz  // new z-coordinate of normal
			);	

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glFlush")]
		public static extern void Flush();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glMatrixMode")]
		public static extern void MatrixMode(
			GLFlags mode  // matrix stack that will be affected
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glLoadIdentity")]
		public static extern void LoadIdentity();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glFrustum")]
		public static extern void Frustum(
			GLdouble left,  // left vertical clipping plane
			GLdouble right, // right vertical clipping plane
			GLdouble bottom,        // bottom horizontal clipping plane
			GLdouble top,   // top horizontal clipping plane
			GLdouble znear, // near depth clipping plane
		GLdouble zfar   // far depth clipping plane
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glOrtho")]
		public static extern void Ortho(
			GLdouble left,  // left vertical clipping plane
			GLdouble right, // right vertical clipping plane
			GLdouble bottom,        // bottom horizontal clipping plane
			GLdouble top,   // top horizontal clipping plane
			GLdouble znear, // near depth clipping plane
		GLdouble zfar   // far depth clipping plane
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTranslated")]
		public static extern void Translate(
			GLdouble x, // x-coordinate of translation vector
			GLdouble y, // y-coordinate of translation vector
			GLdouble z      // z-coordinate of translation vector
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glRotated")]
		public static extern void Rotate(
			GLdouble angle, // angle of rotation in degrees
			GLdouble x, // x-coordinate of vector
			GLdouble y, // y-coordinate of vector
			GLdouble z  // z-coordinate of vector
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glScaled")]
		public static extern void Scale(
			GLdouble x, // x-coordinate of scaling vector
			GLdouble y, // y-coordinate of scaling vector
		GLdouble z  // z-coordinate of scaling vector
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glViewport")]
		public static extern void Viewport(
			GLint x,        // x-coordinate of lower-left corner
			GLint y,        // y-coordinate of lower-left corner
			GLint width,    // viewport width
			GLint height    // viewport height
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glPushMatrix")]
		public static extern void PushMatrix();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glPopMatrix")]
		public static extern void PopMatrix();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGenTextures")]
		public static extern void GenTextures(
			GLsizei n,  // number of textures
			GLuint[] textures  // texture names
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glDeleteTextures")]
		public static extern void DeleteTextures(
			GLsizei n,  // number of textures
			GLuint[] textures  // texture names
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glBindTexture")]
		public static extern void BindTexture(
			GLFlags target,  // texture target
			GLuint texture  // texture name
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexImage1D")]
		public static extern void TexImage1D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint components,       // number of color components
			GLsizei width,  // texture width
			GLint border,   // width of border
			GLFlags format,  // format of texel data
			GLFlags data,     // type of texel data
			IntPtr pixels  // texture data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexImage1D")]
		public static extern void TexImage1D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint components,       // number of color components
			GLsizei width,  // texture width
			GLint border,   // width of border
			GLFlags format,  // format of texel data
			GLFlags data,     // type of texel data
			byte[] pixels  // texture data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexImage2D")]
		public static extern void TexImage2D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint components,       // number of color components
			GLsizei width,  // texture width
			GLsizei height, // texture height
			GLint border,   // width of border
			GLFlags format,  // format of texel data
			GLFlags data,     // type of texel data
			IntPtr pixels  // texture data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexImage2D")]
		public static extern void TexImage2D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint components,       // number of color components
			GLsizei width,  // texture width
			GLsizei height, // texture height
			GLint border,   // width of border
			GLFlags format,  // format of texel data
			GLFlags data,     // type of texel data
			byte[] pixels  // texture data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexSubImage2D")]
		public static extern void TexSubImage2D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint xoffset,  // x offset of region
			GLint yoffset,  // y offset of region
			GLsizei width,  // width of region
			GLsizei height, // height of region
			GLFlags format,  // format of texel data
			GLFlags data,     // type of texel data
			IntPtr pixels  // texture data
			);
		[SuppressUnmanagedCodeSecurity]
			[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexSubImage2D")]
		public static extern void TexSubImage2D(
				GLFlags target,  // target texture
				GLint level,    // level-of-detail number
				GLint xoffset,  // x offset of region
				GLint yoffset,  // y offset of region
				GLsizei width,  // width of region
				GLsizei height, // height of region
				GLFlags format,  // format of texel data
				GLFlags data,     // type of texel data
				byte[] pixels  // texture data
				);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glCopyTexImage2D")]
		public static extern void CopyTexImage2D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint components,       // number of color components
			GLint x,        // left-upper x of copy region
			GLint y,        // left-upper y of copy region
			GLsizei width,  // width of texture
			GLsizei height, // height of texture
			GLint border    // width of border
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glCopyTexSubImage2D")]
		public static extern void CopyTexSubImage2D(
			GLFlags target,  // target texture
			GLint level,    // level-of-detail number
			GLint xoffset,  // x offset of region
			GLint yoffset,  // y offset of region
			GLint x,        // left-upper x of copy region
			GLint y,        // left-upper y of copy region
			GLsizei width,  // width of copy region
			GLsizei height  // height of copy region
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexCoord2d")]
		public static extern void TexCoord(
			GLdouble s,     // new s coordinate
		GLdouble t      // new t coordinate
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glEnable")]
		public static extern void Enable(
			GLFlags target  // capability
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glDisable")]
		public static extern void Disable(
			GLFlags terget  // capability
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glTexParameteri")]
		public static extern void TexParameter(
			GLFlags terget,  // Texture target
			GLFlags pname,   // Texture pparameter
			GLFlags param   // Texture parameter value
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glPixelStorei")]
		public static extern void PixelStore(
			GLFlags pname,  // parameter name
			GLint param     // parameter value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetIntegerv")]
		public static extern void GetInteger(
			GLFlags pname,  // parameter name
			out GLint param     // parameter value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetIntegerv")]
		public static extern void GetInteger(
			GLFlags pname,  // parameter name
			int[] param     // parameter value
			);
		[SuppressUnmanagedCodeSecurity]
			[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetDoublev")]
		public static extern void GetDouble(
				GLFlags pname,  // parameter name
				double[] param     // parameter value
				);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",EntryPoint="glGetString",SetLastError=true)]
		static extern private IntPtr __GetString(
			GLFlags name // String name
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetBooleanv")]
		public static extern void GetBoolean(
			GLFlags pname,  // parameter name
			[MarshalAs(UnmanagedType.U1)] out bool enable     // parameter value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glHint")]
		public static extern void Hint(
			GLFlags target, // target of the preference
			GLFlags mode    // preference
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glBlendFunc")]
		public static extern void BlendFunc(
			GLFlags sfactor, // source factor
			GLFlags dfactor  // destination factor
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glMultMatrixd")]
		public static extern void MultMatrix(
			double[] matrix  // 4 x 4 matrix
			);


		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glLoadMatrixd")]
		public static extern void LoadMatrix(
			double[] matrix  // 4 x 4 matrix
			);


		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glAlphaFunc")]
		public static extern void AlphaFunc(
			GLFlags func, // comparison function
			float refarence  // reference value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glDepthMask")]
		public static extern void DepthMask(
			bool flag  // depth buffer enable
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glDepthFunc")]
		public static extern void DepthFunc(
			GLFlags func  // function to select if a pixel passes the depth test
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glReadBuffer")]
		public static extern void ReadBuffer(
			GLFlags mode  // color buffer to read
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glReadPixels")]
		public static extern void ReadPixels(
			int x,      // left pixel coordinate
			int y,      // lower pixel coordinate
			int width,  // dimensions of rectangle
			int height, // dimensions of rectangle
			GLFlags format,  // format of pixel data
			GLFlags type,     // data type of pixel data
			byte[] pixels  // returned pixel data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glReadPixels")]
		public static extern void ReadPixels(
			int x,      // left pixel coordinate
			int y,      // lower pixel coordinate
			int width,  // dimensions of rectangle
			int height, // dimensions of rectangle
			GLFlags format,  // format of pixel data
			GLFlags type,     // data type of pixel data
			IntPtr pixels  // returned pixel data
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glLineWidth")]
		public static extern void LineWidth(
			float width
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glLightfv")]
		public static extern void Lightfv(
			GLFlags light,  // light number
			GLFlags pname,   // parameter name
			float[] param   // parameter value
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glMaterialfv")]
		public static extern void Materialfv(
			GLFlags face,     // face number
			GLFlags pname,   // parameter name
			float[] param   // parameter value
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glLightf")]
		public static extern void Lightf(
			GLFlags light,  // light number
			GLFlags pname,   // parameter name
			float param     // parameter value
			);
		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glMaterialf")]
		public static extern void Materialf(
			GLFlags face,  // face number
			GLFlags pname,   // parameter name
			float param     // parameter value
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetError")]
		public static extern int GetError();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("opengl32.dll",SetLastError=true,EntryPoint="glGetTexLevelParameteriv")]
		public static extern void GetTexLevelParameteriv(
			GLFlags target, // target texture
			int level,  // level-of-detail number
			GLFlags pname,   // texture parametername
			ref int param
			);

		public static string GetString(GLFlags name)
		{
			IntPtr p=__GetString(name);
			return Marshal.PtrToStringAnsi(p);
		}
	}

}
