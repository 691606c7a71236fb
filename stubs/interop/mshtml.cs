// Stand-in for Microsoft's mshtml interop assembly, which is not served here: plain declarations of
// the members that Adminka and the Internet Explorer stand-in call, and no others.
using System.Collections;
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>
	/// A plain interface without the interop's ComImport, Guid and DispId attributes, holding only
	/// the members called here. The same holds for every interface in this namespace, except that
	/// HTMLDocumentEvents2 keeps a Guid.
	/// </summary>
	public interface IHTMLDocument2
	{
		IHTMLElementCollection all { get; }
		IHTMLElement body { get; }
		IHTMLElement activeElement { get; }
		IHTMLElementCollection images { get; }
		string title { get; set; }
		string designMode { get; set; }
		IHTMLSelectionObject selection { get; }
		IHTMLLocation location { get; }
		IHTMLWindow2 parentWindow { get; }
		string charset { get; set; }
		bool execCommand(string cmdID, bool showUI, object value);
		object queryCommandValue(string cmdID);
	}

	public interface IHTMLLocation
	{
		string href { get; }
	}

	public interface IHTMLWindow2
	{
		IHTMLEventObj @event { get; }
		object onunload { get; set; }
		void navigate(string url);
	}

	public interface IHTMLEventObj
	{
		IHTMLElement srcElement { get; }
		int x { get; }
		int y { get; }
	}

	public interface IHTMLEventObj2
	{
		string propertyName { get; }
	}

	public interface IHTMLElement
	{
		IHTMLElement parentElement { get; }
		string tagName { get; }
		string id { get; set; }
		string className { get; set; }
		IHTMLStyle style { get; }
		object document { get; }
		string innerHTML { get; set; }
		string outerHTML { get; }
	}

	public interface IHTMLElement2
	{
		object createControlRange();
	}

	public interface IHTMLElement3
	{
		string contentEditable { get; set; }
		object ondeactivate { get; set; }
	}

	public interface IHTMLStyle
	{
		string cssText { get; set; }
	}

	public interface IHTMLDOMNode
	{
		IHTMLDOMNode parentNode { get; }
		IHTMLDOMNode cloneNode(bool fDeep);
		IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild);
		IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
		IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		int length { get; }
		object item(object name, object index);
	}

	public interface IHTMLImgElement
	{
		string src { get; set; }
	}

	public interface IHTMLCommentElement
	{
		string text { get; }
	}

	public interface IHTMLBodyElement
	{
		IHTMLTxtRange createTextRange();
	}

	/// <summary>
	/// Empty in this stub; the interop interface declares members such as focus, blur and tabIndex.
	/// </summary>
	public interface IHTMLControlElement
	{
	}

	public interface IHTMLTable
	{
		string background { get; set; }
		object bgColor { get; set; }
		object border { get; set; }
		object width { get; set; }
		object height { get; set; }
		IHTMLElementCollection rows { get; }
		void deleteRow(int index);
	}

	public interface IHTMLTableRow
	{
		IHTMLElementCollection cells { get; }
		object insertCell(int index);
		void deleteCell(int index);
	}

	public interface IHTMLTableCell
	{
		int rowSpan { get; set; }
		int colSpan { get; set; }
		string background { get; set; }
		object bgColor { get; set; }
		bool noWrap { get; set; }
		string vAlign { get; set; }
		object width { get; set; }
		object height { get; set; }
	}

	public interface IHTMLSelectionObject
	{
		string type { get; }
		object createRange();
	}

	public interface IHTMLTxtRange
	{
		IHTMLElement parentElement();
		void pasteHTML(string html);
		void moveToElementText(IHTMLElement element);
		void select();
	}

	public interface IHTMLControlRange
	{
		int length { get; }
		IHTMLElement item(int index);
		void select();
	}

	public interface IHTMLControlRange2
	{
		void addElement(IHTMLElement item);
	}

	/// <summary>
	/// Only four of the interop's many document events. Document.FindConnectionPoint compares a
	/// requested interface against this Guid.
	/// </summary>
	[Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
	public interface HTMLDocumentEvents2
	{
		void onpropertychange(IHTMLEventObj pEvtObj);
		bool oncontextmenu(IHTMLEventObj pEvtObj);
		void onactivate(IHTMLEventObj pEvtObj);
		void onselectionchange(IHTMLEventObj pEvtObj);
	}

	/// <summary>
	/// Declared with the interop's names and return types, but no event interface in this stub uses
	/// them; in the interop, HTMLDocumentEvents2_Event declares events of these types.
	/// </summary>
	public delegate bool HTMLDocumentEvents2_onhelpEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onclickEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_ondblclickEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onkeydownEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onkeyupEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onkeypressEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onmousedownEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onmousemoveEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onmouseupEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onmouseoutEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onmouseoverEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onreadystatechangeEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onbeforeupdateEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onafterupdateEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onrowexitEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onrowenterEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_ondragstartEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onselectstartEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onerrorupdateEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_oncontextmenuEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onstopEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onrowsdeleteEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onrowsinsertedEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_oncellchangeEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onpropertychangeEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_ondatasetchangedEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_ondataavailableEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_ondatasetcompleteEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onbeforeeditfocusEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onselectionchangeEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_oncontrolselectEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onmousewheelEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onfocusinEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onfocusoutEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_onactivateEventHandler(IHTMLEventObj pEvtObj);
	public delegate void HTMLDocumentEvents2_ondeactivateEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onbeforeactivateEventHandler(IHTMLEventObj pEvtObj);
	public delegate bool HTMLDocumentEvents2_onbeforedeactivateEventHandler(IHTMLEventObj pEvtObj);
}
