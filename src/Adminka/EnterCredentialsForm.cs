/*
 * A modal dialog that asks for a user name and password for one hosting server. The caller sets
 * HostingServer, pre-fills UserName and Password, shows the dialog, and reads both values back if
 * it returns OK. Enter triggers the Ok button and Escape triggers Cancel, because each button
 * carries a DialogResult and is set as the form's accept or cancel button. The password box shows
 * asterisks instead of the typed text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Velvavan.Adminka
{
	public class EnterCredentialsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox userName;
		private System.Windows.Forms.Label hostingServer;
		private System.Windows.Forms.TextBox password;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.ComponentModel.Container components = null;

		public EnterCredentialsForm()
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
			this.label1 = new System.Windows.Forms.Label();
			this.userName = new System.Windows.Forms.TextBox();
			this.hostingServer = new System.Windows.Forms.Label();
			this.password = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "User name";
			// 
			// userName
			// 
			this.userName.Location = new System.Drawing.Point(8, 48);
			this.userName.Name = "userName";
			this.userName.Size = new System.Drawing.Size(160, 20);
			this.userName.TabIndex = 1;
			this.userName.Text = "textBox1";
			// 
			// hostingServer
			// 
			this.hostingServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.hostingServer.Location = new System.Drawing.Point(8, 8);
			this.hostingServer.Name = "hostingServer";
			this.hostingServer.TabIndex = 2;
			this.hostingServer.Text = "<Hosting server>";
			// 
			// password
			// 
			this.password.Location = new System.Drawing.Point(8, 96);
			this.password.Name = "password";
			this.password.PasswordChar = '*';
			this.password.Size = new System.Drawing.Size(160, 20);
			this.password.TabIndex = 4;
			this.password.Text = "textBox2";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "password";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancelButton.Location = new System.Drawing.Point(192, 40);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.okButton.Location = new System.Drawing.Point(192, 16);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 7;
			this.okButton.Text = "Ok";
			// 
			// EnterCredentialsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(280, 134);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.password);
			this.Controls.Add(this.userName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.hostingServer);
			this.Controls.Add(this.label1);
			this.Name = "EnterCredentialsForm";
			this.Text = "Enter user name and password for hosting server";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// This is write-only. It sets the bold caption above the fields, and the form never reads
		/// it back.
		/// </summary>
		public string HostingServer
		{
			set
			{
				this.hostingServer.Text = value;
			}
		}

		public string UserName
		{
			get
			{
				return this.userName.Text;
			}
			set
			{
				this.userName.Text = value;
			}
		}

		/// <summary>
		/// Reads and writes the masked box directly, so a preset value appears as asterisks and
		/// edited text is returned as typed.
		/// </summary>
		public string Password
		{
			get
			{
				return this.password.Text;
			}
			set
			{
				this.password.Text = value;
			}
		}
	}
}
