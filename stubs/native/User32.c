/* Stand-in for the User32 functions that Adminka calls, built as libUser32.so beside Adminka.dll, where
   Mono looks first. There is no Windows window manager here: GetWindowRect reports failure with an
   empty rectangle. SendMessage does Internet Explorer's part of WM_ERASEBKGND: it paints the device
   context in the window colour; other messages do nothing. Under Mono an HDC from Graphics.GetHdc is
   libgdiplus's graphics itself, marked busy while it is out, so it is released, cleared and taken again. */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

int GdipReleaseDC(void *graphics, void *hdc);
int GdipGraphicsClear(void *graphics, uint32_t color);
int GdipGetDC(void *graphics, void **hdc);

int GetWindowRect(void *hwnd, RECT *rect)
{
	memset(rect, 0, sizeof *rect);
	return 0;
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
	void *hdc = (void *)wParam;
	if (msg != 0x14 || GdipReleaseDC(hdc, hdc) != 0)   /* WM_ERASEBKGND */
		return 0;
	GdipGraphicsClear(hdc, 0xFFECE9D8);   /* SystemColors.Control */
	GdipGetDC(hdc, &hdc);
	return 1;
}
