using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using InternetExplorer;
using Velvavan.Adminka;
using Xunit;

/// <summary>
/// Runs a test as a user meets the toolbars: registered as regasm does, loaded by the Internet
/// Explorer stand-in on a UI thread of its own, driven through their controls and dialogs.
/// </summary>
static class IE
{
	public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

	/// <summary>Registered once, and with no toolbar state left from an earlier run.</summary>
	static IE()
	{
		Program.Regasm(typeof(AdminkaBandObject).Assembly.Location, false);
		Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\Toolbar\WebBrowser", false);
	}

	public static void Run(string url, Action<BrowserForm> test)
	{
		Exception failure = null;
		Thread thread = new Thread(() =>
		{
			BrowserForm browser = new BrowserForm(url);
			try
			{
				browser.Show();
				browser.WaitForNavigation();
				test(browser);
			}
			catch (Exception e) { failure = e; }
			finally { browser.Close(); browser.Dispose(); }
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start();
		if (!thread.Join(TimeSpan.FromSeconds(60)))
			throw new TimeoutException("the browser did not finish");
		if (failure != null)
			ExceptionDispatchInfo.Capture(failure).Throw();
	}

	public static T Field<T>(object owner, string name) =>
		(T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

	public static void Call(object owner, Type type, string method, params object[] args) =>
		type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);

	public static AdminkaToolbar Adminka(this BrowserForm browser) => browser.Bands.Select(b => b.Control).OfType<AdminkaToolbar>().Single();
	public static EditToolbar Edit(this BrowserForm browser) => browser.Bands.Select(b => b.Control).OfType<EditToolbar>().Single();
	public static Band Band<T>(this BrowserForm browser) => browser.Bands.Single(b => b.Control is T);

	/// <summary>A mouse click on a toolbar button.</summary>
	public static void Push(this Control toolbar, string button)
	{
		Rectangle r = Field<ToolBarButton>(toolbar, button).Rectangle;
		MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, r.X + 4, r.Y + 4, 0);
		Call(Bar(toolbar), typeof(Control), "OnMouseDown", at);
		Call(Bar(toolbar), typeof(Control), "OnMouseUp", at);
	}

	static ToolBar Bar(Control toolbar) => Field<ToolBar>(toolbar, toolbar is EditToolbar ? "toolBar1" : "toolbar1");

	/// <summary>A mouse press on the drop-down arrow of an Edit Bar button, as the browser window's
	/// message loop meets it.</summary>
	public static void PushArrow(this BrowserForm browser, string button)
	{
		Rectangle r = Field<ToolBarButton>(browser.Edit(), button).Rectangle;
		Message press = Message.Create(Bar(browser.Edit()).Handle, 0x201, IntPtr.Zero, (IntPtr)((r.Y + 4) << 16 | (r.Right - 4)));
		Assert.True(browser.PreFilterMessage(ref press));
	}

	public static void Go(this BrowserForm browser, string url)
	{
		browser.Browser.Go(url);
		browser.WaitForNavigation();
	}

	/// <summary>A node of the page view chosen with the mouse (right button for its context menu).</summary>
	public static void Choose(this BrowserForm browser, Func<InternetExplorer.Element, bool> which, MouseButtons button = MouseButtons.Left)
	{
		TreeNode node = Nodes(browser.View.Nodes).First(n => which((InternetExplorer.Element)n.Tag));
		browser.View.SelectedNode = node;
		if (button == MouseButtons.Right)
			Call(browser.View, typeof(TreeView), "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(node, button, 1, 5, 5));
	}

	static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
		nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

	public static InternetExplorer.Element Tag(this BrowserForm browser, string tag, int index = 0) =>
		browser.Document.Html.DocumentNode.Descendants(tag).Skip(index).Select(browser.Document.Wrap).First();

	/// <summary>Answers the modal dialogs that show next, in turn, as the user would.</summary>
	public static void Answer(params Func<Form, bool>[] answers)
	{
		int next = 0;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			if (dialog != null && answers[next](dialog) && ++next == answers.Length)
				timer.Dispose();
		};
		timer.Start();
	}

	/// <summary>Presses the dialog's button with that text.</summary>
	public static bool Press(this Form dialog, string button)
	{
		dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
		return true;
	}

	/// <summary>Picks an item of a context menu once it pops up (its popup loop runs no timers).</summary>
	public static void Pick(Control owner, Menu menu, MenuItem item)
	{
		FieldInfo window = typeof(Menu).GetField("Wnd", BindingFlags.NonPublic | BindingFlags.Instance);
		new Thread(() =>
		{
			while (!(window.GetValue(menu) is Control popup && popup.Visible))
				Thread.Sleep(20);
			owner.BeginInvoke(new MethodInvoker(() => { ((Control)window.GetValue(menu)).Hide(); item.PerformClick(); }));
		}).Start();
	}

	/// <summary>The site to edit here: stubs/site.sh serving a fresh folder over FTP and HTTP.</summary>
	public static SiteConfiguration Site(string password = "secret")
	{
		if (site == null)
		{
			Directory.CreateDirectory(Path.Combine(Folder, "public_html"));
			site = Process.Start(new ProcessStartInfo("bash", $"\"{Root}/stubs/site.sh\" \"{Folder}\" owner secret {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
			Listening(21);
			Listening(80);
		}
		SiteConfiguration configuration = new SiteConfiguration { Domain = "localhost", HostingServer = "localhost", UserName = "owner",
			SavePassword = true, Password = password, UsePassiveMode = true };
		Configuration.SetSites(new[] { configuration });
		return configuration;
	}

	/// <summary>Waits until a server answers on the port.</summary>
	public static void Listening(int port)
	{
		for (int tries = 0; ; tries++)
			try { new TcpClient("localhost", port).Close(); return; }
			catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
	}

	static Process site;
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "adminka-site");

	public static string Page(string name, string html)
	{
		File.WriteAllText(Path.Combine(Folder, "public_html", name), html);
		return "http://localhost/" + name;
	}
}
