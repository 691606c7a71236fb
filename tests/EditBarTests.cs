/*
 * Drives the Edit Bar on a page in design mode and checks what each control sends to the document
 * or changes in it. Most tests go through Editing, which opens a page of the local site and
 * presses the Adminka Bar's Edit button first, so the Edit Bar is already in edit mode when the
 * body runs. Results are read in three ways: LastCommand for the command a button sent, the Html
 * tree for structural changes, and the toolbar's private fields through IE.Field. A context menu
 * is answered by IE.Pick, which must start before the right click that opens it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InternetExplorer;
using mshtml;
using Velvavan.Adminka;
using Velvavan.Adminka.HTMLElementWrappers;
using Xunit;

public class EditBarTests
{
	/// <summary>
	/// A two-by-two table with cells a, b over c, d. The table menu test traces each change from
	/// this layout.
	/// </summary>
	const string Table = "<table><tr><td>a</td><td>b</td></tr><tr><td>c</td><td>d</td></tr></table>";

	/// <summary>A page of the site in edit mode, entered with the Adminka Bar's Edit button.</summary>
	static void Editing(Action<BrowserForm, EditToolbar> test)
	{
		IE.Site();
		IE.Run(IE.Page("edited.html", "<html><head><title>t</title></head><body><p id=\"first\">one</p>" + Table + "</body></html>"), browser =>
		{
			browser.Adminka().Push("editButton");
			test(browser, browser.Edit());
		});
	}

	[Fact]
	public void EditBarFollowsThePage()
	{
		IE.Site();
		string other = IE.Page("other.html", "<html><body></body></html>");
		IE.Run(IE.Page("followed.html", "<html><body><p>x</p></body></html>"), browser =>
		{
			EditToolbar edit = browser.Edit();
			Band band = browser.Band<EditToolbar>();
			// Kept so that, after navigating away, a change to this old document can be shown to
			// have no effect on the bar.
			Document first = browser.Document;
			Assert.Same(first, IE.Field<IHTMLDocument2>(edit, "currentDocument"));
			// Outside edit mode the band's row is hidden.
			Assert.False(band.Row.Visible);

			browser.Adminka().Push("editButton");
			Assert.True(IE.Field<bool>(edit, "editMode"));
			Assert.True(band.Row.Visible);
			browser.Adminka().Push("editButton");
			Assert.False(IE.Field<bool>(edit, "editMode"));
			Assert.False(band.Row.Visible);

			browser.Go(other);
			Assert.Same(browser.Document, IE.Field<IHTMLDocument2>(edit, "currentDocument"));
			// After Go the first page is no longer current. Turning its design mode on must leave
			// editMode false, because only the current document counts.
			first.designMode = "On";
			Assert.False(IE.Field<bool>(edit, "editMode"));
			browser.Document.designMode = "On";
			Assert.True(IE.Field<bool>(edit, "editMode"));
		});
	}

	[Fact]
	public void FormattingButtonsSendTheirCommands()
	{
		Editing((browser, edit) =>
		{
			foreach (string button in new[] { "setBold", "setItalic", "setUnderline", "setJustifyLeft", "setJustifyCenter", "setJustifyRight",
				"setOrderedList", "setUnorderedList", "setInsertImage", "setHyperlink", "setSuperscript", "setSubscript" })
			{
				edit.Push(button);
				Assert.Equal(IE.Field<ToolBarButton>(edit, button).Tag, browser.Document.LastCommand);
			}
			// None of these commands counts as a change to the page.
			Assert.Equal(0, browser.Document.IsDirty());
		});
	}

	/// <summary>Picks the colour of that value among the colour dialog's basic colours, and OK.</summary>
	static bool PickColour(Form dialog, int argb)
	{
		// The basic colours are controls inside the colour dialog. Each is found by type name, and
		// the one whose private internalcolor has the given ARGB is clicked.
		Control palette = dialog.Controls.Cast<Control>().First(c => c.GetType().Name == "BaseColorControl");
		Control cell = palette.Controls.Cast<Control>().First(c => ((Color)c.GetType()
			.GetField("internalcolor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).ToArgb() == argb);
		IE.Call(cell, typeof(Control), "OnClick", EventArgs.Empty);
		return dialog.Press("OK");
	}

	[Fact]
	public void ColoursArePickedFromTheDropDownAndReappliedByAClick()
	{
		Editing((browser, edit) =>
		{
			edit.Push("setColorButton");
			// A plain click before any colour has been picked sends nothing, so LastCommand stays
			// empty.
			Assert.Equal("", browser.Document.LastCommand);
			// 0xff004080 is an opaque ARGB value, and the command carries it as #004080.
			IE.Answer(dialog => PickColour(dialog, unchecked((int)0xff004080)));
			browser.PushArrow("setColorButton");
			Assert.Equal("ForeColor #004080", browser.Document.LastCommand);
			edit.Push("setBold");
			edit.Push("setColorButton");
			// A click on the button itself reapplies the last picked colour, even after another
			// command has run.
			Assert.Equal("ForeColor #004080", browser.Document.LastCommand);

			IE.Answer(dialog => PickColour(dialog, unchecked((int)0xff0000ff)));
			browser.PushArrow("setBackgroundColorButton");
			// Pure blue, 0xff0000ff, is sent by its name Blue rather than as a hex code.
			Assert.Equal("BackColor Blue", browser.Document.LastCommand);
		});
	}

	[Fact]
	public void FontGrowsAndShrinksByOne()
	{
		Editing((browser, edit) =>
		{
			edit.Push("setGrowFont");
			// One step up gives FontSize 4, so grow followed by shrink lands on 4 again.
			Assert.Equal("FontSize 4", browser.Document.LastCommand);
			edit.Push("setGrowFont");
			edit.Push("setShrinkFont");
			Assert.Equal("FontSize 4", browser.Document.LastCommand);
		});
	}

	[Fact]
	public void TableIsInsertedAtTheSelection()
	{
		Editing((browser, edit) =>
		{
			// Choosing the whole table gives a control selection with no text range. addTable must
			// then insert nothing, so only the one table remains.
			browser.Choose(e => e.tagName == "TABLE");   // a control selection, with no text range
			edit.Push("addTable");
			Assert.Single(browser.Document.Html.DocumentNode.Descendants("table"));

			browser.Choose(e => e.id == "first");
			edit.Push("addTable");
			// With the paragraph chosen, a one-cell table goes in after its text.
			Assert.Equal("one<table><tr><td></td></tr></table>", browser.Tag("p").innerHTML);
		});
	}

	[Fact]
	public void PropertiesWindowListsTheAncestorsAndSelectsTheOneChosen()
	{
		Editing((browser, edit) =>
		{
			HTMLPropertiesForm properties = IE.Field<HTMLPropertiesForm>(edit, "propertiesForm");
			ComboBox parents = IE.Field<ComboBox>(properties, "parents");
			edit.Push("showPropertiesButton");
			Assert.True(properties.Visible);

			browser.Choose(e => e.tagName == "TD" && e.innerHTML == "c");
			// The list runs from DOCUMENT down to the chosen cell, which is the last item, at
			// index 5.
			Assert.Equal(new[] { "DOCUMENT", "<HTML>", "<BODY>", "<TABLE>", "<TR>", "<TD>" }, parents.Items.Cast<object>().Select(i => i.ToString()));
			Assert.Equal(5, parents.SelectedIndex);
			object cell = IE.Field<PropertyGrid>(properties, "propertyGrid").SelectedObject;
			Assert.IsType<TDWrapper>(cell);
			PropertyDescriptor vAlign = TypeDescriptor.GetProperties(cell)["VAlign"];
			vAlign.SetValue(cell, Enum.Parse(vAlign.PropertyType, "Top"));
			// Setting NotSet after Top must clear the attribute, leaving vAlign empty on the third
			// td (index 2), the cell holding c.
			vAlign.SetValue(cell, Enum.Parse(vAlign.PropertyType, "NotSet"));
			Assert.Equal("", ((IHTMLTableCell)browser.Tag("td", 2)).vAlign);

			// Choosing <TABLE> (index 3) selects the table as a control. It also cuts the list to
			// its first four items, DOCUMENT through <TABLE>.
			parents.SelectedIndex = 3;
			Assert.Equal("Control", browser.Document.selection.type);
			Assert.Same(browser.Tag("table"), browser.Document.Selected);
			Assert.IsType<TableWrapper>(parents.SelectedItem);
			Assert.Equal(4, parents.Items.Count);

			// <BODY> (index 2) is selected as text rather than as a control.
			parents.SelectedIndex = 2;
			Assert.Equal("Text", browser.Document.selection.type);
			Assert.Same(browser.Tag("body"), browser.Document.Selected);

			edit.Push("showPropertiesButton");
			Assert.False(properties.Visible);
		});
	}

	/// <summary>The table, row by row: each cell's text with its spans when not 1.</summary>
	static string Cells(BrowserForm browser) => string.Join(" / ", browser.Document.Html.DocumentNode.Descendants("tr").Select(row =>
		string.Join(",", row.Elements("td").Select(cell => cell.InnerText +
			(cell.GetAttributeValue("colspan", 1) > 1 ? ":c" + cell.GetAttributeValue("colspan", 1) : "") +
			(cell.GetAttributeValue("rowspan", 1) > 1 ? ":r" + cell.GetAttributeValue("rowspan", 1) : "")))));

	/// <summary>
	/// Starts the menu pick first, then right-clicks the cell. The right click opens
	/// tableContextMenu, and IE.Pick clicks the item once the popup shows.
	/// </summary>
	static void TableMenu(BrowserForm browser, EditToolbar edit, string cell, string item)
	{
		IE.Pick(edit, IE.Field<ContextMenu>(edit, "tableContextMenu"), IE.Field<MenuItem>(edit, item));
		browser.Choose(e => e.tagName == "TD" && e.innerHTML == cell, MouseButtons.Right);
	}

	[Fact]
	public void TableMenuChangesTheRightClickedTable()
	{
		Editing((browser, edit) =>
		{
			// Each expectation follows from the one before it: rows are split by a slash, cells by
			// commas, spans are written as :cN or :rN. Merging a to the right gives ab with
			// colspan 2.
			TableMenu(browser, edit, "a", "mergeTableCellToRight");
			Assert.Equal("ab:c2 / c,d", Cells(browser));
			// Splitting ab gives back two cells; the new one is empty.
			TableMenu(browser, edit, "ab", "splitTableCell");
			Assert.Equal("ab, / c,d", Cells(browser));
			TableMenu(browser, edit, "ab", "mergeTableCellToDown");
			// Merging ab down takes in c, giving abc with rowspan 2 and leaving d alone in the
			// second row.
			Assert.Equal("abc:r2, / d", Cells(browser));
			TableMenu(browser, edit, "abc", "splitTableCell");
			Assert.Equal("abc, / ,d", Cells(browser));
			TableMenu(browser, edit, "d", "insertTableColumn");
			Assert.Equal("abc,, / ,d,", Cells(browser));
			TableMenu(browser, edit, "d", "insertTableRow");
			// The test expects the inserted row to repeat the clicked row, d included.
			Assert.Equal("abc,, / ,d, / ,d,", Cells(browser));
			TableMenu(browser, edit, "abc", "deleteTableRow");
			// Deleting the row of abc leaves the two matching rows.
			Assert.Equal(",d, / ,d,", Cells(browser));
			TableMenu(browser, edit, "d", "deleteTableColumn");
			Assert.Equal(", / ,", Cells(browser));

			// a cell to the left spanning down: the lower row's cells stand one column further right
			const string Spanned = "<tr><td rowspan=\"2\">a</td><td>b</td><td>x</td></tr><tr><td>c</td><td>y</td></tr>";
			browser.Tag("table").innerHTML = Spanned;
			TableMenu(browser, edit, "b", "mergeTableCellToDown");
			// Because a spans down, c stands in column 1 of the lower row, the same column as b.
			// So merging b down takes c, not y.
			Assert.Equal("a:r2,bc:r2,x / y", Cells(browser));
			browser.Tag("table").innerHTML = Spanned;
			TableMenu(browser, edit, "b", "deleteTableColumn");
			// Deleting b's column also removes c, since both sit in column 1.
			Assert.Equal("a:r2,x / y", Cells(browser));
		});
	}

	[Fact]
	public void PageKeepsItsOwnContextMenuOutsideTables()
	{
		Editing((browser, edit) =>
		{
			ContextMenu page = IE.Field<ContextMenu>(browser, "pageMenu");
			IE.Pick(browser, page, page.MenuItems[0]);
			browser.Choose(e => e.id == "first", MouseButtons.Right);
			// A right click outside any table opens the page's own menu and leaves selectedTable
			// null.
			Assert.Null(IE.Field<IHTMLTable>(edit, "selectedTable"));
		});
	}

	[Fact]
	public void ToolbarOptionsSurviveARestart()
	{
		IE.Run(null, browser =>
		{
			EditToolbar edit = browser.Edit();
			IE.Field<MenuItem>(edit, "smallIcons").PerformClick();
			Assert.Same(IE.Field<ImageList>(edit, "smallImageList"), IE.Field<ToolBar>(edit, "toolBar1").ImageList);
			// Row height with small icons: 7 + 16 + 1 = 24 pixels.
			Assert.Equal(7 + 16 + 1, browser.Band<EditToolbar>().Row.Height);
			IE.Field<MenuItem>(edit, "showButtonCaptions").PerformClick();
			Assert.Equal("Bold", IE.Field<ToolBarButton>(edit, "setBold").Text);
			// Captions add the font height plus 8 to that height.
			Assert.Equal(7 + 16 + edit.Font.Height + 8 + 1, browser.Band<EditToolbar>().Row.Height);
			IE.Field<MenuItem>(edit, "autohide").PerformClick();
			Assert.False(IE.Field<bool>(edit, "autoHide"));
		});
		// A second IE.Run loads the bar afresh, so the options set above must be read back. The
		// last three clicks restore the defaults for the other tests.
		IE.Run(null, browser =>
		{
			EditToolbar edit = browser.Edit();
			Assert.True(IE.Field<MenuItem>(edit, "smallIcons").Checked);
			Assert.Same(IE.Field<ImageList>(edit, "smallImageList"), IE.Field<ToolBar>(edit, "toolBar1").ImageList);
			Assert.False(IE.Field<MenuItem>(edit, "autohide").Checked);
			Assert.True(browser.Band<EditToolbar>().Row.Visible);
			IE.Field<MenuItem>(edit, "largeIcons").PerformClick();
			IE.Field<MenuItem>(edit, "showButtonCaptions").PerformClick();
			IE.Field<MenuItem>(edit, "autohide").PerformClick();
		});
	}
}
