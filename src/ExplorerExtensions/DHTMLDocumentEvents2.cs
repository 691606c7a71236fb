/*
 * Hooks a managed object into an MSHTML document's HTMLDocumentEvents2 connection point and relays
 * every incoming event call to a matching public C# event. The constructor finds the connection
 * point, registers this instance with Advise and keeps the returned cookie. Dispose, or the
 * finalizer, later hands that cookie to Unadvise. Each interface method checks whether its event
 * has subscribers before raising it. The bool-returning methods pass back the handler's result, or
 * true when nobody subscribed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using mshtml;

namespace Velvavan.ExplorerExtensions
{
	public class DHTMLDocumentEvents2 : IDisposable, HTMLDocumentEvents2
	{
		/// <summary>
		/// Subscription token returned by Advise and handed back to Unadvise; zero means no live
		/// subscription.
		/// </summary>
		private int cookie;
		/// <summary>
		/// Set by the first Dispose call, so repeated Dispose calls, or Dispose followed by the
		/// finalizer, never run Unadvise twice.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Stays non-null only after a successful Advise; it is null when the document offers no
		/// such connection point or Advise yields cookie 0.
		/// </summary>
		private System.Runtime.InteropServices.UCOMIConnectionPoint connectionPoint;

		/// <summary>
		/// The cast in the next line throws InvalidCastException when the document object does not
		/// implement the connection point container interface.
		/// </summary>
		public DHTMLDocumentEvents2(mshtml.IHTMLDocument2 document)
		{
			UCOMIConnectionPointContainer cpcontainer=(UCOMIConnectionPointContainer)document;
			// Type.GUID reads the interface's IID from its Guid attribute; the local copy exists
			// because FindConnectionPoint takes the IID by ref.
			Guid gguid=typeof(mshtml.HTMLDocumentEvents2).GUID;
			cpcontainer.FindConnectionPoint(ref gguid, out this.connectionPoint);

			if (this.connectionPoint != null)
			{
				// Passing this makes the document call the interface methods below on this
				// instance; a cookie of 0 is treated as failure, and clearing connectionPoint
				// makes Dispose skip Unadvise.
				this.connectionPoint.Advise(this, out this.cookie);
				if (this.cookie == 0)
					this.connectionPoint = null;
			}
		}

		/// <summary>
		/// Passes false, but Dispose(bool) ignores the flag, so a finalized instance still
		/// unadvises.
		/// </summary>
		~DHTMLDocumentEvents2()
		{
			Dispose(false);
		}
		/// <summary>
		/// The disposing argument is never read, so both the explicit and the finalizer paths do
		/// the same work.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!this.disposed)
			{	
				// Both checks are needed: a failed or skipped Advise leaves connectionPoint null
				// or cookie 0, and Unadvise then has nothing valid to release.
				if (this.connectionPoint != null && this.cookie != 0)
					this.connectionPoint.Unadvise(this.cookie);

				// Clearing both fields means a later call finds no subscription even if the
				// disposed flag were bypassed.
				this.connectionPoint=null;
				this.cookie=0;
			}
			this.disposed=true;
		}

		public void Dispose()
		{
			Dispose(true);
			// Called after the subscription is released, so the finalizer won't repeat the work
			// for this instance.
			GC.SuppressFinalize(this); 
	
		}


		#region HTMLDocumentEvents2 Members


		/// <summary>
		/// Void members only notify: with no subscribers the call simply returns; an exception
		/// thrown by a handler leaves this method into the COM call that raised the event.
		/// </summary>
		public void ondataavailable(IHTMLEventObj pEvtObj)
		{
			if (event_ondataavailable != null)
				this.event_ondataavailable(pEvtObj);
		}

		/// <summary>
		/// With no subscriber this returns true; otherwise a multicast delegate returns only its
		/// last handler's value, e.g. handlers returning false then true give true.
		/// </summary>
		public bool onbeforedeactivate(IHTMLEventObj pEvtObj)
		{
			if (event_onbeforedeactivate != null)
				return this.event_onbeforedeactivate(pEvtObj);
			else
				return true;
		}

		public bool onstop(IHTMLEventObj pEvtObj)
		{
			if (event_onstop != null)
				return this.event_onstop(pEvtObj);
			else
				return true;
		}

		public void onrowsinserted(IHTMLEventObj pEvtObj)
		{
			if (event_onrowsinserted != null)
				this.event_onrowsinserted(pEvtObj);
		}

		public bool onselectstart(IHTMLEventObj pEvtObj)
		{
			if (event_onselectstart != null)
				return this.event_onselectstart(pEvtObj);
			else
				return true;
		}

		/// <summary>
		/// Same bool pattern as above: the value a handler returns is what the document receives
		/// for the keypress.
		/// </summary>
		public bool onkeypress(IHTMLEventObj pEvtObj)
		{
			if (event_onkeypress != null)
				return this.event_onkeypress(pEvtObj);
			else
				return true;
		}

		public bool onhelp(IHTMLEventObj pEvtObj)
		{
			if (event_onhelp != null)
				return this.event_onhelp(pEvtObj);
			else
				return true;
		}

		public void onpropertychange(IHTMLEventObj pEvtObj)
		{
			if (event_onpropertychange != null)
				this.event_onpropertychange(pEvtObj);
		}

		public void oncellchange(IHTMLEventObj pEvtObj)
		{
			if (event_oncellchange != null)
				this.event_oncellchange(pEvtObj);
		}

		/// <summary>
		/// Returns the subscriber's answer, or true when event_oncontextmenu has no handlers.
		/// </summary>
		public bool oncontextmenu(IHTMLEventObj pEvtObj)
		{
			if (event_oncontextmenu != null)
				return this.event_oncontextmenu(pEvtObj);
			else
				return true;
		}

		public bool ondblclick(IHTMLEventObj pEvtObj)
		{
			if (event_ondblclick != null)
				return this.event_ondblclick(pEvtObj);
			else
				return true;
		}

		public void onfocusin(IHTMLEventObj pEvtObj)
		{
			if (event_onfocusin != null)
				this.event_onfocusin(pEvtObj);
		}

		public void ondatasetcomplete(IHTMLEventObj pEvtObj)
		{
			if (event_ondatasetcomplete != null)
				this.event_ondatasetcomplete(pEvtObj);
		}

		public void onkeyup(IHTMLEventObj pEvtObj)
		{
			if (event_onkeyup != null)
				this.event_onkeyup(pEvtObj);
		}

		public void onfocusout(IHTMLEventObj pEvtObj)
		{
			if (event_onfocusout != null)
				this.event_onfocusout(pEvtObj);
		}

		public void onbeforeeditfocus(IHTMLEventObj pEvtObj)
		{
			if (event_onbeforeeditfocus != null)
				this.event_onbeforeeditfocus(pEvtObj);
		}

		public bool ondragstart(IHTMLEventObj pEvtObj)
		{
			if (event_ondragstart != null)
				return this.event_ondragstart(pEvtObj);
			else
				return true;
		}

		public bool oncontrolselect(IHTMLEventObj pEvtObj)
		{
			if (event_oncontrolselect != null)
				return this.event_oncontrolselect(pEvtObj);
			else
				return true;
		}

		public void onactivate(IHTMLEventObj pEvtObj)
		{
			if (event_onactivate != null)
				this.event_onactivate(pEvtObj);
		}

		public void onmouseup(IHTMLEventObj pEvtObj)
		{
			if (event_onmouseup != null)
				this.event_onmouseup(pEvtObj);
		}

		public bool onbeforeactivate(IHTMLEventObj pEvtObj)
		{
			if (event_onbeforeactivate != null)
				return this.event_onbeforeactivate(pEvtObj);
			else
				return true;
		}

		public void onkeydown(IHTMLEventObj pEvtObj)
		{
			if (event_onkeydown != null)
				this.event_onkeydown(pEvtObj);
		}

		public bool onrowexit(IHTMLEventObj pEvtObj)
		{
			if (event_onrowexit != null)
				return this.event_onrowexit(pEvtObj);
			else
				return true;
		}

		public bool onbeforeupdate(IHTMLEventObj pEvtObj)
		{
			if (event_onbeforeupdate != null)
				return this.event_onbeforeupdate(pEvtObj);
			else
				return true;
		}

		public void onrowsdelete(IHTMLEventObj pEvtObj)
		{
			if (event_onrowsdelete != null)
				this.event_onrowsdelete(pEvtObj);
		}

		/// <summary>
		/// Raised through the same null-checked forward as the other void members; subscribers
		/// receive the document's event object unchanged.
		/// </summary>
		public void onreadystatechange(IHTMLEventObj pEvtObj)
		{
			if (event_onreadystatechange != null)
				this.event_onreadystatechange(pEvtObj);
		}

		public void onmousemove(IHTMLEventObj pEvtObj)
		{
			if (event_onmousemove != null)
				this.event_onmousemove(pEvtObj);
		}

		public void onrowenter(IHTMLEventObj pEvtObj)
		{
			if (event_onrowenter != null)
				this.event_onrowenter(pEvtObj);
		}

		public void onafterupdate(IHTMLEventObj pEvtObj)
		{
			if (event_onafterupdate != null)
				this.event_onafterupdate(pEvtObj);
		}

		public void ondeactivate(IHTMLEventObj pEvtObj)
		{
			if (event_ondeactivate != null)
				this.event_ondeactivate(pEvtObj);
		}

		public void onselectionchange(IHTMLEventObj pEvtObj)
		{
			if (event_onselectionchange != null)
				this.event_onselectionchange(pEvtObj);
		}

		public void ondatasetchanged(IHTMLEventObj pEvtObj)
		{
			if (event_ondatasetchanged != null)
				this.event_ondatasetchanged(pEvtObj);
		}

		public void onmouseover(IHTMLEventObj pEvtObj)
		{
			if (event_onmouseover != null)
				this.event_onmouseover(pEvtObj);
		}

		/// <summary>
		/// Like the other bool members, a null event field means the default result true goes back
		/// to the document.
		/// </summary>
		public bool onmousewheel(IHTMLEventObj pEvtObj)
		{
			if (event_onmousewheel != null)
				return this.event_onmousewheel(pEvtObj);
			else
				return true;
		}

		public bool onerrorupdate(IHTMLEventObj pEvtObj)
		{
			if (event_onerrorupdate != null)
				return this.event_onerrorupdate(pEvtObj);
			else
				return true;
		}

		public void onmouseout(IHTMLEventObj pEvtObj)
		{
			if (event_onmouseout != null)
				this.event_onmouseout(pEvtObj);
		}

		public void onmousedown(IHTMLEventObj pEvtObj)
		{
			if (event_onmousedown != null)
				this.event_onmousedown(pEvtObj);
		}

		/// <summary>
		/// Example: one handler returning false makes this return false; after that handler is
		/// removed it returns true again.
		/// </summary>
		public bool onclick(IHTMLEventObj pEvtObj)
		{
			if (event_onclick != null)
				return this.event_onclick(pEvtObj);
			else
				return true;
		}

		/// <summary>
		/// Each event is raised only by the same-named interface method above, which the document
		/// calls while the subscription from the constructor is active.
		/// </summary>
		public event HTMLDocumentEvents2_onbeforedeactivateEventHandler event_onbeforedeactivate;

		public event HTMLDocumentEvents2_onrowsinsertedEventHandler event_onrowsinserted;

		public event HTMLDocumentEvents2_onkeypressEventHandler event_onkeypress;

		public event HTMLDocumentEvents2_onpropertychangeEventHandler event_onpropertychange;

		public event HTMLDocumentEvents2_oncellchangeEventHandler event_oncellchange;

		public event HTMLDocumentEvents2_oncontextmenuEventHandler event_oncontextmenu;

		public event HTMLDocumentEvents2_onkeyupEventHandler event_onkeyup;

		public event HTMLDocumentEvents2_onfocusoutEventHandler event_onfocusout;

		public event HTMLDocumentEvents2_oncontrolselectEventHandler event_oncontrolselect;

		public event HTMLDocumentEvents2_onactivateEventHandler event_onactivate;

		public event HTMLDocumentEvents2_onmouseupEventHandler event_onmouseup;

		public event HTMLDocumentEvents2_onrowexitEventHandler event_onrowexit;

		public event HTMLDocumentEvents2_onreadystatechangeEventHandler event_onreadystatechange;

		public event HTMLDocumentEvents2_onrowenterEventHandler event_onrowenter;

		public event HTMLDocumentEvents2_onselectionchangeEventHandler event_onselectionchange;

		public event HTMLDocumentEvents2_ondatasetchangedEventHandler event_ondatasetchanged;

		public event HTMLDocumentEvents2_onmouseoverEventHandler event_onmouseover;

		public event HTMLDocumentEvents2_onmousewheelEventHandler event_onmousewheel;

		public event HTMLDocumentEvents2_onerrorupdateEventHandler event_onerrorupdate;

		public event HTMLDocumentEvents2_onmousedownEventHandler event_onmousedown;

		/// <summary>
		/// Handlers attached here feed their return value back through onclick, so the last
		/// subscriber added decides the result.
		/// </summary>
		public event HTMLDocumentEvents2_onclickEventHandler event_onclick;

		public event HTMLDocumentEvents2_ondataavailableEventHandler event_ondataavailable;

		public event HTMLDocumentEvents2_onstopEventHandler event_onstop;

		public event HTMLDocumentEvents2_onselectstartEventHandler event_onselectstart;

		public event HTMLDocumentEvents2_onhelpEventHandler event_onhelp;

		public event HTMLDocumentEvents2_ondblclickEventHandler event_ondblclick;

		public event HTMLDocumentEvents2_onfocusinEventHandler event_onfocusin;

		public event HTMLDocumentEvents2_ondatasetcompleteEventHandler event_ondatasetcomplete;

		public event HTMLDocumentEvents2_onbeforeeditfocusEventHandler event_onbeforeeditfocus;

		public event HTMLDocumentEvents2_ondragstartEventHandler event_ondragstart;

		public event HTMLDocumentEvents2_onbeforeactivateEventHandler event_onbeforeactivate;

		public event HTMLDocumentEvents2_onkeydownEventHandler event_onkeydown;

		public event HTMLDocumentEvents2_onbeforeupdateEventHandler event_onbeforeupdate;

		public event HTMLDocumentEvents2_onrowsdeleteEventHandler event_onrowsdelete;

		public event HTMLDocumentEvents2_onmousemoveEventHandler event_onmousemove;

		public event HTMLDocumentEvents2_onafterupdateEventHandler event_onafterupdate;

		public event HTMLDocumentEvents2_ondeactivateEventHandler event_ondeactivate;

		/// <summary>
		/// An event with no subscribers is a null field, which its interface method tests before
		/// raising it.
		/// </summary>
		public event HTMLDocumentEvents2_onmouseoutEventHandler event_onmouseout;


		#endregion
	}
}
