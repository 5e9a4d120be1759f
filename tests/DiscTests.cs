using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HostStandIn;
using Invelos.DVDProfilerPlugin;
using Xunit;

namespace SideCar.Tests
{
	public class DiscTests
	{
		[Fact]
		public void SelectingADiscFillsTheValuesPageScriptsRead()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			Exposed values = new DVDData();

			// values was made before either event, yet it reports each newly selected disc, so
			// what it answers is not fixed when it is constructed.
			plugin.HandleEvent((int)Events.eDVDSelected, "100001");
			Assert.Equal("Online", values.RetailerType());
			Assert.Equal("www.discshop.example", values.RetailerWebsite());
			Assert.Equal("", values.ParentProfile());
			Assert.Equal("new Array(\"100002\",\"100003\")", values.BoxSetContents());
			// Each watched event is one quoted date|first|last|note string, with the date left
			// open by the pattern; Ben's event has an empty note.
			Assert.Matches("^new Array\\(\"[^\"]*\\|Ann\\|Archer\\|first night\",\"[^\"]*\\|Ben\\|Baker\\|\"\\)$", values.WatchedHistory());

			// Disc 100003 has a parent but no events or contents; both lists then come back as
			// empty strings, not as an empty Array.
			plugin.HandleEvent((int)Events.eDVDSelected, "100003");
			Assert.Equal("Local", values.RetailerType());
			Assert.Equal("100001", values.ParentProfile());
			Assert.Equal("", values.WatchedHistory());
			Assert.Equal("", values.BoxSetContents());
		}

		[Fact]
		public void DVDDataAnswersTheSafetyOptionCallsForScriptingOnly()
		{
			DVDData data = new DVDData();
			// These are the standard IIDs of IDispatch and IPersistStream, the two interfaces that
			// IObjectSafety calls are expected to accept.
			Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
			Guid persistStream = new Guid("00000109-0000-0000-C000-000000000046");
			Guid other = Guid.NewGuid();
			int supported = 0, enabled = 0;

			// For IDispatch both option bits are supported (3), but only 1, safe for untrusted
			// callers, is enabled. For IPersistStream, 2, safe for untrusted data, is enabled. Any
			// other interface gives E_NOINTERFACE, 0x80004002.
			Assert.Equal(0, data.GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled));
			Assert.Equal(3, supported);
			Assert.Equal(1, enabled);
			Assert.Equal(0, data.GetInterfaceSafetyOptions(ref persistStream, ref supported, ref enabled));
			Assert.Equal(2, enabled);
			Assert.Equal(unchecked((int)0x80004002), data.GetInterfaceSafetyOptions(ref other, ref supported, ref enabled));

			// Enabling only the bit that is already on succeeds, while asking for both bits on
			// IDispatch fails with E_FAIL, 0x80004005.
			Assert.Equal(0, data.SetInterfaceSafetyOptions(ref dispatch, 1, 1));
			Assert.Equal(unchecked((int)0x80004005), data.SetInterfaceSafetyOptions(ref dispatch, 3, 3));
			Assert.Equal(0, data.SetInterfaceSafetyOptions(ref persistStream, 2, 2));
			Assert.Equal(unchecked((int)0x80004002), data.SetInterfaceSafetyOptions(ref other, 1, 1));
		}

		[Fact]
		public void TagListHasTheBuiltInTagsAndOneTagPerFlaggedField()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			object[] tags = (object[])plugin.GetCustomHTMLTagNames();
			// The five built-in names come first, in this order, followed by 28 field tags named
			// by GUI caption, such as Digital_Copy_Type.
			Assert.Equal(new object[] { "XML", "Watched_History", "Retailer_Website", "Retailer_Type", "Parent_Profile" }, tags.Take(5));
			Assert.Contains("Digital_Copy_Type", tags);
			Assert.Equal(5 + 28, tags.Length);
			Assert.Equal(new object[] { "Escaped", "PersonalInfo", "XPath" }, (object[])plugin.GetCustomHTMLParamsForTag("XML"));
			Assert.Equal(new object[] { "Height", "Width" }, (object[])plugin.GetCustomHTMLParamsForTag("User_Image_1"));
		}

		[Fact]
		public void WithoutGuiCaptionsTagsAreNamedByFieldName()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// useGUICaption is static, so it is set for the class rather than for this one
			// plug-in. With it false, the field name DCopyType becomes the tag name and still
			// gives the disc's value.
			AuxData.useGUICaption = false;

			object[] tags = (object[])plugin.GetCustomHTMLTagNames();
			Assert.Contains("DCopyType", tags);
			Assert.DoesNotContain("Digital_Copy_Type", tags);
			Assert.Equal("iTunes", Host.Tag(plugin, host.Find("100001"), "DCopyType"));
		}

		[Fact]
		public void TagHtmlGivesTheDiscsValues()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			Disc disc = host.Find("100002");

			Assert.Equal("Local", Host.Tag(plugin, disc, "Retailer_Type"));
			Assert.Equal("www.discshop.example", Host.Tag(plugin, host.Find("100001"), "Retailer_Website"));
			Assert.Equal("100001", Host.Tag(plugin, disc, "Parent_Profile"));
			Assert.Equal("Disney", Host.Tag(plugin, disc, "Digital_Copy_Type"));

			plugin.GetHTMLForDPVarsDataSection(disc, null);
			string history = Host.Tag(plugin, disc, "Watched_History");
			Assert.Contains("<USERFIRST>Ben</USERFIRST>", history);
			Assert.Contains("<NOTES>with friends</NOTES>", history);
			// The history is an EVENTS block with elements such as USERFIRST and NOTES, and it
			// ends in a line break.
			Assert.Equal("<EVENTS>", history.Substring(0, 8));
			Assert.EndsWith("</EVENTS>\r\n", history);

			bool handled;
			// An unknown tag name gives empty HTML and Handled false.
			Assert.Equal("", plugin.GetHTMLForTag("No_Such_Tag", "<DP NAME=\"No_Such_Tag\">", disc, null, out handled));
			Assert.False(handled);
		}

		[Fact]
		public void XmlTagFollowsPersonalInfoXPathAndEscaped()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			Disc disc = host.Find("100001");

			// By default the tag gives the disc's full XML with < and > escaped.
			// PersonalInfo="false" drops PurchaseInfo and Events, and an XPath keeps only the
			// matching nodes, each followed by a line break.
			Assert.Equal(disc.GetXML(true).Replace("<", "&lt;").Replace(">", "&gt;"), Host.Tag(plugin, disc, "XML"));
			string personal = Host.Tag(plugin, disc, "XML", " PersonalInfo=\"false\" Escaped=\"false\"");
			Assert.Contains("<Title>Harbour Lights Trilogy</Title>", personal);
			Assert.DoesNotContain("PurchaseInfo", personal);
			Assert.DoesNotContain("<Events>", personal);
			Assert.Equal("<Title>Harbour Lights Trilogy</Title>\r\n", Host.Tag(plugin, disc, "XML", " XPath=\"/DVD/Title\" Escaped=\"false\""));
			// //Content[1] picks the first box-set content; with Escaped left out, the output is
			// escaped.
			Assert.Equal("&lt;Content&gt;100003&lt;/Content&gt;\r\n", Host.Tag(plugin, disc, "XML", " XPath=\"//Content[1]\""));
		}

		[Fact]
		public void ImageTagIsResizedToItsHeightAndWidth()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			// Asking for 3 high and 8 wide gives 4 by 3, not 8 by 3: the image keeps its
			// proportions, and the height is the bound that limits it. It comes back as a JPEG
			// data URI.
			string html = Host.Tag(plugin, host.Find("100001"), "User_Image_1", " Height=\"3\" Width=\"8\"");
			Match data = Regex.Match(html, "^<img alt=\"User Image 1\" src=\"data:image/jpeg;base64,([^\"]+)\"></img>$");
			Assert.True(data.Success, html);
			using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(data.Groups[1].Value))))
				Assert.Equal(new Size(4, 3), image.Size);
			Assert.Equal("<img alt=\"User Image 2\" src=\"data:image/png;base64,\"/>", Host.Tag(plugin, host.Find("100001"), "User_Image_2"));
		}

		[Fact]
		public void ScriptVariablesHaveTheFunctionAndTheDiscsData()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			// The function section declares DP_WatchedEvent with a tab before its closing bracket,
			// and this is matched exactly.
			Assert.Contains("function DP_WatchedEvent(date,userfirst,userlast,notes\t)", plugin.GetHTMLForDPVarsFunctionSection());
			string data = plugin.GetHTMLForDPVarsDataSection(host.Find("100001"), null);
			Assert.Contains("var DP_Parent_Profile = \"\";", data);
			Assert.Contains("var DP_Retailer_Type = \"Online\";", data);
			Assert.Contains("var DP_Retailer_Website = \"www.discshop.example\";", data);
			Assert.Contains("var DP_WatchedEvents = new Array(2);", data);
			// The array is sized to the disc's two events, and each entry ends in first name, last
			// name and note.
			Assert.Contains("\",\"Ann\",\"Archer\",\"first night\");", data);
			Assert.Contains("var DP_DVD_Owner = \"Ann Archer\";", data);
			// DVD_Owner also gets a _datasource array holding both owner names.
			Assert.Contains("var DP_DVD_Owner_datasource = new Array(\"Ann Archer\",\"Ben Baker\");", data);
			Assert.Contains("var DP_Digital_Copy_Code = \"HL-4411-\\u003cA\\u003e\";", data);
		}

		[Fact]
		public void ExportWritesEachDiscsFieldsAndTheSettingsOncePerRun()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			Assert.True(plugin.ExportsCustomDataXML());
			string first = plugin.GetCustomDataXMLForDVD(host.Find("100001"));
			string second = plugin.GetCustomDataXMLForDVD(host.Find("200001"));
			// The XML is indented with spaces and uses CRLF line ends; a field with choices
			// carries its Value and a DataSource of Items.
			Assert.Contains("   <NumCopies>2</NumCopies>\r\n", first);
			Assert.Contains("   <DCopyType>\r\n   <Value>iTunes</Value>\r\n     <DataSource>\r\n       <Item>Disney</Item>\r\n", first);
			// Only the first disc of a run carries CustomPluginDataAttributes; later discs leave
			// it out until an eDVDSelected event starts a new run.
			Assert.Contains("<CustomPluginDataAttributes>", first);
			Assert.Contains("   <DVDOwner>\r\n   <Value>Ben Baker</Value>", second);
			Assert.DoesNotContain("<CustomPluginDataAttributes>", second);

			// Selecting a disc starts a new run.
			plugin.HandleEvent((int)Events.eDVDSelected, "100002");
			Assert.Contains("<CustomPluginDataAttributes>", plugin.GetCustomDataXMLForDVD(host.Find("100002")));
		}

		[Fact]
		public void NothingIsOutputWhileARestoreRuns()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			Disc disc = host.Find("100001");

			// From eRestoreBackupStart until eRestoreBackupCancelled or eRestoreBackupEnd, the
			// plug-in exports nothing, handles no tag and writes no DP_DVD_Owner variable; either
			// ending event brings the output back.
			plugin.HandleEvent((int)Events.eRestoreBackupStart, null);
			Assert.Equal("", plugin.GetCustomDataXMLForDVD(disc));
			bool handled;
			Assert.Equal("", DVDOwner(plugin, disc, out handled));
			Assert.False(handled);
			Assert.DoesNotContain("DP_DVD_Owner", plugin.GetHTMLForDPVarsDataSection(disc, null));

			plugin.HandleEvent((int)Events.eRestoreBackupCancelled, null);
			Assert.Equal("Ann Archer", DVDOwner(plugin, disc, out handled));
			plugin.HandleEvent((int)Events.eRestoreBackupStart, null);
			plugin.HandleEvent((int)Events.eRestoreBackupEnd, null);
			Assert.Contains("<NumCopies>2</NumCopies>", plugin.GetCustomDataXMLForDVD(disc));
		}

		static string DVDOwner(AuxData plugin, IDVDInfo disc, out bool handled)
		{
			return plugin.GetHTMLForTag("DVD_Owner", "<DP NAME=\"DVD_Owner\">", disc, null, out handled);
		}

		[Fact]
		public void SetBackupOnlineRecreatesTheFieldsAndFilters()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// One field is deleted and every filter removed; eSetBackupOnline must then bring back
			// all 28 SideCar fields, DCopyType included, and 26 filters.
			host.DeleteCustomDVDField("SideCar", "DCopyType", "");
			host.Filters.Clear();

			plugin.HandleEvent((int)Events.eSetBackupOnline, null);
			Assert.Equal(28, host.Fields.Count(f => f.Domain.StartsWith("SideCar")));
			Assert.Equal(26, host.Filters.Count);
		}

		[Fact]
		public void RestoreEventsAreIgnoredAtBuild1392AndBelow()
		{
			HostApi host = Host.Collection();
			// At build 1392 both the restore start and eSetBackupOnline are ignored: export goes
			// on, and no filters are recreated.
			host.BuildNumber = 1392;
			AuxData plugin = Host.Load(host);
			host.Filters.Clear();

			plugin.HandleEvent((int)Events.eRestoreBackupStart, null);
			plugin.HandleEvent((int)Events.eSetBackupOnline, null);
			Assert.Contains("<NumCopies>2</NumCopies>", plugin.GetCustomDataXMLForDVD(host.Find("100001")));
			Assert.Empty(host.Filters);
		}
	}
}
