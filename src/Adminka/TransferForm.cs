/*
 * Add queues each upload twice: in the list that Transfer walks, and in the list box the user
 * sees. OnShown posts Transfer with BeginInvoke, so the transfer runs on the UI thread once
 * OnShown has returned. SiteConfiguration must be set before the form is shown, because Transfer
 * reads its hosting type and passes it to the uploader.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Velvavan.Adminka
{
	/// <summary>
	/// Uploads the added contents to the site once shown: it connects, creates the missing folders
	/// of each destination, uploads with a progress bar and closes itself when all went. An error
	/// is shown in the dialog, which the user then closes.
	/// </summary>
	public class TransferForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox contents;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Label status;
		private System.Windows.Forms.Button closeButton;
		private ArrayList uploads = new ArrayList();
		private SiteConfiguration siteConfiguration;

		public TransferForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.contents = new System.Windows.Forms.ListBox();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.status = new System.Windows.Forms.Label();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// contents
			// 
			this.contents.Location = new System.Drawing.Point(8, 8);
			this.contents.Name = "contents";
			this.contents.Size = new System.Drawing.Size(360, 108);
			this.contents.TabIndex = 0;
			// 
			// progress
			// 
			this.progress.Location = new System.Drawing.Point(8, 124);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(360, 16);
			// 
			// status
			// 
			this.status.Location = new System.Drawing.Point(8, 148);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(272, 40);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(292, 148);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "Close";
			// 
			// TransferForm
			// 
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(376, 196);
			this.Controls.Add(this.contents);
			this.Controls.Add(this.progress);
			this.Controls.Add(this.status);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TransferForm";
			this.Text = "Uploading";
			this.ResumeLayout(false);
		}
		#endregion

		public SiteConfiguration SiteConfiguration
		{
			get { return siteConfiguration; }
			set { siteConfiguration = value; }
		}

		internal void Add(ContentToUpload content)
		{
			uploads.Add(content);
			contents.Items.Add(content);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BeginInvoke(new MethodInvoker(Transfer));
		}

		private void Transfer()
		{
			try
			{
				// Only FTP hosting is handled. Any other type throws before a connection is tried,
				// and its message ends up in the status label through the catch below.
				using(IContentUploader uploader = siteConfiguration.HostingType == HostingType.Ftp ? new FtpUploader(siteConfiguration):throw new Exception("unsupported hosting type"))
				{
					if (uploader.Connect())
					{
						uploader.OnProgress += new ContentUploadedProgress(uploader_OnProgress);
						foreach(ContentToUpload content in uploads)
						{
							contents.SelectedItem = content;
							status.Text = content.destinationName;
							progress.Value = 0;
							// Maximum is set per file to that file's byte length, because the
							// progress events report bytes uploaded for the current file.
							progress.Maximum = content.content.Length;

							// Every folder on the way to the destination is made where it is missing.
							string[] names = content.destinationName.Replace('\\', '/').Split('/');
							string folder = null;
							// The last part is the file name, so the loop skips it. For
							// "site/img/a.png" it checks "site", then "site/img". For "/img/a.png"
							// the first part is empty and passes the Length check unmade, then
							// "/img" is checked.
							for (int i = 0; i < names.Length - 1; i++)
							{
								folder = folder == null ? names[i] : folder + "/" + names[i];
								if (folder.Length > 0 && !uploader.IsDirectoryExists(folder))
									uploader.CreateDirectory(folder);
							}
							uploader.Upload(content.destinationName, content.content);
						}
					}
				}
				Close();
			}
			catch(Exception ex)
			{
				status.Text = ex.Message;
			}
		}

		private void uploader_OnProgress(int bytesUploaded)
		{
			// The running byte count must stay within 0 to the Maximum set for the current file;
			// otherwise ProgressBar throws ArgumentOutOfRangeException.
			progress.Value = bytesUploaded;
		}
	}
}
