/*
 * Checks which discs FilterFieldMatch accepts for the plugin's filter tokens, using the default
 * settings unless a test stores its own. Only comparison 0 on list and dropdown fields is expected
 * to match. Other comparisons, other field types and unknown tokens match nothing.
 */
using System.Linq;
using HostStandIn;
using Xunit;

namespace SideCar.Tests
{
	public class FilterTests
	{
		/// <summary>
		/// Runs the match over every disc in the host's order and returns the matching profile IDs,
		/// so expected arrays must follow that order.
		/// </summary>
		static string[] Matches(AuxData plugin, HostApi host, string token, int comparison, object value)
		{
			return host.Discs.Where(d => plugin.FilterFieldMatch(token, comparison, value, d)).Select(d => d.GetProfileID()).ToArray();
		}

		[Fact]
		public void ListContainsAndDropdownEqualsDecideMatches()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			// The first choice of a dropdown on a new database.
			Assert.Equal(new[] { "100002", "200001" }, Matches(plugin, host, Host.Token(host, "Digital Copy Type"), 0, 0));
			// A string value is matched differently from an integer index; here it selects only
			// disc 100001.
			Assert.Equal(new[] { "100001" }, Matches(plugin, host, Host.Token(host, "Digital Copy Type"), 0, "2"));
			Assert.Equal(new[] { "200001" }, Matches(plugin, host, Host.Token(host, "DVD Owner"), 0, 1));
			Assert.Equal(new[] { "100001", "100002" }, Matches(plugin, host, Host.Token(host, "Custom Features"), 0, "Animated Menus"));
		}

		[Fact]
		public void OtherComparisonsTypesAndTokensNeverMatch()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			Assert.Empty(Matches(plugin, host, Host.Token(host, "Custom Features"), 1, "Animated Menus"));
			Assert.Empty(Matches(plugin, host, Host.Token(host, "Digital Copy Type"), 1, 0));
			// An index beyond the item list matches no disc.
			Assert.Empty(Matches(plugin, host, Host.Token(host, "Digital Copy Type"), 0, 99));
			Assert.Empty(Matches(plugin, host, Host.Token(host, "Number Of Copies"), 0, "2"));
			Assert.Empty(Matches(plugin, host, "no-such-token", 0, "Animated Menus"));
		}

		[Fact]
		public void ABlankChoiceShiftsTheDropdownIndexPastIt()
		{
			HostApi host = Host.Collection();
			host.SetGlobalSetting("SideCar", "Xattributes", "<CustomPluginDataAttributes><Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"DCopyType\" Caption=\"Digital Copy Type\" Dropdown=\"true\"><DataSource><Item></Item><Item>Disney</Item><Item>iTunes</Item></DataSource></Field></CustomPluginDataAttributes>", "", "");
			AuxData plugin = Host.Load(host);

			// The blank first item is not counted, so index 1 reaches the item after the first
			// named one and matches only disc 100001.
			Assert.Equal(new[] { "100001" }, Matches(plugin, host, Host.Token(host, "Digital Copy Type"), 0, 1));
		}
	}
}
