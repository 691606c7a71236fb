/*
 * Checks how Configuration stores sites under the current user's registry key, and how it looks up
 * a site by URL. The round-trip test writes three sites, removes one and saves again, then damages
 * another key by hand. It then loads the sites and compares what comes back, including how
 * passwords are kept. Tests share static Configuration state and the registry, so the
 * assembly-wide attribute below runs all tests one at a time.
 */
using Microsoft.Win32;
using Velvavan.Adminka;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigurationTests
{
	[Fact]
	public void SitesRoundTripThroughTheRegistry()
	{
		var saved = new SiteConfiguration { Domain = "saved.example", HostingType = HostingType.WebDAV, HostingServer = "ftp.saved.example",
			UserName = "owner", SavePassword = true, Password = "secret pass", HtmlLocation = "/h", HtmlDirectory = "/www",
			ImagesLocation = "/pics", ImagesDirectory = "/www/pics", UsePassiveMode = true };
		// A password is typed but SavePassword is left unset. The test expects no Password value
		// in the registry, and an empty password after Load.
		var unsaved = new SiteConfiguration { Domain = "unsaved.example", Password = "typed" };
		var removed = new SiteConfiguration { Domain = "removed.example" };
		Configuration.SetSites(new[] { saved, unsaved, removed });
		Configuration.Save();
		Configuration.RemoveSite(removed);
		Configuration.Save();
		// Deleting SavePassword by hand leaves a key that lacks a value. Load must still read this
		// site rather than skip it or fail.
		using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Velvavan\Adminka\Sites\unsaved.example", true))
			key.DeleteValue("SavePassword");   // a site key written only in part

		Configuration.Load();

		var sites = Configuration.GetSites();
		// The order of GetSites is not relied on, so sorting by ordinal Domain fixes it:
		// saved.example first, then unsaved.example.
		System.Array.Sort(sites, (a, b) => string.CompareOrdinal(a.Domain, b.Domain));
		Assert.Equal(new[] { "saved.example", "unsaved.example" }, System.Array.ConvertAll(sites, s => s.Domain));
		var back = sites[0];
		Assert.Equal(HostingType.WebDAV, back.HostingType);
		Assert.Equal("ftp.saved.example", back.HostingServer);
		Assert.Equal("owner", back.UserName);
		Assert.True(back.SavePassword);
		Assert.Equal("secret pass", back.Password);
		Assert.Equal("/h", back.HtmlLocation);
		Assert.Equal("/www", back.HtmlDirectory);
		Assert.Equal("/pics", back.ImagesLocation);
		Assert.Equal("/www/pics", back.ImagesDirectory);
		Assert.True(back.UsePassiveMode);
		Assert.Equal("", sites[1].Password);
		using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Velvavan\Adminka\Sites"))
		{
			Assert.Null(key.OpenSubKey("removed.example"));
			Assert.Null(key.OpenSubKey("unsaved.example").GetValue("Password"));
			// The saved password is stored as bytes, and their UTF-8 text is not the plain
			// password.
			Assert.NotEqual("secret pass", System.Text.Encoding.UTF8.GetString((byte[])key.OpenSubKey("saved.example").GetValue("Password")));
		}
	}

	[Fact]
	public void SiteIsFoundByHostOrWwwHost()
	{
		var site = new SiteConfiguration { Domain = "mysite.example" };
		Configuration.SetSites(new[] { site });

		Assert.Same(site, Configuration.GetSiteConfigurationForUri("http://mysite.example/a/page.html"));
		Assert.Same(site, Configuration.GetSiteConfigurationForUri("http://www.mysite.example:8080/"));
		Assert.Null(Configuration.GetSiteConfigurationForUri("http://other.example/"));
		// A string that is not a URI gives null, not an exception.
		Assert.Null(Configuration.GetSiteConfigurationForUri("not a url"));
	}
}
