/*
 * Wraps an MSHTML table element so its background, colour, border and size attributes read and
 * write as string properties, in the same pattern as the cell wrapper.
 */
using System.ComponentModel;

namespace Velvavan.Adminka.HTMLElementWrappers {
	public class TableWrapper : GenericWrapper {
		private mshtml.IHTMLTable element;

		public TableWrapper(mshtml.IHTMLElement element) : base(element) {
			// The element must be a table, since this as-cast yields null for any other element.
			this.element = element as mshtml.IHTMLTable;
		}

		[Description("Background picture tiled behind the text and graphics in the object. ")]
		public string Background {
			get { return element.background; }
			set { element.background = value; }
		}

		[Description("Background picture tiled behind the text and graphics in the object.")]
		public string BgColor {
			get { return element.bgColor as string; }
			set { element.bgColor = value; }
		}

		[Description("Width of the border to draw around the object.")]
		public string Border {
			// border is a variant, and the as-cast returns null when it holds a number rather than
			// a string.
			get { return element.border as string; }
			set { element.border = value; }
		}

		[Description("The height of the object.")]
		public string Height {
			// This cast, unlike the as-casts above, requires the variant to hold a string or null.
			get { return (string)element.height; }
			set { element.height = value; }
		}

		[Description("The width of the object.")]
		public string Width {
			get { return (string)element.width; }
			set { element.width = value; }
		}
	}
}
