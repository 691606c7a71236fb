/*
 * Uploads content to an FTP server through the WinInet API, behind IContentUploader. The
 * constructor opens a WinInet session handle. Connect opens an FTP connection on that handle and
 * asks for credentials through EnterCredentialsForm when needed. Upload, IsDirectoryExists,
 * CreateDirectory, IsFileExists and DeleteFile all work on the connection handle, so Connect must
 * succeed first. Backslashes in paths are turned into forward slashes before they are sent, and
 * Close, reached from Dispose or the finalizer, releases both handles.
 */
using System;
using System.Runtime.InteropServices;
using Velvavan.ComInterop;

namespace Velvavan.Adminka
{
	public class FtpUploader: IContentUploader, IDisposable 
	{
		#region Constants
		private const int ERROR_SUCCESS = 0;
		private const int INTERNET_OPEN_TYPE_DIRECT= 1;
		private const int INTERNET_SERVICE_FTP = 1;
		
		private const uint GENERIC_READ  = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint GENERIC_EXECUTE = 0x20000000;
		private const uint GENERIC_ALL = 0x10000000;

		private const uint INTERNET_INVALID_PORT_NUMBER = 0;     // use the protocol-specific default
		private const uint INTERNET_DEFAULT_FTP_PORT	= 21;		// default for FTP servers
		private const uint INTERNET_DEFAULT_GOPHER_PORT =	70;		//   "     "  gopher "
		private const uint INTERNET_DEFAULT_HTTP_PORT =	80;		//   "     "  HTTP	  "
		private const uint INTERNET_DEFAULT_HTTPS_PORT	= 443;		//   "     "  HTTPS	  "
		private const uint INTERNET_DEFAULT_SOCKS_PORT	= 1080;		// default for SOCKS firewall servers.

		private const uint INTERNET_FLAG_PASSIVE              = 0x08000000; // used for FTP connections

		private const uint FTP_TRANSFER_TYPE_UNKNOWN      = 0x00000000;
		private const uint FTP_TRANSFER_TYPE_ASCII        = 0x00000001;
		private const uint FTP_TRANSFER_TYPE_BINARY       = 0x00000002;
		#endregion
		
		#region Dll imports
		/// <summary>
		/// Each import sets SetLastError so that Marshal.GetLastWin32Error and
		/// GetHRForLastWin32Error can read the WinInet error code after a failed call.
		/// </summary>
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr InternetOpen(string lpszAgent,			int dwAccessType,  string lpszProxyName,	string lpszProxyBypass,	int dwFlags);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool InternetCloseHandle(IntPtr hInternet);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr InternetConnect(IntPtr hInternet, string lpszServerName, uint nServerPort, string lpszUsername, string lpszPassword, int dwService, uint dwFlags, int dwContext);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr FtpOpenFile(IntPtr hConnect, string lpszFileName, uint dwAccess, uint dwFlags, int dwContext);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool InternetWriteFile(IntPtr hFile, byte[] lpBuffer, Int32 dwNumberOfBytesToWrite, out Int32 lpdwNumberOfBytesWritten);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool FtpSetCurrentDirectory(IntPtr hConnect, string lpszDirectory);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool FtpCreateDirectory(IntPtr hConnect, string lpszDirectory);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool FtpDeleteFile(IntPtr hConnect, string lpszFileName);
		[DllImport("WININET", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int InternetAttemptConnect(int dwReserved);
		#endregion

		#region Events
		/// <summary>
		/// Raised from Upload with the total number of bytes sent so far, and exposed through the
		/// OnProgress accessors.
		/// </summary>
		private event ContentUploadedProgress onProgress;
		#endregion

		#region Private vars
		private bool disposed = false;
		private SiteConfiguration siteConfiguration;
		/// <summary>
		/// WinInet session handle from the constructor. It is zero if InternetOpen failed, which
		/// Connect checks before doing anything.
		/// </summary>
		private IntPtr hInternet;
		/// <summary>
		/// FTP connection handle set by Connect. It is zero before that and after Close.
		/// </summary>
		private IntPtr hConnection;
		#endregion

		#region Constructors
		public FtpUploader(SiteConfiguration siteConfiguration)
		{
			this.siteConfiguration = siteConfiguration;

			// Opens direct access with no proxy. A failure leaves zero here instead of throwing.
			hInternet = InternetOpen("Velvavan Adminka Uploader", INTERNET_OPEN_TYPE_DIRECT, null, null, 0);
		}

		~FtpUploader()
		{
			Dispose(false);
		}
		#endregion
		
		#region Generated methods
		/// <summary>
		/// The disposed flag lets Close run only once, whether it is reached from Dispose or from
		/// the finalizer. Both paths release the handles because they are unmanaged.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// Здесь освобождаем управляемые ресурсы
				}
				// Здесь освобождаем неуправляемые ресурсы
				Close();
			}
			this.disposed = true;
		}

		/// <summary>
		/// Returns true once a connection is open. Returns false if the user cancels the dialog or
		/// if all five attempts are refused for a wrong password. Any other WinInet failure throws.
		/// </summary>
		public bool Connect()
		{
			if (hInternet == IntPtr.Zero)
				throw new Exception("Connection to WinInet was not established");

			string userName = siteConfiguration.UserName;
			string password = siteConfiguration.Password;
			using (EnterCredentialsForm ecf = new EnterCredentialsForm())
			{
				ecf.HostingServer = siteConfiguration.HostingServer;
				ecf.UserName = userName;
				ecf.Password = password;

				for (int attempt = 0; attempt < 5; ++attempt)
				{
					// The first attempt uses the stored credentials without asking, unless the
					// password is neither saved nor present. Every retry shows the dialog again,
					// still holding the last values typed.
					if (attempt > 0 || (!siteConfiguration.SavePassword && siteConfiguration.Password == String.Empty))
					{
						if (ecf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							userName = ecf.UserName;
							password = ecf.Password;
						}
						else
							return false;
					}

					// Always uses port 21, and passive mode follows the site configuration.
					hConnection = InternetConnect(hInternet, siteConfiguration.HostingServer, INTERNET_DEFAULT_FTP_PORT,
											userName, password, INTERNET_SERVICE_FTP, siteConfiguration.UsePassiveMode ? INTERNET_FLAG_PASSIVE : 0, 0);
					if (hConnection == IntPtr.Zero)
					{
						// Any error other than a rejected password is rethrown as a COMException
						// whose HRESULT puts the low 16 bits of the Win32 code under 0x80070000.
						// For example, 12007 (0x2EE7) gives 0x80072EE7.
						int dwError = Marshal.GetLastWin32Error();
						if (dwError == /*ERROR_INTERNET_INCORRECT_PASSWORD*/ 12014)
							continue;
						// The HRESULT of the same Win32 error, as GetHRForLastWin32Error gives it (Mono lacks that call).
						throw new COMException(MarshalingAPI.GetMessage(dwError), unchecked((int)0x80070000) | dwError & 0xFFFF);
					}

					// Remember user name and password
					siteConfiguration.UserName = userName;
					// Stored only after the server accepted the credentials, so the next Connect
					// starts from working values.
					siteConfiguration.Password = password;

					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Opens the remote file for binary write and sends the content one byte per
		/// InternetWriteFile call, reporting the running total after each write. A 3-byte array
		/// reports 1, 2 and 3. Null content throws, and a file that cannot be opened raises the
		/// WinInet error as an exception.
		/// </summary>
		public void Upload(string location, byte[] content)
		{
			location = location.Replace('\\', '/');
			if (content == null)
				throw new Exception("content is null");

			IntPtr hFile = FtpOpenFile(hConnection, location, GENERIC_WRITE, FTP_TRANSFER_TYPE_BINARY, 0);
			if (hFile == IntPtr.Zero)
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());

			try
			{
				Int32 blockSize = 1;
				Byte[] block = new Byte[blockSize];
				// size is the smaller of the block size and the bytes left, so the loop ends when
				// offset reaches content.Length. An empty array opens and closes the remote file
				// without writing anything.
				for (Int32 offset = 0, size; (size = Math.Min(blockSize, content.Length - offset)) > 0; )
				{
					Buffer.BlockCopy(content, offset, block, 0, size);
					Int32 bytesWritten;
					if (InternetWriteFile(hFile, block, size, out bytesWritten))
					{
						if (onProgress != null)
							onProgress(offset + bytesWritten);
					}
					else
						throw new Exception("Failed to upload file");
					// Advances by the count WinInet reports as written, not by size.
					offset += bytesWritten;
				}
			}
			finally
			{
				// Closes the file handle on success and also after a failed write.
				InternetCloseHandle(hFile);
			}
		}

		public bool IsDirectoryExists(string location)
		{
			location = location.Replace('\\', '/');
			// Tests by changing into the directory, so a true result also leaves it as the
			// server's current directory.
			return FtpSetCurrentDirectory(hConnection, location);
		}

		public bool CreateDirectory(string location)
		{
			location = location.Replace('\\', '/');
			return FtpCreateDirectory(hConnection, location);
		}

		public bool IsFileExists(string location)
		{
			location = location.Replace('\\', '/');
			// Any failure to open for reading returns false, not only a missing file.
			IntPtr hFile = FtpOpenFile(hConnection, location, GENERIC_READ, FTP_TRANSFER_TYPE_BINARY, 0);
			bool result = hFile != IntPtr.Zero;
			InternetCloseHandle(hFile);
			return result;
		}

		public bool DeleteFile(string location)
		{
			location = location.Replace('\\', '/');
			return FtpDeleteFile(hConnection, location);
		}

		public event ContentUploadedProgress OnProgress
		{
			add     { onProgress += value; }
			remove  { onProgress -= value; }
		}

		/// <summary>
		/// Closes the connection before the session. Zeroing each handle makes a second Close do
		/// nothing.
		/// </summary>
		public void Close()
		{
			if (hConnection != IntPtr.Zero)
				InternetCloseHandle(hConnection);
			hConnection = IntPtr.Zero;

			if (hInternet != IntPtr.Zero)
				InternetCloseHandle(hInternet);
			hInternet = IntPtr.Zero;
		}

		public void Dispose()
		{
		   Dispose(true);
		   // The finalizer is no longer needed because Close has already run.
		   GC.SuppressFinalize(this);
		}
		#endregion
    }
}
