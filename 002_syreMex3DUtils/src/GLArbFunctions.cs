/*
 * Loads the ARB shader-object entry points of OpenGL when constructed and exposes them as methods
 * that throw NotSupportedException when loading failed. The constructor resolves each native name
 * into a private delegate field. One flag records whether every resolution succeeded, and each
 * wrapper checks that flag before calling through. Shader and program handles travel as nint
 * straight to the native calls, so callers run the create, source, compile, attach, link and use
 * sequence themselves and query status and logs between steps.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace syreMex._3DUtils
{
	/// <summary>
	/// Wrapper for the OpenGL ARB shader extension functions.
	/// </summary>
	public class GLArbFunctions
	{
		#region Deligates
		/// <summary>
		/// Delegate shapes that turn resolved native addresses into callable methods; native
		/// functions with the same parameter list reuse one shape.
		/// </summary>
		private delegate nint CreateProgramObject();

		private delegate nint CreateShaderObject(GLFlags name);

		/// <summary>
		/// ref string and ref int each add one level of indirection, so the native side receives a
		/// pointer to a single string pointer and a pointer to a single length, which fits a count
		/// of 1.
		/// </summary>
		private delegate void ShaderSource(nint handle, int count, ref string source, ref int length);

		/// <summary>
		/// One shape serves compile, delete, link and use, because each takes only a handle.
		/// </summary>
		private delegate void HandleMethod(nint handle);

		private delegate void GetObjectParameteriv(nint handle, GLFlags flag, ref int p);

		/// <summary>
		/// The caller allocates the byte buffer; the native call fills it and reports through
		/// length how many bytes it wrote.
		/// </summary>
		private delegate void InfoLog(nint handle, int count, out int length, byte[] source);

		private delegate void AttachObject(nint handle, nint shader);

		private delegate nint GetUniformLocation(nint handle, string name);

		/// <summary>
		/// The size argument is the element count; the wrappers below always pass 1.
		/// </summary>
		private delegate void Uniformf(nint handle, int size, float[] v);

		private delegate void Uniformi(nint handle, int size, int[] v);

		private delegate void ActiveTexture(GLFlags flag);

		#endregion

		#region Unsafe Functions

		#region OpenGL type=ARB

		/// <summary>
		/// Null until the constructor assigns them; the wrappers reach them only behind the support
		/// check.
		/// </summary>
		CreateProgramObject glCreateProgramObjectARB = null;
		CreateShaderObject glCreateShaderObjectARB = null;
		ShaderSource glShaderSourceARB = null;
		HandleMethod glCompileShaderARB = null;
		HandleMethod glDeleteObjectARB = null;
		HandleMethod glLinkProgramARB = null;
		HandleMethod glUseProgramObjectARB = null;

		GetObjectParameteriv glGetObjectParameterivARB = null;
		InfoLog glGetInfoLogARB = null;

		AttachObject glAttachObjectARB = null;
		GetUniformLocation glGetUniformLocationARB = null;

		Uniformf glUniform1fvARB = null;
		Uniformf glUniform2fvARB = null;
		Uniformf glUniform3fvARB = null;
		Uniformf glUniform4fvARB = null;
		Uniformi glUniform1ivARB = null;
		Uniformi glUniform2ivARB = null;
		Uniformi glUniform3ivARB = null;
		Uniformi glUniform4ivARB = null;

		ActiveTexture glActiveTextureARB = null;
		#endregion

		#endregion

		#region Variables

		/// <summary>
		/// Set once by the constructor; true only when every lookup in the try block completed.
		/// </summary>
		bool support = false;
		#endregion
		//=============================================
		#region constructor
		/// <summary>
		/// Loads the OpenGL ARB function pointers.
		/// </summary>
		public GLArbFunctions()
		{
			#region create OpenGL delegate functions
			// Marshal.GetDelegateForFunctionPointer throws on a zero address, so one missing
			// function aborts the block and the catch leaves support false; delegates assigned
			// before the failure stay unused because every wrapper checks support first.
			try
			{
				glCreateProgramObjectARB = (CreateProgramObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCreateProgramObjectARB"), typeof(CreateProgramObject));
				glCreateShaderObjectARB = (CreateShaderObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCreateShaderObjectARB"), typeof(CreateShaderObject));
				glShaderSourceARB = (ShaderSource)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glShaderSourceARB"), typeof(ShaderSource));
				glCompileShaderARB = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCompileShaderARB"), typeof(HandleMethod));
				glDeleteObjectARB = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glDeleteObjectARB"), typeof(HandleMethod));
				glLinkProgramARB = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glLinkProgramARB"), typeof(HandleMethod));
				glUseProgramObjectARB = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUseProgramObjectARB"), typeof(HandleMethod));
				glGetObjectParameterivARB = (GetObjectParameteriv)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetObjectParameterivARB"), typeof(GetObjectParameteriv));
				glGetInfoLogARB = (InfoLog)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetInfoLogARB"), typeof(InfoLog));
				glAttachObjectARB = (AttachObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glAttachObjectARB"), typeof(AttachObject));
				glGetUniformLocationARB = (GetUniformLocation)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetUniformLocationARB"), typeof(GetUniformLocation));
				glUniform1fvARB = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform1fvARB"), typeof(Uniformf));
				glUniform2fvARB = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform2fvARB"), typeof(Uniformf));
				glUniform3fvARB = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform3fvARB"), typeof(Uniformf));
				glUniform4fvARB = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform4fvARB"), typeof(Uniformf));
				glUniform1ivARB = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform1ivARB"), typeof(Uniformi));
				glUniform2ivARB = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform2ivARB"), typeof(Uniformi));
				glUniform3ivARB = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform3ivARB"), typeof(Uniformi));
				glUniform4ivARB = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform4ivARB"), typeof(Uniformi));
				glActiveTextureARB = (ActiveTexture)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glActiveTextureARB"), typeof(ActiveTexture)); ;

				// Reached only after all twenty lookups above succeeded.
				support = true;
			}
			catch
			{
				support = false;
			}
			#endregion
		}
		#endregion

		//=============================================
		#region Properties

		/// <summary>
		/// Whether the OpenGL ARB functions are available.
		/// </summary>
		public bool SupportARB
		{
			get { return support; }
		}

		#endregion
		//=============================================
		#region wrapping functions
		/// <summary>
		/// glCreateProgramObjectARB
		/// </summary>
		public nint CreateProgramObjectARB()
		{
			// Every wrapper follows this pattern: call the delegate when loading succeeded,
			// otherwise throw NotSupportedException instead of invoking a null field.
			if (support)
			{
				return glCreateProgramObjectARB();
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glCreateShaderObjectARB
		/// </summary>
		public nint CreateShaderObjectARB(GLFlags name)
		{
			if (support)
			{
				return glCreateShaderObjectARB(name);
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glShaderSourceARB
		/// </summary>
		public void ShaderSourceARB(nint shader, int count, ref string source, ref int length)
		{
			if (support)
			{
				glShaderSourceARB(shader, count, ref source, ref length);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glCompileShaderARB
		/// </summary>
		public void CompileShaderARB(nint shader)
		{
			if (support)
			{
				glCompileShaderARB(shader);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glDeleteObjectARB
		/// </summary>
		public void DeleteObjectARB(nint handle)
		{
			if (support)
			{
				glDeleteObjectARB(handle);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glLinkProgramARB
		/// </summary>
		public void LinkProgramARB(nint program)
		{
			if (support)
			{
				glLinkProgramARB(program);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glUseProgramObjectARB
		/// </summary>
		public void UseProgramObjectARB(nint program)
		{
			if (support)
			{
				glUseProgramObjectARB(program);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetObjectParameterivARB
		/// </summary>
		public void GetObjectParameterivARB(nint handle, GLFlags flag, ref int value)
		{
			if (support)
			{
				// value is passed by reference so the native call writes the queried parameter,
				// such as a compile or link status, directly into the caller's variable.
				glGetObjectParameterivARB(handle, flag, ref value);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetInfoLogARB
		/// </summary>
		public void GetInfoLogARB(nint handle, int count, out int length, ref string value)
		{
			if (support)
			{
				// The buffer holds at most count bytes; the native call reports the used length,
				// and only that prefix is decoded as ASCII. For example, count 1024 with a 40-byte
				// log gives length 40 and a 40-character string.
				byte[] buff = new byte[count];
				glGetInfoLogARB(handle, count, out length, buff);
				value = Encoding.ASCII.GetString(buff, 0, length);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glAttachObjectARB
		/// </summary>
		public void AttachObjectARB(nint program, nint shader)
		{
			if (support)
			{
				glAttachObjectARB(program, shader);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetUniformLocationARB
		/// </summary>
		public nint GetUniformLocationARB(nint shader, string name)
		{
			if (support)
			{
				// The returned location is what the Uniform methods below take as their handle
				// argument.
				return glGetUniformLocationARB(shader, name);
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// Sets a float uniform, choosing the component count from the array length.
		/// </summary>
		public void UniformfvARB(nint handle, float[] value)
		{
			// The array length picks the component count: a float[3] reaches the three-component
			// call. An empty array has length 0 and falls to the default four-component branch.
			UniformfvARB(handle, value.Length, value);
		}
		/// <summary>
		/// Sets a float uniform with the given component count.
		/// </summary>
		public void UniformfvARB(nint handle, int type, float[] value)
		{
			if (support)
			{
				// Each branch sends exactly one uniform element (count 1) of 1 to 4 components.
				// Any type outside 1 to 3, for example 0 or 5, takes the four-component call.
				switch (type)
				{
					case 1:
						glUniform1fvARB(handle, 1, value);
						break;
					case 2:
						glUniform2fvARB(handle, 1, value);
						break;
					case 3:
						glUniform3fvARB(handle, 1, value);
						break;
					default:
						glUniform4fvARB(handle, 1, value);
						break;
				}
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// Sets an int uniform, choosing the component count from the array length.
		/// </summary>
		public void UniformivARB(nint handle, int[] value)
		{
			// Same length-based dispatch as the float version: an int[2] reaches glUniform2ivARB.
			UniformivARB(handle, value.Length, value);
		}
		/// <summary>
		/// Sets an int uniform with the given component count.
		/// </summary>
		public void UniformivARB(nint handle, int type, int[] value)
		{
			if (support)
			{
				// Mirrors the float switch: 1 to 3 pick that width, anything else the
				// four-component call, always with an element count of 1.
				switch (type)
				{
					case 1:
						glUniform1ivARB(handle, 1, value);
						break;
					case 2:
						glUniform2ivARB(handle, 1, value);
						break;
					case 3:
						glUniform3ivARB(handle, 1, value);
						break;
					default:
						glUniform4ivARB(handle, 1, value);
						break;
				}
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glActiveTextureARB
		/// </summary>
		public void ActiveTextureARB(GLFlags flag)
		{
			if (support)
			{
				// The flag is passed through unchanged and selects the texture unit that later
				// texture calls apply to.
				glActiveTextureARB(flag);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		#endregion
	}
}
