using System;
using System.IO;
using System.Linq;
using Invelos.DVDProfilerPlugin;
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

		/// <summary>
		/// The plug-in's static settings start as in a new process.
		/// </summary>
		public static AuxData Load(HostApi host)
		{
			AuxData.useGUICaption = true;
			AuxData.showOther = false;
			AuxData.showSideCar = true;
			AuxData.FilterTokens.Clear();
			AuxData.datasources.Clear();
			AuxData plugin = new AuxData();
			plugin.Load(host);
			return plugin;
		}

		public static string Tag(AuxData plugin, IDVDInfo disc, string name, string attributes = "")
		{
			bool handled;
			string html = plugin.GetHTMLForTag(name, "<DP NAME=\"" + name + "\"" + attributes + ">", disc, null, out handled);
			Assert.True(handled);
			return html;
		}

		public static string Token(HostApi host, string caption)
		{
			return host.Filters.Single(f => f.Caption == caption).Token;
		}
	}
}
