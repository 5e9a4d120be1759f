/*
 * Checks the plugin's registration, its reported name and version, and what Load does to the host.
 * That covers the events it listens for, the menu items it adds, the fields and filters it
 * creates, and the settings it writes or reads. showOther, showSideCar and useGUICaption are
 * static fields on AuxData, so after a test they hold whatever the last Load set.
 */
using System;
using System.Linq;
using HostStandIn;
using Invelos.DVDProfilerPlugin;
using Xunit;

namespace SideCar.Tests
{
	public class StartupTests
	{
		/// <summary>
		/// Category and class identifiers the registration test looks for; the class identifier
		/// must equal the GUID declared on AuxData.
		/// </summary>
		static readonly Guid PluginCategory = new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1");
		static readonly Guid PluginClass = new Guid("b498be25-8ab3-48a7-b6e6-f9a6af57751f");

		[Fact]
		public void RegistrationRecordsTheClassUnderThePluginCategoryAndUninstallRemovesIt()
		{
			// RegisterServer records the class under the category in
			// StdComponentCategoriesMgr.Categories, and UnregisterServer below takes it out again.
			AuxData.RegisterServer(typeof(AuxData));
			Assert.Contains(PluginClass, StdComponentCategoriesMgr.Categories[PluginCategory]);
			Assert.Equal(PluginClass, typeof(AuxData).GUID);

			AuxData.UnregisterServer(typeof(AuxData));
			Assert.DoesNotContain(PluginClass, StdComponentCategoriesMgr.Categories[PluginCategory]);
		}

		[Fact]
		public void PluginInfoNamesTheVersionAndApi()
		{
			AuxData plugin = new AuxData();
			Assert.Equal("SideCar", plugin.GetName());
			Assert.False(string.IsNullOrEmpty(plugin.GetDescription()));
			Assert.False(string.IsNullOrEmpty(plugin.GetAuthorName()));
			Assert.StartsWith("http", plugin.GetAuthorWebsite());
			Assert.Equal("1.35", plugin.GetVersionMajor() + "." + plugin.GetVersionMinor());
			Assert.Equal(4, plugin.GetPluginAPIVersion());
		}

		[Fact]
		public void LoadRegistersEventsMenusFieldsFiltersAndDefaultSettings()
		{
			HostApi host = Host.Collection();
			Host.Load(host);

			Assert.Contains((int)Events.eDVDSelected, host.RegisteredEvents);
			Assert.Contains((int)Events.eRestoreBackupStart, host.RegisteredEvents);
			// Menu items must come in this order: the tools entry for the field editor first, then
			// the DVD entry for data entry, matching the action IDs checked next.
			Assert.Equal(new[] { "Tools\\SideCar", "DVD" }, host.MenuItems.Select(m => m.Path));
			Assert.Equal(new[] { AuxData.MenuAIDEditCustom, AuxData.MenuAIDDataEntry }, host.MenuItems.Select(m => m.ActionID));

			// With nothing stored, Load writes the default settings, which already list DCopyType.
			string settings = host.GetGlobalSetting("SideCar", "Xattributes", "", "");
			Assert.Contains("FieldName=\"DCopyType\"", settings);

			// 28 fields are created across the SideCar and SideCarUser domains; the filter count
			// below is two fewer.
			Assert.Equal(28, host.Fields.Count(f => f.Domain.StartsWith("SideCar")));
			FieldDefinition owner = host.Field("SideCar", "DVDOwner");
			Assert.Equal((int)dpFieldDataType.dpString, owner.FieldType);
			Assert.True(owner.WriteKeyRequired && owner.StoreInBackup && owner.StoreInDPO);
			Assert.Equal((int)dpFieldDataType.dpImage, host.Field("SideCarUser", "UserImage1").FieldType);

			// Every field but the two images gets a filter.
			Assert.Equal(26, host.Filters.Count);
			Assert.Contains("iTunes", host.Filters.Single(f => f.Caption == "Digital Copy Type").Choices);
		}

		[Fact]
		public void LoadReadsTheStoredSettings()
		{
			HostApi host = Host.Collection();
			host.SetGlobalSetting("SideCar", "Xattributes", "<CustomPluginDataAttributes><Settings><showOther>true</showOther><showSideCar>false</showSideCar></Settings></CustomPluginDataAttributes>", "", "");
			Host.Load(host);

			Assert.True(AuxData.showOther);
			Assert.False(AuxData.showSideCar);
		}

		[Fact]
		public void TheDefaultSettingsAreReadBack()
		{
			HostApi host = Host.Collection();
			AuxData plugin = new AuxData();
			// Cleared first, so the assertion shows that Load, finding no stored settings, sets it
			// back to true from the defaults.
			AuxData.useGUICaption = false;
			plugin.Load(host);

			Assert.True(AuxData.useGUICaption);
		}

		[Fact]
		public void LoadOnALiteDatabaseCreatesNoFieldsAndOffersOnlyDataEntry()
		{
			HostApi host = Host.Collection();
			host.IsLite = true;
			Host.Load(host);

			Assert.DoesNotContain(host.Fields, f => f.Domain.StartsWith("SideCar"));
			Assert.Empty(host.Filters);
			Assert.Equal(new[] { "DVD" }, host.MenuItems.Select(m => m.Path));
		}

		[Fact]
		public void UnloadUnregistersBothMenuItems()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			plugin.Unload();

			Assert.Empty(host.MenuItems);
		}
	}
}
