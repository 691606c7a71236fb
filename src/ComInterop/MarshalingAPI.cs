/*
 * Turns a Win32 error code into the system's message text through FormatMessage, and exposes the
 * OLE Automation call VariantChangeType for converting VARIANT values.
 */
using System;
using System.Runtime.InteropServices;

namespace Velvavan.ComInterop 
{	
	/// <summary>
	/// Helper class containing Unsafe API functions to deal with VARIANTs and system messages.
	/// </summary>
	public abstract class MarshalingAPI 
	{
		// FormatMessage constants
		private const int  FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
		private const int  FORMAT_MESSAGE_IGNORE_INSERTS  = 0x00000200;
		private const int  FORMAT_MESSAGE_FROM_STRING     = 0x00000400;
		private const int  FORMAT_MESSAGE_FROM_HMODULE    = 0x00000800;
		private const int  FORMAT_MESSAGE_FROM_SYSTEM     = 0x00001000;
		private const int  FORMAT_MESSAGE_ARGUMENT_ARRAY  = 0x00002000;
		private const int  FORMAT_MESSAGE_MAX_WIDTH_MASK  = 0x000000FF;

		// Variant APIs
		[DllImport("oleaut32.dll", PreserveSig = false)]
		public static extern void VariantChangeType(ref object pvargDest, [In] ref object pvarSrc, ushort wFlags, VarEnum vt);
        
		[ DllImport( "kernel32.dll",CharSet=CharSet.Auto ) ]
		private static extern int FormatMessage(
			int dwFlags,
			IntPtr lpSource, 
			int dwMessageId, 
			int dwLanguageId, 
			out IntPtr MsgBuffer,
			int nSize, 
			IntPtr Arguments
			);
        
		[ DllImport("kernel32.dll",CharSet=CharSet.Auto ) ]
		private static extern IntPtr LoadLibraryEx( [MarshalAs(UnmanagedType.LPTStr)]string lpFileName, IntPtr  hFile, int dwFlags);

		public static string GetMessage( int LastErr ) 
		{
			IntPtr hModule = IntPtr.Zero;
			IntPtr ptrMsg;
			int iMsgCount;
			string sMessage = "";

			// The system allocates the message buffer itself, and inserts are left unexpanded, so
			// no argument array is passed. Language 0 lets the system choose the language.
			int iFlags = ( FORMAT_MESSAGE_ALLOCATE_BUFFER +
				FORMAT_MESSAGE_IGNORE_INSERTS +
				FORMAT_MESSAGE_FROM_SYSTEM );

			iMsgCount = FormatMessage ( iFlags, 
				hModule, 
				LastErr, 
				0,
				out ptrMsg, 
				0, 
				IntPtr.Zero
				);
			// A count of zero means no message text was found for the code, and the empty string
			// is returned; otherwise the allocated buffer is copied into a string and then freed.
			if (iMsgCount != 0 )
			{
				sMessage = Marshal.PtrToStringUni (ptrMsg);
				Marshal.FreeHGlobal(ptrMsg);
			}
			return sMessage;
		}
	}
}
