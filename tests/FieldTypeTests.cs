/*
 * Checks how each kind of plugin field is rendered for one disc in three outputs: an HTML tag
 * value, the script variable section and the exported XML. The constructor creates three user
 * fields in the host and stores the Attributes settings. Only then does it load the plugin, so the
 * load sees both. It then writes four values onto disc 100001. The tests also expect values the
 * constructor never writes, such as the boolean, date, copy count, list and image. These must
 * already be on that disc in the collection Host.Collection builds.
 */
using System;
using System.IO;
using HostStandIn;
using Xunit;

namespace SideCar.Tests
{
	/// <summary>
	/// One flagged field of each type, named by field name, with a value stored on one disc.
	/// </summary>
	public class FieldTypeTests
	{
		/// <summary>
		/// Settings XML stored under SideCar/Xattributes. useGUICaption is false, so tags and
		/// variables are named by FieldName rather than Caption. Every field is flagged except
		/// UserString1, and DCopyType, Rank and UserList1 carry item lists. The name with a space
		/// and an apostrophe checks that such names pass through unchanged.
		/// </summary>
		const string Attributes = "<CustomPluginDataAttributes><Settings><useGUICaption>false</useGUICaption></Settings>"
			+ "<Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"AltEAN\" Caption=\"E\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool1\" Caption=\"B\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserDate1\" Caption=\"D\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"Price\" Caption=\"P\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"NumCopies\" Caption=\"N\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"DCopyType\" Caption=\"T\" Dropdown=\"true\"><DataSource><Item>Disney</Item><Item>iTunes</Item></DataSource></Field>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"Rank\" Caption=\"R\" Dropdown=\"true\"><DataSource><Item>1</Item><Item>2</Item></DataSource></Field>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserList1\" Caption=\"L\" Dropdown=\"false\"><DataSource><Item>x</Item></DataSource></Field>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserImage1\" Caption=\"I\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"false\" Domain=\"SideCarUser\" FieldName=\"UserString1\" Caption=\"S\" Dropdown=\"false\"/>"
			+ "<Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"Owner's Note\" Caption=\"O\" Dropdown=\"false\"/>"
			+ "</CustomPluginDataAttributes>";

		readonly HostApi host = Host.Collection();
		readonly AuxData plugin;
		readonly Disc disc;
		/// <summary>
		/// Formatted with the current culture's short date pattern, so the expected text matches
		/// whatever culture the tests run under.
		/// </summary>
		readonly string date = new DateTime(2026, 2, 14).ToShortDateString();

		public FieldTypeTests()
		{
			host.CreateCustomDVDField("SideCarUser", "Price", 4, "", "w");
			host.CreateCustomDVDField("SideCarUser", "Rank", 7, "", "w");
			host.CreateCustomDVDField("SideCarUser", "Owner's Note", 2, "", "w");
			// Stored before Host.Load, which reads these settings when it loads.
			host.SetGlobalSetting("SideCar", "Xattributes", Attributes, "", "");
			plugin = Host.Load(host);
			disc = host.Find("100001");
			disc.SetCustomString("SideCar", "AltEAN", "", "40<x>");
			disc.SetCustomCurrency("SideCarUser", "Price", "", 1250);
			disc.SetCustomInt("SideCarUser", "Rank", "", 2);
			disc.SetCustomString("SideCarUser", "Owner's Note", "", "mine");
		}

		[Fact]
		public void TagHtmlOfEachType()
		{
			Assert.Equal("40&lt;x&gt;", Host.Tag(plugin, disc, "AltEAN"));
			Assert.Equal("true", Host.Tag(plugin, disc, "UserBool1"));
			Assert.Equal(date, Host.Tag(plugin, disc, "UserDate1"));
			Assert.Equal("1250", Host.Tag(plugin, disc, "Price"));
			Assert.Equal("2", Host.Tag(plugin, disc, "NumCopies"));
			Assert.Equal("iTunes", Host.Tag(plugin, disc, "DCopyType"));
			Assert.Equal("2", Host.Tag(plugin, disc, "Rank"));
			Assert.Equal("mine", Host.Tag(plugin, disc, "Owner's Note"));
			// A list renders as the items stored on the disc, each in double quotes, joined by
			// commas.
			Assert.Equal("\"extended cut\",\"commentary\"", Host.Tag(plugin, disc, "UserList1"));
			// An image renders as an img element whose alt is the field's Caption and whose src is
			// a base64 JPEG data URI.
			Assert.StartsWith("<img alt=\"I\" src=\"data:image/jpeg;base64,", Host.Tag(plugin, disc, "UserImage1"));
			bool handled;
			// An unflagged field yields an empty string and leaves handled false.
			Assert.Equal("", plugin.GetHTMLForTag("UserString1", "<DP NAME=\"UserString1\">", disc, null, out handled));
			Assert.False(handled);
		}

		[Fact]
		public void ScriptDataOfEachType()
		{
			string data = plugin.GetHTMLForDPVarsDataSection(disc, null);
			Assert.Contains("\tvar DP_AltEAN = \"40\\u003cx\\u003e\";\r\n", data);
			Assert.Contains("\tvar DP_UserBool1 = \"true\";\r\n", data);
			Assert.Contains("\tvar DP_UserDate1 = \"" + date + "\";\r\n", data);
			Assert.Contains("\tvar DP_Price = \"1250\";\r\n", data);
			Assert.Contains("\tvar DP_NumCopies = \"2\";\r\n", data);
			// A dropdown emits its value and then a _datasource array holding all its items in
			// stored order.
			Assert.Contains("\tvar DP_DCopyType = \"iTunes\";\r\n\tvar DP_DCopyType_datasource = new Array(\"Disney\",\"iTunes\");\r\n", data);
			// Rank, a dropdown field the constructor created in the host, has its value under
			// DP_Rank_value rather than DP_Rank.
			Assert.Contains("\tvar DP_Rank_value = \"2\";\r\n\tvar DP_Rank_datasource = new Array(\"1\",\"2\");\r\n", data);
			// The list variable is built from the field's configured items, one indexed assignment
			// each, not from the values stored on the disc.
			Assert.Contains("\tvar DP_UserList1 = new Array(1);\r\n\tDP_UserList1[0] = \"x\";\r\n", data);
			Assert.DoesNotContain("DP_UserImage1", data);
			Assert.DoesNotContain("DP_UserString1", data);
		}

		[Fact]
		public void ExportXmlOfEachType()
		{
			string xml = plugin.GetCustomDataXMLForDVD(disc);
			Assert.Contains("   <AltEAN>40&lt;x&gt;</AltEAN>\r\n", xml);
			Assert.Contains("   <UserBool1>true</UserBool1>\r\n", xml);
			Assert.Contains("   <UserDate1>" + date + "</UserDate1>\r\n", xml);
			Assert.Contains("   <Price>1250</Price>", xml);
			Assert.Contains("   <NumCopies>2</NumCopies>\r\n", xml);
			Assert.Contains("   <DCopyType>\r\n   <Value>iTunes</Value>\r\n     <DataSource>\r\n       <Item>Disney</Item>\r\n       <Item>iTunes</Item>\r\n     </DataSource>\r\n   </DCopyType>\r\n", xml);
			Assert.Contains("   <Rank>\r\n   <Value>2</Value>\r\n     <DataSource>\r\n       <Item>1</Item>\r\n", xml);
			Assert.Contains("   <UserList1>\r\n  <Item>extended cut</Item>\r\n  <Item>commentary</Item>\r\n</UserList1>\r\n", xml);
			Assert.Contains("   <UserImage1>\"data:image/jpeg;base64,", xml);
			Assert.DoesNotContain("<UserString1>", xml);
		}
	}
}
