using System;
using System.Runtime.InteropServices;

namespace SideCar
{
	/// <summary>
	/// The getters that page scripts call on DVDData.
	/// </summary>
	[ComVisible(true)]
	public interface Exposed
	{
		string Debug();
		string RetailerType();
		string RetailerWebsite();
		string ParentProfile();
		string WatchedHistory();
		string BoxSetContents();
	}
}
