using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using Velvavan.Adminka;
using Xunit;

public class UpdaterTests
{
	/// <summary>The manifest and files at http://updates.example/download/, served by a local HTTP
	/// server that stands as the proxy (as http_proxy points there).</summary>
	static void Publish(string server, string version) =>
		File.WriteAllText(Path.Combine(server, "http:/updates.example/download/manifest.xml"),
			$"<manifest><version>{version}</version><files><file name=\"readme.txt\">http://updates.example/download/readme.txt</file></files>" +
			"<action>cp readme.txt</action></manifest>");

	[Fact]
	public void NewerVersionIsInstalledAndExplorerClosed_TheSameVersionLeftAlone()
	{
		string server = Path.Combine(Path.GetTempPath(), "adminka-updates"), install = Path.Combine(Path.GetTempPath(), "adminka-install");
		foreach (string folder in new[] { server, install })
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		Directory.CreateDirectory(Path.Combine(server, "http:/updates.example/download"));
		Directory.CreateDirectory(install);
		File.WriteAllText(Path.Combine(server, "http:/updates.example/download/readme.txt"), "new");
		// Sets the install folder and reloads Configuration before any check runs.
		using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(@"Software\Velvavan\Adminka"))
			settings.SetValue("InstallDirectory", install);
		Configuration.Load();
		IWebProxy direct = WebRequest.DefaultWebProxy;
		// The true flag sends even local requests through the server on 8081.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8081", true);
		Process proxy = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m http.server 8081 -d \"{server}\"") { UseShellExecute = false });
		try
		{
			IE.Listening(8081);
			Publish(server, typeof(Updater).Assembly.GetName().Version.ToString());
			IE.Run(null, browser => Updater.CheckForUpdates());
			Assert.False(Directory.Exists(Path.Combine(install, "updates")));

			Publish(server, "99.0.0.0");
			string standIn = Path.Combine(IE.Root, "stubs/iexplore/bin/Debug/net48");
			Process explorer = Process.Start(new ProcessStartInfo(Path.Combine(standIn, "iexplore"), "iexplore.exe") { WorkingDirectory = standIn, UseShellExecute = false });
			// Gives the started process time to come up before the update has to close it.
			Thread.Sleep(3000);
			IE.Run(null, browser =>
			{
				IE.Answer(dialog => dialog.Press("Yes"));
				Updater.CheckForUpdates();
			});
			Assert.Equal("new", File.ReadAllText(Path.Combine(install, "updates/readme.txt")));
			Assert.True(explorer.WaitForExit(10000));
			// The copy into the install folder appears only after the process exits, so the test
			// polls up to 100 times 100 ms.
			for (int tries = 0; !File.Exists(Path.Combine(install, "readme.txt")) && tries < 100; tries++)
				Thread.Sleep(100);
			Assert.Equal("new", File.ReadAllText(Path.Combine(install, "readme.txt")));
		}
		finally
		{
			// Stops the server and restores the previous proxy for the other tests.
			proxy.Kill();
			WebRequest.DefaultWebProxy = direct;
		}
	}
}
