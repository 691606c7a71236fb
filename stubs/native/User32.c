/* Stand-in for the User32 functions that Adminka calls, built as libUser32.so beside Adminka.dll, where
   Mono looks first. There is no Windows window manager here: GetWindowRect reports failure with an
   empty rectangle and SendMessage does nothing. */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t x, y, width, height; } Rectangle;

int GetWindowRect(void *hwnd, Rectangle *rectangle)
{
	memset(rectangle, 0, sizeof *rectangle);
	return 0;
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
	return 0;
}
