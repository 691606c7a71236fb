/*
 * Lets a using block create controls with visual styles. The constructor activates one
 * process-wide activation context, built on first use under a lock and shared by all later
 * instances, and Dispose deactivates it with the cookie that activation returned. Activation
 * contexts stack per thread, so instances must be disposed on the thread that made them, innermost
 * first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velvavan.ExplorerExtensions
{
	/// <summary>
	/// Turns visual styles on for the controls created inside the scope: an activation context made
	/// once from the framework's XPThemes.manifest is activated here and deactivated by Dispose.
	/// Where no context can be made, nothing is activated.
	/// </summary>
	public class EnableThemingInScope : IDisposable
	{
		private const int ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID = 0x004;

		private static IntPtr hActCtx;
		private static bool contextCreated;
		private IntPtr cookie;

		public EnableThemingInScope(bool enable)
		{
			// A false enable, an OS without themes, or a failed context leaves cookie at zero, so
			// Dispose then does nothing.
			if (enable && OSFeature.Feature.IsPresent(OSFeature.Themes) && EnsureActivateContextCreated())
				if (!ActivateActCtx(hActCtx, out cookie))
					cookie = IntPtr.Zero;
		}

		public void Dispose()
		{
			// The cookie is cleared only when deactivation succeeds, so disposing again after a
			// success does nothing.
			if (cookie != IntPtr.Zero && DeactivateActCtx(0, cookie))
				cookie = IntPtr.Zero;
		}

		private static bool EnsureActivateContextCreated()
		{
			lock (typeof(EnableThemingInScope))
			{
				if (!contextCreated)
				{
					// The manifest is looked up in the folder of the assembly that defines object,
					// and lpAssemblyDirectory lets its dependencies resolve from that folder.
					string installDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
					ACTCTX context = new ACTCTX();
					// CreateActCtx checks cbSize against the size it expects, so the size is
					// measured from the marshaled layout.
					context.cbSize = Marshal.SizeOf(typeof(ACTCTX));
					context.lpSource = Path.Combine(installDir, "XPThemes.manifest");
					context.lpAssemblyDirectory = installDir;
					context.dwFlags = ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID;
					hActCtx = CreateActCtx(ref context);
					// CreateActCtx returns INVALID_HANDLE_VALUE, -1, on failure. A failure leaves
					// contextCreated false, so the next call tries again instead of remembering
					// the failure.
					contextCreated = hActCtx != new IntPtr(-1);
				}
				return contextCreated;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct ACTCTX
		{
			public int cbSize;
			public uint dwFlags;
			public string lpSource;
			public ushort wProcessorArchitecture;
			public ushort wLangId;
			public string lpAssemblyDirectory;
			public string lpResourceName;
			public string lpApplicationName;
			public IntPtr hModule;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr CreateActCtx(ref ACTCTX actctx);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool ActivateActCtx(IntPtr hActCtx, out IntPtr lpCookie);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool DeactivateActCtx(int dwFlags, IntPtr lpCookie);
	}
}
