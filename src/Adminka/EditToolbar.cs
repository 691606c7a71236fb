/*
 * Gives an Internet Explorer band an editing toolbar for the browser's HTML document, with
 * formatting, color, image, link and table commands. When the band site attaches, the control gets
 * the browser and hooks DocumentComplete and BeforeNavigate2. AttachToDocument then hooks the
 * document's events and the window's unload, and DetachFromDocument undoes this before the next
 * navigation or on unload. Most buttons pass their Tag to the current document as an execCommand
 * name. A table context menu, opened from the document's oncontextmenu, edits the table and cell
 * recorded at that moment. Icon size, captions and auto-hide are kept through ISerializable and
 * set the band's height, and the control paints its parent's background behind itself.
 */
namespace Velvavan.Adminka
{	
    using System;
    using System.IO;
    using System.Web;
    using System.Text;
    using System.Drawing;
    using System.Reflection;
	using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Reflection.Emit;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Velvavan.ExplorerExtensions;
	using Microsoft.Win32;
	using SHDocVw;
	using mshtml;

    [
	Serializable
    ]
	public partial class EditToolbar : System.Windows.Forms.UserControl, IIEToolbar, ISerializable
	{
		/// <summary>
		/// Band that hosts this control; SetBandObject sets it, and it has to be set before the
		/// handle is created because UpdateBandInfo calls into it.
		/// </summary>
		private ExplorerBandObject explorerBandObject;
		/// <summary>
		/// Browser reached through the band site; it is null before SiteAttach and again after
		/// SiteDetach.
		/// </summary>
		private SHDocVw.WebBrowser browser;
		private bool editMode;
		/// <summary>
		/// Document the commands act on; null while nothing is attached, and button clicks are then
		/// ignored.
		/// </summary>
		private IHTMLDocument2 currentDocument;
		/// <summary>
		/// Sink for the current document's events, created per document in AttachToDocument and
		/// disposed in DetachFromDocument.
		/// </summary>
		private DHTMLDocumentEvents2 documentEvents;
		/// <summary>
		/// Handed to an element entered for editing as its ondeactivate, so leaving the element
		/// ends edit mode.
		/// </summary>
		private DHTMLEventHandler onControlDeactivateHandler;
		/// <summary>
		/// Assigned as the window's onunload, so leaving the page detaches from the document.
		/// </summary>
		private DHTMLEventHandler onWindowUnloadHandler;
		/// <summary>
		/// Element made content-editable by EnterEditMode, or null when the whole document is in
		/// design mode or nothing is edited.
		/// </summary>
		private IHTMLElement3 editingElement;
		private System.Windows.Forms.ImageList smallImageList;
		private System.Windows.Forms.ImageList largeImageList;
		private HTMLPropertiesForm propertiesForm;
		private System.Windows.Forms.ToolBarButton setColorButton;
		private System.Windows.Forms.ToolBarButton setBackgroundColorButton;
		private System.Windows.Forms.ToolBarButton setBold;
		private System.Windows.Forms.ToolBarButton setItalic;
		private System.Windows.Forms.ToolBarButton setUnderline;
		private System.Windows.Forms.ToolBarButton setJustifyLeft;
		private System.Windows.Forms.ToolBarButton setJustifyCenter;
		private System.Windows.Forms.ToolBarButton setJustifyRight;
		private System.Windows.Forms.ToolBarButton setOrderedList;
		private System.Windows.Forms.ToolBarButton setUnorderedList;
		private System.Windows.Forms.ToolBarButton setInsertImage;
		private System.Windows.Forms.ToolBarButton setGrowFont;
		private System.Windows.Forms.ToolBarButton setShrinkFont;
		private System.Windows.Forms.ToolBarButton setSuperscript;
		private System.Windows.Forms.ToolBarButton setSubscript;
		private System.Windows.Forms.ToolBarButton addTable;
		private System.Windows.Forms.ToolBarButton setHyperlink;
		private System.Windows.Forms.ContextMenu tableContextMenu;
		private System.Windows.Forms.MenuItem insertTableRow;
		private System.Windows.Forms.MenuItem insertTableColumn;
		private System.Windows.Forms.MenuItem mergeTableCellToDown;
		private System.Windows.Forms.MenuItem deleteTableRow;
		private System.Windows.Forms.MenuItem deleteTableColumn;
		private bool useSmallIcons;
		private bool showButtonText;
		/// <summary>
		/// Starts true, matching the autohide menu item, which InitializeComponent creates checked.
		/// </summary>
		private bool autoHide = true;
		private bool showProperties;
		private System.Windows.Forms.ContextMenu toolbarMenu;
		private System.Windows.Forms.MenuItem smallIcons;
		private System.Windows.Forms.MenuItem largeIcons;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem autohide;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem splitTableCell;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MenuItem mergeTableCellToRight;
		private System.Windows.Forms.ToolBarButton showPropertiesButton;
		private System.Windows.Forms.MenuItem showButtonCaptions;
		/// <summary>
		/// Table and innermost cell under the last right click, set by the oncontextmenu handler
		/// and read by every table menu command.
		/// </summary>
		private IHTMLTable selectedTable;
		private IHTMLTableCell selectedCell;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The two DHTML handlers are built before any document exists, with no window;
		/// AttachToDocument gives them the document's window.
		/// </summary>
		public EditToolbar()
		{
			InitializeComponent();

            // The unload handler routes into Window_Unload, which detaches from the page.
            onWindowUnloadHandler = new DHTMLEventHandler(null);
            onWindowUnloadHandler.Handler += new  DHTMLEvent(Window_Unload);

            onControlDeactivateHandler = new DHTMLEventHandler(null);
            onControlDeactivateHandler.Handler += new DHTMLEvent(Control_Deactivate);

            // The properties form lives as long as the toolbar and is only shown or hidden, never
            // rebuilt.
            propertiesForm = new HTMLPropertiesForm();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null) 
				{
                    if (documentEvents != null) documentEvents.Dispose();
                    if (propertiesForm != null) propertiesForm.Dispose();

					components.Dispose();
				}

                // The event sink, handlers and form are dropped here whatever the state of the
                // components container.
                documentEvents = null;
                onControlDeactivateHandler = null;
                onWindowUnloadHandler = null;
                propertiesForm = null;

				components = null;
		}

            base.Dispose(disposing);
		}

		#region Windows Form controls

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditToolbar));
			this.setBold = new System.Windows.Forms.ToolBarButton();
			this.setItalic = new System.Windows.Forms.ToolBarButton();
			this.setUnderline = new System.Windows.Forms.ToolBarButton();
			this.setJustifyLeft = new System.Windows.Forms.ToolBarButton();
			this.setJustifyCenter = new System.Windows.Forms.ToolBarButton();
			this.setJustifyRight = new System.Windows.Forms.ToolBarButton();
			this.setOrderedList = new System.Windows.Forms.ToolBarButton();
			this.setUnorderedList = new System.Windows.Forms.ToolBarButton();
			this.setInsertImage = new System.Windows.Forms.ToolBarButton();
			this.setColorButton = new System.Windows.Forms.ToolBarButton();
			this.setBackgroundColorButton = new System.Windows.Forms.ToolBarButton();
			this.setGrowFont = new System.Windows.Forms.ToolBarButton();
			this.setShrinkFont = new System.Windows.Forms.ToolBarButton();
			this.setSuperscript = new System.Windows.Forms.ToolBarButton();
			this.setSubscript = new System.Windows.Forms.ToolBarButton();
			this.addTable = new System.Windows.Forms.ToolBarButton();
			this.toolbarMenu = new System.Windows.Forms.ContextMenu();
			this.smallIcons = new System.Windows.Forms.MenuItem();
			this.largeIcons = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.showButtonCaptions = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.autohide = new System.Windows.Forms.MenuItem();
			this.smallImageList = new System.Windows.Forms.ImageList(this.components);
			this.largeImageList = new System.Windows.Forms.ImageList(this.components);
			this.tableContextMenu = new System.Windows.Forms.ContextMenu();
			this.insertTableRow = new System.Windows.Forms.MenuItem();
			this.insertTableColumn = new System.Windows.Forms.MenuItem();
			this.mergeTableCellToRight = new System.Windows.Forms.MenuItem();
			this.mergeTableCellToDown = new System.Windows.Forms.MenuItem();
			this.splitTableCell = new System.Windows.Forms.MenuItem();
			this.deleteTableRow = new System.Windows.Forms.MenuItem();
			this.deleteTableColumn = new System.Windows.Forms.MenuItem();
			this.setHyperlink = new System.Windows.Forms.ToolBarButton();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.showPropertiesButton = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// setBold
			// 
			this.setBold.Enabled = ((bool)(resources.GetObject("setBold.Enabled")));
			this.setBold.ImageIndex = ((int)(resources.GetObject("setBold.ImageIndex")));
			this.setBold.Tag = "Bold";
			this.setBold.Text = resources.GetString("setBold.Text");
			this.setBold.ToolTipText = resources.GetString("setBold.ToolTipText");
			this.setBold.Visible = ((bool)(resources.GetObject("setBold.Visible")));
			// 
			// setItalic
			// 
			this.setItalic.Enabled = ((bool)(resources.GetObject("setItalic.Enabled")));
			this.setItalic.ImageIndex = ((int)(resources.GetObject("setItalic.ImageIndex")));
			this.setItalic.Tag = "Italic";
			this.setItalic.Text = resources.GetString("setItalic.Text");
			this.setItalic.ToolTipText = resources.GetString("setItalic.ToolTipText");
			this.setItalic.Visible = ((bool)(resources.GetObject("setItalic.Visible")));
			// 
			// setUnderline
			// 
			this.setUnderline.Enabled = ((bool)(resources.GetObject("setUnderline.Enabled")));
			this.setUnderline.ImageIndex = ((int)(resources.GetObject("setUnderline.ImageIndex")));
			this.setUnderline.Tag = "Underline";
			this.setUnderline.Text = resources.GetString("setUnderline.Text");
			this.setUnderline.ToolTipText = resources.GetString("setUnderline.ToolTipText");
			this.setUnderline.Visible = ((bool)(resources.GetObject("setUnderline.Visible")));
			// 
			// setJustifyLeft
			// 
			this.setJustifyLeft.Enabled = ((bool)(resources.GetObject("setJustifyLeft.Enabled")));
			this.setJustifyLeft.ImageIndex = ((int)(resources.GetObject("setJustifyLeft.ImageIndex")));
			this.setJustifyLeft.Tag = "JustifyLeft";
			this.setJustifyLeft.Text = resources.GetString("setJustifyLeft.Text");
			this.setJustifyLeft.ToolTipText = resources.GetString("setJustifyLeft.ToolTipText");
			this.setJustifyLeft.Visible = ((bool)(resources.GetObject("setJustifyLeft.Visible")));
			// 
			// setJustifyCenter
			// 
			this.setJustifyCenter.Enabled = ((bool)(resources.GetObject("setJustifyCenter.Enabled")));
			this.setJustifyCenter.ImageIndex = ((int)(resources.GetObject("setJustifyCenter.ImageIndex")));
			this.setJustifyCenter.Tag = "JustifyCenter";
			this.setJustifyCenter.Text = resources.GetString("setJustifyCenter.Text");
			this.setJustifyCenter.ToolTipText = resources.GetString("setJustifyCenter.ToolTipText");
			this.setJustifyCenter.Visible = ((bool)(resources.GetObject("setJustifyCenter.Visible")));
			// 
			// setJustifyRight
			// 
			this.setJustifyRight.Enabled = ((bool)(resources.GetObject("setJustifyRight.Enabled")));
			this.setJustifyRight.ImageIndex = ((int)(resources.GetObject("setJustifyRight.ImageIndex")));
			this.setJustifyRight.Tag = "JustifyRight";
			this.setJustifyRight.Text = resources.GetString("setJustifyRight.Text");
			this.setJustifyRight.ToolTipText = resources.GetString("setJustifyRight.ToolTipText");
			this.setJustifyRight.Visible = ((bool)(resources.GetObject("setJustifyRight.Visible")));
			// 
			// setOrderedList
			// 
			this.setOrderedList.Enabled = ((bool)(resources.GetObject("setOrderedList.Enabled")));
			this.setOrderedList.ImageIndex = ((int)(resources.GetObject("setOrderedList.ImageIndex")));
			this.setOrderedList.Tag = "InsertOrderedList";
			this.setOrderedList.Text = resources.GetString("setOrderedList.Text");
			this.setOrderedList.ToolTipText = resources.GetString("setOrderedList.ToolTipText");
			this.setOrderedList.Visible = ((bool)(resources.GetObject("setOrderedList.Visible")));
			// 
			// setUnorderedList
			// 
			this.setUnorderedList.Enabled = ((bool)(resources.GetObject("setUnorderedList.Enabled")));
			this.setUnorderedList.ImageIndex = ((int)(resources.GetObject("setUnorderedList.ImageIndex")));
			this.setUnorderedList.Tag = "InsertUnorderedList";
			this.setUnorderedList.Text = resources.GetString("setUnorderedList.Text");
			this.setUnorderedList.ToolTipText = resources.GetString("setUnorderedList.ToolTipText");
			this.setUnorderedList.Visible = ((bool)(resources.GetObject("setUnorderedList.Visible")));
			// 
			// setInsertImage
			// 
			this.setInsertImage.Enabled = ((bool)(resources.GetObject("setInsertImage.Enabled")));
			this.setInsertImage.ImageIndex = ((int)(resources.GetObject("setInsertImage.ImageIndex")));
			this.setInsertImage.Tag = "InsertImage";
			this.setInsertImage.Text = resources.GetString("setInsertImage.Text");
			this.setInsertImage.ToolTipText = resources.GetString("setInsertImage.ToolTipText");
			this.setInsertImage.Visible = ((bool)(resources.GetObject("setInsertImage.Visible")));
			// 
			// setColorButton
			// 
			this.setColorButton.Enabled = ((bool)(resources.GetObject("setColorButton.Enabled")));
			this.setColorButton.ImageIndex = ((int)(resources.GetObject("setColorButton.ImageIndex")));
			this.setColorButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.setColorButton.Text = resources.GetString("setColorButton.Text");
			this.setColorButton.ToolTipText = resources.GetString("setColorButton.ToolTipText");
			this.setColorButton.Visible = ((bool)(resources.GetObject("setColorButton.Visible")));
			// 
			// setBackgroundColorButton
			// 
			this.setBackgroundColorButton.Enabled = ((bool)(resources.GetObject("setBackgroundColorButton.Enabled")));
			this.setBackgroundColorButton.ImageIndex = ((int)(resources.GetObject("setBackgroundColorButton.ImageIndex")));			
			this.setBackgroundColorButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.setBackgroundColorButton.Text = resources.GetString("setBackgroundColorButton.Text");
			this.setBackgroundColorButton.ToolTipText = resources.GetString("setBackgroundColorButton.ToolTipText");
			this.setBackgroundColorButton.Visible = ((bool)(resources.GetObject("setBackgroundColorButton.Visible")));
			// 
			// setGrowFont
			// 
			this.setGrowFont.Enabled = ((bool)(resources.GetObject("setGrowFont.Enabled")));
			this.setGrowFont.ImageIndex = ((int)(resources.GetObject("setGrowFont.ImageIndex")));
			this.setGrowFont.Text = resources.GetString("setGrowFont.Text");
			this.setGrowFont.ToolTipText = resources.GetString("setGrowFont.ToolTipText");
			this.setGrowFont.Visible = ((bool)(resources.GetObject("setGrowFont.Visible")));
			// 
			// setShrinkFont
			// 
			this.setShrinkFont.Enabled = ((bool)(resources.GetObject("setShrinkFont.Enabled")));
			this.setShrinkFont.ImageIndex = ((int)(resources.GetObject("setShrinkFont.ImageIndex")));
			this.setShrinkFont.Text = resources.GetString("setShrinkFont.Text");
			this.setShrinkFont.ToolTipText = resources.GetString("setShrinkFont.ToolTipText");
			this.setShrinkFont.Visible = ((bool)(resources.GetObject("setShrinkFont.Visible")));
			// 
			// setSuperscript
			// 
			this.setSuperscript.Enabled = ((bool)(resources.GetObject("setSuperscript.Enabled")));
			this.setSuperscript.ImageIndex = ((int)(resources.GetObject("setSuperscript.ImageIndex")));
			this.setSuperscript.Tag = "Superscript";
			this.setSuperscript.Text = resources.GetString("setSuperscript.Text");
			this.setSuperscript.ToolTipText = resources.GetString("setSuperscript.ToolTipText");
			this.setSuperscript.Visible = ((bool)(resources.GetObject("setSuperscript.Visible")));
			// 
			// setSubscript
			// 
			this.setSubscript.Enabled = ((bool)(resources.GetObject("setSubscript.Enabled")));
			this.setSubscript.ImageIndex = ((int)(resources.GetObject("setSubscript.ImageIndex")));
			this.setSubscript.Tag = "Subscript";
			this.setSubscript.Text = resources.GetString("setSubscript.Text");
			this.setSubscript.ToolTipText = resources.GetString("setSubscript.ToolTipText");
			this.setSubscript.Visible = ((bool)(resources.GetObject("setSubscript.Visible")));
			// 
			// addTable
			// 
			this.addTable.Enabled = ((bool)(resources.GetObject("addTable.Enabled")));
			this.addTable.ImageIndex = ((int)(resources.GetObject("addTable.ImageIndex")));
			this.addTable.Text = resources.GetString("addTable.Text");
			this.addTable.ToolTipText = resources.GetString("addTable.ToolTipText");
			this.addTable.Visible = ((bool)(resources.GetObject("addTable.Visible")));
			// 
			// toolbarMenu
			// 
			this.toolbarMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.smallIcons,
																						this.largeIcons,
																						this.menuItem1,
																						this.showButtonCaptions,
																						this.menuItem3,
																						this.autohide});
			this.toolbarMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolbarMenu.RightToLeft")));
			// 
			// smallIcons
			// 
			this.smallIcons.Enabled = ((bool)(resources.GetObject("smallIcons.Enabled")));
			this.smallIcons.Index = 0;
			this.smallIcons.RadioCheck = true;
			this.smallIcons.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("smallIcons.Shortcut")));
			this.smallIcons.ShowShortcut = ((bool)(resources.GetObject("smallIcons.ShowShortcut")));
			this.smallIcons.Text = resources.GetString("smallIcons.Text");
			this.smallIcons.Visible = ((bool)(resources.GetObject("smallIcons.Visible")));
			this.smallIcons.Click += new System.EventHandler(this.smallIcons_Click);
			// 
			// largeIcons
			// 
			this.largeIcons.Enabled = ((bool)(resources.GetObject("largeIcons.Enabled")));
			this.largeIcons.Index = 1;
			this.largeIcons.RadioCheck = true;
			this.largeIcons.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("largeIcons.Shortcut")));
			this.largeIcons.ShowShortcut = ((bool)(resources.GetObject("largeIcons.ShowShortcut")));
			this.largeIcons.Text = resources.GetString("largeIcons.Text");
			this.largeIcons.Visible = ((bool)(resources.GetObject("largeIcons.Visible")));
			this.largeIcons.Click += new System.EventHandler(this.largeIcons_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled = ((bool)(resources.GetObject("menuItem1.Enabled")));
			this.menuItem1.Index = 2;
			this.menuItem1.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem1.Shortcut")));
			this.menuItem1.ShowShortcut = ((bool)(resources.GetObject("menuItem1.ShowShortcut")));
			this.menuItem1.Text = resources.GetString("menuItem1.Text");
			this.menuItem1.Visible = ((bool)(resources.GetObject("menuItem1.Visible")));
			// 
			// showButtonCaptions
			// 
			this.showButtonCaptions.Enabled = ((bool)(resources.GetObject("showButtonCaptions.Enabled")));
			this.showButtonCaptions.Index = 3;
			this.showButtonCaptions.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("showButtonCaptions.Shortcut")));
			this.showButtonCaptions.ShowShortcut = ((bool)(resources.GetObject("showButtonCaptions.ShowShortcut")));
			this.showButtonCaptions.Text = resources.GetString("showButtonCaptions.Text");
			this.showButtonCaptions.Visible = ((bool)(resources.GetObject("showButtonCaptions.Visible")));
			this.showButtonCaptions.Click += new System.EventHandler(this.showButtonCaptions_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = ((bool)(resources.GetObject("menuItem3.Enabled")));
			this.menuItem3.Index = 4;
			this.menuItem3.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem3.Shortcut")));
			this.menuItem3.ShowShortcut = ((bool)(resources.GetObject("menuItem3.ShowShortcut")));
			this.menuItem3.Text = resources.GetString("menuItem3.Text");
			this.menuItem3.Visible = ((bool)(resources.GetObject("menuItem3.Visible")));
			// 
			// autohide
			// 
			this.autohide.Checked = true;
			this.autohide.Enabled = ((bool)(resources.GetObject("autohide.Enabled")));
			this.autohide.Index = 5;
			this.autohide.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("autohide.Shortcut")));
			this.autohide.ShowShortcut = ((bool)(resources.GetObject("autohide.ShowShortcut")));
			this.autohide.Text = resources.GetString("autohide.Text");
			this.autohide.Visible = ((bool)(resources.GetObject("autohide.Visible")));
			this.autohide.Click += new System.EventHandler(this.autohide_Click);
			// 
			// smallImageList
			// 
			this.smallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.smallImageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("smallImageList.ImageSize")));
			this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// largeImageList
			// 
			this.largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.largeImageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("largeImageList.ImageSize")));
			this.largeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tableContextMenu
			// 
			this.tableContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.insertTableRow,
																							 this.insertTableColumn,
																							 this.mergeTableCellToRight,
																							 this.mergeTableCellToDown,
																							 this.splitTableCell,
																							 this.deleteTableRow,
																							 this.deleteTableColumn});
			this.tableContextMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tableContextMenu.RightToLeft")));
			// 
			// insertTableRow
			// 
			this.insertTableRow.Enabled = ((bool)(resources.GetObject("insertTableRow.Enabled")));
			this.insertTableRow.Index = 0;
			this.insertTableRow.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("insertTableRow.Shortcut")));
			this.insertTableRow.ShowShortcut = ((bool)(resources.GetObject("insertTableRow.ShowShortcut")));
			this.insertTableRow.Text = resources.GetString("insertTableRow.Text");
			this.insertTableRow.Visible = ((bool)(resources.GetObject("insertTableRow.Visible")));
			this.insertTableRow.Click += new System.EventHandler(this.insertTableRow_Click);
			// 
			// insertTableColumn
			// 
			this.insertTableColumn.Enabled = ((bool)(resources.GetObject("insertTableColumn.Enabled")));
			this.insertTableColumn.Index = 1;
			this.insertTableColumn.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("insertTableColumn.Shortcut")));
			this.insertTableColumn.ShowShortcut = ((bool)(resources.GetObject("insertTableColumn.ShowShortcut")));
			this.insertTableColumn.Text = resources.GetString("insertTableColumn.Text");
			this.insertTableColumn.Visible = ((bool)(resources.GetObject("insertTableColumn.Visible")));
			this.insertTableColumn.Click += new System.EventHandler(this.insertTableColumn_Click);
			// 
			// mergeTableCellToRight
			// 
			this.mergeTableCellToRight.Enabled = ((bool)(resources.GetObject("mergeTableCellToRight.Enabled")));
			this.mergeTableCellToRight.Index = 2;
			this.mergeTableCellToRight.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mergeTableCellToRight.Shortcut")));
			this.mergeTableCellToRight.ShowShortcut = ((bool)(resources.GetObject("mergeTableCellToRight.ShowShortcut")));
			this.mergeTableCellToRight.Text = resources.GetString("mergeTableCellToRight.Text");
			this.mergeTableCellToRight.Visible = ((bool)(resources.GetObject("mergeTableCellToRight.Visible")));
			this.mergeTableCellToRight.Click += new System.EventHandler(this.mergeTableCellToRight_Click);
			// 
			// mergeTableCellToDown
			// 
			this.mergeTableCellToDown.Enabled = ((bool)(resources.GetObject("mergeTableCellToDown.Enabled")));
			this.mergeTableCellToDown.Index = 3;
			this.mergeTableCellToDown.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mergeTableCellToDown.Shortcut")));
			this.mergeTableCellToDown.ShowShortcut = ((bool)(resources.GetObject("mergeTableCellToDown.ShowShortcut")));
			this.mergeTableCellToDown.Text = resources.GetString("mergeTableCellToDown.Text");
			this.mergeTableCellToDown.Visible = ((bool)(resources.GetObject("mergeTableCellToDown.Visible")));
			this.mergeTableCellToDown.Click += new System.EventHandler(this.mergeTableCellToDown_Click);
			// 
			// splitTableCell
			// 
			this.splitTableCell.Enabled = ((bool)(resources.GetObject("splitTableCell.Enabled")));
			this.splitTableCell.Index = 4;
			this.splitTableCell.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("splitTableCell.Shortcut")));
			this.splitTableCell.ShowShortcut = ((bool)(resources.GetObject("splitTableCell.ShowShortcut")));
			this.splitTableCell.Text = resources.GetString("splitTableCell.Text");
			this.splitTableCell.Visible = ((bool)(resources.GetObject("splitTableCell.Visible")));
			this.splitTableCell.Click += new System.EventHandler(this.splitTableCell_Click);
			// 
			// deleteTableRow
			// 
			this.deleteTableRow.Enabled = ((bool)(resources.GetObject("deleteTableRow.Enabled")));
			this.deleteTableRow.Index = 5;
			this.deleteTableRow.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("deleteTableRow.Shortcut")));
			this.deleteTableRow.ShowShortcut = ((bool)(resources.GetObject("deleteTableRow.ShowShortcut")));
			this.deleteTableRow.Text = resources.GetString("deleteTableRow.Text");
			this.deleteTableRow.Visible = ((bool)(resources.GetObject("deleteTableRow.Visible")));
			this.deleteTableRow.Click += new System.EventHandler(this.deleteTableRow_Click);
			// 
			// deleteTableColumn
			// 
			this.deleteTableColumn.Enabled = ((bool)(resources.GetObject("deleteTableColumn.Enabled")));
			this.deleteTableColumn.Index = 6;
			this.deleteTableColumn.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("deleteTableColumn.Shortcut")));
			this.deleteTableColumn.ShowShortcut = ((bool)(resources.GetObject("deleteTableColumn.ShowShortcut")));
			this.deleteTableColumn.Text = resources.GetString("deleteTableColumn.Text");
			this.deleteTableColumn.Visible = ((bool)(resources.GetObject("deleteTableColumn.Visible")));
			this.deleteTableColumn.Click += new System.EventHandler(this.deleteTableColumn_Click);
			// 
			// setHyperlink
			// 
			this.setHyperlink.Enabled = ((bool)(resources.GetObject("setHyperlink.Enabled")));
			this.setHyperlink.ImageIndex = ((int)(resources.GetObject("setHyperlink.ImageIndex")));
			this.setHyperlink.Tag = "CreateLink";
			this.setHyperlink.Text = resources.GetString("setHyperlink.Text");
			this.setHyperlink.ToolTipText = resources.GetString("setHyperlink.ToolTipText");
			this.setHyperlink.Visible = ((bool)(resources.GetObject("setHyperlink.Visible")));
			// 
			// toolBar1
			// 
			this.toolBar1.AccessibleDescription = resources.GetString("toolBar1.AccessibleDescription");
			this.toolBar1.AccessibleName = resources.GetString("toolBar1.AccessibleName");
			this.toolBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBar1.Anchor")));
			this.toolBar1.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBar1.Appearance")));
			this.toolBar1.AutoSize = ((bool)(resources.GetObject("toolBar1.AutoSize")));
			this.toolBar1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBar1.BackgroundImage")));
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.setBold,
																						this.setItalic,
																						this.setUnderline,
																						this.setJustifyLeft,
																						this.setJustifyCenter,
																						this.setJustifyRight,
																						this.setOrderedList,
																						this.setUnorderedList,
																						this.setColorButton,
																						this.setBackgroundColorButton,
																						this.setInsertImage,
																						this.addTable,
																						this.setHyperlink,
																						this.setGrowFont,
																						this.setShrinkFont,
																						this.setSuperscript,
																						this.setSubscript,
																						this.showPropertiesButton});
			this.toolBar1.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBar1.ButtonSize")));
			this.toolBar1.ContextMenu = this.toolbarMenu;
			this.toolBar1.Divider = false;
			this.toolBar1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBar1.Dock")));
			this.toolBar1.DropDownArrows = ((bool)(resources.GetObject("toolBar1.DropDownArrows")));
			this.toolBar1.Enabled = ((bool)(resources.GetObject("toolBar1.Enabled")));
			this.toolBar1.Font = ((System.Drawing.Font)(resources.GetObject("toolBar1.Font")));
			this.toolBar1.ImageList = this.largeImageList;
			this.toolBar1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBar1.ImeMode")));
			this.toolBar1.Location = ((System.Drawing.Point)(resources.GetObject("toolBar1.Location")));
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBar1.RightToLeft")));
			this.toolBar1.ShowToolTips = ((bool)(resources.GetObject("toolBar1.ShowToolTips")));
			this.toolBar1.Size = ((System.Drawing.Size)(resources.GetObject("toolBar1.Size")));
			this.toolBar1.TabIndex = ((int)(resources.GetObject("toolBar1.TabIndex")));
			this.toolBar1.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBar1.TextAlign")));
			this.toolBar1.Visible = ((bool)(resources.GetObject("toolBar1.Visible")));
			this.toolBar1.Wrappable = ((bool)(resources.GetObject("toolBar1.Wrappable")));
			this.toolBar1.ButtonDropDown += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnButtonDropDown);
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnButtonClick);
			// 
			// showPropertiesButton
			// 
			this.showPropertiesButton.Enabled = ((bool)(resources.GetObject("showPropertiesButton.Enabled")));
			this.showPropertiesButton.ImageIndex = ((int)(resources.GetObject("showPropertiesButton.ImageIndex")));
			this.showPropertiesButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.showPropertiesButton.Text = resources.GetString("showPropertiesButton.Text");
			this.showPropertiesButton.ToolTipText = resources.GetString("showPropertiesButton.ToolTipText");
			this.showPropertiesButton.Visible = ((bool)(resources.GetObject("showPropertiesButton.Visible")));
			// 
			// EditToolbar
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ContextMenu = this.toolbarMenu;
			this.Controls.Add(this.toolBar1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "EditToolbar";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);
		}

		
		/// <summary>
		/// Runs a toolbar button against the current document, choosing the action by the button
		/// itself or by the command name in its Tag.
		/// </summary>
		protected void OnButtonClick (object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
            if (currentDocument == null) return;

            // Buttons with no string Tag give an empty command, which the last branch skips.
            string command = e.Button.Tag is string ? (string)e.Button.Tag : String.Empty;

            // A color button's Tag holds the last color picked in its drop-down; until one is
            // picked the Tag is null and a click does nothing.
            if (e.Button == setColorButton || e.Button == setBackgroundColorButton) 
			{
                if (e.Button.Tag != null) 
				{ 
                    object color = e.Button.Tag;
                    if (e.Button == setColorButton)
                        currentDocument.execCommand("ForeColor", true, color);
                    else
                        currentDocument.execCommand("BackColor", true, color);
                }
                 
            }
            else if (e.Button == setGrowFont || e.Button == setShrinkFont) 
			{
                // The current FontSize value is read, then raised or lowered by one and set again.
                // For example, size 3 grows to 4.
                // A selection of several sizes has no one value to step from, and the click then
                // does nothing.
                object fontSize = currentDocument.queryCommandValue("FontSize");
                // A mixed selection gives no single size, and the click then stops here.
                if (fontSize == null || fontSize is DBNull) return;
                // The size is stepped by one without bounds, so limits are left to the document's
                // FontSize command.
                fontSize = Convert.ToInt32(fontSize) + ((e.Button == setGrowFont) ? 1 : -1);
                currentDocument.execCommand("FontSize", false, fontSize);
            }
            else if (e.Button == addTable) 
			{
                IHTMLTxtRange range = currentDocument.selection.createRange() as IHTMLTxtRange;
                // The table is pasted at the current text selection as a table with a single empty
                // cell; a selected image or other control has no text range, and nothing is pasted.
                if (range != null)
                    range.pasteHTML("<table><tr><td></td></tr></table>");
            }
            else if (e.Button == showPropertiesButton)
            {
                // The toggle button's pushed state decides whether the properties form is shown.
                if (showPropertiesButton.Pushed)
                    propertiesForm.Show();
                else
                    propertiesForm.Hide();
            }
            else if ((command == "InsertImage") || (command == "CreateLink")) 
                currentDocument.execCommand(command, true, null);
            else if (command != String.Empty)
                currentDocument.execCommand(command, false, null);
		}

		/// <summary>
		/// Lets the user pick a color for a color button, keeps it in the button's Tag for later
		/// clicks and applies it at once when a document is attached.
		/// </summary>
		protected void OnButtonDropDown (object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
            if (e.Button == setColorButton || e.Button == setBackgroundColorButton) 
			{
                using (ColorDialog colorDialog = new ColorDialog()) 
				{
                    if (colorDialog.ShowDialog(this) == DialogResult.OK) 
					{
                        
                        // A named color is passed by name; any other is written as six hex digits
                        // of its RGB, so RGB 255,128,0 gives "#ff8000" and the alpha byte is
                        // masked off.
                        object color;
                        if (colorDialog.Color.IsNamedColor) 
							color = colorDialog.Color.Name;
                        else
							color = String.Format("#{0:x6}", colorDialog.Color.ToArgb() & 0xffffff);

                        Trace(" --> Color: {0}", color);
                        // The Tag is set before the document check, so a color picked with no page
                        // open is still used by later clicks.
                        e.Button.Tag = color;

                        if (currentDocument == null) return;

                        if (e.Button == setColorButton)
                            currentDocument.execCommand("ForeColor", true, color);
                        else
                            currentDocument.execCommand("BackColor", true, color);
                    }
                }
            }		
		}

		#endregion

		#region Internet Explorer

		/// <summary>
		/// Every finished load attaches the toolbar to the browser's document.
		/// </summary>
		private void Browser_DocumentComplete(object pDisp, ref object URL)
		{
			Trace("entering Browser_DocumentComplete");

            AttachToDocument();

			Trace("quiting Browser_DocumentComplete");
		}

		/// <summary>
		/// Each navigation drops the old document before the new one loads; Cancel is left
		/// unchanged, so navigation goes on.
		/// </summary>
		private void browser_BeforeNavigate2(object pDisp, ref object URL, 
            ref object Flags, ref object TargetFrameName, ref object PostData, 
            ref object Headers, ref bool Cancel)
		{
			Trace("entering browser_BeforeNavigate2");

            DetachFromDocument();

			Trace("quiting browser_BeforeNavigate2");
		}

		#endregion
		#region Editing Document

		/// <summary>
		/// The window's unload leaves the page, so the document's events and edit state are
		/// dropped.
		/// </summary>
		private void Window_Unload(IHTMLEventObj pEvtObj)
		{
			Trace("entering Window_Unload");
            DetachFromDocument();
			Trace("quiting Window_Unload");
		}

		/// <summary>
		/// Asks the band site for the browser service and hooks the two browser events that bracket
		/// each page's life.
		/// </summary>
		private void explorerBandObject_SiteAttach(object sender, EventArgs e)
		{
			// The same GUID is passed as service and interface, asking for the IWebBrowserApp
			// interface of that service.
			Guid service = ComInterop.ExplorerGUIDs.IID_IWebBrowserApp;
			(explorerBandObject.Site as ComInterop.IServiceProvider).QueryService(ref service, ref service, out object webBrowser);
			browser = (SHDocVw.WebBrowser)webBrowser;
			browser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(Browser_DocumentComplete);
			browser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(browser_BeforeNavigate2);
		}

		/// <summary>
		/// Unhooks the browser events, drops the document and forgets the browser; a detach with no
		/// browser does nothing.
		/// </summary>
		private void explorerBandObject_SiteDetach(object sender, EventArgs e)
		{
			if (browser == null)
				return;
			// Removing a new delegate works because delegates of the same method and target
			// compare equal.
			browser.DocumentComplete -= new DWebBrowserEvents2_DocumentCompleteEventHandler(Browser_DocumentComplete);
			browser.BeforeNavigate2 -= new DWebBrowserEvents2_BeforeNavigate2EventHandler(browser_BeforeNavigate2);
			DetachFromDocument();
			browser = null;
		}

		/// <summary>
		/// Joins the sink to the browser's current document and its window, then follows the
		/// document's design mode.
		/// </summary>
		private void AttachToDocument()
		{
			// A browser with no HTML document yields null here, and nothing is attached.
			currentDocument = browser.Document as IHTMLDocument2;
			if (currentDocument == null)
				return;

			// A new sink is built for each document so its events reach this toolbar's handlers.
			documentEvents = new DHTMLDocumentEvents2(currentDocument);
			documentEvents.event_onpropertychange += new HTMLDocumentEvents2_onpropertychangeEventHandler(EditToolbar_onpropertychange);
			documentEvents.event_onbeforeeditfocus += new HTMLDocumentEvents2_onbeforeeditfocusEventHandler(EditToolbar_onbeforeeditfocus);
			documentEvents.event_onactivate += new HTMLDocumentEvents2_onactivateEventHandler(documentEvents_event_onactivate);
			documentEvents.event_onselectionchange += new HTMLDocumentEvents2_onselectionchangeEventHandler(documentEvents_event_onselectionchange);
			documentEvents.event_oncontextmenu += new HTMLDocumentEvents2_oncontextmenuEventHandler(documentEvents_event_oncontextmenu);

			// Both DHTML handlers are bound to the new window before the unload handler is
			// assigned to it.
			onWindowUnloadHandler.SetWindow(currentDocument.parentWindow);
			onControlDeactivateHandler.SetWindow(currentDocument.parentWindow);
			currentDocument.parentWindow.onunload = onWindowUnloadHandler;

			// A page already in design mode enters edit mode for the whole document at once;
			// otherwise the band is hidden when auto-hide is on.
			if (string.Compare(currentDocument.designMode, "On", true) == 0)
				EnterEditMode(null);
			else
				ExitEditMode();
		}

		/// <summary>
		/// A given element becomes editable and ends edit mode when it loses activation; with
		/// auto-hide the band shows.
		/// </summary>
		private void EnterEditMode(IHTMLElement3 element)
		{
			// With a null element the whole document is the edit target and no element's state is
			// touched.
			editMode = true;
			editingElement = element;
			if (editingElement != null)
			{
				editingElement.contentEditable = "true";
				// Deactivating the element fires Control_Deactivate, which ends edit mode for that
				// element.
				editingElement.ondeactivate = onControlDeactivateHandler;
			}
			// Auto-hide shows the band only while editing and hides it again in ExitEditMode.
			if (autoHide)
				explorerBandObject.Show();
		}

		/// <summary>
		/// Returns an edited element to "inherit", so it follows its parent's editability again,
		/// and removes its ondeactivate hook.
		/// </summary>
		private void ExitEditMode()
		{
			if (editingElement != null)
			{
				editingElement.contentEditable = "inherit";
				editingElement.ondeactivate = null;
			}
			editingElement = null;
			editMode = false;
			if (autoHide)
				explorerBandObject.Hide();
		}

		/// <summary>
		/// Leaves edit mode first, while the document is still known, then disposes the event sink
		/// and forgets the document.
		/// </summary>
		private void DetachFromDocument()
		{
            ExitEditMode();

            if (documentEvents != null) documentEvents.Dispose();
            documentEvents = null;

            currentDocument = null;
		}
		#endregion
		#region IIEToolbar Members

		/// <summary>
		/// Moves the SiteAttach and SiteDetach hooks from the old band to the new one; passing null
		/// only unhooks.
		/// </summary>
		public void SetBandObject(ExplorerBandObject explorerBandObject)
		{
            if (this.explorerBandObject != null) 
			{ 
                this.explorerBandObject.SiteAttach -= new EventHandler(explorerBandObject_SiteAttach);
                this.explorerBandObject.SiteDetach -= new EventHandler(explorerBandObject_SiteDetach);
            }

            this.explorerBandObject = explorerBandObject;

            if (this.explorerBandObject != null) 
			{
                this.explorerBandObject.SiteAttach += new EventHandler(explorerBandObject_SiteAttach);
                this.explorerBandObject.SiteDetach += new EventHandler(explorerBandObject_SiteDetach);
            }
		}

		/// <summary>
		/// The band's minimum height is one button row; the trace logs the control's current
		/// height, not the value returned.
		/// </summary>
		public int GetMinimumHeight()
		{
            Trace(" --> requesting height: {0}", Height);

            return toolBar1.ButtonSize.Height;
		}
		#endregion

		/// <summary>
		/// Appends one timestamped line, with this type's name, to a log file; args fill the whole
		/// line, so the format must not clash with the prefix.
		/// </summary>
		public void Trace(string format, params object[] args)
		{
			
            // Every call opens the log file in append mode and closes it again, so each entry is
            // written straight to disk. A log that can't be written is skipped, so tracing never
            // breaks the handler that traces.
            try
            {
                using (System.IO.TextWriter writer = new System.IO.StreamWriter(@"c:\adminka.log", true))
                {
                    writer.WriteLine(DateTime.Now.ToLongTimeString() + " " + this.GetType().Name + ": " + format, args);
                }
            }
            catch (System.IO.IOException) {}
            catch (UnauthorizedAccessException) {}
		}

        /// <summary>
        /// Watches property changes on the document and switches edit mode when designMode changes.
        /// </summary>
        private void EditToolbar_onpropertychange(IHTMLEventObj pEvtObj)
        {
            Trace("entering onpropertychange");
            
            // Any failure, such as an event object that is not IHTMLEventObj2, is traced and
            // swallowed so it never returns to the browser.
            try 
			{
                Trace(" --> pEvtObj is IHTMLEventObj2: {0}", pEvtObj is IHTMLEventObj2);

                // For a non-IHTMLEventObj2 object this dereferences null, which the catch below
                // takes.
                string propertyName = (pEvtObj as IHTMLEventObj2).propertyName;
                Trace(" --> propertyName: {0}", propertyName);
                if (propertyName == "designMode") 
				{
                    bool isDesignMode = ( string.Compare( currentDocument.designMode, "On", true) == 0 );
                    Trace(" --> isDesignMode: {0}", isDesignMode);

                    if (isDesignMode) EnterEditMode(null);
                    else ExitEditMode();
                }
                
            } 
			catch (Exception ex) 
			{
                Trace(" --> exception {0}", ex.Message);
            }

            Trace("quiting onpropertychange");
        }

        /// <summary>
        /// Only traced; no edit-focus handling is done.
        /// </summary>
        private void EditToolbar_onbeforeeditfocus(IHTMLEventObj pEvtObj)
        {
            Trace("entering onbeforeeditfocus");

            Trace("quiting onbeforeeditfocus");
        }

        /// <summary>
        /// Ends edit mode only when the deactivated element is the one entered for editing; events
        /// bubbling from other elements are ignored.
        /// </summary>
        private void Control_Deactivate(IHTMLEventObj pEvtObj)
        {
            Trace("DEACTIVATE");
            try 
			{
                if( pEvtObj.srcElement == editingElement ) ExitEditMode();
            }
			catch (Exception ex) 
			{
				Trace("DEACTIVATE ex {0} \n --> {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The element that gains activation becomes the one the properties form shows.
        /// </summary>
        private void documentEvents_event_onactivate(IHTMLEventObj pEvtObj)
        {
            Trace("entering onactivate");

            Trace(" --> {0}", pEvtObj.srcElement);
            Trace(" --> {0}", pEvtObj.srcElement.tagName);

            propertiesForm.SetActiveElement(pEvtObj.srcElement);

            Trace("quiting onactivate");
        }

        /// <summary>
        /// Picks an element for the properties form from the kind of selection: a control, a text
        /// range or neither.
        /// </summary>
        private void documentEvents_event_onselectionchange(IHTMLEventObj pEvtObj)
        {
            Trace("entering onselectionchange");
            Trace(" --> {0}", pEvtObj.srcElement);

            Trace(" --> {0}", currentDocument.selection.type);

            if (string.Compare(currentDocument.selection.type, "Control", true) == 0) 
			{
                // For a control selection the first selected control is shown; an empty range
                // leaves the form unchanged.
                IHTMLControlRange controlRange = currentDocument.selection.createRange() as IHTMLControlRange;
                if (controlRange != null && controlRange.length >= 1)
                    propertiesForm.SetActiveElement(controlRange.item(0));
            }
            else if (string.Compare(currentDocument.selection.type, "Text", true) == 0) 
			{
                // For a text selection the form shows the element that holds the range.
                IHTMLTxtRange textRange = currentDocument.selection.createRange() as IHTMLTxtRange;
                IHTMLElement element = textRange.parentElement();
                propertiesForm.SetActiveElement(element);
            }
            else
                propertiesForm.SetActiveElement(currentDocument.activeElement);

            Trace("quiting onselectionchange");
        }

		#region MenuCommands

		/// <summary>
		/// Loads the icon strips from embedded images once the control exists, picks the list for
		/// the current icon size and sets captions and band height.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl ();

            Assembly assembly = Assembly.GetAssembly(GetType());

            Image image = null;
            using ( Stream stream = assembly.GetManifestResourceStream ("Velvavan.Adminka.images.largeIcons.png") ) 
			{
                // A missing resource leaves the list as the designer built it.
                if (stream != null) image = Image.FromStream(stream);
            }
            if (image != null) 
            {    
                largeImageList.Images.Clear();
                // AddStrip cuts the strip into images the width of the list's ImageSize.
                largeImageList.Images.AddStrip(image);
            }

            image = null;
            using ( Stream stream = assembly.GetManifestResourceStream ("Velvavan.Adminka.images.smallIcons.png") ) 
			{
                if (stream != null) image = Image.FromStream(stream);
            }
            if (image != null) 
			{    
                smallImageList.Images.Clear();
                smallImageList.Images.AddStrip(image);
            }
			
            // useSmallIcons may already come from the deserializing constructor, so the choice is
            // made again here.
            toolBar1.ImageList = useSmallIcons ? smallImageList : largeImageList;
            toolBar1.TextAlign = ToolBarTextAlign.Underneath;

            // Captions are applied before the band height is set, since both depend on
            // showButtonText.
            UpdateButtonText();
            UpdateBandInfo();
		}

        /// <summary>
        /// Finds the table and cell under a right click and shows the table menu instead of the
        /// browser's own.
        /// </summary>
        private bool documentEvents_event_oncontextmenu(IHTMLEventObj pEvtObj)
        {
            Trace("entering oncontextmenu");
            Trace(" --> {0}", pEvtObj.srcElement);

            IHTMLElement element = pEvtObj.srcElement;
            selectedCell = null;
            selectedTable = null;
            bool isInTable = false;            
            
            // Walks up from the clicked element; the first cell met is the innermost one, and the
            // walk stops at the nearest table.
            while (element != null) 
			{

                if (element is IHTMLTableCell) selectedCell = element as IHTMLTableCell;
                if (element is IHTMLTable) 
				{
                    isInTable = true;
                    selectedTable = element as IHTMLTable;
                    break;
                }

                element = element.parentElement;
            }

            // Holding Control lets the browser's own menu appear; returning false cancels it when
            // the table menu is shown.
            if (isInTable && (Form.ModifierKeys != Keys.Control)) 
			{
                Trace(" --> calling ContextMeni.Show");

                // The event's x and y are the page's, so the menu goes where the mouse is.
                tableContextMenu.Show(this, PointToClient(Control.MousePosition) ) ;
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Copies, with its content, the row holding the selected cell and inserts the copy into
        /// the row's parent.
        /// </summary>
        private void insertTableRow_Click(object sender, EventArgs e)
        {
            for (IHTMLElement element = selectedCell as IHTMLElement; element != null; element = element.parentElement) 
			{
                if (element.tagName == "TR") 
				{
                    IHTMLDOMNode node = (element as IHTMLDOMNode).cloneNode(true);
                    (element as IHTMLDOMNode).parentNode.insertBefore(node, Type.Missing);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends one empty cell to the end of every row, so rows of uneven width stay uneven.
        /// </summary>
        private void insertTableColumn_Click(object sender, EventArgs e)
        {
            // Requires a table recorded by the context menu; selectedTable is read without a null
            // check.
            for (int row = 0; row < selectedTable.rows.length; row++) 
			{
                IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;
                tableRow.insertCell(-1);
            }
        }

        /// <summary>
        /// Deletes the first row that holds the selected cell; a cell spanning rows below is
        /// removed with it.
        /// </summary>
        private void deleteTableRow_Click(object sender, EventArgs e)
        {
            if (selectedCell != null) 
			{
                for (int row = 0; row < selectedTable.rows.length; row++) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    for (int col = 0; col < tableRow.cells.length; col++) 
                        if ((tableRow.cells.item(col, Type.Missing) as IHTMLTableCell) == selectedCell) 
						{
                            selectedTable.deleteRow(row);
                            return;
                        }
                }
            }
        }

        private void deleteTableColumn_Click(object sender, EventArgs e)
        {
            if (selectedCell != null) 
			{
                bool found = false;
                // index is the cell's place in its row and column its place in the table's column
                // grid, as given by CellColumns.
                int index = -1, column = -1;

                // Rows are searched in order for the selected cell, and the column it starts at
                // is the one deleted from every row.
                for (int row = 0; row < selectedTable.rows.length; row++) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    index = 0;
                    for (; index < tableRow.cells.length; index++) 
                        if ((tableRow.cells.item(index, Type.Missing) as IHTMLTableCell) == selectedCell) 
						{
                            found = true;
                            // The cell's grid column, not its index, is used, since cells spanning
                            // down from above shift it.
                            column = CellColumns(row)[index];
                            break;
                        }

                    if (found) break;
                }
                
                if (found) 
				{
                    // Rows go from the bottom up, so the spans of the rows above still stand when
                    // a row's columns are counted. The cell over the column loses one column of
                    // its span, or is deleted; a row with none there, under a cell that spans down
                    // from above, keeps its cells.
                    for (int row = selectedTable.rows.length - 1; row >= 0; row--) 
					{
                        IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;
                        // Starts of each cell in this row, counted with the spans of the rows
                        // above.
                        int[] columns = CellColumns(row);
                        // Scans back to the last cell starting at or before the column; for starts
                        // 0, 1, 3 and column 2 that is the cell at 1.
                        index = columns.Length - 1;
                        while (index >= 0 && columns[index] > column) index--;
                        IHTMLTableCell cell = index < 0 ? null : tableRow.cells.item(index, Type.Missing) as IHTMLTableCell;
                        // The cell covers the column only if it reaches past it: a cell at 1 with
                        // colSpan 2 covers 1 and 2, so column 2 shrinks it to colSpan 1.
                        if (cell != null && columns[index] + cell.colSpan > column)
                            if (cell.colSpan > 1) cell.colSpan -= 1; else tableRow.deleteCell(index);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the selected cell with the next cell in its row: content is appended, spans add
        /// up and the next cell is removed.
        /// </summary>
        private void mergeTableCellToRight_Click(object sender, EventArgs e)
        {
            if (selectedCell != null) 
			{
                bool found = false;
                int row, col = -1;
                for (row = 0; row < selectedTable.rows.length; row++) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    col = 0;
                    for (; col < tableRow.cells.length; col++) 
                        if ((tableRow.cells.item(col, Type.Missing) as IHTMLTableCell) == selectedCell) 
						{
                            found = true;
                            break;
                        }

                    if (found) break;
                }

                if (found) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    Trace(" --> row: {0}", tableRow);

                    // The last cell in a row has nothing to its right, and nothing changes.
                    if (col < tableRow.cells.length - 1) 
					{
                        IHTMLTableCell nextCell = tableRow.cells.item(col + 1, Type.Missing) as IHTMLTableCell;
                        Trace(" --> nextCell: {0}", nextCell);

                        // Cells with different row spans are not merged, so the table's row layout
                        // stays whole.
                        if (selectedCell.rowSpan == nextCell.rowSpan) 
						{
                            (selectedCell as IHTMLElement).innerHTML += (nextCell as IHTMLElement).innerHTML ;
                            selectedCell.colSpan += nextCell.colSpan;

                            (tableRow as IHTMLDOMNode).removeChild(nextCell as IHTMLDOMNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the selected cell with the cell below its span that starts at the same grid
        /// column, when both have equal column spans.
        /// </summary>
        private void mergeTableCellToDown_Click(object sender, EventArgs e)
        {
            if (selectedCell != null) 
			{
                bool found = false;
                int row, col = -1;
                for (row = 0; row < selectedTable.rows.length; row++) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    col = 0;
                    for (; col < tableRow.cells.length; col++) 
                        if ((tableRow.cells.item(col, Type.Missing) as IHTMLTableCell) == selectedCell) 
						{
                            found = true;
                            break;
                        }

                    if (found) break;
                }

                Trace(" --> rowIndex: {0}, colIndex: {1}", row, col);

                // The cell to merge sits in the row just below the selected cell's span, starting at
                // the same column. For example, a cell in row 1 with rowSpan 2 merges with row 3.
                if (found && row < selectedTable.rows.length - selectedCell.rowSpan) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row + selectedCell.rowSpan, Type.Missing) as IHTMLTableRow;
                    // The lower cell is found by grid column, not by index, since cells spanning
                    // down shift indexes; no cell starting there gives -1 and no merge.
                    int nextCol = Array.IndexOf(CellColumns(row + selectedCell.rowSpan), CellColumns(row)[col]);
                    IHTMLTableCell nextCell = nextCol < 0 ? null : tableRow.cells.item(nextCol, Type.Missing) as IHTMLTableCell;                    

                    if (nextCell != null && selectedCell.colSpan == nextCell.colSpan) 
					{
                        (selectedCell as IHTMLElement).innerHTML += (nextCell as IHTMLElement).innerHTML ;
                        // The merged cell takes in the lower cell's row span, so a rowSpan of 1
                        // plus 1 gives 2.
                        selectedCell.rowSpan += nextCell.rowSpan;

                        (tableRow as IHTMLDOMNode).removeChild(nextCell as IHTMLDOMNode);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the selected cell into single cells: first it peels off each row below its first,
        /// then splits the remaining cell across its columns.
        /// </summary>
        private void splitTableCell_Click(object sender, EventArgs e)
        {
            if (selectedCell != null) 
			{
                bool found = false;
                int row, col = -1;
                for (row = 0; row < selectedTable.rows.length; row++) 
				{
                    IHTMLTableRow tableRow = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    col = 0;
                    for (; col < tableRow.cells.length; col++) 
                        if ((tableRow.cells.item(col, Type.Missing) as IHTMLTableCell) == selectedCell) 
						{
                            found = true;
                            break;
                        }

                    if (found) break;
                }

                Trace(" --> rowIndex: {0}, colIndex: {1}", row, col);

                if (found) 
				{

                    // Grid column of the cell, used to place the new cells in the rows below.
                    int column = CellColumns(row)[col];
                    // Each pass handles the lowest row of the span: a cell with rowSpan 3 and
                    // colSpan 2 adds two cells to row+2, then two to row+1.
                    while (selectedCell.rowSpan > 1) 
					{
                        int nCols = selectedCell.colSpan;
                        IHTMLTableRow tableRow = selectedTable.rows.item(row + selectedCell.rowSpan-1, Type.Missing) as IHTMLTableRow;
                        // The new cells go before the first cell of that row to the right of the
                        // selected cell's column.
                        int[] columns = CellColumns(row + selectedCell.rowSpan-1);
                        int next = 0;
                        while (next < columns.Length && columns[next] < column) next++;

                        while ((--nCols)>=0) 
						{
                            // Shallow clones keep the cell's attributes but none of its content,
                            // which stays in the original cell.
                            IHTMLDOMNode node = (selectedCell as IHTMLDOMNode).cloneNode(false);
                            (node as IHTMLTableCell).colSpan = 1;
                            (node as IHTMLTableCell).rowSpan = 1;

                            // A new cell goes before that cell when there is one, and is appended
                            // otherwise.
                            if (next < tableRow.cells.length)
                                (tableRow as IHTMLDOMNode).insertBefore(node, tableRow.cells.item(next, Type.Missing) as IHTMLDOMNode);
                            else
                                (tableRow as IHTMLDOMNode).appendChild(node);
                        }

                        // The span shrinks after its row is filled, so the next pass moves one row
                        // up.
                        selectedCell.rowSpan -= 1;
                    }

                    

                    // colSpan - 1 new cells go right after the cell in its own row: colSpan 3 adds
                    // two and leaves the cell with colSpan 1.
                    int nCols2 = selectedCell.colSpan - 1;
                    IHTMLTableRow tableRow2 = selectedTable.rows.item(row, Type.Missing) as IHTMLTableRow;

                    while ((--nCols2)>=0) 
					{
                        IHTMLDOMNode node = (selectedCell as IHTMLDOMNode).cloneNode(false);
                        (node as IHTMLTableCell).colSpan = 1;
                        (node as IHTMLTableCell).rowSpan = 1;

                        // Each clone is inserted at col+1, right after the selected cell, or
                        // appended when it is the row's last cell.
                        if (col < tableRow2.cells.length - 1)
                            (tableRow2 as IHTMLDOMNode).insertBefore(node, tableRow2.cells.item(col+1, Type.Missing) as IHTMLDOMNode);
                        else
                            (tableRow2 as IHTMLDOMNode).appendChild(node);
                        
                        selectedCell.colSpan -= 1;
                    }
                 
                }
            }

        }

        /// <summary>
        /// The column each cell of the row starts at, past the columns of the cells to its left
        /// and of the cells in the rows above that span down into the row.
        /// </summary>
        private int[] CellColumns(int row)
        {
            // for each column, the rows from this one down that a cell still takes
            System.Collections.Generic.List<int> spans = new System.Collections.Generic.List<int>();
            // Only the last row's starts are kept; the earlier rows just build up the spans.
            int[] columns = new int[0];
            // Rows are walked from the top, because a row's layout depends on every span coming
            // down from above.
            for (int r = 0; r <= row; r++)
            {
                IHTMLTableRow tableRow = selectedTable.rows.item(r, Type.Missing) as IHTMLTableRow;
                columns = new int[tableRow.cells.length];
                for (int col = 0, column = 0; col < columns.Length; col++)
                {
                    IHTMLTableCell cell = tableRow.cells.item(col, Type.Missing) as IHTMLTableCell;
                    while (column < spans.Count && spans[column] > 0) column++;
                    columns[col] = column;
                    for (int end = column + cell.colSpan; column < end; column++)
                    {
                        while (spans.Count <= column) spans.Add(0);
                        // Each column the cell covers is marked with its row span, and lists grow
                        // as wider rows need.
                        spans[column] = cell.rowSpan;
                    }
                }
                // Moving to the next row uses up one row of each span, never below zero.
                for (int column = 0; column < spans.Count; column++)
                    spans[column] = Math.Max(spans[column] - 1, 0);
            }
            return columns;
        }

        /// <summary>
        /// Switches to small icons; the band height is recomputed only when the image list actually
        /// changes.
        /// </summary>
        private void smallIcons_Click(object sender, EventArgs e)
        {
            smallIcons.Checked = true;
            largeIcons.Checked = false;

            useSmallIcons = true;
            if (toolBar1.ImageList != smallImageList)
            {
                using (new EnableThemingInScope(true))
                {
                    toolBar1.ImageList = smallImageList;
                    UpdateBandInfo();
                }
            }
        }

        /// <summary>
        /// Switches to large icons, mirroring smallIcons_Click.
        /// </summary>
        private void largeIcons_Click(object sender, EventArgs e)
        {
            smallIcons.Checked = false;
            largeIcons.Checked = true;

            useSmallIcons = false;
            if (toolBar1.ImageList != largeImageList)
            {
                using (new EnableThemingInScope(true))
                {
                    toolBar1.ImageList = largeImageList;
                    UpdateBandInfo();
                }
            }

        }

        /// <summary>
        /// Toggles captions, then resizes the band and sets or clears each button's text.
        /// </summary>
        private void showButtonCaptions_Click(object sender, EventArgs e)
        {
            showButtonCaptions.Checked = !showButtonCaptions.Checked ;
            showButtonText = showButtonCaptions.Checked;

            UpdateBandInfo();
            UpdateButtonText();

        }

        /// <summary>
        /// Only the flag changes; the band's current visibility stays until edit mode is next
        /// entered or left.
        /// </summary>
        private void autohide_Click(object sender, EventArgs e)
        {
            autohide.Checked = !autohide.Checked;
            autoHide = autohide.Checked;            
        }

        /// <summary>
        /// Each caption is read back from the resources when shown and emptied when hidden, so the
        /// resource text is the single source.
        /// </summary>
        private void UpdateButtonText()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditToolbar));

            setBold.Text = (showButtonText)?resources.GetString("setBold.Text"):"";
            setItalic.Text = (showButtonText)?resources.GetString("setItalic.Text"):"";
            setUnderline.Text = (showButtonText)?resources.GetString("setUnderline.Text"):"";
            setJustifyLeft.Text = (showButtonText)?resources.GetString("setJustifyLeft.Text"):"";
            setJustifyCenter.Text = (showButtonText)?resources.GetString("setJustifyCenter.Text"):"";
            setJustifyRight.Text = (showButtonText)?resources.GetString("setJustifyRight.Text"):"";
            setOrderedList.Text = (showButtonText)?resources.GetString("setOrderedList.Text"):"";
            setUnorderedList.Text = (showButtonText)?resources.GetString("setUnorderedList.Text"):"";
            setInsertImage.Text = (showButtonText)?resources.GetString("setInsertImage.Text"):"";
            setColorButton.Text = (showButtonText)?resources.GetString("setColorButton.Text"):"";
            setBackgroundColorButton.Text = (showButtonText)?resources.GetString("setBackgroundColorButton.Text"):"";
            setGrowFont.Text = (showButtonText)?resources.GetString("setGrowFont.Text"):"";
            setShrinkFont.Text = (showButtonText)?resources.GetString("setShrinkFont.Text"):"";
            setSuperscript.Text = (showButtonText)?resources.GetString("setSuperscript.Text"):"";
            setSubscript.Text = (showButtonText)?resources.GetString("setSubscript.Text"):"";
            addTable.Text = (showButtonText)?resources.GetString("addTable.Text"):"";
            setHyperlink.Text = (showButtonText)?resources.GetString("setHyperlink.Text"):"";
            showPropertiesButton.Text = (showButtonText)?resources.GetString("showPropertiesButton.Text"):"";
            // Resetting ButtonSize makes the toolbar size its buttons anew for the new text.
            toolBar1.ButtonSize = new Size(0, 0);
        }

        /// <summary>
        /// Sets the band and control height from the icon size and captions, then hides and shows
        /// the band so its new size takes effect.
        /// </summary>
        private void UpdateBandInfo()
        {
            // With 16-pixel icons and no captions this gives 7 + 16 = 23 for the toolbar and 24
            // for the band and control.
            int heightToAdd = 7;
            heightToAdd += toolBar1.ImageSize.Height;
            // Captions add the font height plus 8, so a 13-pixel font adds 21.
            heightToAdd += ( showButtonText ) ? toolBar1.Font.Height + 8 : 0;

            // Only the height is constrained; a width of 0 leaves width free.
            explorerBandObject.MinimumSize = new Size(0, heightToAdd + 1);
            explorerBandObject.UpdateBandInfo( );
            explorerBandObject.Hide();
            explorerBandObject.Show();

            Height = heightToAdd + 1;
            toolBar1.Height = heightToAdd;
        }

		#endregion

		#region ISerializable Members

        /// <summary>
        /// The deserializing constructor runs the default constructor first, so the menu items and
        /// image lists exist before their state is set.
        /// </summary>
        protected EditToolbar(SerializationInfo serializationInfo, StreamingContext streamingContext): this ()
        {
            useSmallIcons = serializationInfo.GetBoolean("useSmallIcons");
            autoHide = serializationInfo.GetBoolean("autoHide");
            // State saved before captions were kept has no showButtonText, and keeps false.
            foreach (SerializationEntry entry in serializationInfo)
                if (entry.Name == "showButtonText") showButtonText = (bool)entry.Value;

            showButtonCaptions.Checked = showButtonText;
            autohide.Checked = autoHide;
            smallIcons.Checked = useSmallIcons;
            largeIcons.Checked = ! useSmallIcons;
            toolBar1.ImageList = useSmallIcons ? smallImageList : largeImageList;
        }

        /// <summary>
        /// Just the flags read by the deserializing constructor are written; the key names in
        /// both methods have to match.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            serializationInfo.AddValue("useSmallIcons", useSmallIcons);
            serializationInfo.AddValue("autoHide", autoHide);
            serializationInfo.AddValue("showButtonText", showButtonText);
        }

		#endregion


        protected override void OnHandleDestroyed(EventArgs e)
        {
            Trace(" handle destroyed");
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Window to attach to and to paint the background from; SetParentHandle must run before
        /// the handle is created for CreateParams to use it.
        /// </summary>
        private IntPtr parentHWND = IntPtr.Zero;

        public void SetParentHandle(IntPtr parentHandle) 
        {
            parentHWND = parentHandle;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Parent = parentHWND;
				// Clearing WS_CLIPCHILDREN removes that style from the created window.
				cp.Style &= ~Microsoft.WinAPI.WS_CLIPCHILDREN;
                return cp;
            }
        }

        /// <summary>
        /// Has the parent paint itself into a bitmap and copies the part under this control, so the
        /// toolbar shows the parent's background.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
          // The bitmap reaches from the parent's origin to the control's far corner; Location 10,0
          // and Size 200x30 make it 210x30.
          using (Bitmap bmp = new Bitmap(Location.X + Size.Width, Location.Y + Size.Height))
          {
            using (Graphics g = Graphics.FromImage(bmp))
            {
              IntPtr hdc = g.GetHdc();
              Microsoft.WinAPI.SendMessage(parentHWND, 0x0014, hdc, IntPtr.Zero ); // WM_ERASEBKGND

							Microsoft.WinAPI.SendMessage(parentHWND, 0x0318, hdc, (IntPtr)0x000F ); // WM_PRINTCLIENT: CHECKVISIBLE | NONCLIENT | CLIENT | ERASEBKGND
              g.ReleaseHdc(hdc);
            }

            // The source rectangle at the control's location in the parent is drawn at the
            // control's own origin.
            pevent.Graphics.DrawImage(bmp, new Rectangle(Point.Empty, Size), new Rectangle(Location, Size), GraphicsUnit.Pixel);
          }
        }

        /// <summary>
        /// Moves and resizes are only traced after the base handling.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove (e);
            Trace(" --> OnMove: {0}",ClientRectangle);
        }

        protected override void OnResize(EventArgs e)
        {

            base.OnResize (e);
            Trace(" --> OnResize: {0}",ClientRectangle);
        }
	}
}
