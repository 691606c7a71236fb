using System;
using System.Web;
using mshtml;

namespace Velvavan.Adminka.HTMLElementWrappers {
	/// <summary>
	/// Holds one IHTMLDocument2. Dispose only sets the field to null, so Title, Charset and
	/// Document must not be used after it.
	/// </summary>
	public class DocumentWrapper : IDisposable {
		private IHTMLDocument2 document;
		private bool disposed = false;

		#region Constructing items
		/// <summary>
		/// Create a new DocumentWrapper using the supplied <see cref="IHTMLDocument2"/>
		/// </summary>
		/// <param name="document">An object implementing the <see cref="IHTMLDocument2"/></param>
		public DocumentWrapper(IHTMLDocument2 document) => this.document = document;
		#endregion
		#region Properties

		/// <summary>
		/// Gets the underlying <see cref="IHTMLDocument2"/> object for this wrapper
		/// for more in-depth manipulation
		/// </summary>
		public IHTMLDocument2 Document => document;

		/// <summary>
		/// Gets/Sets the title of the document
		/// </summary>
		public string Title {
			get => document.title;
			set => document.title = value;
		}

		/// <summary>
		/// Gets/Sets te Charset of the document
		/// </summary>
		public string Charset {
			get => document.charset;
			set => document.charset = value;
		}

		#endregion
		#region Overrides
		/// <summary>
		/// Returns the fixed text "DOCUMENT" while a document is held. Once disposed, or if built
		/// with null, it falls back to the type name.
		/// </summary>
		public override string ToString() {
			if (document == null)
				return base.ToString();
			else
				return "DOCUMENT";
		}
		#endregion
		#region Dispose Pattern
		~DocumentWrapper() {
			Dispose(false);
		}

		/// <summary>
		/// Only drops the reference; nothing here releases the COM object itself. A second call, or
		/// the finalizer after Dispose, changes nothing.
		/// </summary>
		private void Dispose(bool disposing) {
			if (!disposed) {
				document = null;
			}
			disposed = true;
		}

		public void Dispose() => Dispose(true);
		#endregion
	}
}
