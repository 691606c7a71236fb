// Part of the Internet Explorer stand-in: MSHTML's document, window, selection and ranges over an
// HtmlAgilityPack DOM. There is no renderer and no editing engine: execCommand is kept and shown, and
// FontSize reads back what was set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using HtmlAgilityPack;
using mshtml;
using Velvavan.ComInterop;

namespace InternetExplorer
{
	public class Document : IHTMLDocument2, IHTMLLocation, IPersistStreamInit, UCOMIConnectionPointContainer, UCOMIConnectionPoint
	{
		private static readonly Guid CLSID_HTMLDocument = new Guid("25336920-03F9-11CF-8FD0-00AA00686F13");
		public readonly HtmlDocument Html = new HtmlDocument();
		private readonly Dictionary<HtmlNode, Element> wrappers = new Dictionary<HtmlNode, Element>();
		private readonly Dictionary<int, HTMLDocumentEvents2> sinks = new Dictionary<int, HTMLDocumentEvents2>();
		private readonly Dictionary<string, object> commandValues = new Dictionary<string, object> { { "FontSize", 3 } };
		private readonly Window window;
		private readonly Selection currentSelection;
		private int lastCookie;
		private bool dirty;
		private string mode = "Inherit";
		private Element active;

		/// <summary>Raised on every change of the DOM, the design mode, a command or the selection.</summary>
		public event EventHandler Changed;
		public string LastCommand { get; private set; } = "";

		public Document(Browser browser, string url, string html, string charset)
		{
			href = url;
			this.charset = charset;
			Html.LoadHtml(html);
			window = new Window(this, browser);
			currentSelection = new Selection(this);
		}

		public string href { get; }
		public string charset { get; set; }
		public IHTMLLocation location => this;
		public IHTMLWindow2 parentWindow => window;
		public IHTMLSelectionObject selection => currentSelection;
		public IHTMLElement body => Wrap(Html.DocumentNode.SelectSingleNode("//body"));
		public IHTMLElement activeElement => active ?? body;
		public Element Selected => currentSelection.element;
		public IHTMLElementCollection images => new ElementCollection(Html.DocumentNode.Descendants("img").Select(Wrap));
		public IHTMLElementCollection all => new ElementCollection(Html.DocumentNode.Descendants()
			.Where(n => n.NodeType != HtmlNodeType.Text).Select(Wrap));

		public string title
		{
			get => HtmlEntity.DeEntitize(Html.DocumentNode.SelectSingleNode("//title")?.InnerText ?? "");
			set
			{
				HtmlNode node = Html.DocumentNode.SelectSingleNode("//title");
				if (node == null)
					node = Html.DocumentNode.SelectSingleNode("//head")?.AppendChild(Html.CreateElement("title"));
				if (node == null)
					return;
				node.InnerHtml = HtmlDocument.HtmlEncode(value);
				Change();
			}
		}

		/// <summary>Setting it fires onpropertychange with propertyName "designMode".</summary>
		public string designMode
		{
			get => mode;
			set
			{
				mode = value;
				Fire(new EventObject(null) { propertyName = "designMode" }, (sink, e) => { sink.onpropertychange(e); return true; });
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			commandValues[cmdID] = value;
			LastCommand = value == null ? cmdID : cmdID + " " + value;
			Change();
			return true;
		}

		public object queryCommandValue(string cmdID) => commandValues.TryGetValue(cmdID, out object value) ? value : null;

		/// <summary>The one wrapper of a DOM node, made on first use; none for text and the document node.</summary>
		public Element Wrap(HtmlNode node)
		{
			if (node == null || node.NodeType == HtmlNodeType.Document || node.NodeType == HtmlNodeType.Text)
				return null;
			if (!wrappers.TryGetValue(node, out Element element))
				wrappers[node] = element = Element.Create(this, node);
			return element;
		}

		/// <summary>A change through the DOM or a command: the document is dirty until the next load.</summary>
		internal void Change()
		{
			dirty = true;
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Calls every sink, with the event as window.event; false when a sink returns false.</summary>
		private bool Fire(EventObject e, Func<HTMLDocumentEvents2, IHTMLEventObj, bool> call)
		{
			bool result = true;
			window.current = e;
			foreach (HTMLDocumentEvents2 sink in sinks.Values.ToArray())
				result &= call(sink, e);
			window.current = null;
			return result;
		}

		/// <summary>The element becomes the active one: the one before gets ondeactivate, then onactivate fires.</summary>
		public void Activate(Element element)
		{
			Element before = active;
			active = element;
			if (before != null && before != element && before.ondeactivate != null)
				window.Call(before.ondeactivate, new EventObject(before));
			Fire(new EventObject(element), (sink, e) => { sink.onactivate(e); return true; });
		}

		/// <summary>The selection becomes the element ("Text" or "Control"), then onselectionchange fires.</summary>
		public void Select(Element element, string type)
		{
			currentSelection.element = element;
			currentSelection.type = type;
			Fire(new EventObject(element), (sink, e) => { sink.onselectionchange(e); return true; });
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Fires oncontextmenu; false when a sink cancels the browser's own menu.</summary>
		public bool ContextMenu(Element element, int x, int y) =>
			Fire(new EventObject(element) { x = x, y = y }, (sink, e) => sink.oncontextmenu(e));

		/// <summary>The document is left: its window's onunload handler is called.</summary>
		internal void Unload()
		{
			if (window.onunload != null)
				window.Call(window.onunload, new EventObject(null));
		}

		public int GetClassID(out Guid pClassID)
		{
			pClassID = CLSID_HTMLDocument;
			return 0;
		}

		/// <summary>S_OK (0) once the DOM or a command changed the document, S_FALSE (1) before.</summary>
		public int IsDirty() => dirty ? 0 : 1;

		public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP) =>
			ppCP = riid == typeof(HTMLDocumentEvents2).GUID ? this : null;

		public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) => throw new NotSupportedException();

		public void GetConnectionInterface(out Guid pIID) => pIID = typeof(HTMLDocumentEvents2).GUID;

		public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) => ppCPC = this;

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = ++lastCookie;
			sinks[pdwCookie] = (HTMLDocumentEvents2)pUnkSink;
		}

		public void Unadvise(int dwCookie) => sinks.Remove(dwCookie);

		public void EnumConnections(out UCOMIEnumConnections ppEnum) => throw new NotSupportedException();
	}

	public class Window : IHTMLWindow2
	{
		private readonly Document document;
		private readonly Browser browser;
		internal EventObject current;

		public Window(Document document, Browser browser)
		{
			this.document = document;
			this.browser = browser;
		}

		public IHTMLEventObj @event => current;
		public object onunload { get; set; }

		public void navigate(string url) => browser.Go(new Uri(new Uri(document.href), url).AbsoluteUri);

		/// <summary>Calls a handler object as MSHTML does: its DISPID_VALUE member, with the event as window.event.</summary>
		internal void Call(object handler, EventObject e)
		{
			MethodInfo method = handler.GetType().GetMethods().FirstOrDefault(m =>
				m.GetCustomAttributes(typeof(DispIdAttribute), true).Cast<DispIdAttribute>().Any(d => d.Value == 0));
			current = e;
			method?.Invoke(handler, null);
			current = null;
		}
	}

	public class EventObject : IHTMLEventObj, IHTMLEventObj2
	{
		public EventObject(IHTMLElement srcElement) => this.srcElement = srcElement;

		public IHTMLElement srcElement { get; }
		public int x { get; set; }
		public int y { get; set; }
		public string propertyName { get; set; }
	}

	public class Selection : IHTMLSelectionObject
	{
		private readonly Document document;
		internal Element element;

		public Selection(Document document) => this.document = document;

		public string type { get; internal set; } = "None";

		/// <summary>A control range over a selected control, else a text range over the selected element or the body.</summary>
		public object createRange() => type == "Control"
			? new ControlRange(document, element)
			: (object)new TextRange(document, element ?? document.body as Element);
	}

	public class TextRange : IHTMLTxtRange
	{
		private readonly Document document;
		private Element element;

		public TextRange(Document document, Element element)
		{
			this.document = document;
			this.element = element;
		}

		public IHTMLElement parentElement() => element;

		public void moveToElementText(IHTMLElement element) => this.element = (Element)element;

		public void select() => document.Select(element, "Text");

		/// <summary>The HTML goes in at the end of the range's element, where the caret stands.</summary>
		public void pasteHTML(string html)
		{
			HtmlDocument fragment = new HtmlDocument();
			fragment.LoadHtml(html);
			element.Node.AppendChildren(fragment.DocumentNode.ChildNodes);
			document.Change();
		}
	}

	public class ControlRange : IHTMLControlRange, IHTMLControlRange2
	{
		private readonly Document document;
		private readonly List<Element> elements = new List<Element>();

		public ControlRange(Document document, Element element)
		{
			this.document = document;
			if (element != null)
				elements.Add(element);
		}

		public int length => elements.Count;

		public IHTMLElement item(int index) => elements[index];

		public void addElement(IHTMLElement item) => elements.Add((Element)item);

		public void select()
		{
			if (elements.Count > 0)
				document.Select(elements[0], "Control");
		}
	}
}
