/*
 * COM invokes Call as the default dispatch member, which passes the current window's event object
 * to Handler.
 */
using System.Runtime.InteropServices;

namespace Velvavan.ExplorerExtensions
{
	public class DHTMLEventHandler
	{
		public DHTMLEvent Handler;
		mshtml.IHTMLWindow2 window;

		public DHTMLEventHandler(mshtml.IHTMLWindow2 window) => this.window = window;

		public void SetWindow(mshtml.IHTMLWindow2 window) => this.window = window;

		[DispId(DispatchID.DISPID_VALUE)]
		public void Call() => Handler(window.@event);
	}
}
