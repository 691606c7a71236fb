/*
 * Hosts the EditToolbar control as a horizontal Explorer toolbar band with a fixed COM GUID; the
 * base class reads the sizes and title set in the constructor, and GetBandInfo then adjusts its
 * flags.
 */
using Velvavan.ExplorerExtensions;
using System.Runtime.InteropServices;

namespace Velvavan.Adminka
{
	[ExplorerBand("Edit Bar", ExplorerBandStyle.Horizontal | ExplorerBandStyle.ExplorerToolbar, HelpText = "Tools for customizing HTML pages.")]
	[ComVisible(true)]
	[Guid("602e4ef5-4016-49be-b5e6-8025750e4b5c")]
	public class EditBandObject : ExplorerBandObject
	{
		public EditBandObject()
		{
			IntegralSize = new System.Drawing.Size(0, 0);
			MinimumSize = new System.Drawing.Size(0, 20);
			MaximumSize = new System.Drawing.Size(0, 0);
			Title = "";
		}

		public override int GetBandInfo(uint dwBandID, ComInterop.DBIF dwViewMode, ref ComInterop.DESKBANDINFO pdbi)
		{
			var ret = base.GetBandInfo(dwBandID, dwViewMode, ref pdbi);
			// Assigning rather than OR-ing replaces every mode flag the base call set, leaving
			// only the row break.
			pdbi.dwModeFlags = ComInterop.DBIMF.DBIMF_BREAK;
			pdbi.dwModeFlags &= ~ComInterop.DBIMF.DBIMF_TOPALIGN;
			return ret;
		}

		protected override System.Windows.Forms.Control GetControl()
		{
			using (new ExplorerExtensions.EnableThemingInScope(true))
			{
				return new EditToolbar();
			}
		}
	}
}
