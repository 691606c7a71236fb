// Part of the Internet Explorer stand-in: MSHTML's element objects, one per DOM node of the
// HtmlAgilityPack tree, doing the DOM work behind each call. A wrapper implements IHTMLTable,
// IHTMLTableRow, IHTMLTableCell, IHTMLImgElement, IHTMLCommentElement, IHTMLBodyElement or
// IHTMLControlElement only for elements of that kind.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using mshtml;

namespace InternetExplorer
{
	public class Element : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode, IHTMLStyle
	{
		public readonly HtmlNode Node;
		protected readonly Document Document;

		protected Element(Document document, HtmlNode node)
		{
			Document = document;
			Node = node;
		}

		internal static Element Create(Document document, HtmlNode node)
		{
			if (node.NodeType == HtmlNodeType.Comment)
				return new CommentElement(document, node);
			switch (node.Name)
			{
				case "table": return new TableElement(document, node);
				case "tr": return new RowElement(document, node);
				case "td": case "th": return new CellElement(document, node);
				case "img": return new ImageElement(document, node);
				case "input": case "select": case "textarea": case "button": return new ControlElement(document, node);
				case "body": return new BodyElement(document, node);
				default: return new Element(document, node);
			}
		}

		protected string Get(string name, string fallback = "") => Node.GetAttributeValue(name, fallback);

		protected void Set(string name, object value)
		{
			Node.SetAttributeValue(name, Convert.ToString(value));
			Document.Change();
		}

		protected int Number(string name) => int.TryParse(Get(name), out int number) ? number : 1;

		public IHTMLElement parentElement => Document.Wrap(Node.ParentNode);
		public virtual string tagName => Node.Name.ToUpperInvariant();
		public string id { get => Get("id"); set => Set("id", value); }
		public string className { get => Get("class"); set => Set("class", value); }
		/// <summary>
		/// The style is the element object itself, so cssText reads and writes the style attribute
		/// as given; in MSHTML, style is a separate object.
		/// </summary>
		public IHTMLStyle style => this;
		public string cssText { get => Get("style"); set => Set("style", value); }
		public object document => Document;
		public string outerHTML => Node.OuterHtml;
		public string contentEditable { get => Get("contenteditable", "inherit"); set => Set("contenteditable", value); }
		public object ondeactivate { get; set; }

		public string innerHTML
		{
			get => Node.InnerHtml;
			set
			{
				Node.InnerHtml = value;
				Document.Change();
			}
		}

		public object createControlRange() => new ControlRange(Document, null);

		public IHTMLDOMNode parentNode => Document.Wrap(Node.ParentNode);

		public IHTMLDOMNode cloneNode(bool fDeep) => Document.Wrap(Node.CloneNode(fDeep));

		/// <summary>With no reference node the child goes last; a node already in the tree moves.</summary>
		public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild)
		{
			HtmlNode node = ((Element)newChild).Node;
			node.Remove();
			if (refChild is Element before)
				Node.InsertBefore(node, before.Node);
			else
				Node.AppendChild(node);
			Document.Change();
			return newChild;
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild) => insertBefore(newChild, null);

		public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
		{
			Node.RemoveChild(((Element)oldChild).Node);
			Document.Change();
			return oldChild;
		}

		protected HtmlNode[] Children(params string[] names) => Node.ChildNodes.Where(n => names.Contains(n.Name)).ToArray();

		protected static HtmlNode At(HtmlNode[] nodes, int index) =>
			index >= 0 && index < nodes.Length ? nodes[index] : throw new ArgumentOutOfRangeException(nameof(index));
	}

	public class CommentElement : Element, IHTMLCommentElement
	{
		public CommentElement(Document document, HtmlNode node) : base(document, node) { }

		public override string tagName => "!";
		public string text => ((HtmlCommentNode)Node).Comment;
	}

	public class BodyElement : Element, IHTMLBodyElement
	{
		public BodyElement(Document document, HtmlNode node) : base(document, node) { }

		public IHTMLTxtRange createTextRange() => new TextRange(Document, this);
	}

	public class ControlElement : Element, IHTMLControlElement
	{
		public ControlElement(Document document, HtmlNode node) : base(document, node) { }
	}

	public class ImageElement : ControlElement, IHTMLImgElement
	{
		public ImageElement(Document document, HtmlNode node) : base(document, node) { }

		/// <summary>Read back as an absolute address, as the document's address resolves it.</summary>
		public string src
		{
			get => Get("src") == "" ? "" : new Uri(new Uri(Document.href), Get("src")).AbsoluteUri;
			set => Set("src", value);
		}
	}

	public class TableElement : Element, IHTMLTable
	{
		public TableElement(Document document, HtmlNode node) : base(document, node) { }

		private HtmlNode[] Rows => Node.ChildNodes.SelectMany(n => n.Name == "tr" ? new[] { n }
			: n.Name == "thead" || n.Name == "tbody" || n.Name == "tfoot" ? n.ChildNodes.Where(r => r.Name == "tr") : new HtmlNode[0]).ToArray();

		public IHTMLElementCollection rows => new ElementCollection(Rows.Select(Document.Wrap));
		public string background { get => Get("background"); set => Set("background", value); }
		public object bgColor { get => Get("bgcolor"); set => Set("bgcolor", value); }
		public object border { get => Get("border"); set => Set("border", value); }
		public object width { get => Get("width"); set => Set("width", value); }
		public object height { get => Get("height"); set => Set("height", value); }

		public void deleteRow(int index)
		{
			At(Rows, index).Remove();
			Document.Change();
		}
	}

	public class RowElement : Element, IHTMLTableRow
	{
		public RowElement(Document document, HtmlNode node) : base(document, node) { }

		public IHTMLElementCollection cells => new ElementCollection(Children("td", "th").Select(Document.Wrap));

		/// <summary>A new empty cell at the index, or last for -1.</summary>
		public object insertCell(int index)
		{
			HtmlNode cell = Node.OwnerDocument.CreateElement("td");
			HtmlNode[] cells = Children("td", "th");
			if (index == -1 || index == cells.Length)
				Node.AppendChild(cell);
			else
				Node.InsertBefore(cell, At(cells, index));
			Document.Change();
			return Document.Wrap(cell);
		}

		public void deleteCell(int index)
		{
			At(Children("td", "th"), index).Remove();
			Document.Change();
		}
	}

	public class CellElement : Element, IHTMLTableCell
	{
		public CellElement(Document document, HtmlNode node) : base(document, node) { }

		public int rowSpan { get => Number("rowspan"); set => Set("rowspan", value); }
		public int colSpan { get => Number("colspan"); set => Set("colspan", value); }
		public string background { get => Get("background"); set => Set("background", value); }
		public object bgColor { get => Get("bgcolor"); set => Set("bgcolor", value); }
		public string vAlign { get => Get("valign"); set => Set("valign", value); }
		public object width { get => Get("width"); set => Set("width", value); }
		public object height { get => Get("height"); set => Set("height", value); }

		public bool noWrap
		{
			get => Node.Attributes.Contains("nowrap");
			set
			{
				if (value)
					Set("nowrap", "nowrap");
				else
				{
					Node.Attributes.Remove("nowrap");
					Document.Change();
				}
			}
		}
	}

	/// <summary>
	/// A snapshot taken when the collection is made, so later DOM changes do not show in it, unlike
	/// MSHTML's live collections. item matches a string only against id, takes the first match and
	/// ignores the index argument; MSHTML also matches name and can return a collection when
	/// several elements match.
	/// </summary>
	public class ElementCollection : IHTMLElementCollection
	{
		private readonly List<Element> elements;

		public ElementCollection(IEnumerable<Element> elements) => this.elements = elements.ToList();

		public int length => elements.Count;

		/// <summary>By index, or by id when given a string.</summary>
		public object item(object name, object index) => name is string id
			? elements.FirstOrDefault(e => e.id == id)
			: (object)elements[Convert.ToInt32(name)];

		public IEnumerator GetEnumerator() => elements.GetEnumerator();
	}
}
