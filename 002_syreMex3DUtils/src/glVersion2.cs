/*
 * Loads the core OpenGL 2.0 shader entry points and exposes them through methods that throw
 * NotSupportedException when loading failed, in parallel with the ARB wrapper. The constructor
 * resolves each native function address once into a delegate field. A single flag, set at the end
 * of that block, gates every wrapper. Unlike the ARB set, shaders and programs have separate
 * delete, parameter-query and info-log functions, so callers pick the shader or program variant
 * that matches the handle they hold.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace syreMex._3DUtils
{
	/// <summary>
	/// Wrapper for the OpenGL 2.0 shader functions.
	/// </summary>
	public class glVersion2
	{
		#region Deligates

		/// <summary>
		/// Delegate shapes for the native calls; functions with identical parameter lists share
		/// one, as compile, delete, link and use share HandleMethod.
		/// </summary>
		private delegate nint CreateProgramObject();

		private delegate nint CreateShaderObject(GLFlags name);

		/// <summary>
		/// ref string and ref int each add one level of indirection, so the native side receives a
		/// single string pointer and a single length, which fits a count of 1.
		/// </summary>
		private delegate void ShaderSourceDelegate(nint handle, int count, ref string source, ref int length);

		private delegate void HandleMethod(nint handle);

		private delegate void Getiv(nint handle, GLFlags flag, ref int p);

		/// <summary>
		/// The caller allocates the buffer; the native call fills it and reports the written byte
		/// count through length.
		/// </summary>
		private delegate void InfoLog(nint handle, int count, out int length, byte[] source);

		private delegate void AttachObject(nint handle, nint shader);

		private delegate nint GetUniformLocationDelegate(nint handle, string name);

		private delegate void Uniformf(nint handle, int size, float[] v);

		private delegate void Uniformi(nint handle, int size, int[] v);

		private delegate void ActiveTextureDelegate(GLFlags flag);
		#endregion

		#region Unsafe Functions

		#region OpenGL

		/// <summary>
		/// Null until the constructor assigns them; reached only through wrappers that check
		/// support first.
		/// </summary>
		CreateProgramObject glCreateProgram = null;
		CreateShaderObject glCreateShader = null;
		ShaderSourceDelegate glShaderSource = null;
		HandleMethod glCompileShader = null;
		/// <summary>
		/// Shaders and programs are deleted by different native functions here, unlike the single
		/// delete call of the ARB set.
		/// </summary>
		HandleMethod glDeleteShader = null;
		HandleMethod glDeleteProgram = null;
		HandleMethod glLinkProgram = null;
		HandleMethod glUseProgram = null;

		/// <summary>
		/// Parameter queries are split by object type: glGetShaderiv takes a shader handle,
		/// glGetProgramiv a program handle.
		/// </summary>
		Getiv glGetShaderiv = null;
		Getiv glGetProgramiv = null;
		InfoLog glGetShaderInfoLog = null;
		InfoLog glGetProgramInfoLog = null;

		AttachObject glAttachShader = null;
		GetUniformLocationDelegate glGetUniformLocation = null;

		Uniformf glUniform1fv = null;
		Uniformf glUniform2fv = null;
		Uniformf glUniform3fv = null;
		Uniformf glUniform4fv = null;
		Uniformi glUniform1iv = null;
		Uniformi glUniform2iv = null;
		Uniformi glUniform3iv = null;
		Uniformi glUniform4iv = null;

		ActiveTextureDelegate glActiveTexture = null;
		
		#endregion
		#endregion
		//=============================================
		#region Variables

		bool support = false;
		#endregion
		//=============================================
		#region constructor,destructor
		/// <summary>
		/// Loads the OpenGL 2.0 function pointers.
		/// </summary>
		public glVersion2()
		{
			#region create OpenGL delegate functions
			// A zero address for any name makes GetDelegateForFunctionPointer throw, which skips
			// the remaining lookups and leaves support false.
			try
			{
				glCreateProgram = (CreateProgramObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCreateProgram"), typeof(CreateProgramObject));
				glCreateShader = (CreateShaderObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCreateShader"), typeof(CreateShaderObject));
				glShaderSource = (ShaderSourceDelegate)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glShaderSource"), typeof(ShaderSourceDelegate));
				glCompileShader = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glCompileShader"), typeof(HandleMethod));
				glDeleteShader = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glDeleteShader"), typeof(HandleMethod));
				glDeleteProgram = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glDeleteProgram"), typeof(HandleMethod));
				glLinkProgram = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glLinkProgram"), typeof(HandleMethod));
				glUseProgram = (HandleMethod)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUseProgram"), typeof(HandleMethod));

				glGetShaderiv = (Getiv)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetShaderiv"), typeof(Getiv));
				glGetProgramiv = (Getiv)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetProgramiv"), typeof(Getiv));
				glGetShaderInfoLog = (InfoLog)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetShaderInfoLog"), typeof(InfoLog));
				glGetProgramInfoLog = (InfoLog)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetProgramInfoLog"), typeof(InfoLog));

				glAttachShader = (AttachObject)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glAttachShader"), typeof(AttachObject));
				glGetUniformLocation = (GetUniformLocationDelegate)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glGetUniformLocation"), typeof(GetUniformLocationDelegate));

				glUniform1fv = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform1fv"), typeof(Uniformf));
				glUniform2fv = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform2fv"), typeof(Uniformf));
				glUniform3fv = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform3fv"), typeof(Uniformf));
				glUniform4fv = (Uniformf)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform4fv"), typeof(Uniformf));
				glUniform1iv = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform1iv"), typeof(Uniformi));
				glUniform2iv = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform2iv"), typeof(Uniformi));
				glUniform3iv = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform3iv"), typeof(Uniformi));
				glUniform4iv = (Uniformi)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glUniform4iv"), typeof(Uniformi));

				glActiveTexture = (ActiveTextureDelegate)Marshal.GetDelegateForFunctionPointer(wgl.GetProcAddress("glActiveTexture"), typeof(ActiveTextureDelegate)); ;

				// Reached only when all twenty-three lookups above completed.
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
		/// Whether the OpenGL 2.0 functions are available.
		/// </summary>
		public bool Support
		{
			get { return support; }
		}
		#endregion
		//=============================================
		#region wrapping functions
		/// <summary>
		/// glCreateProgram
		/// </summary>
		public nint CreateProgram()
		{
			// Every wrapper calls its delegate only when support is true, and otherwise throws
			// NotSupportedException instead of invoking a null field.
			if (support)
			{
				return glCreateProgram();
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glCreateShader
		/// </summary>
		public nint CreateShader(GLFlags name)
		{
			if (support)
			{
				return glCreateShader(name);
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glShaderSource
		/// </summary>
		public void ShaderSource(nint shader, int count, ref string source, ref int length)
		{
			if (support)
			{
				glShaderSource(shader, count, ref source, ref length);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glCompileShader
		/// </summary>
		public void CompileShader(nint shader)
		{
			if (support)
			{
				glCompileShader(shader);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glDeleteShader
		/// </summary>
		public void DeleteShader(nint handle)
		{
			if (support)
			{
				glDeleteShader(handle);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glDeleteProgram
		/// </summary>
		public void DeleteProgram(nint handle)
		{
			if (support)
			{
				glDeleteProgram(handle);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glLinkProgram
		/// </summary>
		public void LinkProgram(nint program)
		{
			if (support)
			{
				glLinkProgram(program);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glUseProgram
		/// </summary>
		public void UseProgram(nint program)
		{
			if (support)
			{
				glUseProgram(program);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetShaderiv
		/// </summary>
		public void GetShaderiv(nint handle, GLFlags flag, ref int value)
		{
			if (support)
			{
				// value is passed by reference so the native call writes the queried parameter
				// straight into the caller's variable.
				glGetShaderiv(handle, flag, ref value);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetProgramiv
		/// </summary>
		public void GetProgramiv(nint handle, GLFlags flag, ref int value)
		{
			if (support)
			{
				glGetProgramiv(handle, flag, ref value);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetShaderInfoLog
		/// </summary>
		public void GetShaderInfoLog(nint handle, int count, out int length, ref string value)
		{
			if (support)
			{
				// Only the first length bytes of the count-sized buffer are decoded as ASCII; a
				// count of 512 with a 30-byte log gives a 30-character string.
				byte[] buff = new byte[count];
				glGetShaderInfoLog(handle, count, out length, buff);
				value = Encoding.ASCII.GetString(buff, 0, length);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetProgramInfoLog
		/// </summary>
		public void GetProgramInfoLog(nint handle, int count, out int length, ref string value)
		{
			if (support)
			{
				// Same buffer handling as GetShaderInfoLog, applied to a program handle.
				byte[] buff = new byte[count];
				glGetProgramInfoLog(handle, count, out length, buff);
				value = Encoding.ASCII.GetString(buff, 0, length);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glAttachShader
		/// </summary>
		public void AttachShader(nint program, nint shader)
		{
			if (support)
			{
				// Arguments go in program, shader order, matching the native call.
				glAttachShader(program, shader);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glGetUniformLocation
		/// </summary>
		public nint GetUniformLocation(nint shader, string name)
		{
			if (support)
			{
				// The returned location is what the Uniform methods below take as their handle
				// argument.
				return glGetUniformLocation(shader, name);
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// Sets a float uniform, choosing the component count from the array length.
		/// </summary>
		public void Uniformfv(nint handle, float[] value)
		{
			// The component count comes from the array length: a float[4] goes to glUniform4fv,
			// and an empty array, with length 0, falls to the default four-component branch.
			Uniformfv(handle, value.Length, value);
		}
		/// <summary>
		/// Sets a float uniform with the given component count.
		/// </summary>
		public void Uniformfv(nint handle, int type, float[] value)
		{
			if (support)
			{
				// Each case sends one uniform element (count 1); any type other than 1, 2 or 3,
				// such as 0 or 7, uses the four-component function.
				switch (type)
				{
					case 1:
						glUniform1fv(handle, 1, value);
						break;
					case 2:
						glUniform2fv(handle, 1, value);
						break;
					case 3:
						glUniform3fv(handle, 1, value);
						break;
					default:
						glUniform4fv(handle, 1, value);
						break;
				}
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// Sets an int uniform, choosing the component count from the array length.
		/// </summary>
		public void Uniformiv(nint handle, int[] value)
		{
			// Same length-based selection as Uniformfv: an int[1] reaches glUniform1iv.
			Uniformiv(handle, value.Length, value);
		}
		/// <summary>
		/// Sets an int uniform with the given component count.
		/// </summary>
		public void Uniformiv(nint handle, int type, int[] value)
		{
			if (support)
			{
				// Mirrors the float switch, with the same fallback to four components and an
				// element count of 1.
				switch (type)
				{
					case 1:
						glUniform1iv(handle, 1, value);
						break;
					case 2:
						glUniform2iv(handle, 1, value);
						break;
					case 3:
						glUniform3iv(handle, 1, value);
						break;
					default:
						glUniform4iv(handle, 1, value);
						break;
				}
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		/// <summary>
		/// glActiveTexture
		/// </summary>
		public void ActiveTexture(GLFlags flag)
		{
			if (support)
			{
				// The texture unit flag is passed through unchanged and selects which unit later
				// texture calls apply to.
				glActiveTexture(flag);
				return;
			}
			throw new NotSupportedException("Not Support OpenGL Extension");
		}
		#endregion

		
	}
}
