/*
 * Contract for objects that connect to a remote host, check, create and delete paths there, upload
 * bytes, report progress through an event, and close.
 */
using System;


namespace Velvavan.Adminka
{
	public delegate void ContentUploadedProgress(int bytesUploaded);

	public enum HostingType
	{
		Ftp,
		WebDAV,
		FrontpageExtensions
	}

	public interface IContentUploader : IDisposable
	{
		bool Connect();

		void Upload(string location, byte[] content);

		bool IsDirectoryExists(string location);

		bool IsFileExists(string location);

		bool CreateDirectory(string location);

		bool DeleteFile(string location);

		event ContentUploadedProgress OnProgress;

		void Close();
	}
}
