// Part of the Internet Explorer stand-in: the browser window. It loads the toolbars listed under
// HKLM\SOFTWARE\Microsoft\Internet Explorer\Toolbar as Internet Explorer does, each in a row of its own
// with a site object, and shows the page as a tree of its elements (there is no renderer) with a status
// line of the design mode and the last editing command.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HtmlAgilityPack;
using Microsoft.Win32;
using Velvavan.ComInterop;

namespace InternetExplorer
{
	public class BrowserForm : Form, IMessageFilter
	{
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_LBUTTONDOWN = 0x0201;
		private readonly string startUrl;
		private readonly TextBox address = new TextBox { Dock = DockStyle.Top };
		private readonly Panel bandArea = new Panel { Dock = DockStyle.Top, AutoSize = true };
		private readonly TreeView view = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		private readonly StatusBar status = new StatusBar();
		private readonly ContextMenu pageMenu = new ContextMenu();
		private bool following;
		internal Band activeBand;

		public readonly Browser Browser;
		public readonly List<Band> Bands = new List<Band>();

		public BrowserForm(string url)
		{
			startUrl = url;
			Text = "Internet Explorer";
			ClientSize = new Size(800, 560);
			Controls.AddRange(new Control[] { view, bandArea, address, status });
			Browser = new Browser(this);
			Browser.Loaded += (sender, e) => ShowDocument();
			address.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) Browser.Go(address.Text); };
			view.AfterSelect += view_AfterSelect;
			view.NodeMouseClick += view_NodeMouseClick;
			pageMenu.MenuItems.Add("Refresh", (sender, e) => Browser.Go(Document.href));
			Application.AddMessageFilter(this);
		}

		public Document Document => Browser.Document as Document;
		public TreeView View => view;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			using (RegistryKey toolbars = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar"))
				foreach (string clsid in toolbars?.GetValueNames() ?? new string[0])
					using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
						if (server != null)
						{
							Assembly assembly = Assembly.LoadFrom(new Uri((string)server.GetValue("CodeBase")).LocalPath);
							Band band = new Band(this, (uint)Bands.Count, clsid, assembly.CreateInstance((string)server.GetValue("Class")));
							bandArea.Controls.Add(band.Row);
							band.Row.BringToFront();
							Bands.Add(band);
							band.Open();
						}
			if (startUrl != null)
				Browser.Go(startUrl);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			foreach (Band band in Bands)
				band.Close();
			Application.RemoveMessageFilter(this);
		}

		/// <summary>Pumps messages until no navigation is pending.</summary>
		public void WaitForNavigation()
		{
			do
				Application.DoEvents();
			while (Browser.Busy);
		}

		private void ShowDocument()
		{
			address.Text = Document.href;
			Text = Document.title + " - Internet Explorer";
			Document.Changed += (sender, e) => { if (sender == Document) ShowTree(); };
			ShowTree();
		}

		/// <summary>The tree follows the DOM, the selection, the design mode and the commands sent.</summary>
		private void ShowTree()
		{
			following = true;
			view.BeginUpdate();
			view.Nodes.Clear();
			AddNodes(view.Nodes, Document.Html.DocumentNode);
			view.ExpandAll();
			view.EndUpdate();
			following = false;
			status.Text = "designMode " + Document.designMode + "   " + Document.LastCommand;
		}

		private void AddNodes(TreeNodeCollection nodes, HtmlNode parent)
		{
			foreach (HtmlNode node in parent.ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element))
			{
				string words = Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim();
				string id = node.GetAttributeValue("id", "");
				TreeNode item = nodes.Add(node.Name + (id == "" ? "" : "#" + id) + " " + (words.Length > 30 ? words.Substring(0, 30) + "..." : words));
				item.Tag = Document.Wrap(node);
				if (item.Tag == Document.Selected)
					view.SelectedNode = item;
				AddNodes(item.Nodes, node);
			}
		}

		/// <summary>A node chosen in the view becomes the active element and the selection: a Control
		/// selection for images, tables and form controls, else a Text selection.</summary>
		private void view_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (following)
				return;
			Element element = (Element)e.Node.Tag;
			Document.Activate(element);
			Document.Select(element, element is mshtml.IHTMLControlElement || element is mshtml.IHTMLTable ? "Control" : "Text");
		}

		/// <summary>A right-click fires oncontextmenu at the mouse; the browser's own menu shows unless a sink cancels it.</summary>
		private void view_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			if (view.SelectedNode != e.Node)
				view.SelectedNode = e.Node;
			if (Document.ContextMenu((Element)e.Node.Tag, e.X, e.Y))
				pageMenu.Show(view, e.Location);
		}

		/// <summary>Windows' toolbar raises ButtonDropDown for a click on a drop-down arrow; Mono's only
		/// does for a button with a DropDownMenu, so the frame raises it for the others (the arrow is
		/// Mono's 13 pixels wide).</summary>
		private static bool DropDown(ref Message m)
		{
			Point at = new Point((int)m.LParam & 0xFFFF, (int)m.LParam >> 16);
			ToolBar bar = Control.FromHandle(m.HWnd) as ToolBar;
			ToolBarButton button = bar?.Buttons.Cast<ToolBarButton>().FirstOrDefault(b => b.Style == ToolBarButtonStyle.DropDownButton
				&& b.DropDownMenu == null && b.Enabled && b.Rectangle.Contains(at) && at.X >= b.Rectangle.Right - 13);
			if (button == null)
				return false;
			typeof(ToolBar).GetMethod("OnButtonDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(button) });
			return true;
		}

		/// <summary>As Internet Explorer: Tab or F6 in a band (the one that told its site of its focus, or
		/// says it has it) goes to that band's TranslateAcceleratorIO, and F6 from the page activates the
		/// first band.</summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDOWN)
				return DropDown(ref m);
			Keys key = (Keys)(int)m.WParam;
			if (m.Msg != WM_KEYDOWN || key != Keys.Tab && key != Keys.F6)
				return false;
			MSG msg = new MSG { hwnd = m.HWnd, message = WM_KEYDOWN, wParam = (uint)key };
			Band band = activeBand ?? Bands.FirstOrDefault(b => ((IInputObject)b.Object).HasFocusIO() == 0);
			if (band != null)
				return ((IInputObject)band.Object).TranslateAcceleratorIO(ref msg) == 0;
			if (key == Keys.F6 && view.Focused && Bands.Count > 0)
				return ((IInputObject)Bands[0].Object).UIActivateIO(1, ref msg) == 0;
			return false;
		}
	}
}
