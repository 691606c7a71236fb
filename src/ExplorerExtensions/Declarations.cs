using System;

namespace Velvavan.ExplorerExtensions
{
	/// <summary>
	/// Where a band shows: Vertical and Horizontal give its component categories, ExplorerToolbar
	/// lists it among Internet Explorer's toolbars.
	/// </summary>
	[Flags]
	public enum ExplorerBandStyle
	{
		None = 0,
		Vertical = 1,
		Horizontal = 2,
		ExplorerToolbar = 4
	}

	/// <summary>
	/// The control a band hosts: it learns its band, its parent window and tells its height.
	/// </summary>
	public interface IIEToolbar
	{
		void SetBandObject(ExplorerBandObject explorerBandObject);
		int GetMinimumHeight();
		void SetParentHandle(IntPtr parentHandle);
	}

	public interface IExplorerBandObject
	{
	}

	public delegate void DHTMLEvent(mshtml.IHTMLEventObj e);

	public abstract class DispatchID
	{
		public const int DISPID_VALUE = 0;
	}
}
