/*
 * Holds one website's publishing settings: its domain, hosting type and server, login,
 * passive-mode flag, and HTML and image directories with matching location paths. The constructor
 * fills placeholder defaults. Assign copies another instance's values into this one, and the
 * properties read and write the fields directly. Only SavePassword's setter does more than store a
 * value.
 */
using System.Windows.Forms;
using SHDocVw;
using mshtml;
using System.Xml.XPath;
using Velvavan.Adminka;
using System.Web;
using System.Drawing.Imaging;
using System.Security.Cryptography;


namespace Velvavan.Adminka {
	#region SiteConfiguration

	public class SiteConfiguration {
		
		string domain;
		HostingType hostingType;
		string hostingServer;
		string userName;
		string password;
		bool savePassword;

		string htmlLocation;
		string htmlDirectory;
		string imagesLocation;
		string imagesDirectory;

		bool usePassiveMode;

		/// <summary>
		/// Starts with empty credentials, password saving off and passive mode off.
		/// </summary>
		public SiteConfiguration() {
			domain = "www.mywebsite.com";
			hostingType = HostingType.Ftp;
			hostingServer = "ftp.mywebsite.com";
			userName = string.Empty;
			password = string.Empty;
			savePassword = false;
			htmlDirectory = "/public_html";
			htmlLocation = "/";
			imagesDirectory = "/public_html/images";
			imagesLocation = "/images";
			usePassiveMode = false;
		}

		/// <summary>
		/// Copies the fields directly rather than through the SavePassword setter, so the password
		/// comes over as stored in source even when its savePassword is false. A null source throws
		/// NullReferenceException.
		/// </summary>
		public void Assign(SiteConfiguration source) {
			domain = source.domain;
			hostingServer = source.hostingServer;
			hostingType = source.hostingType;
			userName = source.userName;
			password = source.password;
			savePassword = source.savePassword;
			htmlDirectory = source.htmlDirectory;
			htmlLocation = source.htmlLocation;
			imagesDirectory = source.imagesDirectory;
			imagesLocation = source.imagesLocation;
			usePassiveMode = source.usePassiveMode;
		}

		/// <summary>
		/// Returns only the domain, so the object appears as its domain wherever it is turned into
		/// text.
		/// </summary>
		public override string ToString() {
			return domain;
		}

		public string Domain {
			get { return domain; }
			set { domain = value; }
		}

		public HostingType HostingType {
			get { return hostingType; }
			set { hostingType = value; }
		}

		public string HostingServer {
			get { return hostingServer; }
			set { hostingServer = value; }
		}

		public string UserName {
			get { return userName; }
			set { userName = value; }
		}

		public string Password {
			get { return password; }
			set { password = value; }
		}

		public bool SavePassword {
			get { return savePassword; }
			set {
				savePassword = value;
				// Turning saving off erases the password at once, and turning it back on does not
				// restore it. Password can still be set while saving is off and keeps that value.
				if (!value) password = string.Empty;
			}
		}

		public string HtmlLocation {
			get { return htmlLocation; }
			set { htmlLocation = value; }
		}

		public string HtmlDirectory {
			get { return htmlDirectory; }
			set { htmlDirectory = value; }
		}

		public string ImagesLocation {
			get { return imagesLocation; }
			set { imagesLocation = value; }
		}

		public string ImagesDirectory {
			get { return imagesDirectory; }
			set { imagesDirectory = value; }
		}

		public bool UsePassiveMode {
			get { return usePassiveMode; }
			set { usePassiveMode = value; }
		}

	}

	#endregion

}
