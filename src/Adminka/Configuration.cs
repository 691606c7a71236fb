/*
 * Keeps one per-process set of application settings and per-site upload profiles in the current
 * user's registry. The first use of Current builds a lazy singleton, which reads a TripleDES key
 * and IV, the install directory and one profile per subkey under Sites, decrypting a stored
 * password when SavePassword is set. The static methods forward to that instance to look up a site
 * by URL host, or to add, remove, replace or list sites. Save rewrites the whole Sites tree from
 * the in-memory list and encrypts each saved password with the key and IV, creating both first if
 * either is missing.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Velvavan.Adminka {
	/// <summary>
	/// Holds the state behind the static API; the private constructor means instances come only
	/// through Current, and each one loads from the registry at once.
	/// </summary>
	[Serializable]
	public class Configuration {
		#region Constructors

		/// <summary>
		/// Path under HKEY_CURRENT_USER that both load and save open; sites live in its Sites
		/// subkey, one subkey per domain.
		/// </summary>
		private const string CONFIGURATION_KEY = @"Software\Velvavan\Adminka";

		/// <summary>
		/// Key and IV for stored passwords, persisted as the Settings1 and Settings2 values so that
		/// a password written by InternalSave can be decoded by a later InternalLoad.
		/// </summary>
		private byte[] key;
		private byte[] iv;

		private SiteCollection siteConfigurations;

		/// <summary>
		/// Kept when the registry has no InstallDirectory value or loading fails before reaching
		/// it.
		/// </summary>
		private string installDirectory = @"c:\Program Files\Adminka";

		private static Configuration instance;

		/// <summary>
		/// One algorithm object both generates the key material and builds transforms; EncodeBytes
		/// and DecodeBytes pass key and iv to it explicitly.
		/// </summary>
		private SymmetricAlgorithm des = new TripleDESCryptoServiceProvider();

		private Configuration() {
			InternalLoad();
		}

		#endregion Constructors

		#region Internal implementation

		/// <summary>
		/// Starts from a fresh list on each call, so Load drops unsaved additions and takes what is
		/// in the registry.
		/// </summary>
		private void InternalLoad() {
			siteConfigurations = new SiteCollection();

			// Any failure here ends loading silently, including the settings key being absent on
			// first run, where OpenSubKey returns null. Sites read before the failure stay in the
			// list, the install directory keeps its default, and key or iv may stay null until
			// InternalSave creates them.
			try {
				using(RegistryKey applicationSettings = Registry.CurrentUser.OpenSubKey(CONFIGURATION_KEY)) {
					key	= (byte[]) applicationSettings.GetValue("Settings1", null);
					// An absent value gets a freshly generated one, used for this session and
					// written only on the next save.
					if(key == null) {
						des.GenerateKey();
						key = des.Key;
					}

					iv = (byte[]) applicationSettings.GetValue("Settings2", null);
					if(iv == null) {
						des.GenerateIV();
						iv = des.IV;
					}

					installDirectory = (string) applicationSettings.GetValue("InstallDirectory", installDirectory);

					using(RegistryKey sites = applicationSettings.OpenSubKey("Sites")) {
						// Each subkey name is a domain, and any value missing in a site's subkey
						// falls back to the defaults below.
						foreach(string domain in sites.GetSubKeyNames()) {
							SiteConfiguration configuration = new SiteConfiguration();
							configuration.Domain = domain;

							using(RegistryKey site = sites.OpenSubKey(configuration.Domain)) {
								// Parsed by name, ignoring case; an unknown name throws to the
								// outer handler, which stops loading the remaining sites.
								configuration.HostingType	= (HostingType) Enum.Parse(typeof(HostingType), (string) site.GetValue("HostingType", HostingType.Ftp.ToString()), true);
								configuration.HostingServer	= (string) site.GetValue("HostingServer", "ftp.hosting.com");
								// SetValue writes a bool as the string "True" or "False";
								// Convert.ToBoolean accepts that as well as the numeric default.
								configuration.UsePassiveMode= Convert.ToBoolean(site.GetValue("UsePassiveMode", 0));
								configuration.UserName		= (string) site.GetValue("UserName", "user");
								configuration.SavePassword	= Convert.ToBoolean(site.GetValue("SavePassword", false));
								// A missing Password value or any failure while decoding leaves
								// Password unset, and the site is still added.
								if(configuration.SavePassword)
									try {
										byte[] passwordBytes	= DecodeBytes((byte[]) site.GetValue("Password"));
										configuration.Password	= Encoding.UTF8.GetString(passwordBytes);
									} catch(Exception) {
									}
								configuration.HtmlLocation		= (string) site.GetValue("HtmlLocation", "/");
								configuration.HtmlDirectory		= (string) site.GetValue("HtmlDirectory", "/");
								configuration.ImagesLocation	= (string) site.GetValue("ImagesLocation", "/images");
								configuration.ImagesDirectory	= (string) site.GetValue("ImagesDirectory", "/images");
							}

							siteConfigurations.Add(configuration);
						}
					}
				}
			} catch(Exception) {
			}

		}

		private void InternalSave() {
			try {
				using(RegistryKey applicationSettings = Registry.CurrentUser.CreateSubKey(CONFIGURATION_KEY)) {
					// Both are replaced together, so the pair written next always belongs
					// together.
					if(key == null || iv == null) {
						des.GenerateKey();
						key = des.Key;
						des.GenerateIV();
						iv = des.IV;
					}

					applicationSettings.SetValue("Settings1", key);
					applicationSettings.SetValue("Settings2", iv);

					// Deleting the whole tree first makes sites removed from the list vanish from
					// the registry; passing false suppresses the error when the tree does not
					// exist yet.
					applicationSettings.DeleteSubKeyTree("Sites", false);

					using(RegistryKey sites = applicationSettings.CreateSubKey("Sites")) {
						foreach(SiteConfiguration configuration in siteConfigurations) {
							using(RegistryKey site = sites.CreateSubKey(configuration.Domain)) {
								// An enum is written as its name, which the loader parses back
								// with Enum.Parse.
								site.SetValue("HostingType",	configuration.HostingType);
								site.SetValue("HostingServer",	configuration.HostingServer);
								site.SetValue("UsePassiveMode",	configuration.UsePassiveMode);
								site.SetValue("UserName",		configuration.UserName);
								// With SavePassword off no Password value is written, and any
								// earlier one went with the deleted tree.
								if(configuration.SavePassword) {
									byte[] passwordBytes = Encoding.UTF8.GetBytes(configuration.Password);
									site.SetValue("Password", EncodeBytes(passwordBytes));
								}
								site.SetValue("SavePassword",	configuration.SavePassword);
								site.SetValue("HtmlLocation",	configuration.HtmlLocation);
								site.SetValue("HtmlDirectory",	configuration.HtmlDirectory);
								site.SetValue("ImagesLocation",	configuration.ImagesLocation);
								site.SetValue("ImagesDirectory",configuration.ImagesDirectory);
							}
						}
					}
				}
			} catch(Exception e) {
				// Keys written before the failure stay in the registry.
				MessageBox.Show("Failed to write configuration, Reason: " + e.Message, e.GetType().Name);
			}
		}

		private SiteConfiguration	InternalGetSiteConfigurationForUri(string url) {
			string host;

			try {
				Uri uri = new Uri( url );
				host = uri.Host;
			} catch {
				return null;
			}

			foreach(SiteConfiguration configuration in siteConfigurations)
				if(configuration.Domain == host || "www." + configuration.Domain == host)
					return configuration;

			return null;
		}


		private void InternalAddSite(SiteConfiguration siteConfiguration) {
			siteConfigurations.Add(siteConfiguration);
		}

		private void InternalRemoveSite(SiteConfiguration siteConfiguration) {
			siteConfigurations.Remove(siteConfiguration);
		}

		/// <summary>
		/// Returns a new array, so changing it does not change which sites the list holds.
		/// </summary>
		private SiteConfiguration[] InternalGetSites() {
			SiteConfiguration[] sites = new SiteConfiguration[siteConfigurations.Count];
			siteConfigurations.CopyTo(sites);
			return sites;
		}

		/// <summary>
		/// Replaces the list's members in memory; nothing reaches the registry until Save.
		/// </summary>
		private void InternalSetSites(SiteConfiguration[] sites) {
			siteConfigurations.Clear();
			foreach(SiteConfiguration site in sites)
				siteConfigurations.Add(site);
		}

		#endregion Internal implementation
		#region Back end

		/// <summary>
		/// Double-checked locking builds a single instance, and building it loads from the
		/// registry.
		/// </summary>
		public static Configuration Current {
			get {
				if(instance == null)
					lock(typeof(Configuration)) {
						if(instance == null)
							instance = new Configuration();
					}

				return instance;
			}
		}

		/// <summary>
		/// The first call loads twice, once while Current constructs the instance and again here.
		/// </summary>
		public static void		Load() {Current.InternalLoad();}

		public static void		Save() {Current.InternalSave();}

		public static string	GetInstallDirectory() {return Current.installDirectory;}

		public static SiteConfiguration GetSiteConfigurationForUri(string url) {return Current.InternalGetSiteConfigurationForUri(url);}

		public static void		AddSite(SiteConfiguration siteConfiguration) {Current.InternalAddSite(siteConfiguration);}

		public static void		RemoveSite(SiteConfiguration siteConfiguration) {Current.InternalRemoveSite(siteConfiguration);}

		public static SiteConfiguration[] GetSites() {return Current.InternalGetSites();}

		public static void		SetSites(SiteConfiguration[] sites) {Current.InternalSetSites(sites);}

		/// <summary>
		/// Full blocks go through TransformBlock and the rest through TransformFinalBlock, which
		/// adds padding. With 8-byte TripleDES blocks and the default PKCS7 padding, a 5-byte
		/// password gives 8 bytes and a 16-byte one gives 24.
		/// </summary>
		private byte[] EncodeBytes(byte[] sourceBytes) {

			// Declare needed variables and constant.
			int inputPosition = 0;
			int bytesRead;
			int outputPosition = 0;
			int outputBlockSize;
			byte[] outputBytes = new byte[1024];
			int totalSourceBytes =  sourceBytes.Length;

			// Create a transform to perform the encoding.
			ICryptoTransform cryptoAPITransform = des.CreateEncryptor(key, iv);
			int inputBlockSize = cryptoAPITransform.InputBlockSize;
			outputBlockSize = cryptoAPITransform.OutputBlockSize;

			// Call TransformBlock to encode all but the last block.
			try {
				// If the transform cannot take multiple blocks, nothing is encoded and an empty
				// array comes back.
				if(cryptoAPITransform.CanTransformMultipleBlocks) {
					bytesRead = 0;
					while((totalSourceBytes - inputPosition) >= inputBlockSize) {
						bytesRead = cryptoAPITransform.TransformBlock(
							sourceBytes,
							inputPosition,
							inputBlockSize,
							outputBytes,
							outputPosition);
						inputPosition += inputBlockSize;
						outputPosition += bytesRead;
					}

					// Call TransformFinalBlock to encode the last block.
					byte[] lastBytes = cryptoAPITransform.TransformFinalBlock(
						sourceBytes,
						inputPosition,
						(totalSourceBytes - inputPosition));

					// Copy lastBytes into outputBytes.
					lastBytes.CopyTo(outputBytes, inputPosition);
					outputPosition += lastBytes.Length;
				}
			} catch(Exception e) {
				// Errors only reach the console, and the method returns whatever output was
				// counted before the failure.
				Console.WriteLine("Caught unexpected exception:" + e.ToString());
			}

			// Disposing releases the key held by the transform when it cannot be used again.
			if(!cryptoAPITransform.CanReuseTransform)
				cryptoAPITransform.Dispose();   // Free resources held by the transform.

			byte[] encodedBytes;
			encodedBytes = new byte[outputPosition];
			Array.Copy(outputBytes,0,encodedBytes,0,outputPosition);
			return encodedBytes;
		}

		/// <summary>
		/// Mirrors EncodeBytes. A decrypting TransformBlock may hold back a block so that
		/// TransformFinalBlock can strip its padding, so 24 encrypted bytes come back as 16.
		/// </summary>
		private byte[] DecodeBytes(byte[] sourceBytes) {
			byte[] encodedBytes = new byte[1024];
			int inputPosition = 0;
			int outputPosition = 0;
			ICryptoTransform cryptoAPITransform;
			cryptoAPITransform = des.CreateDecryptor(key, iv);
			int inputBlockSize = cryptoAPITransform.InputBlockSize;
			int totalSourceBytes = sourceBytes.Length;
			int bytesRead;

			try {
				bytesRead = 0;
				while((totalSourceBytes - inputPosition) >= inputBlockSize) {
					bytesRead = cryptoAPITransform.TransformBlock(
						sourceBytes,
						inputPosition,
						inputBlockSize,
						encodedBytes,
						outputPosition);
					inputPosition += inputBlockSize;
					outputPosition += bytesRead;
				}

				byte[] lastBytes = cryptoAPITransform.TransformFinalBlock(
					sourceBytes,
					inputPosition,
					(totalSourceBytes - inputPosition));

				lastBytes.CopyTo(encodedBytes, outputPosition);
				outputPosition += lastBytes.Length;
			} catch(Exception e) {
				// A failed decryption, such as one under a different key, is only logged, and the
				// bytes decoded so far are returned.
				Console.WriteLine("Caught unexpected exception:" + e.ToString());
			}

			byte[] outputBytes = new byte[outputPosition];
			Array.Copy(encodedBytes, 0, outputBytes, 0, outputPosition);
			return outputBytes;
		}

		/// <summary>
		/// Cuts the array at its first zero byte: {65,66,0,67} gives {65,66}. With no zero the
		/// whole array is copied, and a leading zero gives an empty array.
		/// </summary>
		private static byte[] TrimArray (byte[] targetArray) {

			// Create a new enumerator for the array.
			IEnumerator myEnum = targetArray.GetEnumerator();
			int i = 0;

			// Iterate throug the array to find the first
			// element containing the number zero.
			while (myEnum.MoveNext()) {

				// Compares each boxed byte's text with "0", which is true only for the value zero.
				if (myEnum.Current.ToString().Equals("0")) {
					break;
				};
				i++;
			};
			// Create a new array from the elements up to
			// the value of i.
			byte[] newArray = new byte[i];
			for (int j = 0; j < i; j++) {
				newArray[j] = targetArray[j];
			};
			return newArray;
		}

		#endregion Back end
	}

	/// <summary>
	/// Pairs a destination name with the bytes to send under it.
	/// </summary>
	internal struct ContentToUpload {
		public string destinationName;
		public byte[] content;

		/// <summary>
		/// Reads content.Length, so it throws when content is null.
		/// </summary>
		public override string ToString() {return string.Format("{0} [{1} bytes]", destinationName, content.Length);}
	}
}
