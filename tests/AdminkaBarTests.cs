/*
 * Drives the Adminka Bar through IE.Run, which runs each test on its own UI thread, and checks
 * four things. It checks which buttons are enabled on pages of the configured site, and whether
 * the settings dialog commits or discards its changes to Configuration. It also checks that Edit
 * switches the page's designMode, and what happens when a page changed in edit mode is left.
 * IE.Site sets up the local site and its single configuration. IE.Answer must be queued before the
 * action that opens a dialog, because it answers the modal dialogs that show next.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velvavan.Adminka;
using Xunit;

public class AdminkaBarTests
{
	/// <summary>
	/// Private fields of the Adminka Bar, read by name through IE.Field, so each name must match a
	/// field of that toolbar.
	/// </summary>
	static readonly string[] Buttons = { "editButton", "saveButton", "createButton", "deleteButton" };

	[Fact]
	public void ButtonsAreEnabledOnlyOnPagesOfAConfiguredSite()
	{
		IE.Site();
		string page = IE.Page("plain.html", "<html><body><p>plain</p></body></html>");
		IE.Run(page, browser =>
		{
			Assert.All(Buttons, b => Assert.True(IE.Field<ToolBarButton>(browser.Adminka(), b).Enabled));
			browser.Go(page.Replace("localhost", "127.0.0.1"));
			Assert.All(Buttons, b => Assert.False(IE.Field<ToolBarButton>(browser.Adminka(), b).Enabled));
		});
	}

	[Fact]
	public void SettingsSaveOnOkAndRevertOnCancel()
	{
		// Starts from an empty, saved site list, so after Add there is exactly one site and
		// Single() further down can hold.
		Configuration.SetSites(new SiteConfiguration[0]);
		Configuration.Save();
		IE.Run(null, browser =>
		{
			IE.Answer(dialog =>
			{
				dialog.Press("Add");
				SiteConfiguration site = (SiteConfiguration)IE.Field<PropertyGrid>(dialog, "siteProperties").SelectedObject;
				site.Domain = "added.example";
				site.SavePassword = true;
				site.Password = "kept";
				return dialog.Press("Ok");
			});
			browser.Adminka().Push("settingsButton");
			Configuration.Load();
			Assert.Equal("kept", Configuration.GetSiteConfigurationForUri("http://www.added.example/").Password);

			// Remove, then Cancel: the removal must not reach Configuration, so the one site added
			// above is still there.
			IE.Answer(dialog => dialog.Press("Remove") && dialog.Press("Cancel"));
			browser.Adminka().Push("settingsButton");
			Assert.Equal("added.example", Configuration.GetSites().Single().Domain);
		});
	}

	[Fact]
	public void EditTogglesTheDesignModeOfThePage()
	{
		IE.Site();
		IE.Run(IE.Page("edit.html", "<html><body><p>text</p></body></html>"), browser =>
		{
			browser.Adminka().Push("editButton");
			Assert.Equal("On", browser.Document.designMode);
			Assert.True(IE.Field<ToolBarButton>(browser.Adminka(), "editButton").Pushed);
			browser.Adminka().Push("editButton");
			Assert.Equal("Off", browser.Document.designMode);
		});
	}

	[Fact]
	public void LeavingAChangedPageAsksToSave()
	{
		IE.Site();
		string page = IE.Page("changed.html", "<html><body><p>text</p></body></html>");
		string other = IE.Page("other.html", "<html><body></body></html>");
		IE.Run(page, browser =>
		{
			browser.Adminka().Push("editButton");
			browser.Go(other);
			Assert.Equal(other, browser.Document.href);   // nothing changed: no question

			browser.Go(page);
			browser.Adminka().Push("editButton");
			// A bold command marks the document as changed, which is what makes leaving the page
			// ask.
			browser.Edit().Push("setBold");
			IE.Answer(dialog => dialog.Press("Cancel"));
			browser.Go(other);
			Assert.Equal(page, browser.Document.href);
			Assert.Equal("On", browser.Document.designMode);

			IE.Answer(dialog => dialog.Press("No"));
			browser.Go(other);
			Assert.Equal(other, browser.Document.href);
			Assert.False(IE.Field<bool>(browser.Adminka(), "editMode"));
		});
		// The served file is unchanged, because answering No discarded the edit instead of
		// uploading it.
		Assert.Equal("<html><body><p>text</p></body></html>", File.ReadAllText(Path.Combine(IE.Folder, "public_html/changed.html")));
	}
}
