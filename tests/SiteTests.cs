/*
 * Runs the Adminka Bar's site jobs against the local FTP and HTTP site that IE.Site sets up: save,
 * create, delete, edit on a folder, and a missing page. The site's files live in
 * IE.Folder/public_html. Each test drives the bar inside IE.Run, then reads the served files after
 * the browser closes to see what reached the site. Dialogs opened by a job are answered by
 * IE.Answer, which is set up before the button press.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velvavan.Adminka;
using Xunit;

/// <summary>The Adminka Bar's jobs against the local FTP and HTTP site (stubs/site.sh).</summary>
public class SiteTests
{
	/// <summary>
	/// Path of a page as the site serves it, used to read back what an upload wrote.
	/// </summary>
	static string Served(string name) => Path.Combine(IE.Folder, "public_html", name);

	[Fact]
	public void SaveUploadsThePageAndItsLocalImages()
	{
		IE.Site();
		string image = Path.Combine(IE.Folder, "photo.png");
		File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
		// One image is a local file and one a relative URL, and the comment before <html> must
		// survive saving.
		string page = IE.Page("saved.html", $"<!-- kept --><html><body><p>old</p><img src=\"file://{image}\"><img src=\"logo.png\"></body></html>");
		IE.Run(page, browser =>
		{
			browser.Adminka().Push("editButton");
			browser.Tag("p").innerHTML = "new";
			browser.Adminka().Push("saveButton");
			// Saving ends edit mode.
			Assert.Equal("Off", browser.Document.designMode);
		});
		// The local image is uploaded and its src rewritten to /images/photo.png, while the
		// relative logo.png is left as it was.
		Assert.Equal("<!-- kept --><html><body><p>new</p><img src=\"/images/photo.png\"><img src=\"logo.png\"></body></html>", File.ReadAllText(Served("saved.html")));
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Served("images/photo.png")));
	}

	[Fact]
	public void LeavingAChangedPageSavesItOnYes()
	{
		IE.Site();
		string other = IE.Page("left.html", "<html><body></body></html>");
		IE.Run(IE.Page("leaving.html", "<html><body><p>old</p></body></html>"), browser =>
		{
			browser.Adminka().Push("editButton");
			browser.Tag("p").innerHTML = "new";
			IE.Answer(dialog => dialog.Press("Yes"));
			browser.Go(other);
			Assert.Equal(other, browser.Document.href);
		});
		Assert.Equal("<html><body><p>new</p></body></html>", File.ReadAllText(Served("leaving.html")));
	}

	[Fact]
	public void WrongPasswordIsAskedAgain()
	{
		// The site keeps a wrong password, so the first login attempt fails.
		SiteConfiguration site = IE.Site("wrong");
		string page = IE.Page("asked.html", "<html><body><p>x</p></body></html>");
		IE.Run(page, browser =>
		{
			// Two answers are given in turn. The first, still wrong, password is refused and asked
			// for again. The second is accepted and ends up in the site configuration.
			IE.Answer(dialog => dialog is EnterCredentialsForm credentials && (credentials.Password = "also wrong") != null && dialog.Press("Ok"),
				dialog => dialog is EnterCredentialsForm credentials && (credentials.Password = "secret") != null && dialog.Press("Ok"));
			browser.Adminka().Push("saveButton");
		});
		Assert.Equal("secret", site.Password);
		Assert.Equal("<html><body><p>x</p></body></html>", File.ReadAllText(Served("asked.html")));
	}

	[Fact]
	public void UnreachableHostingIsShownInTheTransferDialog()
	{
		IE.Site().HostingServer = "nowhere.invalid";
		string message = null;
		IE.Run(IE.Page("unreached.html", "<html><body></body></html>"), browser =>
		{
			// Stores the transfer dialog's status text once it is non-empty, then closes the
			// dialog.
			IE.Answer(dialog => dialog is TransferForm && (message = IE.Field<Label>(dialog, "status").Text) != "" && dialog.Press("Close"));
			browser.Adminka().Push("saveButton");
		});
		// The expected message ends with CRLF.
		Assert.Equal("The server name or address could not be resolved\r\n", message);
	}

	[Fact]
	public void CreateUploadsABlankPageAndOpensIt()
	{
		IE.Site();
		string created = "http://localhost/created.html";
		File.Delete(Served("created.html"));
		IE.Run(IE.Page("start.html", "<html><body></body></html>"), browser =>
		{
			IE.Answer(dialog =>
			{
				// The dialog starts out filled with the site root's URL.
				Assert.Equal("http://localhost/", ((UrlQueryForm)dialog).pageUrl.Text);
				((UrlQueryForm)dialog).pageUrl.Text = created;
				return dialog.Press("Ok");
			});
			browser.Adminka().Push("createButton");
			browser.WaitForNavigation();
			Assert.Equal(created, browser.Document.href);
		});
		// The new page is a copy of blank.htm from the sources.
		Assert.Equal(File.ReadAllText(Path.Combine(IE.Root, "src/Adminka/blank.htm")), File.ReadAllText(Served("created.html")));
	}

	[Fact]
	public void DeleteRemovesThePageAndOpensTheSiteRoot()
	{
		IE.Site();
		IE.Page("index.html", "<html><head><title>Root</title></head><body></body></html>");
		IE.Run(IE.Page("deleted.html", "<html><body></body></html>"), browser =>
		{
			// Yes confirms the deletion, after which the browser goes to the site root and shows
			// its index.html.
			IE.Answer(dialog => dialog.Press("Yes"));
			browser.Adminka().Push("deleteButton");
			browser.WaitForNavigation();
			Assert.Equal("http://localhost/", browser.Document.href);
			Assert.Equal("Root", browser.Document.title);
		});
		Assert.False(File.Exists(Served("deleted.html")));
	}

	[Fact]
	public void EditOnAFolderFindsItsIndexPage()
	{
		IE.Site();
		Directory.CreateDirectory(Served("folder"));
		File.WriteAllText(Served("folder/index.htm"), "<html><body>index</body></html>");
		IE.Run("http://localhost/folder/", browser =>
		{
			browser.Adminka().Push("editButton");
			browser.WaitForNavigation();
			// The folder URL is replaced by its index.htm before design mode starts.
			Assert.Equal("http://localhost/folder/index.htm", browser.Document.href);
			Assert.Equal("On", browser.Document.designMode);
		});
	}

	[Fact]
	public void MissingPageOfTheSiteIsCreatedOnRequest()
	{
		IE.Site();
		File.Delete(Served("missing.html"));
		IE.Run(null, browser =>
		{
			IE.Answer(dialog => dialog.Press("Cancel"));
			browser.Go("http://localhost/missing.html");
			// Cancel leaves no page open and creates nothing.
			Assert.Null(browser.Document);
			Assert.False(File.Exists(Served("missing.html")));

			IE.Answer(dialog => dialog.Press("Yes"));
			browser.Go("http://localhost/missing.html");
			Assert.Equal("http://localhost/missing.html", browser.Document.href);
			// Yes creates the page and opens it, with an empty title.
			Assert.Equal("", browser.Document.title);
		});
		Assert.True(File.Exists(Served("missing.html")));
	}
}
