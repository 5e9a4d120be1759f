/*
 * Checks XMLio's string-based lookups: XMLFind with each lookup type, and getInBetween when a
 * delimiter is missing. Both return their result through a ref argument.
 */
using Xunit;

namespace SideCar.Tests
{
	public class XMLioTests
	{
		/// <summary>
		/// Passes 0 as XMLFind's second argument and returns what it writes to found.
		/// </summary>
		static string Find(int type, string xml, string element, string attribute)
		{
			string found = null;
			XMLio.XMLFind(type, 0, xml, element, attribute, ref found);
			return found;
		}

		[Fact]
		public void EachLookupTypeFindsItsValue()
		{
			Assert.Equal("7", Find(0, "<r><a x=\"7\" y=\"8\">t</a></r>", "a", "x"));
			Assert.Equal("k", Find(1, "<r><t>k</t></r>", "t", ""));
			Assert.Equal("9", Find(2, "<r><b><c z=\"9\"/></b></r>", "b", "z"));
			Assert.Equal("2", Find(3, "<a x=\"1\" y=\"2\">", "a", "y"));
			// Lookup type 4 gives an empty string for this tag even though x has a value.
			Assert.Equal("", Find(4, "<a x=\"1\">", "a", "x"));
		}

		[Fact]
		public void AnEmptyValueIsFoundEmpty()
		{
			// Lookups stop at the first match: an empty attribute and an empty first t element
			// both give empty results, even though a later t has text.
			Assert.Equal("", Find(3, "<a x=\"\" y=\"2\">", "a", "x"));
			Assert.Equal("", Find(1, "<r><t></t><u>k</u><t>z</t></r>", "t", ""));
		}

		[Fact]
		public void AMissingDelimiterFindsNothing()
		{
			string found = null;
			// A missing end or start delimiter sets found to empty, overwriting what it held
			// before.
			XMLio.getInBetween("<q>", "</q>", "<r><q>open", ref found);
			Assert.Equal("", found);
			XMLio.getInBetween("<q>", "</q>", "<r/>", ref found);
			Assert.Equal("", found);
		}
	}
}
