/*
 * Stand-in for the Windows entry points that 002_syreMex3DUtils calls: opengl32 wgl*, gdi32
 * ChoosePixelFormat / DescribePixelFormat / SetPixelFormat / SwapBuffers, user32 GetDC / ReleaseDC and
 * kernel32 LoadLibrary. They are implemented on GLX over the X window of the hidden Panel
 * (under Mono, Control.Handle is the X window id, so the HWND and the HDC are that id).
 * gl* are not defined here: syreMex3DUtils.dll.config maps opengl32.dll to this library, and
 * they resolve in libGL.so.1, which this library links.
 * Build: gcc -shared -fPIC -O2 -o libwglshim.so wglshim.c -lGL -lX11
 */
#include <pthread.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>

typedef struct {
	unsigned short nSize, nVersion;
	unsigned int dwFlags;
	unsigned char iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift,
		cBlueBits, cBlueShift, cAlphaBits, cAlphaShift, cAccumBits, cAccumRedBits,
		cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits, cDepthBits, cStencilBits,
		cAuxBuffers, iLayerType, bReserved;
	unsigned int dwLayerMask, dwVisibleMask, dwDamageMask;
} PIXELFORMATDESCRIPTOR;

static Display *dpy;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static void open_display(void) { dpy = XOpenDisplay(NULL); }
static Display *display(void) { pthread_once(&once, open_display); return dpy; }

/* The visual of the window: the only pixel format there is (format 1). */
static XVisualInfo *window_visual(void *hdc)
{
	XWindowAttributes wa;
	XVisualInfo tmpl;
	int n;
	if (!display() || !XGetWindowAttributes(dpy, (Window)hdc, &wa))
		return NULL;
	tmpl.visualid = XVisualIDFromVisual(wa.visual);
	return XGetVisualInfo(dpy, VisualIDMask, &tmpl, &n);
}

void *GetDC(void *hwnd) { return hwnd; }
int ReleaseDC(void *hwnd, void *hdc) { return 1; }
void *LoadLibraryA(const char *name) { return (void *)1; }
void *LoadLibrary(const char *name) { return (void *)1; }

int ChoosePixelFormat(void *hdc, const PIXELFORMATDESCRIPTOR *pfd) { return 1; }
int SetPixelFormat(void *hdc, int format, const PIXELFORMATDESCRIPTOR *pfd) { return format == 1; }

int DescribePixelFormat(void *hdc, int format, unsigned int size, PIXELFORMATDESCRIPTOR *pfd)
{
	XVisualInfo *vi = window_visual(hdc);
	int r, g, b, a, depth, stencil, db;
	if (!vi)
		return 0;
	if (pfd && size >= sizeof *pfd) {
		glXGetConfig(dpy, vi, GLX_RED_SIZE, &r);
		glXGetConfig(dpy, vi, GLX_GREEN_SIZE, &g);
		glXGetConfig(dpy, vi, GLX_BLUE_SIZE, &b);
		glXGetConfig(dpy, vi, GLX_ALPHA_SIZE, &a);
		glXGetConfig(dpy, vi, GLX_DEPTH_SIZE, &depth);
		glXGetConfig(dpy, vi, GLX_STENCIL_SIZE, &stencil);
		glXGetConfig(dpy, vi, GLX_DOUBLEBUFFER, &db);
		memset(pfd, 0, sizeof *pfd);
		pfd->nSize = sizeof *pfd;
		pfd->nVersion = 1;
		pfd->dwFlags = 0x4 | 0x20 | (db ? 0x1 : 0); /* DRAW_TO_WINDOW | SUPPORT_OPENGL | DOUBLEBUFFER */
		pfd->cColorBits = r + g + b;
		pfd->cRedBits = r; pfd->cGreenBits = g; pfd->cBlueBits = b; pfd->cAlphaBits = a;
		pfd->cDepthBits = depth;
		pfd->cStencilBits = stencil;
	}
	XFree(vi);
	return 1;
}

void *wglCreateContext(void *hdc)
{
	XVisualInfo *vi = window_visual(hdc);
	GLXContext ctx;
	if (!vi)
		return NULL;
	ctx = glXCreateContext(dpy, vi, NULL, True);
	XFree(vi);
	return ctx;
}

int wglMakeCurrent(void *hdc, void *hglrc)
{
	if (!display())
		return 0;
	return glXMakeCurrent(dpy, hglrc ? (Window)hdc : None, (GLXContext)hglrc);
}

int wglDeleteContext(void *hglrc)
{
	if (!display() || !hglrc)
		return 0;
	glXDestroyContext(dpy, (GLXContext)hglrc);
	return 1;
}

/* wgl* extensions are not offered (NULL, as Windows gives for an unsupported one). */
void *wglGetProcAddress(const char *name)
{
	if (strncmp(name, "wgl", 3) == 0)
		return NULL;
	return (void *)glXGetProcAddressARB((const GLubyte *)name);
}

/* Only the drawable bound to this thread's context can be swapped; before that, nothing is. */
int SwapBuffers(void *hdc)
{
	if (!display() || !glXGetCurrentContext() || glXGetCurrentDrawable() != (GLXDrawable)hdc)
		return 0;
	glXSwapBuffers(dpy, (GLXDrawable)hdc);
	return 1;
}
