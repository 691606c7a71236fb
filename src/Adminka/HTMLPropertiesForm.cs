/*
 * A tool window that shows the properties of an element from an mshtml document in a PropertyGrid.
 * A drop-down above the grid lists the element's ancestors up to the document. SetActiveElement
 * rebuilds the drop-down and the grid for a new element. Picking another entry selects that
 * element in the page and makes it the active element in turn. Closing the window only hides it,
 * so it can be shown again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;


namespace Velvavan.Adminka
{
	public class HTMLPropertiesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox parents;
		private IHTMLElement activeElement;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		/// <summary>
		/// Set while SetActiveElement fills the list, so the selection handler ignores the changes
		/// that filling causes.
		/// </summary>
		private bool initing;
		private System.ComponentModel.Container components = null;

		public HTMLPropertiesForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.parents = new System.Windows.Forms.ComboBox();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// parents
			// 
			this.parents.Dock = System.Windows.Forms.DockStyle.Top;
			this.parents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.parents.Location = new System.Drawing.Point(0, 0);
			this.parents.Name = "parents";
			this.parents.Size = new System.Drawing.Size(280, 21);
			this.parents.TabIndex = 8;
			this.parents.SelectedIndexChanged += new System.EventHandler(this.parents_SelectedIndexChanged);
			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = new System.Drawing.Point(0, 21);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(280, 245);
			this.propertyGrid.TabIndex = 9;
			this.propertyGrid.Text = "propertyGrid1";
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// HTMLPropertiesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 266);
			this.ControlBox = false;
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.parents);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "HTMLPropertiesForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Tag properties";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.HTMLPropertiesForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Picks the wrapper by the tag name compared as uppercase text: TABLE first, then TD or
		/// TH, and a generic wrapper otherwise.
		/// </summary>
		public object CreateWrapperForElement(IHTMLElement element)
		{
			string tagName = element.tagName;
			
			if (tagName == "TABLE")
				return new HTMLElementWrappers.TableWrapper(element);
			else if (tagName == "TD" || tagName == "TH")
				return new HTMLElementWrappers.TDWrapper(element);
			else
				return new HTMLElementWrappers.GenericWrapper(element);
		}

		/// <summary>
		/// Builds the list outermost first, because each element up the parent chain is inserted at
		/// the top, and then puts the document above all of them. For a TD inside TR, TBODY, TABLE,
		/// BODY and HTML, the list reads Document, HTML, BODY, TABLE, TBODY, TR, TD, and index 6 is
		/// selected. A null element only clears the stored element.
		/// </summary>
		public void SetActiveElement(IHTMLElement element)
		{
			activeElement = element;
			if (activeElement == null)
				return;

			initing = true;
			parents.BeginUpdate();
			parents.Items.Clear();
			for (IHTMLElement currentElement = element; currentElement != null; currentElement = currentElement.parentElement)
				parents.Items.Insert(0, CreateWrapperForElement(currentElement));

			// Insert document wrapper
			if (element != null)
				parents.Items.Insert(0, new HTMLElementWrappers.DocumentWrapper(element.document as IHTMLDocument2));

			parents.SelectedIndex = parents.Items.Count - 1;
			parents.EndUpdate();

			propertyGrid.SelectedObject = parents.SelectedItem;
			initing = false;
		}

		private void parents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (!initing && parents.SelectedItem != null)
				{
					// Selecting the document only shows its properties.
					if (parents.SelectedItem is HTMLElementWrappers.DocumentWrapper)
					{
						propertyGrid.SelectedObject = parents.SelectedItem;
					}
					else
					if (parents.SelectedItem is HTMLElementWrappers.GenericWrapper)
					{
						IHTMLElement element = (parents.SelectedItem as HTMLElementWrappers.GenericWrapper).Element as IHTMLElement;
						// Check type
						if (element is IHTMLControlElement || element is IHTMLTable)
						{
							IHTMLControlRange range = ((activeElement.document as IHTMLDocument2).body as IHTMLElement2).createControlRange() as IHTMLControlRange;
							if (range != null)
							{
								(range as IHTMLControlRange2).addElement(element);
								range.select();
								
								if (parents.SelectedItem is HTMLElementWrappers.GenericWrapper)
									SetActiveElement((parents.SelectedItem as HTMLElementWrappers.GenericWrapper).Element as IHTMLElement);
							}
						}
						else
						{
							IHTMLTxtRange range = ((activeElement.document as IHTMLDocument2).body as IHTMLBodyElement).createTextRange();
							range.moveToElementText((parents.SelectedItem as HTMLElementWrappers.GenericWrapper).Element as IHTMLElement);
							if (range != null)
							{
								range.select();
								
								if (parents.SelectedItem is HTMLElementWrappers.GenericWrapper)
									SetActiveElement((parents.SelectedItem as HTMLElementWrappers.GenericWrapper).Element as IHTMLElement);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Cancelling the close keeps the form and its state for reuse.
		/// </summary>
		private void HTMLPropertiesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Hide();
			e.Cancel = true;
		}
	}
}
