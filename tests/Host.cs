using System;
using System.IO;
using HostStandIn;
using SideCar;
using Xunit;

// The plug-in keeps its settings in static fields, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SideCar.Tests
{
	/// <summary>
	/// Joins the plug-in to the host stand-in as the host does: AuxData created, then Load(api).
	/// </summary>
	static class Host
	{
		public static HostApi Collection()
		{
			return new HostApi(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "collection.xml"));
		}

		public static AuxData Load(HostApi host)
		{
			AuxData plugin = new AuxData();
			plugin.Load(host);
			return plugin;
		}
	}
}
