/*
 * Hosts a Windows Forms toolbar inside an Internet Explorer band so the user can edit the
 * displayed page in place and publish it to a configured site. When the band object attaches to a
 * site, the control gets the browser from it and listens for its navigation events. Each loaded
 * document becomes the current document, and the page buttons are enabled only when its URL
 * matches a site configuration. Edit mode switches the document's designMode, and saving turns the
 * DOM and any local images into upload items for a transfer dialog. Page creation and deletion go
 * through an FTP uploader, and a one-minute timer checks for updates.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SHDocVw;
using System.IO;
using mshtml;
using System.Text;
using System.Runtime.InteropServices;
using Velvavan.ComInterop;
using Velvavan.ExplorerExtensions;
using System.Reflection;
using Microsoft;

namespace Velvavan.Adminka
{
	public partial class AdminkaToolbar : System.Windows.Forms.UserControl, IIEToolbar
	{
		/// <summary>
		/// Window messages and print flags that OnPaintBackground uses to have the parent window
		/// paint itself into an off-screen bitmap, so the parent shows through behind the toolbar.
		/// </summary>
		private const int WM_ERASEBKGND = 0x0014;
		private const int WM_PRINTCLIENT = 0x0318;
		private const int PRF_CHECKVISIBLE = 0x0001;
		private const int PRF_NONCLIENT = 0x0002;
		private const int PRF_CLIENT = 0x0004;
		private const int PRF_ERASEBKGND = 0x0008;

		private System.Windows.Forms.ToolBar toolbar1;
		private System.Windows.Forms.ToolBarButton editButton;
		private System.Windows.Forms.ToolBarButton saveButton;
		private System.Windows.Forms.ToolBarButton settingsButton;
		/// <summary>
		/// Kept in step with the edit button's pushed state and the document's designMode;
		/// SetEditMode is the only place that writes it.
		/// </summary>
		private bool editMode;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton deleteButton;
		private System.Windows.Forms.ToolBarButton createButton;
		/// <summary>
		/// Set in Browser_DocumentComplete and null until the first document loads, which keeps
		/// SetEditMode from entering edit mode.
		/// </summary>
		private IHTMLDocument2 currentDocument;
		private ExplorerBandObject explorerBandObject;
		private System.Timers.Timer updateTimer;
		/// <summary>
		/// URL of an index page that SetEditMode navigated to; when UpdateUI sees that URL loaded,
		/// it clears this field and turns edit mode back on.
		/// </summary>
		private string delayedEdit = string.Empty;
		/// <summary>
		/// Window handle supplied through SetParentHandle; it is the native parent in CreateParams
		/// and the target of the background paint messages.
		/// </summary>
		private IntPtr parentHWND = IntPtr.Zero;
		private SHDocVw.WebBrowser browser;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public AdminkaToolbar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		public IHTMLDocument2 CurrentDocument
		{
			get { return currentDocument; }
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				// updateTimer is created without the components container, so it has to be
				// disposed here separately.
				updateTimer.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdminkaToolbar));
			this.editButton = new System.Windows.Forms.ToolBarButton();
			this.saveButton = new System.Windows.Forms.ToolBarButton();
			this.settingsButton = new System.Windows.Forms.ToolBarButton();
			this.createButton = new System.Windows.Forms.ToolBarButton();
			this.deleteButton = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.updateTimer = new System.Timers.Timer();
			this.toolbar1 = new System.Windows.Forms.ToolBar();
			((System.ComponentModel.ISupportInitialize)(this.updateTimer)).BeginInit();
			this.SuspendLayout();
			// 
			// editButton
			// 
			this.editButton.Enabled = false;
			this.editButton.ImageIndex = 0;
			this.editButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// saveButton
			// 
			this.saveButton.Enabled = false;
			this.saveButton.ImageIndex = 1;
			// 
			// settingsButton
			// 
			this.settingsButton.ImageIndex = 2;
			// 
			// createButton
			// 
			this.createButton.Enabled = false;
			this.createButton.Text = "Create";
			this.createButton.ToolTipText = "Create new page";
			// 
			// deleteButton
			// 
			this.deleteButton.Enabled = false;
			this.deleteButton.Text = "Delete";
			this.deleteButton.ToolTipText = "Delete current page";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// updateTimer
			// 
			this.updateTimer.Enabled = true;
			this.updateTimer.Interval = 60000;
			this.updateTimer.SynchronizingObject = this;
			this.updateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.updateTimer_Elapsed);
			// 
			// toolbar1
			// 
			this.toolbar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolbar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.editButton,
																						this.saveButton,
																						this.settingsButton,
																						this.createButton,
																						this.deleteButton});
			this.toolbar1.Divider = false;
			this.toolbar1.DropDownArrows = true;
			this.toolbar1.ImageList = this.imageList;
			this.toolbar1.Location = new System.Drawing.Point(0, 0);
			this.toolbar1.Name = "toolbar1";
			this.toolbar1.ShowToolTips = true;
			this.toolbar1.Size = new System.Drawing.Size(264, 40);
			this.toolbar1.TabIndex = 0;
			this.toolbar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnButtonClick);
			// 
			// AdminkaToolbar
			// 
			this.Controls.Add(this.toolbar1);
			this.Name = "AdminkaToolbar";
			this.Size = new System.Drawing.Size(264, 40);
			((System.ComponentModel.ISupportInitialize)(this.updateTimer)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Asks the band's site for the IWebBrowserApp service and subscribes to four browser
		/// events; SiteDetach removes exactly these subscriptions.
		/// </summary>
		private void explorerBandObject_SiteAttach(object sender, EventArgs e)
		{
			Guid service = ExplorerGUIDs.IID_IWebBrowserApp;
			(explorerBandObject.Site as Velvavan.ComInterop.IServiceProvider).QueryService(ref service, ref service, out object webBrowser);
			browser = (SHDocVw.WebBrowser)webBrowser;
			browser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(Browser_DocumentComplete);
			browser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(Browser_BeforeNavigate2);
			browser.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(Browser_NavigateComplete2);
			browser.NavigateError += new DWebBrowserEvents2_NavigateErrorEventHandler(Browser_NavigateError);
		}

		private void explorerBandObject_SiteDetach(object sender, EventArgs e)
		{
			// A detach can arrive without an earlier attach, and then there is nothing to
			// unsubscribe.
			if (browser == null)
				return;
			browser.DocumentComplete -= new DWebBrowserEvents2_DocumentCompleteEventHandler(Browser_DocumentComplete);
			browser.BeforeNavigate2 -= new DWebBrowserEvents2_BeforeNavigate2EventHandler(Browser_BeforeNavigate2);
			browser.NavigateComplete2 -= new DWebBrowserEvents2_NavigateComplete2EventHandler(Browser_NavigateComplete2);
			browser.NavigateError -= new DWebBrowserEvents2_NavigateErrorEventHandler(Browser_NavigateError);
			browser = null;
		}

		internal void Browser_DocumentComplete(object pDisp, ref object URL)
		{
			Trace("entering Browser_DocumentComplete");
			Trace(" --> url: {0}", URL);

			// The document reference is refreshed after every load, so later button actions work
			// on the page now displayed.
			currentDocument = browser.Document as IHTMLDocument2;

			UpdateUI();
			Trace("quiting Browser_DocumentComplete");
		} 

		internal void Browser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
		{
			Trace("entering Browser_BeforeNavigate2");
			Trace(" --> url: {0}", URL);

			// IPersistStreamInit.IsDirty returns S_OK (0) when the document has unsaved changes,
			// so the prompt appears only for a page that was edited in edit mode.
			if (editMode && (CurrentDocument as IPersistStreamInit).IsDirty() == 0)
			{
				DialogResult result = MessageBox.Show(this, "Document was changed, Save it ?", "Changed Document", MessageBoxButtons.YesNoCancel);
				if (result == DialogResult.Yes)
				{
					Save();
					SetEditMode(false);
				}
				else if (result == DialogResult.No)
				{
					SetEditMode(false);
				}
				else if (result == DialogResult.Cancel)
				{
					// Cancelling stops the navigation and returns early, leaving edit mode and the
					// edited document as they are.
					Cancel = true;
					return;
				}
			}

			// Any navigation that goes ahead leaves edit mode, because designMode belongs to the
			// document being replaced.
			SetEditMode(false);
			UpdateUI();
			Trace("quiting Browser_BeforeNavigate2");
		}

		internal void Browser_NavigateComplete2(object pDisp, ref object URL)
		{
			Trace("entering Browser_NavigateComplete2");
			Trace(" --> Url {0}", URL as string);
			Trace("quiting Browser_NavigateComplete2");
		} 

		private void Browser_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
		{
			Trace("entering Browser_NavigateError");
			Trace(" --> pDisp: {0}, is IHTMLDocument2 {1}", pDisp, pDisp is IHTMLDocument2);
			Trace(" --> url: {0}", URL);
			Trace(" --> StatusCode: {0}", StatusCode);

			// Only a 404 on a URL that belongs to a configured site offers to create the missing
			// page; other errors are only traced.
			if ((int)StatusCode == 404)
			{
				SiteConfiguration siteConfiguration = Configuration.GetSiteConfigurationForUri(URL as string);
				if (siteConfiguration != null)
				{
					DialogResult res = MessageBox.Show(this, "Do You wnat to create new page here?", "Navigate Error", MessageBoxButtons.YesNoCancel);
					if (res == DialogResult.Cancel)
						Cancel = true;
					else if (res == DialogResult.Yes)
					{
						string url = URL as string;
						// After the blank template is uploaded, the same URL is navigated to again
						// with the failing frame as the target, so the new page loads there.
						CreatePage(siteConfiguration, url);
						object flags = 0;
						object postData = null;
						object headers = null;
						browser.Navigate(url, ref flags, ref Frame, ref postData, ref headers);
					}
				}
			}
			Trace("quiting Browser_NavigateError");
		}

		protected void OnButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			Trace("entering OnButtonClick");
			// The edit button is a toggle, so its Pushed value after the click is the mode the
			// user asked for.
			if (e.Button == editButton)
				SetEditMode(e.Button.Pushed);
			else if (e.Button == saveButton)
			{
				Save();
				SetEditMode(false);
			}
			else if (e.Button == settingsButton)
				ShowSettings();
			else if (e.Button == createButton)
				CreatePage();
			else if (e.Button == deleteButton)
				DeletePage();
			Trace("quiting OnButtonClick");
		}

		private void UpdateUI()
		{
			// The four page buttons share one state: enabled only when a document is loaded and
			// its URL matches a site configuration. The settings button stays enabled.
			bool enabled = false;
			if (currentDocument != null)
				enabled = Configuration.GetSiteConfigurationForUri(currentDocument.location.href) != null;

			editButton.Enabled = enabled;
			saveButton.Enabled = enabled;
			deleteButton.Enabled = enabled;
			createButton.Enabled = enabled;

			// Completes the redirect started in SetEditMode: when a directory URL ending in
			// "/dir/" was redirected to its "index.html", edit mode is switched on once
			// ".../dir/index.html" has finished loading.
			if (enabled && delayedEdit == currentDocument.location.href)
			{
				delayedEdit = string.Empty;
				SetEditMode(true);				
			}
		}

		public void SetEditMode(bool newState)
		{
			// Without a loaded document, edit mode is forced off whatever was requested.
			if (CurrentDocument == null)
				editMode = false;
			else
				editMode = newState;

			if (editMode)
			{
				// A URL ending in "/" does not name a file, so the server is searched for the
				// first existing index file in the list below and the browser is sent there;
				// UpdateUI turns edit mode on again once that page loads.
				if (CurrentDocument.location.href.EndsWith("/"))
				{
					System.Uri documentUri = new System.Uri(CurrentDocument.location.href);

					SiteConfiguration siteConfiguration = Configuration.GetSiteConfigurationForUri(documentUri.AbsoluteUri);

					string[] indexes = new string[] {"index.php", "index.html", "index.htm", "index.asp", "index.phtml", "index.php4", "index.php3", "default.php", "default.html", "default.htm", "default.asp", "default.phtml", "default.php4", "default.php3"};
					bool found = false;
					using(IContentUploader uploader = siteConfiguration.HostingType == HostingType.Ftp ? new FtpUploader(siteConfiguration):throw new Exception("unsupported hosting type"))
					{
						if (uploader.Connect())
						{
							foreach(string indexName in indexes)
							{
								// LocalPath starts with "/", which is removed so Path.Combine
								// treats the rest as relative: LocalPath "/dir/" plus "index.php"
								// gives "dir/index.php" under HtmlDirectory.
								string path = Path.Combine(siteConfiguration.HtmlDirectory, (documentUri.LocalPath + indexName).Substring(1));
								Trace(" --> checking IsFileExists {0}", path);
								if (uploader.IsFileExists(path))
								{
									path = Path.Combine(documentUri.AbsoluteUri, indexName);
									Trace(" --> redirecting to {0}", path);
									delayedEdit = path;
									object flags = 0;
									object targetFrameName = null;
									object postData = null;
									object headers = null;
									browser.Navigate(path, ref flags, ref targetFrameName, ref postData, ref headers);
									found = true;
									break;
								}
							}
						}
					}

					// If no index file exists or the connection fails, edit mode is switched off
					// by calling this method again; that call skips the edit branch, so the
					// recursion goes only one level deep.
					if (!found)
						SetEditMode(false);
				}
			}

			// Pushed is set only when it differs, which keeps the button in step when the mode
			// changes from code rather than from a click.
			if (editButton.Pushed != editMode)
				editButton.Pushed = editMode;

			// designMode "On" makes the MSHTML document editable in place, and "Off" returns it to
			// normal browsing.
			if (CurrentDocument != null)
				CurrentDocument.designMode = editMode?"On":"Off";
		}

		public void ShowSettings()
		{
			using (SettingsForm form = new SettingsForm())
			{
				// OK saves the configuration, and a failed save is only traced. Any other result
				// reloads the configuration instead.
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						Configuration.Save();
					}
					catch(Exception ex)
					{
						Trace("Configuration save exception: {0}, {1}", ex.Message, ex.StackTrace);
					}
				}
				else
					Configuration.Load();
			}
		}

		/// <summary>
		/// Save current page.
		/// </summary>
		private void Save()
		{
			if (CurrentDocument == null)
				return;

			System.Uri documentUri = new System.Uri(CurrentDocument.location.href);

			SiteConfiguration siteConfiguration = Configuration.GetSiteConfigurationForUri(documentUri.AbsoluteUri);
			if (siteConfiguration == null)
				return;
			
			// PreparePageContent also rewrites the src of local images to the site's image
			// location, so the live document changes before anything is uploaded.
			ArrayList contents = PreparePageContent(documentUri, siteConfiguration);

			// Every prepared item is added to the transfer dialog, which is shown modally with
			// theming enabled for its scope.
			using(new EnableThemingInScope(true))
				using(TransferForm transfer = new TransferForm())
			{
				transfer.SiteConfiguration = siteConfiguration;
				foreach(ContentToUpload content in contents)
					transfer.Add(content);
				transfer.ShowDialog();
			}
		}

		private void CreatePage(SiteConfiguration siteConfiguration, string pageUrl)
		{
			Trace(" --> loading blank.htm");
			try
			{
				Assembly assembly = Assembly.GetAssembly(GetType());
				// The blank template is an embedded resource, and its bytes are uploaded unchanged
				// as the new page.
				Stream blankHtmlStream = assembly.GetManifestResourceStream("Velvavan.Adminka.blank.htm");
				byte[] newPageContent;
				using(BinaryReader streamReader = new BinaryReader(blankHtmlStream))
				{
					newPageContent = streamReader.ReadBytes((int)streamReader.BaseStream.Length);
				}

				using(IContentUploader uploader = siteConfiguration.HostingType == HostingType.Ftp ? new FtpUploader(siteConfiguration):throw new Exception("unsupported hosting type"))
				{
					if (uploader.Connect())
					{
						Uri uri = new Uri(pageUrl);
						// Maps the URL path onto the site's HTML directory: a path "/a/b.htm"
						// becomes "a/b.htm" under HtmlDirectory.
						string location = Path.Combine(siteConfiguration.HtmlDirectory, uri.LocalPath.Substring(1));
				
						uploader.Upload(location, newPageContent);
					}
				}
			}
			catch(Exception ex)
			{
				Trace(" --> exception: {0}", ex.Message);
				// Any failure here, such as an unsupported hosting type or a missing resource
				// stream, is shown to the user and does not propagate.
				MessageBox.Show(this, "Failed to create the page, Reason: " + ex.Message, "Create page");
			}
		}

		private void CreatePage()
		{
			// Reached only from the Create button, which UpdateUI enables only when this same
			// lookup succeeded.
			SiteConfiguration siteConfiguration = Configuration.GetSiteConfigurationForUri(currentDocument.location.href);

			using(UrlQueryForm urlQueryForm = new UrlQueryForm())
			{
				// The dialog is pre-filled with the site's root URL; the page is created at
				// whatever URL the user enters and is then opened.
				urlQueryForm.pageUrl.Text = "http://" + siteConfiguration.Domain + "/";
				if (urlQueryForm.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				string url = urlQueryForm.pageUrl.Text;
				CreatePage(siteConfiguration, url);
				currentDocument.parentWindow.navigate(url);
			}
		}

		private void DeletePage()
		{
			// No is the default button, so pressing Enter does not delete the page.
			DialogResult res = MessageBox.Show(this, "Do You want to delete current page ?", "Delete page", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (res == DialogResult.Yes)
			{
				SiteConfiguration siteConfiguration = Configuration.GetSiteConfigurationForUri(currentDocument.location.href);

				using(IContentUploader uploader = siteConfiguration.HostingType == HostingType.Ftp ? new FtpUploader(siteConfiguration):throw new Exception("unsupported hosting type"))
				{
					if (uploader.Connect())
					{
						Uri uri = new Uri(currentDocument.location.href);
						string location = Path.Combine(siteConfiguration.HtmlDirectory, uri.LocalPath.Substring(1));
				
						uploader.DeleteFile(location);
					}
				}
				// The browser goes to the site's root afterwards, whether or not the uploader
				// managed to connect.
				currentDocument.parentWindow.navigate("http://" + siteConfiguration.Domain + "/");
			}
		}

		private ArrayList PreparePageContent(Uri documentUri, SiteConfiguration siteConfiguration)
		{
			ArrayList allUploadings = new ArrayList();

			// Only images whose src is a file URI are uploaded. For a src ending in "/pics/a.png",
			// "a.png" is read from disk and queued for ImagesDirectory, and src becomes
			// ImagesLocation combined with "a.png".
			foreach(IHTMLImgElement image in CurrentDocument.images)
			{
				string imagePath = new Uri(image.src).LocalPath;

				if (!new Uri(image.src).IsFile)
					continue;

				ContentToUpload uploadingsItem = new ContentToUpload();
				uploadingsItem.destinationName = Path.Combine(siteConfiguration.ImagesDirectory, Path.GetFileName(imagePath));
				Trace("trying to read image from location {0}", imagePath);
				using(BinaryReader reader = new BinaryReader(new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					uploadingsItem.content = new byte[reader.BaseStream.Length];
					reader.Read(uploadingsItem.content, 0, uploadingsItem.content.Length);
				}

				image.src = Path.Combine(siteConfiguration.ImagesLocation, Path.GetFileName(imagePath));

				allUploadings.Add(uploadingsItem);
			}

			ContentToUpload uploadingItem = new ContentToUpload();
			uploadingItem.destinationName = Path.Combine(siteConfiguration.HtmlDirectory, documentUri.LocalPath.Substring(1));

			// The page is encoded with the document's own charset, and an unknown charset name
			// falls back to UTF-8.
			Encoding encoding;
			try { encoding = Encoding.GetEncoding(currentDocument.charset); }
			catch { encoding = Encoding.UTF8; }

			using(MemoryStream stream = new MemoryStream())
			{
				using(TextWriter res = new StreamWriter(stream, encoding))
				{
					// Only nodes without a parent element are written, because their outerHTML
					// already holds all their descendants; top-level comments are written through
					// their text.
					foreach(IHTMLElement element in CurrentDocument.all)
					{
						if (element.parentElement == null)
							if (element is IHTMLCommentElement)
								res.Write((element as IHTMLCommentElement).text);
							else
								res.Write(element.outerHTML);
					}
				}
				// ToArray is called after the writer is disposed, so all its buffered bytes have
				// been flushed into the stream.
				uploadingItem.content = stream.ToArray();
			}
			
			allUploadings.Add(uploadingItem);

			return allUploadings;
		}

		// we'll send this to the explorer window, indicating we can provide a toolbar
		void IIEToolbar.SetBandObject(ExplorerBandObject explorerBandObject)
		{
			// Handlers are removed from the previous band object before switching, so its events
			// no longer reach this control; passing null only detaches.
			if (null != this.explorerBandObject)
			{
				this.explorerBandObject.SiteAttach -= new EventHandler(explorerBandObject_SiteAttach);
				this.explorerBandObject.SiteDetach -= new EventHandler(explorerBandObject_SiteDetach);
			}

			this.explorerBandObject = explorerBandObject;

			if (null != this.explorerBandObject)
			{
				this.explorerBandObject.SiteAttach += new EventHandler(explorerBandObject_SiteAttach);
				this.explorerBandObject.SiteDetach += new EventHandler(explorerBandObject_SiteDetach);
			}
		}

		// indicates we'd prefer to be approximately our toolbarbutton size high
		int IIEToolbar.GetMinimumHeight()
		{
			Trace(" --> requesting height: {0}", Height);
			// The minimum band height reported is the height of a toolbar button.
			return this.toolbar1.ButtonSize.Height;
		}

		public void Trace(string format, params object[] args)
		{
			// A log that can't be written is skipped, so tracing never breaks the handler that traces.
			try
			{
				// The log is reopened in append mode on every call, so each trace adds one
				// timestamped line prefixed with the type name.
				using(TextWriter writer = new StreamWriter(@"c:\adminka.log", true))
					writer.WriteLine(DateTime.Now.ToLongTimeString() + " " + GetType().Name + ": " + format, args);
			}
			catch(IOException) {}
			catch(UnauthorizedAccessException) {}
		}

		protected override void OnMove(EventArgs e)
		{
			Trace("  --> move to: {0}", Location);
			base.OnMove (e);
		}

		protected override void OnResize(EventArgs e)
		{
			Trace("  --> resize: {0}", Size);
			base.OnResize (e);		
		}

		private void updateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// SynchronizingObject is this control, so the check runs on the UI thread each time
			// the 60-second interval elapses.
			Updater.CheckForUpdates();
		}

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
				// The handle from SetParentHandle becomes the native parent, and WS_CLIPCHILDREN
				// is cleared from the style.
				cp.Style &= ~WinAPI.WS_CLIPCHILDREN;

				return cp;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// The bitmap reaches from the parent's origin to this control's far corner, so the
			// parent paints at its own coordinates. For a control at (100,0) sized 264x40, the
			// bitmap is 364x40 and the region from x 100 to 364 is copied to the control's origin.
			using(Bitmap memImage = new Bitmap(Location.X + Size.Width, Location.Y + Size.Height))
			{
				using(Graphics gr = Graphics.FromImage(memImage))
				{
					IntPtr hdc = gr.GetHdc();
					// The parent first erases its background into the bitmap's device context and
					// then prints its client and non-client areas over it.
					WinAPI.SendMessage(parentHWND, WM_ERASEBKGND, hdc, IntPtr.Zero);
					WinAPI.SendMessage(parentHWND, WM_PRINTCLIENT, hdc, new IntPtr(PRF_CHECKVISIBLE | PRF_NONCLIENT | PRF_CLIENT | PRF_ERASEBKGND));
					gr.ReleaseHdc(hdc);
				}

				pevent.Graphics.DrawImage(memImage, new Rectangle(Point.Empty, Size), new Rectangle(Location, Size), GraphicsUnit.Pixel);
			}
		}

		#region COM Registration
		//
		// Don't use the registration functions generated from the Class View, as
		// in this case these don't quite do the right thing for a Windows Forms
		// user control
		//
		[ComRegisterFunction]
		public static void Register2(Type t)
		{
		}

		/// <summary>
		/// Both registration hooks have empty bodies, so registering or unregistering the type runs
		/// no custom steps.
		/// </summary>
		[ComUnregisterFunction]
		public static void Unregister2(Type t)
		{
		}
		#endregion
	}
}
