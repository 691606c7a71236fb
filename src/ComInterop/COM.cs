/*
 * Interop declarations for the shell's desk band and band site COM interfaces, with the flag enums
 * and structs they use, plus enums for document host UI and a struct for invoking context-menu
 * commands. The structs use sequential layout, so field order must match the native layout. The
 * IBandSite methods keep their native signatures and return HRESULT ints instead of throwing.
 * Enums marked Flags are bit masks that are combined with OR.
 */
namespace Velvavan.ComInterop
{
	using System;
	using System.Runtime.InteropServices;
	using System.Drawing;

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DESKBANDINFO
	{
		/// <summary>
		/// dwMask selects which of the following fields are requested; its DBIM bits follow the
		/// field order.
		/// </summary>
		public DBIM dwMask;
		public Size ptMinSize;
		public Size ptMaxSize;
		public Size ptIntegral;
		public Size ptActual;
		/// <summary>
		/// The title is marshalled inline as a fixed buffer of 256 Unicode characters rather than
		/// as a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string wszTitle;
		public DBIMF dwModeFlags;
		public int crBkgnd;
	}

	/// <summary>
	/// dwMask chooses which of dwState and dwStyle are read or applied, using BSIM_STATE and
	/// BSIM_STYLE.
	/// </summary>
	public struct BANDSITEINFO
	{
		public BSIM dwMask;
		public BSSF dwState;
		public BSIS dwStyle;
	}

	/// <summary>
	/// An IUnknown-based interface is called by vtable slot, so the methods must stay in this
	/// order; reordering them would call the wrong native method.
	/// </summary>
	[ComImport()]
	[Guid("4CF504B0-DE96-11D0-8B3F-00A0C911E8E5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBandSite
	{
		[PreserveSig]
		int AddBand(
			[In, MarshalAs(UnmanagedType.IUnknown)] object punk);

		/// <summary>
		/// Maps a band index to a band ID; the other methods take that ID.
		/// </summary>
		[PreserveSig]
		int EnumBands(
			[In] uint uBand,
			out uint pdwBandID);

		[PreserveSig]
		int QueryBand(
			[In] uint dwBandID,
			[MarshalAs(UnmanagedType.Interface)] out object ppstb,
			out uint pdwState,
			[In, Out, MarshalAs(UnmanagedType.LPWStr)] ref string pszName,
			[In] int cchName);

		/// <summary>
		/// Only the bits set in dwMask are changed, so a mask of BSSF_VISIBLE with a state of 0
		/// hides the band.
		/// </summary>
		[PreserveSig]
		int SetBandState(
			[In] uint dwBandID,
			[In] BSSF dwMask,
			[In] BSSF dwState);

		[PreserveSig]
		int RemoveBand(
			[In] uint dwBandID);

		/// <summary>
		/// Returns the band's object as the interface named by riid, which is passed by reference
		/// as the native call expects.
		/// </summary>
		[PreserveSig]
		int GetBandObject(
			[In] uint dwBandID,
			[In] ref System.Guid riid,
			[MarshalAs(UnmanagedType.Interface)] out object ppv);

		[PreserveSig]
		int SetBandSiteInfo(
			[In] ref BANDSITEINFO pbsinfo);

		[PreserveSig]
		int GetBandSiteInfo(
			[In, Out] ref BANDSITEINFO pbsinfo);
	}

	[Flags]
	public enum DBIM : uint
	{
		MINSIZE = 0x0001,
		MAXSIZE = 0x0002,
		INTEGRAL = 0x0004,
		ACTUAL = 0x0008,
		TITLE = 0x0010,
		MODEFLAGS = 0x0020,
		BKCOLOR = 0x0040
	}

	[Flags]
	public enum DBIMF : uint
	{
		/// <summary>
		/// A zero member sets no bits, so Enum.HasFlag with it is always true; compare with ==
		/// instead.
		/// </summary>
		DBIMF_NORMAL = 0x0000,
		DBIMF_FIXED = 0x0001,
		DBIMF_FIXEDBMP = 0x0004,
		DBIMF_VARIABLEHEIGHT = 0x0008,
		DBIMF_UNDELETEABLE = 0x0010,
		DBIMF_DEBOSSED = 0x0020,
		DBIMF_BKCOLOR = 0x0040,
		DBIMF_USECHEVRON = 0x0080,
		DBIMF_BREAK = 0x0100,
		DBIMF_ADDTOFRONT = 0x0200,
		DBIMF_TOPALIGN = 0x0400
	}

	[Flags]
	public enum DBIF : uint
	{
		DBIF_VIEWMODE_NORMAL = 0x0000,
		DBIF_VIEWMODE_VERTICAL = 0x0001,
		DBIF_VIEWMODE_FLOATING = 0x0002,
		DBIF_VIEWMODE_TRANSPARENT = 0x0004
	}

	[Flags]
	public enum BSIM : uint
	{
		BSIM_STATE = 0x00000001,
		BSIM_STYLE = 0x00000002
	}

	[Flags]
	public enum BSIS : uint
	{
		/// <summary>
		/// BSIS_AUTOGRIPPER is 0, so it means no style bits are set and cannot be tested as a bit.
		/// </summary>
		BSIS_AUTOGRIPPER     = 0x00000000,
		BSIS_NOGRIPPER       = 0x00000001,
		BSIS_ALWAYSGRIPPER   = 0x00000002,
		BSIS_LEFTALIGN       = 0x00000004,
		BSIS_SINGLECLICK     = 0x00000008,
		BSIS_NOCONTEXTMENU   = 0x00000010,
		BSIS_NODROPTARGET    = 0x00000020,
		BSIS_NOCAPTION       = 0x00000040,
		BSIS_PREFERNOLINEBREAK = 0x00000080,
		BSIS_LOCKED          = 0x00000100
	}

	[Flags]
	public enum BSSF : uint
	{
		BSSF_VISIBLE = 0x00000001,
		BSSF_NOTITLE = 0x00000002,
		/// <summary>
		/// This bit sits well above the other two, so the three values combine to 0x1003.
		/// </summary>
		BSSF_UNDELETEABLE = 0x00001000
	}

	public enum DBID : uint
	{
		DBID_BANDINFOCHANGED = 0,
		DBID_SHOWONLY = 1,
		DBID_MAXIMIZEBAND = 2,
		DBID_PUSHCHEVRON = 3,
		DBID_DELAYINIT = 4,		// win2k specific
		DBID_FINISHINIT = 5,	// win2k specific
		DBID_SETWINDOWTHEME = 6,	// win2k specific
		DBID_PERMITAUTOHIDE = 7
	}

	public enum	DOCHOSTUITYPE
	{
		DOCHOSTUITYPE_BROWSE		= 0,
		DOCHOSTUITYPE_AUTHOR		= 1
	}

	/// <summary>
	/// Values are OR-ed together, so DIALOG with NO3DBORDER gives 0x5; 0x8000 has no member.
	/// </summary>
	[Flags]
	public enum	DOCHOSTUIFLAG
	{
		DOCHOSTUIFLAG_DIALOG								= 0x00000001,
		DOCHOSTUIFLAG_DISABLE_HELP_MENU						= 0x00000002,
		DOCHOSTUIFLAG_NO3DBORDER							= 0x00000004,
		DOCHOSTUIFLAG_SCROLL_NO								= 0x00000008,
		DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE				= 0x00000010,
		DOCHOSTUIFLAG_OPENNEWWIN							= 0x00000020,
		DOCHOSTUIFLAG_DISABLE_OFFSCREEN						= 0x00000040,
		DOCHOSTUIFLAG_FLAT_SCROLLBAR						= 0x00000080,
		DOCHOSTUIFLAG_DIV_BLOCKDEFAULT						= 0x00000100,
		DOCHOSTUIFLAG_ACTIVATE_CLIENTHIT_ONLY				= 0x00000200,
		DOCHOSTUIFLAG_OVERRIDEBEHAVIORFACTORY				= 0x00000400,
		DOCHOSTUIFLAG_CODEPAGELINKEDFONTS					= 0x00000800,
		DOCHOSTUIFLAG_URL_ENCODING_DISABLE_UTF8				= 0x00001000,
		DOCHOSTUIFLAG_URL_ENCODING_ENABLE_UTF8				= 0x00002000,
		DOCHOSTUIFLAG_ENABLE_FORMS_AUTOCOMPLETE				= 0x00004000,
		DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION				= 0x00010000,
		DOCHOSTUIFLAG_IME_ENABLE_RECONVERSION				= 0x00020000,
		DOCHOSTUIFLAG_THEME					                = 0x00040000, // same as CSS theme="yes"
		DOCHOSTUIFLAG_NOTHEME				                = 0x00080000, // same as CSS theme="no"
		DOCHOSTUIFLAG_NOPICS 				                = 0x00100000, // same as CSS nopics="yes"
		DOCHOSTUIFLAG_NO3DOUTERBORDER		                = 0x00200000,
		DOCHOSTUIFLAG_DELEGATESIDOFDISPATCH                 = 0x00400000,
	}

	public enum	DOCHOSTUIDBLCLK
	{
		DOCHOSTUIDBLCLK_DEFAULT				                = 0,
		DOCHOSTUIDBLCLK_SHOWPROPERTIES		                = 1,
		DOCHOSTUIDBLCLK_SHOWCODE			                = 2
	}

	/// <summary>
	/// The strings are marshalled as ANSI pointers; cbSize is the struct's marshalled size, which
	/// Marshal.SizeOf returns.
	/// </summary>
	public struct CMINVOKECOMMANDINFO
	{
		public int cbSize;
		public int fMask;
		public IntPtr hwnd;
		[MarshalAs(UnmanagedType.LPStr)]
		public string lpVerb;
		[MarshalAs(UnmanagedType.LPStr)]
		public string lpParameters;
		[MarshalAs(UnmanagedType.LPStr)]
		public string lpDirectory;
		public int nShow;
		public int dwHotKey;
		public IntPtr hIcon;
	}
}
