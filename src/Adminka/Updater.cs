/*
 * Compares the version in a remote XML manifest with the running assembly's version. If the
 * manifest is newer and the user agrees, it downloads the listed files into an "updates" folder
 * under the install directory. It then starts the manifest's action program with the install
 * directory as the last argument, and closes or kills iexplore processes. A static flag checked
 * under a lock on the single instance lets only one check run at a time. Exceptions from the check
 * are traced to a log file rather than thrown to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
namespace Velvavan.Adminka
{
	public class Updater
	{
		private const string manifestUri = "http://updates.example/download/manifest.xml";

		/// <summary>
		/// Set while a check runs. It is read once without the lock as a quick exit, then read
		/// again under the lock so that two callers cannot both start a check.
		/// </summary>
		private static bool updating = false;

		/// <summary>
		/// The only instance, used both as the lock object and as the target of the check.
		/// </summary>
		private static Updater instance = new Updater();

		private Updater()
		{
		}

		public static void CheckForUpdates()
		{
			if (updating)
			{
				return;
			}
			else
			{
				lock (instance)
				{
					if (updating)
					{
						return;
					}
					else
					{
						// The flag is cleared after the try/catch, so a failed check does not
						// block later calls.
						updating = true;
						try
						{
							instance.InternalCheckForUpdates();
						}
						catch (Exception exception)
						{
							Trace(
								"Updater exception: {0}, {1}",
								exception.Message,
								exception.StackTrace);
						}

						updating = false;
						return;
					}
				}
			}
		}

		private void InternalCheckForUpdates()
		{
			XmlDocument manifest = this.DownloadUpdateManifest();
			// Null means the manifest could not be loaded or parsed, because
			// DownloadUpdateManifest swallows every exception.
			if (manifest == null)
			{
				Trace("failed to load update manifest");
			}
			else
			{
				// A missing version node or malformed version text throws here; CheckForUpdates
				// catches and traces the exception.
				System.Version manifestVersion = new System.Version(
					manifest.SelectSingleNode("/manifest/version/text()").Value);
				Match versionMatch = Regex.Match(this.GetType().Assembly.FullName, @"Version=(\d+\.\d+\.\d+\.\d+)");
				if (!versionMatch.Success)
				{
					Trace("failed to detect running assembly version");
				}
				else
				{
					System.Version runningVersion = new System.Version(versionMatch.Groups[1].Value);

					if (manifestVersion <= runningVersion)
					{
						Trace("dont need to update. Running version: {0}, manifest version: {1}", runningVersion, manifestVersion);
					}
					else
						if (System.Windows.Forms.MessageBox.Show("There is new version of Adminka availbale. Do You want to upload and install it? It would restart Internet Explorer.", "Updater", MessageBoxButtons.YesNo) == DialogResult.No)
					{
						Trace("Declined to update adminka");
					}
					else
					{
						// load update files
						string updatePath = Path.Combine(Configuration.GetInstallDirectory(), "updates");
						DirectoryInfo updateDirectory = new DirectoryInfo(updatePath);

						if (!updateDirectory.Exists)
						{
							updateDirectory.Create();
						}

						// Each file element holds the download URI as its text and the target name
						// in its name attribute; File.Create overwrites any earlier copy.
						foreach (XmlElement fileElement in manifest.SelectNodes("/manifest/files/file"))
						{
							string uri = fileElement.InnerText;
							// Only the file name is kept, so every file lands in the updates folder.
							string name = Path.GetFileName(fileElement.Attributes["name"].Value);

							Trace("downloading from location: {0}", uri);

							WebClient client = new WebClient();
							using (Stream readStream = client.OpenRead(uri))
							using (Stream writeStream = File.Create(Path.Combine(updateDirectory.FullName, name)))
							{
								// read files
								int bufferSize = 8192;
								byte[] buffer = new byte[bufferSize];
								int read;
								// Copies in 8 KB chunks until Read returns 0 at the end of the
								// stream.
								while ((read = readStream.Read(buffer, 0, bufferSize)) > 0)
								{
									writeStream.Write(buffer, 0, read);
								}
							}
						}

						// start install process: the action's first word is the program, started with
						// no command shell, and the rest its arguments, followed by the install folder
						string[] action = manifest.SelectSingleNode("/manifest/action/text()").Value.Trim().Split(new char[] {' '}, 2);
						using (Process updateProcess = new Process())
						{
							updateProcess.StartInfo.UseShellExecute = true;
							updateProcess.StartInfo.WorkingDirectory = updateDirectory.FullName;
							updateProcess.StartInfo.FileName = action[0];
							// For an action of "setup.exe /q", Arguments becomes /q followed by
							// the quoted install directory; a one-word action gets only the quoted
							// directory.
							updateProcess.StartInfo.Arguments =
								(action.Length > 1 ? action[1] + " " : "") +
								"\"" +
								Configuration.GetInstallDirectory() +
								"\"";
							Trace("starting update process");
							Trace("action name: {0}", updateProcess.StartInfo.FileName);
							Trace("action args: {0}", updateProcess.StartInfo.Arguments);

							// The installer is not waited on, so it runs while the browser
							// processes below are being closed.
							updateProcess.Start();

							// restart internet explorer
							Trace("stop/kill internet explorer processes");
							// Each process is asked to close its main window and given 2 seconds,
							// then killed if it is still running.
							foreach (Process runningProcess in Process.GetProcessesByName("iexplore"))
							{
								Trace("killing PID: {0}", runningProcess.Id);
								runningProcess.CloseMainWindow();
								runningProcess.WaitForExit(2000);

								if (!runningProcess.HasExited)
									// rude disconnection
									runningProcess.Kill();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the manifest from the fixed URI and returns null on any failure.
		/// </summary>
		private XmlDocument DownloadUpdateManifest()
		{
			try
			{
				XmlDocument manifest = new XmlDocument();
				manifest.Load(manifestUri);
				return manifest;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Appends one line made of the local time, "Updater: " and format filled in with args, so
		/// the placeholders in format must match args.
		/// </summary>
		public static void Trace(string format, params object[] args)
		{
			// A log that can't be written is skipped, so tracing never stops the update.
			try
			{
				using (TextWriter w = new StreamWriter(@"c:\adminka.log", true))
				{
					w.WriteLine(
						DateTime.Now.ToLongTimeString() +
						" Updater: " + format, args);
				}
			}
			catch (IOException) {}
			catch (UnauthorizedAccessException) {}
		}
	}
}
