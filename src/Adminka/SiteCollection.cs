using System.Collections;

namespace Velvavan.Adminka
{
	/// <summary>
	/// The typed list of site configurations that Configuration keeps.
	/// </summary>
	public class SiteCollection : CollectionBase
	{
		public void Add(SiteConfiguration site) => List.Add(site);

		public void Remove(SiteConfiguration site) => List.Remove(site);

		public void CopyTo(SiteConfiguration[] sites) => List.CopyTo(sites, 0);
	}
}
