/*
 * Exposes a table cell's attributes as typed properties that read and write straight through to
 * the MSHTML cell interface. The element is also passed to GenericWrapper. Each Description
 * attribute carries the help text for its property.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Velvavan.Adminka.HTMLElementWrappers {
	public class TDWrapper : GenericWrapper {
		private mshtml.IHTMLTableCell element;

		public TDWrapper(mshtml.IHTMLElement element) : base(element) {
			// Callers must pass a table cell, because the as-cast gives null otherwise and every
			// property below goes through this field.
			this.element = element as mshtml.IHTMLTableCell;
		}

		[Description("Background picture tiled behind the text and graphics in the object. ")]
		public string Background {
			get { return element.background; }
			set { element.background = value; }
		}

		[Description("Background picture tiled behind the text and graphics in the object.")]
		public string BgColor {
			// bgColor is a COM variant, and the as-cast yields null when it holds no string.
			get { return element.bgColor as string; }
			set { element.bgColor = value; }
		}

		[Description("Whether the browser automatically performs wordwrap")]
		public bool NoWrap {
			get { return element.noWrap; }
			set { element.noWrap = value; }
		}

		[Description("How text and other content are vertically aligned within the object that contains them.")]
		public VerticalAlign VAlign {
			get {
				try {
					// The parse ignores case, so "top" maps to VerticalAlign.Top. An empty or
					// unknown value makes Enum.Parse throw, and the catch reports NotSet.
					return (VerticalAlign)Enum.Parse(typeof(VerticalAlign), element.vAlign, true);
				} catch {
					return VerticalAlign.NotSet;
				}
			}
			// Writes the enum name; NotSet clears the alignment.
			set { element.vAlign = value == VerticalAlign.NotSet ? "" : value.ToString(); }
		}

		[Description("The height of the object.")]
		public string Height {
			// The direct cast needs the height variant to hold a string or null.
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
