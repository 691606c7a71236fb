/*
 * Checks how the two toolbars are registered and hosted. Program.Regasm writes and removes their
 * COM class and Internet Explorer toolbar keys. The browser form sites, sizes, shows and focuses
 * each band, disposes each one when it closes, and saves the toolbar state. The two GUID strings
 * are the class ids of the Adminka Bar and the Edit Bar as they are looked up in the registry.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using InternetExplorer;
using Microsoft.Win32;
using Velvavan.Adminka;
using Velvavan.ExplorerExtensions;
using Xunit;

public class HostTests
{
	const string AdminkaBar = "{d94ecca1-ce17-4206-9a66-8599519ee0fe}", EditBar = "{602e4ef5-4016-49be-b5e6-8025750e4b5c}";

	[Fact]
	public void RegasmRegistersAndUnregistersBothBands()
	{
		string assembly = typeof(AdminkaBandObject).Assembly.Location;
		try
		{
			// Registering before unregistering ensures there is something to remove, so the nulls
			// below show that unregistration took effect.
			Program.Regasm(assembly, false);
			Program.Regasm(assembly, true);
			Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + AdminkaBar));
			using (RegistryKey toolbars = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar"))
				Assert.Empty(toolbars.GetValueNames().Intersect(new[] { AdminkaBar, EditBar }));
			Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + EditBar));

			Program.Regasm(assembly, false);
			using (RegistryKey adminka = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + AdminkaBar))
			using (RegistryKey edit = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + EditBar))
			{
				Assert.Equal("Adminka Bar", adminka.GetValue(null));
				Assert.Equal("Allows to save customized pages to the hosting site.", adminka.GetValue("HelpText"));
				Assert.Equal("Velvavan.Adminka.AdminkaBandObject", adminka.OpenSubKey("InprocServer32").GetValue("Class"));
				// The Adminka Bar is registered under no category, while the Edit Bar has exactly
				// one.
				Assert.Empty(adminka.OpenSubKey("Implemented Categories").GetSubKeyNames());
				Assert.Equal("Edit Bar", edit.GetValue("MenuText"));
				Assert.Equal(new[] { "{00021494-0000-0000-c000-000000000046}" }, edit.OpenSubKey("Implemented Categories").GetSubKeyNames().Select(n => n.ToLower()));
			}
			using (RegistryKey toolbars = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar"))
				Assert.Equal("Edit Bar", toolbars.GetValue(EditBar));
		}
		finally { Program.Regasm(assembly, false); }
	}

	[Fact]
	public void BandsAreSitedSizedShownFocusedAndClosed()
	{
		Band[] bands = null;
		// A folder is created at the log's path so the log cannot be written; the bands must still
		// load and work.
		string log = Path.GetFullPath(@"c:\adminka.log");   // under Mono, in the working folder
		File.Delete(log);
		Directory.CreateDirectory(log);   // a log that can't be written
		try
		{
			IE.Run(null, browser =>
			{
				bands = browser.Bands.ToArray();
				// Type names sorted and then reversed put EditToolbar before AdminkaToolbar.
				Assert.Equal(new[] { typeof(EditToolbar), typeof(AdminkaToolbar) }, bands.Select(b => b.Control.GetType()).OrderBy(t => t.Name).Reverse());
				foreach (Band band in bands)
				{
					Assert.Equal(band.Row.Handle, IE.Field<System.IntPtr>(band.Control, "parentHWND"));
					// Each row is exactly as tall as its band's minimum size.
					Assert.Equal(((ExplorerBandObject)band.Object).MinimumSize.Height, band.Row.Height);
					Assert.True(band.Control.Visible);
					Assert.Same(browser.Browser, IE.Field<SHDocVw.WebBrowser>(band.Control, "browser"));
				}

				browser.View.Focus();
				Message f6 = Message.Create(browser.View.Handle, 0x100, (System.IntPtr)Keys.F6, System.IntPtr.Zero);
				// F6 pressed in the page view must be handled by the form and move focus into the
				// first band.
				Assert.True(browser.PreFilterMessage(ref f6));
				Application.DoEvents();
				Assert.True(bands[0].Control.ContainsFocus);
				Message tab = Message.Create(bands[0].Control.Handle, 0x100, (System.IntPtr)Keys.Tab, System.IntPtr.Zero);
				// Tab inside the band is not handled by the form, so PreFilterMessage returns
				// false.
				Assert.False(browser.PreFilterMessage(ref tab));   // the band has no further control and hands Tab back
			});
			// Once IE.Run has closed the form, every band's control is disposed and its site
			// cleared.
			Assert.All(bands, band => Assert.True(band.Control.IsDisposed));
			Assert.All(bands, band => Assert.Null(((ExplorerBandObject)band.Object).Site));
			// Closing also saves the toolbar layout as bytes under the Adminka Bar's id.
			using (RegistryKey state = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Toolbar\WebBrowser"))
				Assert.IsType<byte[]>(state.GetValue(AdminkaBar));
		}
		finally { Directory.Delete(log); }
	}
}
