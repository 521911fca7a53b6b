using System;
using System.Runtime.InteropServices;
using System.Security;

namespace syreMex._3DUtils
{
	public static class glu
	{

		[SuppressUnmanagedCodeSecurity]
		[DllImport("glu32.dll",SetLastError=true,EntryPoint="gluPerspective")]
		public static extern void Perspective(
			double fovy,   // field of view angle, in degrees, in the y direction
			double aspect, // aspect ratio (width to height)
			double zNear,  // distance to the near clipping plane
			double zFar    // distance to the far clipping plane
			);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("glu32.dll",SetLastError=true,EntryPoint="gluLookAt")]
		public static extern void LookAt(
			double eyex, double eyey, double eyez,          // position of the eye point
			double centerx, double centery, double centerz, // position of the reference point
			double upx, double upy, double upz              // direction of the up vector
			);

	}
}
