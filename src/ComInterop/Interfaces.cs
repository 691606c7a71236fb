/*
 * Declares, for COM interop, the shell and OLE interfaces and structures that an Explorer band
 * object implements or calls on its site. Each interface carries the IID of the Windows interface
 * it mirrors and derives only from IUnknown, so its methods must stay in the vtable order of the
 * native declaration. PreserveSig keeps each HRESULT as an int return value instead of turning
 * failures into exceptions. IDeskBand and IDockingWindow restate the methods of their native base
 * interfaces because .NET interop does not place inherited interface members in the derived
 * vtable.
 */
namespace Velvavan.ComInterop
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The field sizes follow a 32-bit process, where WPARAM and LPARAM are four bytes each.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MSG
	{
		public IntPtr hwnd;
		public uint message;
		public uint wParam;
		public int lParam;
		public uint time;
		/// <summary>
		/// System.Drawing.Point is two ints, the same size and order as the native POINT.
		/// </summary>
		public Point pt;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct OLECMD
	{
		public uint cmdID;
		/// <summary>
		/// The caller fills cmdID, and QueryStatus writes OLECMDF flags into cmdf.
		/// </summary>
		public uint cmdf;
	}

	/// <summary>
	/// The values match the native OLECMDEXECOPT constants, since they cross the interop boundary
	/// as plain integers.
	/// </summary>
	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1,
		OLECMDEXECOPT_DONTPROMPTUSER = 2,
		OLECMDEXECOPT_SHOWHELP = 3
	}

	[ComImport, Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObjectWithSite
	{
		/// <summary>
		/// A host detaches a band by calling SetSite with null, after which the band drops the site
		/// it held.
		/// </summary>
		[PreserveSig] int SetSite([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);
		[PreserveSig] int GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvSite);
	}

	[ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleWindow
	{
		[PreserveSig] int GetWindow(out IntPtr phwnd);
		[PreserveSig] int ContextSensitiveHelp([In] bool fEnterMode);
	}

	[ComImport, Guid("012DD920-7B26-11D0-8CA9-00A0C92DBFE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDockingWindow
	{
		[PreserveSig] int GetWindow(out IntPtr phwnd);
		[PreserveSig] int ContextSensitiveHelp([In] bool fEnterMode);
		[PreserveSig] int ShowDW([In] bool fShow);
		[PreserveSig] int CloseDW([In] uint dwReserved);
		/// <summary>
		/// System.Drawing.Rectangle holds X, Y, Width and Height, while the native RECT holds left,
		/// top, right and bottom. The four ints line up, but the last two carry right and bottom: a
		/// border from (0,0) to (100,20) arrives as Width 100 and Height 20 only because it starts
		/// at the origin.
		/// </summary>
		[PreserveSig] int ResizeBorderDW(ref Rectangle prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)] object punkToolbarSite, bool fReserved);
	}

	[ComImport, Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDeskBand
	{
		[PreserveSig] int GetWindow(out IntPtr phwnd);
		[PreserveSig] int ContextSensitiveHelp([In] bool fEnterMode);
		[PreserveSig] int ShowDW([In] bool fShow);
		[PreserveSig] int CloseDW([In] uint dwReserved);
		[PreserveSig] int ResizeBorderDW(ref Rectangle prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)] object punkToolbarSite, bool fReserved);
		/// <summary>
		/// The band fills only the DESKBANDINFO fields named in pdbi's dwMask.
		/// </summary>
		[PreserveSig] int GetBandInfo(uint dwBandID, DBIF dwViewMode, ref DESKBANDINFO pdbi);
	}

	[ComImport, Guid("2A342FC2-7B26-11D0-8CA9-00A0C92DBFE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDockingWindowSite
	{
	}

	[ComImport, Guid("68284FAA-6A48-11D0-8C78-00C04FD918B4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IInputObject
	{
		/// <summary>
		/// A nonzero fActivate asks the band to activate. Callers treat a return of zero, S_OK, as
		/// accepted.
		/// </summary>
		[PreserveSig] int UIActivateIO(int fActivate, ref MSG msg);
		/// <summary>
		/// Returns zero when focus is inside the band and S_FALSE, one, when it is not.
		/// </summary>
		[PreserveSig] int HasFocusIO();
		/// <summary>
		/// Returns zero when the band handled the key, so the caller stops processing the message.
		/// </summary>
		[PreserveSig] int TranslateAcceleratorIO(ref MSG msg);
	}

	[ComImport, Guid("F1DB8392-7331-11D0-8C99-00A0C92DBFE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IInputObjectSite
	{
		[PreserveSig] int OnFocusChangeIS([MarshalAs(UnmanagedType.IUnknown)] object punkObj, int fSetFocus);
	}

	[ComImport, Guid("00000109-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistStream
	{
		[PreserveSig] int GetClassID(out Guid pClassID);
		[PreserveSig] int IsDirty();
		/// <summary>
		/// UCOMIStream is the older .NET interop declaration of the COM IStream.
		/// </summary>
		[PreserveSig] int Load([In, MarshalAs(UnmanagedType.Interface)] UCOMIStream pStm);
		[PreserveSig] int Save([In, MarshalAs(UnmanagedType.Interface)] UCOMIStream pStm, [In] bool fClearDirty);
		[PreserveSig] int GetSizeMax(out ulong pcbSize);
	}

	[ComImport, Guid("7FD52380-4E07-101B-AE2D-08002B2EC713"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistStreamInit
	{
		[PreserveSig] int GetClassID(out Guid pClassID);
		[PreserveSig] int IsDirty();
	}

	[ComImport, Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleCommandTarget
	{
		/// <summary>
		/// Only one OLECMD is marshaled by reference, so callers pass a cCmds of 1.
		/// </summary>
		[PreserveSig] int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr CmdText);
		[PreserveSig] int Exec(ref Guid pguidCmdGroup, uint nCmdId, OLECMDEXECOPT nCmdExecOpt, ref object pvaIn, ref object pvaOut);
	}

	[ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProvider
	{
		[PreserveSig] int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
	}
}
