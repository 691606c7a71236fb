/*
 * Only the layout is built here. Nothing checks the address, so an empty or malformed text reaches
 * the caller exactly as typed when the dialog ends with OK, by the button or by Enter.
 */
using System;
using System.Windows.Forms;

namespace Velvavan.Adminka
{
	/// <summary>
	/// Modal prompt for the address of a new page. The caller fills and reads pageUrl; OK and
	/// Cancel carry their DialogResult and are the Accept and Cancel buttons.
	/// </summary>
	public class UrlQueryForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox pageUrl;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public UrlQueryForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.pageUrl = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.Text = "Address of the new page";
			// 
			// pageUrl
			// 
			this.pageUrl.Location = new System.Drawing.Point(8, 28);
			this.pageUrl.Name = "pageUrl";
			this.pageUrl.Size = new System.Drawing.Size(360, 20);
			this.pageUrl.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(212, 60);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "Ok";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(292, 60);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// UrlQueryForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(376, 92);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pageUrl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "UrlQueryForm";
			this.Text = "Create page";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
