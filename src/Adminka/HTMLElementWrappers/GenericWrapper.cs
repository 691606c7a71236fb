#region Using Dirctives

using System;
using System.ComponentModel;
using mshtml;

#endregion

namespace Velvavan.Adminka.HTMLElementWrappers
{
  /// <summary>
  /// Wrapper class for all generic HTML Tags that expose IHTMLElement (and nothing more), like
  /// STRONG, EM, U, DIV, SPAN, A, etc.
  /// </summary>
  public class GenericWrapper: IDisposable
  {
    #region Private Properties

    /// <summary>
    /// Underlying IHTMLElement reference
    /// </summary>
    protected IHTMLElement m_Element;

    /// <summary>
    /// Internal value to track disposal state
    /// </summary>
    private bool disposed = false;

    #endregion

    #region Constructor

    /// <summary>
    /// Generic constructor that takes an IHTMLElement
    /// </summary>
    /// <param name="element">Base element to wrap</param>
    public GenericWrapper(IHTMLElement element) => m_Element = element;

    #endregion

    #region Public Properties

    /// <summary>
    /// Underlying IHTMLElement2 reference for more advanced
    /// manipulation
    /// </summary>
    public IHTMLElement2 Element => m_Element as IHTMLElement2;

    /// <summary>
    /// String identifying the object.  This member is used for script access to the element.
    /// </summary>
    [Description("String identifying the object")]
    public string Id
    {
      // Every accessor goes through m_Element, so none may be used after Dispose has set it to
      // null.
      get { return m_Element.id; }
      set { m_Element.id = value; }
    }

    /// <summary>
    /// Class of the object. The class is typically used to associate a particular style rule in a style sheet with the element.
    /// </summary>
    [Description( "Class of the object. The class is typically used to associate a particular style rule in a style sheet with the element." )]
    public string Class
    {
      get { return m_Element.className; }
      set { m_Element.className = value; }
    }

    /// <summary>
    /// Inline style for the element.
    /// </summary>
    [Description( "Inline style for the element." )]
    public string Style
    {
      // Setting cssText replaces the whole inline style text rather than merging one property into
      // it.
      get { return m_Element.style.cssText; }
      set { m_Element.style.cssText = value; }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Gives "&lt;DIV&gt;" for an element without an id, or "&lt;DIV id=main&gt;" when the id is
    /// non-empty. Falls back to the type name once the element reference is null.
    /// </summary>
    public override string ToString()
    {
      if( m_Element == null )
        return base.ToString();
      else
      {
        if( m_Element.id == null || m_Element.id == string.Empty )
          return string.Format( "<{0}>", m_Element.tagName );
        else
          return string.Format( "<{0} id={1}>", m_Element.tagName, m_Element.id );
      }
    }

    #endregion

    #region Dispose Pattern
    /// <summary>
    /// Still runs after Dispose, because finalization is never suppressed. The disposed flag makes
    /// it a no-op then.
    /// </summary>
    ~GenericWrapper() {
			Dispose ( false );
		}

		/// <summary>
		/// Clears the reference once; repeated calls change nothing further.
		/// </summary>
		private void Dispose ( bool disposing ) {
			if ( !disposed ) {
        m_Element = null;
			}
			disposed = true;
		}

    public void Dispose() => Dispose ( true );

    #endregion
  }
}
