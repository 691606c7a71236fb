// Part of the Internet Explorer stand-in: a toolbar's row and its site, the object that Internet
// Explorer hands to a band through IObjectWithSite.SetSite. The band's state is kept between runs under
// HKCU\Software\Microsoft\Internet Explorer\Toolbar\WebBrowser.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Velvavan.ComInterop;
using IServiceProvider = Velvavan.ComInterop.IServiceProvider;

namespace InternetExplorer
{
	public class Band : IOleWindow, IServiceProvider, IOleCommandTarget, IBandSite, IInputObjectSite
	{
		private const string StateKey = @"Software\Microsoft\Internet Explorer\Toolbar\WebBrowser";
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);
		private readonly BrowserForm frame;
		private readonly uint id;
		private readonly string clsid;

		public readonly object Object;
		public readonly Panel Row = new Panel { Dock = DockStyle.Top, Height = 1 };
		public Control Control { get; private set; }
		public string Title { get; private set; }

		public Band(BrowserForm frame, uint id, string clsid, object band)
		{
			this.frame = frame;
			this.id = id;
			this.clsid = clsid;
			Object = band;
			Row.Resize += (sender, e) => { if (Control != null) Control.Width = Row.Width; };
		}

		/// <summary>As Internet Explorer opens a band: its saved state, its site, its band info, its
		/// window parented to the row, then shown.</summary>
		internal void Open()
		{
			using (RegistryKey state = Registry.CurrentUser.OpenSubKey(StateKey))
				if (state?.GetValue(clsid) is byte[] saved)
					((IPersistStream)Object).Load(new BandStream(saved));
			((IObjectWithSite)Object).SetSite(this);
			UpdateBandInfo();
			((IOleWindow)Object).GetWindow(out IntPtr window);
			Control = Control.FromHandle(window);
			if (Control != null)
				Control.Bounds = new Rectangle(0, 0, Row.Width, Row.Height);
			((IDockingWindow)Object).ShowDW(true);
		}

		/// <summary>As Internet Explorer closes a band: its state saved where Open reads it, then hidden,
		/// closed and its site taken away.</summary>
		internal void Close()
		{
			BandStream stream = new BandStream(new byte[0]);
			((IPersistStream)Object).Save(stream, true);
			using (RegistryKey state = Registry.CurrentUser.CreateSubKey(StateKey))
				state.SetValue(clsid, stream.ToArray(), RegistryValueKind.Binary);
			((IDockingWindow)Object).ShowDW(false);
			((IDockingWindow)Object).CloseDW(0);
			((IObjectWithSite)Object).SetSite(null);
		}

		/// <summary>Reads the band info again; the minimum height sizes the row.</summary>
		private void UpdateBandInfo()
		{
			DESKBANDINFO info = new DESKBANDINFO { dwMask = DBIM.MINSIZE | DBIM.MAXSIZE | DBIM.INTEGRAL | DBIM.ACTUAL | DBIM.TITLE | DBIM.MODEFLAGS | DBIM.BKCOLOR };
			((IDeskBand)Object).GetBandInfo(id, DBIF.DBIF_VIEWMODE_NORMAL, ref info);
			Title = info.wszTitle;
			Row.Height = Math.Max(info.ptMinSize.Height, 1);
			if (Control != null)
				Control.Height = Row.Height;
		}

		public int GetWindow(out IntPtr phwnd)
		{
			phwnd = Row.Handle;
			return 0;
		}

		public int ContextSensitiveHelp(bool fEnterMode) => E_NOTIMPL;

		/// <summary>The browser, as the service IID_IWebBrowserApp.</summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out object ppvObject)
		{
			ppvObject = guidService == ExplorerGUIDs.IID_IWebBrowserApp ? frame.Browser : null;
			return ppvObject == null ? E_NOINTERFACE : 0;
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr CmdText) => OLECMDERR_E_UNKNOWNGROUP;

		public int Exec(ref Guid pguidCmdGroup, uint nCmdId, OLECMDEXECOPT nCmdExecOpt, ref object pvaIn, ref object pvaOut)
		{
			if (pguidCmdGroup != ExplorerGUIDs.CGID_DeskBand || nCmdId != (uint)DBID.DBID_BANDINFOCHANGED)
				return OLECMDERR_E_UNKNOWNGROUP;
			UpdateBandInfo();
			return 0;
		}

		/// <summary>BSSF_VISIBLE shows or hides the band's row.</summary>
		public int SetBandState(uint dwBandID, BSSF dwMask, BSSF dwState)
		{
			if ((dwMask & BSSF.BSSF_VISIBLE) != 0)
				Row.Visible = (dwState & BSSF.BSSF_VISIBLE) != 0;
			return 0;
		}

		public int OnFocusChangeIS(object punkObj, int fSetFocus)
		{
			if (fSetFocus != 0)
				frame.activeBand = this;
			else if (frame.activeBand == this)
				frame.activeBand = null;
			return 0;
		}

		/// <summary>
		/// AddBand, EnumBands, QueryBand, RemoveBand, GetBandObject and the site-info methods
		/// return E_NOTIMPL in this stub, whereas Internet Explorer's band site implements them. Of
		/// the IBandSite methods, only SetBandState acts here.
		/// </summary>
		public int AddBand(object punk) => E_NOTIMPL;
		public int EnumBands(uint uBand, out uint pdwBandID) { pdwBandID = 0; return E_NOTIMPL; }
		public int QueryBand(uint dwBandID, out object ppstb, out uint pdwState, ref string pszName, int cchName) { ppstb = null; pdwState = 0; return E_NOTIMPL; }
		public int RemoveBand(uint dwBandID) => E_NOTIMPL;
		public int GetBandObject(uint dwBandID, ref Guid riid, out object ppv) { ppv = null; return E_NOTIMPL; }
		public int SetBandSiteInfo(ref BANDSITEINFO pbsinfo) => E_NOTIMPL;
		public int GetBandSiteInfo(ref BANDSITEINFO pbsinfo) => E_NOTIMPL;
	}

	/// <summary>The COM stream a band loads its state from and saves it to.</summary>
	public class BandStream : UCOMIStream
	{
		private readonly MemoryStream stream;

		public BandStream(byte[] content)
		{
			stream = new MemoryStream();
			stream.Write(content, 0, content.Length);
			stream.Position = 0;
		}

		public byte[] ToArray() => stream.ToArray();

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = stream.Read(pv, 0, cb);
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt32(pcbRead, read);
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			stream.Write(pv, 0, cb);
			if (pcbWritten != IntPtr.Zero)
				Marshal.WriteInt32(pcbWritten, cb);
		}

		/// <summary>
		/// Seek, Stat, Clone and the other stream methods throw NotSupportedException in this stub.
		/// The registry streams Internet Explorer hands to IPersistStream support them, so a band
		/// whose Load or Save seeks or asks for Stat behaves differently here.
		/// </summary>
		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) => throw new NotSupportedException();
		public void SetSize(long libNewSize) => throw new NotSupportedException();
		public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
		public void Commit(int grfCommitFlags) => throw new NotSupportedException();
		public void Revert() => throw new NotSupportedException();
		public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
		public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
		public void Stat(out STATSTG pstatstg, int grfStatFlag) => throw new NotSupportedException();
		public void Clone(out UCOMIStream ppstm) => throw new NotSupportedException();
	}
}
