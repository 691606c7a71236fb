/*
 * P/Invoke declarations for user32 and gdi32 window functions, together with the structs, style
 * constants and enums those calls take. The class is abstract and has only static members, so it
 * is used through its type name. Each import sets SetLastError, so after a failed call
 * Marshal.GetLastWin32Error returns the native error code.
 */
namespace Microsoft
{
	using System;
	using System.Runtime.InteropServices;

	using Velvavan.ComInterop;
	using System.Drawing;

	public abstract class WinAPI
	{
		/// <summary>
		/// Matches the native window procedure signature. A delegate handed to native code through
		/// WNDCLASS must stay referenced for as long as the class is in use, or garbage collection
		/// frees the thunk that native code calls.
		/// </summary>
		public delegate IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The strings are marshalled as platform characters, which matches the Auto charset on
		/// RegisterClass.
		/// </summary>
		public struct WNDCLASS
		{
			public uint style;
			[MarshalAs(UnmanagedType.FunctionPtr)]
			public WindowProc lpfnWndProc;
			public int cbClsExtra;
			public int cbWndExtra;
			public IntPtr hInstance;
			public IntPtr hIcon;
			public IntPtr hCursor;
			public IntPtr hbrBackground;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpszMenuName;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpszClassName;
		}

		/// <summary>
		/// Edges are in pixels, so width is right minus left; left 10 and right 110 gives 100.
		/// </summary>
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Declared as int so they can be OR-ed and passed to SetWindowLong; 0x40000000 still fits
		/// in a positive int.
		/// </summary>
		public const int CS_PARENTDC = 0x0080;
		public const int WS_CLIPCHILDREN = 0x02000000;
		public const int WS_EX_CONTROLPARENT = 0x00010000;
		public const int WS_EX_TRANSPARENT = 0x00000020;
		public const int WS_CHILD = 0x40000000;

		/// <summary>
		/// Special handles passed to SetWindowPos as hWndInsertAfter to place a window in the
		/// z-order; -1 keeps it above non-topmost windows.
		/// </summary>
		public static IntPtr HWND_TOP = IntPtr.Zero;
		public static IntPtr HWND_BOTTOM = new IntPtr(1);
		public static IntPtr HWND_TOPMOST = new IntPtr(-1);
		public static IntPtr HWND_NOTOPMOST = new IntPtr(-2);

		/// <summary>
		/// Flags combine, so NOSIZE, NOMOVE and NOZORDER together (0x7) keep the size, position and
		/// order unchanged; DRAWFRAME and NOREPOSITION are aliases of other members.
		/// </summary>
		[FlagsAttribute()]
		public enum SWP : uint
		{
			SWP_NOSIZE = 0x0001,
			SWP_NOMOVE = 0x0002,
			SWP_NOZORDER = 0x0004,
			SWP_NOREDRAW = 0x0008,
			SWP_NOACTIVATE = 0x0010,
			SWP_FRAMECHANGED = 0x0020,
			SWP_SHOWWINDOW = 0x0040,
			SWP_HIDEWINDOW = 0x0080,
			SWP_NOCOPYBITS = 0x0100,
			SWP_NOOWNERZORDER = 0x0200,
			SWP_NOSENDCHANGING = 0x0400,
			SWP_DRAWFRAME = SWP_FRAMECHANGED,
			SWP_NOREPOSITION = SWP_NOOWNERZORDER,
			SWP_DEFERERASE = 0x2000,
			SWP_ASYNCWINDOWPOS = 0x4000,
		}

		/// <summary>
		/// Several names share a value, such as SW_NORMAL and SW_SHOWNORMAL (both 1), and SW_MAX
		/// equals the largest command, 11.
		/// </summary>
		public enum SW_COMMAND
		{
			SW_HIDE = 0,
			SW_SHOWNORMAL = 1,
			SW_NORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_SHOWMAXIMIZED = 3,
			SW_MAXIMIZE = 3,
			SW_SHOWNOACTIVATE = 4,
			SW_SHOW = 5,
			SW_MINIMIZE = 6,
			SW_SHOWMINNOACTIVE = 7,
			SW_SHOWNA = 8,
			SW_RESTORE = 9,
			SW_SHOWDEFAULT = 10,
			SW_FORCEMINIMIZE = 11,
			SW_MAX = 11
		}

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// HandleRef keeps the object that owns each device context alive until the call returns;
		/// dwRop selects the raster operation.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		public static extern int BitBlt(
			HandleRef hDC, int x, int y, int nWidth, int nHeight,
			HandleRef hSrcDC, int xSrc, int ySrc, int dwRop);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

		/// <summary>
		/// Converts the point in place; System.Drawing.Point holds two ints, so it lines up with
		/// the native POINT.
		/// </summary>
		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool ScreenToClient(IntPtr hWnd, ref Point point);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool UpdateWindow(IntPtr hWnd);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool InvalidateRect(IntPtr hWnd, ref RECT rect, bool erase);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool SetWindowPos(
			IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy,
			SWP uFlags);

		/// <summary>
		/// Returns the previous value at nIndex; values are 32-bit ints.
		/// </summary>
		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool ShowWindow(
			IntPtr hWnd, SW_COMMAND nCmdShow);

		/// <summary>
		/// Returns the atom of the registered class as an IntPtr, or zero on failure.
		/// </summary>
		[DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr RegisterClass([In] ref WNDCLASS lpWndClass);
	}
}
