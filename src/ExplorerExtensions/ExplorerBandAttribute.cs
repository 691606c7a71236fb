/*
 * Marks a class as an explorer band, carrying its name, band style and an optional help text.
 */
using System;

namespace Velvavan.ExplorerExtensions
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ExplorerBandAttribute: Attribute
	{
		public ExplorerBandStyle Style;
		public string Name;
		public string HelpText = null;

		public ExplorerBandAttribute()
		{ 
		}

		public ExplorerBandAttribute(string name, ExplorerBandStyle style)
		{
			this.Name  = name;
			this.Style = style;
		}
	}
}
