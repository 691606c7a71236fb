#region Using Dirctives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows.Forms;

using Velvavan.ComInterop;

using ContextMenu = System.Windows.Forms.ContextMenu;
using CheckBox = System.Windows.Forms.CheckBox;
using Microsoft.Win32;

using System.Text;
using System.Security.Cryptography;

#endregion

namespace Velvavan.ExplorerExtensions {
	/// <summary>
	/// Implements a standart behaiviour for IE band.
	/// </summary>
	/// <remarks>
	/// <para><img src="bandobject_implementmap.png" /></para>
	/// </remarks>
	[ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public abstract class ExplorerBandObject :
	IObjectWithSite,
	IDeskBand,
	IDockingWindow,
	IOleWindow,
	IInputObject,
	IPersistStream,
	IOleCommandTarget,
	IExplorerBandObject {
		private const uint WM_KEYDOWN = 0x0100;
		private const uint VK_TAB = 0x09;
		private const uint VK_F6 = 0x75;
		/// <summary>
		/// HRESULTs returned to the host. The methods below return 0 for S_OK and 1 for S_FALSE.
		/// </summary>
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_FAIL = unchecked((int)0x80004005);

		/// <summary>
		/// Internal member to store BandObject Id
		/// </summary>
		protected uint bandId;
		private string title = string.Empty;
		/// <summary>
		/// Internal member to provide IObjectWithSite behaiviour
		/// </summary>
		private object objectSite = null;
		/// <summary>
		/// Specifies the container control
		/// </summary>
		protected Control control = null;
		/// <summary>
		/// All sizes start at 0x0. GetWindow raises minimumSize.Height to the control's own minimum
		/// once its handle exists.
		/// </summary>
		private Size integralSize = new Size(0, 0);
		private Size actualSize = new Size(0, 0);
		private Size minimumSize = new Size(0, 0);
		private Size maximumSize = new Size(0, 0);

		/// <summary>
		/// Default constructior to inialize basic bandobject properties.
		/// </summary>
		public ExplorerBandObject() => actualSize = minimumSize;

		#region Control events wiring

		/// <summary>
		/// Attach for internal control events
		/// </summary>
		protected void AttachControl() {
			// Called from GetWindow once the handle exists. DetachControl removes handlers built
			// from the same methods, so the removal matches.
			if(control != null) {
				control.GotFocus += new EventHandler(control_GotFocus);
				control.LostFocus += new EventHandler(control_LostFocus);
			}
		}

		/// <summary>
		/// Detach from internal control events
		/// </summary>
		protected void DetachControl() {
			if(control != null) {
				control.GotFocus -= new EventHandler(control_GotFocus);
				control.LostFocus -= new EventHandler(control_LostFocus);
			}
		}

		private void control_GotFocus(object sender, EventArgs e) {
			Trace("entering OnGotFocus");

			IInputObjectSite ios = objectSite as IInputObjectSite;

			// Tells the host the band gained focus. Nothing is sent while there is no site or the
			// site lacks IInputObjectSite.
			if(ios != null)
				ios.OnFocusChangeIS(this, 1 /*TRUE*/);

			Trace("quiting OnGotFocus");
		}

		private void control_LostFocus(object sender, EventArgs e) {
			Trace("entering OnLostFocus");

			IInputObjectSite ios = objectSite as IInputObjectSite;

			if(ios != null)
				ios.OnFocusChangeIS(this, 0);

			Trace("quiting OnLostFocus");
		}

		#endregion

		#region Create The Control (User Defined)

		/// <summary>
		/// Creates the control hosted by the band
		/// </summary>
		protected abstract Control GetControl();

		#endregion

		#region Public Properties

		public IInputObjectSite InputObjectSite => objectSite as IInputObjectSite;
		public IDockingWindowSite DockingWindowSite => objectSite as IDockingWindowSite;

		/// <summary>
		/// structure that receives the minimum size of the band object. 
		/// </summary>
		[Category("Layout")]
		[DefaultValue("0; 0")]
		[Description("structure that receives the minimum size of the band object. ")]
		[Browsable(true)]
		public Size MinimumSize {
			get => minimumSize;
			set => minimumSize = value;
		}

		/// <summary>
		/// structure that receives the maximum size of the band object. 
		/// </summary>
		[Category("Layout")]
		[DefaultValue("0; 0")]
		[Description("structure that receives the maximum size of the band object. ")]
		[Browsable(true)]
		public Size MaximumSize {
			get => maximumSize;
			set => maximumSize = value;
		}

		/// <summary>
		/// structure that receives the sizing step value of the band object. The step 
		/// value determines in what increments the band will be resized. This member 
		/// is ignored if dwModeFlags does not contain DBIMF_VARIABLEHEIGHT. 
		/// </summary>
		[Category("Layout")]
		[DefaultValue(1)]
		[Description("structure that receives the sizing step value of the band object. The step value determines in what increments the band will be resized. This member is ignored if dwModeFlags does not contain DBIMF_VARIABLEHEIGHT. ")]
		[Browsable(true)]
		public Size IntegralSize {
			get => integralSize;
			set => integralSize = value;
		}

		/// <summary>
		/// Title of the band
		/// </summary>
		[Category("Appearance")]
		[Description("Title of the band")]
		[Browsable(true)]
		public string Title {
			get => title;
			set => title = value;
		}

		/// <summary>
		/// returns Host object
		/// </summary>
		public object Site => objectSite;

		#endregion

		#region Eventing

		/// <summary>
		/// Provides notification that the band object was attached to the UI host object. 
		/// </summary>
		public event EventHandler SiteAttach;
		/// <summary>
		/// Provides notification that the band object was detached from the UI host object. 
		/// </summary>
		public event EventHandler SiteDetach;

		/// <summary>
		/// Called by derived classes when SiteAttach event is raised
		/// </summary>
		protected virtual void OnSiteAttach(EventArgs e) {
			if(SiteAttach != null)
				SiteAttach(this, e);
		}

		/// <summary>
		/// Called by derived classes when SiteDetach event is raised
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSiteDetach(EventArgs e) {
			if(SiteDetach != null)
				SiteDetach(this, e);
		}

		#endregion

		#region Registration of COM server

		/// <summary>
		/// This function is called before com object function is registered. Do all actions here that need
		/// registry modification.
		/// </summary>
		/// <param name="t">Type of the object to be registered</param>
		[ComRegisterFunction]
		public static void Register(Type t) {
			// Format "B" gives the braced form used for key names under CLSID.
			string keyGUID = t.GUID.ToString("B");
			RegistryKey clsidKey = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + keyGUID);
			RegistryKey catKey = clsidKey.CreateSubKey("Implemented Categories");
			// determine config

			object[] bands = t.GetCustomAttributes(typeof(ExplorerBandAttribute), false);
			string styleName = t.Name;
			string helpText = t.Name;

			var BandStyle = ExplorerBandStyle.None;
			// Only a single ExplorerBandAttribute is read. Without one, the type name serves as
			// both menu and help text and no category key is written.
			if(bands.Length == 1) {
				if(((ExplorerBandAttribute)bands[0]).Name != null)
					styleName = ((ExplorerBandAttribute)bands[0]).Name;
				if(((ExplorerBandAttribute)bands[0]).HelpText != null)
					helpText = ((ExplorerBandAttribute)bands[0]).HelpText;
				BandStyle = ((ExplorerBandAttribute)bands[0]).Style;
			}

			clsidKey.SetValue(null, styleName);
			clsidKey.SetValue("MenuText", styleName);
			clsidKey.SetValue("HelpText", helpText);

			// One category key per orientation; a style with both flags registers both.
			if((BandStyle & (ExplorerBandStyle.Vertical)) != 0)
				catKey.CreateSubKey("{00021493-0000-0000-C000-000000000046}").Close();
			if((BandStyle & (ExplorerBandStyle.Horizontal)) != 0)
				catKey.CreateSubKey("{00021494-0000-0000-C000-000000000046}").Close();
			if((BandStyle & ExplorerBandStyle.ExplorerToolbar) != 0) {
				// The toolbar entries go under HKLM, so registration needs write access there.
				RegistryKey toolbarlist = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar");
				toolbarlist.SetValue(keyGUID, styleName);
				toolbarlist.Close();
				RegistryKey barkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Explorer Bars\" + keyGUID);
				// Stored as the 8-byte binary form of the long value 40.
				barkey.SetValue("BarSize", BitConverter.GetBytes(40L));
				barkey.Close();
			}
			catKey.Close();
			clsidKey.Close();
		}

		/// <summary>
		/// Used to unregister Toolbar object. Can perform cleaning registry operations here
		/// </summary>
		[ComUnregisterFunction]
		public static void Unregister(Type t) {
			string keyGUID = t.GUID.ToString("B");
			object[] bands = t.GetCustomAttributes(typeof(ExplorerBandAttribute), false);
			var BandStyle = ExplorerBandStyle.None;
			if(bands.Length == 1)
				BandStyle = ((ExplorerBandAttribute)bands[0]).Style;
			// DeleteValue with false ignores a missing toolbar value.
			if((BandStyle & ExplorerBandStyle.ExplorerToolbar) != 0) {
				RegistryKey toolbarlist = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar");
				toolbarlist.DeleteValue(keyGUID, false);
				toolbarlist.Close();
			}
			RegistryKey classes = Registry.ClassesRoot.CreateSubKey(@"CLSID");
			classes.DeleteSubKeyTree(keyGUID);
			classes.Close();
		}

		#endregion

		#region Task Pane Methods

		/// <summary>
		/// Update controls title
		/// </summary>
		public void UpdateBandInfo() {
			// Asks the host to call GetBandInfo again for bandId. Does nothing unless the site
			// implements IOleCommandTarget.
			if(objectSite is IOleCommandTarget) {
				object Id = bandId, Out = null;
				(objectSite as IOleCommandTarget).Exec(ref ExplorerGUIDs.CGID_DeskBand,
					(uint)DBID.DBID_BANDINFOCHANGED, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref Id, ref Out);
			}
		}

		/// <summary>
		/// used to show band on the task pane
		/// </summary>
		public void ShowBand(bool fShow) {
			Trace("entering ShowBand");
			// A site without IBandSite makes the cast null and the call throw. That is caught and
			// only traced.
			try {
				(Site as IBandSite).SetBandState(bandId, BSSF.BSSF_VISIBLE, fShow ? BSSF.BSSF_VISIBLE : 0);
			} catch(Exception eError) {
				Trace(" --> show toolbar exception: {0}, \n --> \tStack trace: {1}", eError.Message, eError.StackTrace);
			}
			Trace("quiting ShowBand");
		}

		public void Show() => ShowBand(true);
		public void Hide() => ShowBand(false);
		#endregion

		#region Logging

		/// <summary>
		/// Used to format logging output oof toolbar  band object. 
		/// </summary>
		public void Trace(string format, params object[] args) {
			// A log that can't be written is skipped, so tracing never fails a COM method.
			try {
				using(TextWriter writer = new StreamWriter("c:\\adminka.log", true)) {
					// format is used as a composite format string, so literal braces in it must be
					// doubled.
					writer.WriteLine(DateTime.Now.ToLongTimeString() + " " + GetType().GUID + ": " + format, args);
				}
			} catch(IOException) {
			} catch(UnauthorizedAccessException) {
			}
		}

		#endregion

		#region IDeskBand

		/// <summary>
		/// Returns information about the explorer band
		/// </summary>
		public virtual int GetBandInfo(uint dwBandID, DBIF dwViewMode, ref DESKBANDINFO pdbi) {

			// dwMask says which fields the host wants. Fields whose bit is clear are left as the
			// host passed them.
			Trace("entering GetBandInfo");
			Trace(" --> dwBandID: {0}", dwBandID);
			Trace(" --> dwViewMode: {0}", dwViewMode);
			Trace(" --> dwMask: {0}", pdbi.dwMask);
			Trace(" --> get pdbi.ptMinSize: {0}", pdbi.ptMinSize);
			Trace(" --> get pdbi.ptMaxSize: {0}", pdbi.ptMaxSize);
			// Keeps the host's id for UpdateBandInfo, ShowBand and Save.
			bandId = dwBandID;

			// band title
			if((pdbi.dwMask & DBIM.TITLE) == DBIM.TITLE)
				pdbi.wszTitle = Title;
			// the actual size
			if((pdbi.dwMask & DBIM.ACTUAL) == DBIM.ACTUAL)
				pdbi.ptActual = actualSize;
			// the maxium band size
			if((pdbi.dwMask & DBIM.MAXSIZE) == DBIM.MAXSIZE)
				pdbi.ptMaxSize = MaximumSize;
			// the minium band size
			if((pdbi.dwMask & DBIM.MINSIZE) == DBIM.MINSIZE)
				pdbi.ptMinSize = MinimumSize;
			// Dictates in what increments the band will be resized. This member is ignored 
			// if dwModeFlags does not contain DBIMF_VARIABLEHEIGHT.
			if((pdbi.dwMask & DBIM.INTEGRAL) == DBIM.INTEGRAL)
				pdbi.ptIntegral = integralSize;
			// Background color of the band. This member is ignored if dwModeFlags does not contain 
			// DBIMF_BKCOLOR. 
			if((pdbi.dwMask & DBIM.BKCOLOR) == DBIM.BKCOLOR)
				pdbi.crBkgnd = 0x9E;
			// Flags that modify the behavior of the band. This value can be a combination of the DBI_MODEFLAG 
			// values described in the Remarks section below.
			if((pdbi.dwMask & DBIM.MODEFLAGS) == DBIM.MODEFLAGS)
				pdbi.dwModeFlags = DBIMF.DBIMF_VARIABLEHEIGHT | DBIMF.DBIMF_USECHEVRON | DBIMF.DBIMF_TOPALIGN;

			Trace(" --> set pdbi.ptMinSize: {0}", pdbi.ptMinSize);
			Trace(" --> set pdbi.ptMaxSize: {0}", pdbi.ptMaxSize);
			Trace("quiting GetBandInfo");
			return 0;
		}

		/// <summary>
		/// Called when band object is making visible/invisible
		/// </summary>
		public virtual int ShowDW(bool fShow) {
			Trace("entering ShowDW {0}", fShow);
			// If ShowDW arrives before SetSite or Load created a control, it only traces.
			if(control != null) {
				if(fShow)
					control.Show();
				else
					control.Hide();
			} else if(control == null)
				Trace(" --> null control");
			Trace("quiting ShowDW");
			return 0;
		}

		/// <summary>
		/// Called when band object is closing
		/// </summary>
		/// <param name="dwReserved"></param>
		/// <returns></returns>
		public virtual int CloseDW(uint dwReserved) {
			Trace("entering CloseDW");
			// Handlers are removed before Dispose. The field is then nulled so the next SetSite or
			// Load creates a new control through GetControl.
			DetachControl();

			control?.Dispose();
			control = null;

			Trace("quiting CloseDW");
			return 0;
		}

		/// <summary>
		/// Called then toolbar is resizing its border space
		/// </summary>
		public virtual int ResizeBorderDW(ref Rectangle prcBorder, object punkToolbarSite, bool fReserved) {
			Trace("entering ResizeBorderDW");
			return 0;
		}

		#endregion

		#region IOleWindow

		/// <summary>
		/// This method returns the handle of the band object.
		/// </summary>
		public virtual int GetWindow(out IntPtr phwnd) {
			Trace("entering GetWindow");
			try {
				// Runs only on the first call; later calls return the existing handle. The control
				// must implement IIEToolbar and the site IOleWindow. Otherwise a cast yields null,
				// the call throws, and E_FAIL is returned with a zero handle.
				if(!control.IsHandleCreated) {
					Trace(" --> quering parent window handle");
					(objectSite as IOleWindow).GetWindow(out IntPtr parenthWnd);
					(control as IIEToolbar).SetParentHandle(parenthWnd);

					Microsoft.WinAPI.GetWindowRect(parenthWnd, out Microsoft.WinAPI.RECT rcParent);
					Trace(" --> parent handle: {0}", parenthWnd);
					Trace(" --> parent rectangle: {0}", Rectangle.FromLTRB(rcParent.left, rcParent.top, rcParent.right, rcParent.bottom));

					Trace(" --> creating control handle");
					using(new EnableThemingInScope(true)) {
						control.CreateControl();
					}
					// When the control needs a different minimum height, the host is asked to
					// re-query band info so the new MINSIZE is picked up.
					int height = (control as IIEToolbar).GetMinimumHeight();
					if(minimumSize.Height != height) {
						minimumSize.Height = height;
						UpdateBandInfo();
					}

					Trace(" --> attach to focus events");
					AttachControl();
				}
				phwnd = control.Handle;
			} catch(Exception eError) {
				Trace(" --> exception in GetWindow: {0} ", eError.Message);
				phwnd = IntPtr.Zero;
				return E_FAIL;
			}
			Trace("quiting GetWindow");
			return 0;
		}

		/// <summary>
		/// This method determines whether context-sensitive help mode should be entered during an 
		/// shift+F1 help operation.
		/// </summary>
		public virtual int ContextSensitiveHelp(bool fEnterMode) {
			Trace("entering ContextSensitiveHelp");
			return 0;
		}

		#endregion

		#region IObjectWithSite

		/// <summary>
		/// Sets the site pointer for the object. This method is available so the host
		/// can provide the object a pointer to the parent object for which it is acting as an extension.
		/// </summary>
		public virtual int SetSite(object pUnkSite) {
			Trace("entering SetSite");
			Trace(" --> {0}", pUnkSite == null ? "detaching" : "attaching");
			// The old site is always dropped first, with SiteDetach raised. So SetSite(null)
			// detaches and SetSite(x) replaces the site.
			if(objectSite != null) {
				Trace(" --> releasingSite");
				OnSiteDetach(new EventArgs());
				objectSite = null;
			}
			objectSite = pUnkSite;
			if(objectSite != null) {
				try {
					Trace(" --> create control object");
					// The control survives site changes and is created only when missing, such as
					// when Load restored none.
					if(control == null)
						control = GetControl();

					Trace(" --> set band object for control");
					(control as IIEToolbar).SetBandObject(this);

					Trace(" --> notify about site attach");
					OnSiteAttach(new EventArgs());
				} catch(Exception eError) {
					Trace(" --> exception in SetSite: {0} \n --> Stack Trace: {1}",
							eError.Message, eError.StackTrace);
					return E_FAIL;
				}
			}
			Trace("quiting SetSite");
			return 0;
		}

		/// <summary>
		/// Returns the requested interface. This method is typically needed to return a pointer to one of the 
		/// DeskBand's interfaces, such as IOleWindow. 
		/// </summary>
		public virtual int GetSite(ref Guid riid, out object ppvSite) {
			Trace("entering GetSite");
			// Returns QueryInterface's own HRESULT, so a site lacking riid yields that failure and
			// a null ppvSite. The reference added by QueryInterface is released once the runtime
			// wrapper holds its own.
			IntPtr intPtr, unknown = Marshal.GetIUnknownForObject(objectSite);
			int hr = Marshal.QueryInterface(unknown, ref riid, out intPtr);
			Marshal.Release(unknown);
			ppvSite = hr == 0 ? Marshal.GetObjectForIUnknown(intPtr) : null;
			if(hr == 0)
				Marshal.Release(intPtr);
			return hr;
		}

		#endregion

		#region IInputObject

		/// <summary>
		/// This method notifies an object, which has IInputObjectSite, when one of its child windows is about 
		/// to be activated or deactivated. The IInputObject enables the object that has IInputObjectSite to update
		/// the KeyboardState that was passed. 
		/// </summary>
		public virtual int UIActivateIO(int fActivate, ref	MSG msg) {
			Trace("entering UIActiovateIO");
			// Returns S_FALSE when the control is not a container. On activation it picks the next
			// child from the control itself, in reverse tab order while Shift is held.
			int hr = 1;
			if(control is IContainerControl) {
				if(fActivate != 0) {
					Control child = control.GetNextControl(
						control,	Control.ModifierKeys != Keys.Shift);

					((IContainerControl)control).ActivateControl(child);
					if(child != null)
						child.Select();

					control.Focus();
				}
				hr = 0;
			}
			Trace("quiting UIActiovateIO");
			return hr;
		}

		/// <summary>
		/// Indicates whether one of the object's child windows currently has the focus.
		/// Returns - I'e S_OK if an object's window, or a descendant window, has the focus or S_FALSE if no 
		/// window has focus. 
		/// </summary>
		public virtual int HasFocusIO() {
			Trace("entering HasFocusIO");
			int hr = control.ContainsFocus ? 0 : 1;
			Trace("quiting HasFocusIO");
			return hr;
		}

		/// <summary>
		/// This method is called when this object needs to process a keyboard accelerator. It is
		/// used to pass the accelerator to the object's enclosing shell object so that it can be processed. 
		/// </summary>
		public virtual int TranslateAcceleratorIO(ref MSG msg) {
			Trace("entering TranslateAcceleratorIO");

			if(control is IContainerControl) {
				if(msg.message == WM_KEYDOWN) {
					// Tab and F6 move focus inside the band, backwards with Shift. Wrap is off, so
					// past the last control S_FALSE is returned and the host can move focus out of
					// the band.
					if(msg.wParam == VK_TAB || msg.wParam == VK_F6) {
						if(control.SelectNextControl(
							((IContainerControl)control).ActiveControl,
							Control.ModifierKeys != Keys.Shift, true, true, false))
							return 0;
					}
				}
			}
			// Any other key is reported as not handled.
			return 1;
		}

		#endregion

		#region IPersistStream

		/// <summary>
		/// Checks an object for changes since it was last saved.
		/// </summary>
		public int IsDirty() {
			Trace("entering IsDirty");
			Trace("quiting IsDirty");
			// S_OK means dirty here, so the host always saves.
			return 0;
		}

		/// <summary>
		/// Loads an object from the stream where it was previously saved
		/// </summary>
		public virtual int Load(UCOMIStream pStm) {
			Trace("entering Load");

			byte[] buff;
			IntPtr ptr;
			int cb = 0;

			buff = new byte[1024];
			ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
			MemoryStream ms = new MemoryStream();
			// Reads 1024-byte chunks until a short read; Read writes the byte count through ptr. A
			// stream whose length is a multiple of 1024 ends with a zero-byte read.
			do {
				pStm.Read(buff, 1024, ptr);
				cb = Marshal.ReadInt32(ptr);
				if(cb > 0)
					ms.Write(buff, 0, cb);
			} while(1024 == cb);

			BinaryFormatter formatter = new BinaryFormatter();
			// StateBinder limits which types the stream may name. A rejected type throws, which is
			// caught below and leaves control null.
			formatter.Binder = new StateBinder();

			ms.Position = 0;
			try {
				// Order must match Save: the uint bandId first, then a control only if Save wrote
				// one. Remaining bytes tell whether a control follows.
				bandId = (uint)formatter.Deserialize(ms);
				Trace(" --> ms.Length: {0}", ms.Length);
				if(ms.Position < ms.Length) {
					using(new EnableThemingInScope(true)) {
						control = (Control)formatter.Deserialize(ms);
					}
				}
			} catch(Exception eError) {
				Trace(" --> exception in IPersistStream.Load: {0} \n --> Stack Trace: {1}",
						eError.Message, eError.StackTrace);
			}
			Trace(" --> bytes read: {0}", ms.Length);
			Marshal.FreeCoTaskMem(ptr);

			// If no control was restored, or deserialization threw, a fresh one is created. Load
			// returns S_OK either way.
			if(control == null) {
				try {
					control = GetControl();
				} catch(Exception eError) {
					Trace(" --> exception in IPersistStream.Load CreateControl: {0} \n --> Stack Trace: {1}",
							eError.Message, eError.StackTrace);
				}
			}

			Trace("quiting Load");
			return 0;
		}

		/// <summary>
		/// Saves the object to a stream
		/// </summary>
		public virtual int Save(UCOMIStream pStm, bool fClearDirty) {
			Trace("entering Save");

			IntPtr ptr = IntPtr.Zero;
			try {
				ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
				BinaryFormatter fmt = new BinaryFormatter();
				MemoryStream ms = new MemoryStream();
				// Load reads the id first, so it must be written first. The control follows only
				// when it implements ISerializable.
				fmt.Serialize(ms, bandId);
				if(control is ISerializable)
					fmt.Serialize(ms, control);

				Trace(" --> bytes write: {0}", ms.Length);
				// GetBuffer may be longer than the data, so the count comes from ms.Length.
				pStm.Write(ms.GetBuffer(), (int)ms.Length, ptr);
				Trace(" --> bytes written: {0}", Marshal.ReadInt32(ptr));
			} catch(Exception eError) {
				Trace(" --> exception in IPersistStream.Save: {0} \n --> Stack Trace: {1}",
						eError.Message, eError.StackTrace);
				return E_FAIL;
			} finally {
				Marshal.FreeCoTaskMem(ptr);
			}
			Trace("quiting Save");
			return 0;
		}

		/// <summary>
		/// Lets the stream give back only what Save writes into it: the band id and a control of
		/// this assembly. Any other type fails the load, and the band starts with a new control.
		/// </summary>
		private class StateBinder : SerializationBinder {
			public override Type BindToType(string assemblyName, string typeName) {
				Assembly own = typeof(StateBinder).Assembly;
				if(typeName == typeof(uint).FullName)
					return typeof(uint);
				// Compares only the simple assembly name, so the version, culture and key parts of
				// assemblyName do not matter.
				Type type = new AssemblyName(assemblyName).Name == own.GetName().Name ? own.GetType(typeName) : null;
				if(type == null || !typeof(Control).IsAssignableFrom(type))
					throw new SerializationException("unexpected type in the band state: " + typeName);
				return type;
			}
		}

		public int GetSizeMax(out System.UInt64 pcbSize) {
			Trace("entering GetSizeMax");
			pcbSize = 0;
			return E_NOTIMPL;
		}

		public int GetClassID(out Guid pClassID) {
			Trace("entering GetClassID");
			// The GUID of the concrete derived type, which is the CLSID that Register writes for
			// it.
			pClassID = this.GetType().GUID;
			Trace("quiting GetClassID");
			return 0;
		}

		#endregion

		#region IOleCommandTarget

		/// <summary>
		/// This function is called when system needs get the toolbar buttons state. 
		/// </summary>
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr CmdText) {
			Trace("entering QueryStatus");
			Trace(" --> Group {0}", pguidCmdGroup);
			Trace(" --> cCmds {0}", cCmds);
			for(int i = 0; i < cCmds; i++)
				Trace(" --> cCmd[{0}]: {1}", i, prgCmds.cmdID);
			Trace("quiting QueryStatus");
			return 0;
		}

		public int Exec(ref Guid pguidCmdGroup, uint nCmdId, OLECMDEXECOPT nCmdExecOpt, ref object pvaIn, ref object pvaOut) {
			Trace("entering Exec");
			Trace("Exec {0}, {1}", pguidCmdGroup, nCmdExecOpt);
			Trace("quiting Exec");
			return 0;
		}

		#endregion
	}
}
