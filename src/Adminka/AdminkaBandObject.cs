/*
 * Declares an Explorer toolbar band, visible to COM under a fixed GUID, that hosts an
 * AdminkaToolbar built with visual-style theming enabled.
 */
using Microsoft.Win32;

namespace Velvavan.Adminka {
	[Velvavan.ExplorerExtensions.ExplorerBand(
			"Adminka Bar",
			Velvavan.ExplorerExtensions.ExplorerBandStyle.ExplorerToolbar,
			HelpText = "Allows to save customized pages to the hosting site.")]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("d94ecca1-ce17-4206-9a66-8599519ee0fe")]
	public class AdminkaBandObject : Velvavan.ExplorerExtensions.ExplorerBandObject {

		public AdminkaBandObject()
			: base() {
			this.IntegralSize = new System.Drawing.Size(0, 0);
			// Only the minimum height is non-zero, at 20; every other size dimension is zero.
			this.MinimumSize = new System.Drawing.Size(0, 20);
			this.MaximumSize = new System.Drawing.Size(0, 0);
			this.Title = "";
		}

		protected override System.Windows.Forms.Control GetControl() {
			// The toolbar is built while the theming scope is active, and the scope is disposed
			// once the control is returned.
			using (new Velvavan.ExplorerExtensions.EnableThemingInScope(true)) {
				return new AdminkaToolbar();
			}
		}
	}
}
