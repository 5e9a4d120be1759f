/*
 * Drives the plugin's two windows through WindowDriver: the data entry window for the selected
 * disc and the custom field editor. Each test builds a chain of Then steps that act on the open
 * HtmlData window, and Run performs the menu click that opens it. The assertions afterwards read
 * what the window saved to the host and disc. A Dialog handler answers the forms the window opens,
 * and Messages collects the message box texts shown. Rows are found by caption, so any step after
 * a caption change must use the new caption.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HostStandIn;
using Invelos.DVDProfilerPlugin;
using Xunit;
using static SideCar.Tests.WindowDriver;

namespace SideCar.Tests
{
	public class WindowTests
	{
		/// <summary>
		/// The disc is made the displayed one and the selection event is sent before the menu
		/// click, so the data entry window opens on that disc.
		/// </summary>
		static void OpenDataEntry(AuxData plugin, HostApi host, string profileId, WindowDriver driver)
		{
			host.Displayed = host.Find(profileId);
			plugin.HandleEvent((int)Events.eDVDSelected, profileId);
			driver.Run(() => plugin.HandleEvent((int)Events.eMenuItemClicked, AuxData.MenuAIDDataEntry));
		}

		/// <summary>
		/// Clicking a Contents cell shows the textover TextBox over it; the typed text reaches the
		/// cell when the mouse leaves the overlay.
		/// </summary>
		static void Type(HtmlData window, string caption, string text)
		{
			Click(window.fieldlist, Row(window, caption).Cells["Contents"], MouseButtons.Left);
			TextBox overlay = Get<TextBox>(window, "textover");
			Assert.True(overlay.Visible);
			overlay.Text = text;
			MouseLeave(overlay);
		}

		/// <summary>
		/// Picks an item in a dropdown cell's combo box; null leaves the combo box untouched.
		/// </summary>
		static void Choose(HtmlData window, string caption, string item)
		{
			// Making the cell current and beginning edit puts its combo box in EditingControl;
			// EndEdit then commits whatever the combo box shows.
			window.fieldlist.CurrentCell = Row(window, caption).Cells["Contents"];
			Assert.True(window.fieldlist.BeginEdit(false));
			if (item != null)
				((ComboBox)window.fieldlist.EditingControl).SelectedItem = item;
			window.fieldlist.EndEdit();
		}

		[Fact]
		public void DataEntrySavesTheValuesEnteredIntoTheDisc()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// A 20 by 10 PNG written to the temp folder for the image dialog to open; the stored
			// image's size is checked against it at the end.
			string picture = Path.Combine(Path.GetTempPath(), "sidecar-test.png");
			using (Bitmap bitmap = new Bitmap(20, 10))
				bitmap.Save(picture, ImageFormat.Png);
			// A user's machine has a Pictures folder, where the image dialog opens; without it Mono's dialog shows a message box instead
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

			WindowDriver driver = new WindowDriver();
			// Answers the forms opened during the steps. The list editor gets two rows and is
			// closed. The file open dialog, recognised by its plain editable ComboBox, gets the
			// picture path and an Open click. Any other form returns false.
			driver.Dialog = f =>
			{
				DGList list = f as DGList;
				if (list != null)
				{
					Assert.Equal("User List 2", list.items.Columns[0].HeaderText);
					list.items.Rows.Add("alpha");
					list.items.Rows.Add("beta");
					list.Close();
					return true;
				}
				// Searches the form's controls one level deep for a ComboBox of exactly that type
				// with DropDown style, which excludes derived combo boxes.
				ComboBox name = f.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
				if (name != null)
				{
					name.Text = picture;
					f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
					return true;
				}
				return false;
			};
			// Steps run in order on the open window and end with Save Changes. The Custom Audio
			// Format step passes null, so it keeps the value already shown, which the assertions
			// then expect saved. Clicking User List 2 opens the list editor, and clicking User
			// Image 2 with the extra true argument opens the file dialog; both are answered by the
			// Dialog handler.
			driver.Then(w => Type(w, "User String 1", "Shelf B"))
				.Then(w => Type(w, "User Integer 1", "-9"))
				.Then(w =>
				{
					// The dateover picker is expected to open on today's date for this disc.
					Click(w.fieldlist, Row(w, "User Date 2").Cells["Contents"], MouseButtons.Left);
					DateTimePicker picker = Get<DateTimePicker>(w, "dateover");
					Assert.True(picker.Visible);
					Assert.Equal(DateTime.Today, picker.Value);
					picker.Value = new DateTime(2026, 5, 1);
				})
				.Then(w => Choose(w, "User Bool 2", "true"))
				.Then(w => Choose(w, "Digital Copy Type", "Fox"))
				.Then(w => Choose(w, "Custom Audio Format", null))
				.Then(w => Click(w.fieldlist, Row(w, "User List 2").Cells["Contents"], MouseButtons.Left))
				.Then(w => Click(w.fieldlist, Row(w, "User Image 2").Cells["Contents"], MouseButtons.Left, true))
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes"));
			// Returns after the chain has run, so the values read below are the ones Save Changes
			// wrote.
			OpenDataEntry(plugin, host, "100001", driver);

			Disc disc = host.Find("100001");
			Assert.Equal("Shelf B", disc.GetCustomString("SideCarUser", "UserString1", "", ""));
			Assert.Equal(-9, disc.GetCustomInt("SideCarUser", "UserINT1", "", 0));
			Assert.Equal(new DateTime(2026, 5, 1), disc.GetCustomDateTime("SideCarUser", "UserDate2", "", DateTime.MinValue));
			Assert.True(disc.GetCustomBool("SideCarUser", "UserBool2", "", false));
			Assert.Equal("Fox", disc.GetCustomString("SideCar", "DCopyType", "", ""));
			Assert.Equal("DTS:X", disc.GetCustomString("SideCar", "CustomAudios", "", ""));
			Assert.Equal(new object[] { "alpha", "beta" }, (object[])disc.GetCustomStringArray("SideCarUser", "UserList2", ""));
			using (Image image = Image.FromStream(new MemoryStream((byte[])disc.GetCustomByteArray("SideCarUser", "UserImage2", ""))))
				Assert.Equal(new Size(20, 10), image.Size);
			// No message box may have appeared; if this fails, the joined texts show which ones
			// did.
			Assert.True(driver.Messages.Count == 0, string.Join(" | ", driver.Messages));
			// The window's blank choice is not added to the shared item list.
			Assert.Contains("DP_Digital_Copy_Type_datasource = new Array(\"Disney\",", plugin.GetHTMLForDPVarsDataSection(disc, null));
		}

		/// <summary>
		/// Opens the field editor; the only message boxes tolerated are the backup reminder and the
		/// delete warning.
		/// </summary>
		static WindowDriver OpenEditor(AuxData plugin, WindowDriver driver)
		{
			driver.Run(() => plugin.HandleEvent((int)Events.eMenuItemClicked, AuxData.MenuAIDEditCustom));
			Assert.All(driver.Messages, m => Assert.True(m.StartsWith("Reminder!:") || m.StartsWith("Warning!:"), m));
			return driver;
		}

		static void EditItems(HtmlData window, string caption, params string[] items)
		{
			// Selecting a FieldName cell shows the fieldarraydata grid of that field's dropdown
			// items; its rows are replaced and take effect when the mouse leaves the grid.
			window.fieldlist.CurrentCell = Row(window, caption).Cells["FieldName"];
			Assert.True(window.fieldarraydata.Visible);
			window.fieldarraydata.Rows.Clear();
			foreach (string item in items)
				window.fieldarraydata.Rows.Add(item);
			MouseLeave(window.fieldarraydata);
		}

		[Fact]
		public void FieldEditorSavesCaptionsFlagsAndDropdownItems()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);

			// The Contents check shows the disc's value survives an item edit that keeps it in the
			// list. The second edit then replaces the list with two items, one containing an
			// ampersand.
			WindowDriver driver = OpenEditor(plugin, new WindowDriver()
				.Then(w => Row(w, "Digital Copy Type").Cells["Caption"].Value = "Copy Type")
				.Then(w => EditItems(w, "Copy Type", "Disney", "Apple", "Warner Bros.", "iTunes"))
				.Then(w => Assert.Equal("iTunes", Row(w, "Copy Type").Cells["Contents"].Value))
				.Then(w => EditItems(w, "Copy Type", "Apple & Co", "Disney"))
				.Then(w => Row(w, "User String 2").Cells["Flag"].Value = false)
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes")));

			// Saving the editor shows exactly one message, the backup reminder.
			Assert.Equal(new[] { "Reminder!: Have you backed up this database?" }, driver.Messages);
			Assert.Contains("FieldName=\"DCopyType\" Caption=\"Copy Type\"", host.GetGlobalSetting("SideCar", "Xattributes", "", ""));
			object[] tags = (object[])plugin.GetCustomHTMLTagNames();
			// Tag names are the captions with spaces turned into underscores, and unflagged fields
			// drop out.
			Assert.Contains("Copy_Type", tags);
			Assert.DoesNotContain("User_String_2", tags);
			// Filter choices follow the new items in order, with the ampersand kept as typed.
			Assert.Equal(new object[] { "Apple & Co", "Disney" }, host.Filters.Single(f => f.Caption == "Copy Type").Choices);
			Assert.DoesNotContain(host.Filters, f => f.Caption == "User String 2");
			// Index 1 now names the second new item, which was the first item of the default list,
			// so it matches the discs index 0 matched there.
			Assert.Equal(new[] { "100002", "200001" }, host.Discs.Where(d => plugin.FilterFieldMatch(Host.Token(host, "Copy Type"), 0, 1, d)).Select(d => d.GetProfileID()));
		}

		[Fact]
		public void FlagMenusSetEveryRowsFlag()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// Reads every row's Flag cell as a bool by its text, whatever type the cell value
			// holds.
			Func<HtmlData, bool[]> flags = w => w.fieldlist.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Flag"].Value.ToString().ToLower() == "true").ToArray();

			// After UnFlag All and re-flagging one row, Invert Flags leaves that row the only
			// unflagged one, and Save stores this.
			OpenEditor(plugin, new WindowDriver()
				.Then(w => Menu(w.MainMenuStrip.Items, "UnFlag All"))
				.Then(w => Assert.DoesNotContain(true, flags(w)))
				.Then(w => Row(w, "User Bool 1").Cells["Flag"].Value = true)
				.Then(w => Menu(w.MainMenuStrip.Items, "Invert Flags"))
				.Then(w => Assert.Equal(1, flags(w).Count(f => !f)))
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes")));

			object[] tags = (object[])plugin.GetCustomHTMLTagNames();
			Assert.DoesNotContain("User_Bool_1", tags);
			Assert.Contains("User_Bool_2", tags);
			Assert.DoesNotContain(host.Filters, f => f.Caption == "User Bool 1");
		}

		[Fact]
		public void ShowCheckBoxesHideRowsAndGuiCaptionIsSaved()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// True when any visible row belongs to the given domain.
			Func<HtmlData, string, bool> shown = (w, domain) => w.fieldlist.Rows.Cast<DataGridViewRow>().Any(r => r.Visible && (string)r.Cells["Domain"].Value == domain);

			// Refresh drops the unsaved caption change, so the row is still found by its old
			// caption. Ratings rows appear only with otherplugins checked, and clearing
			// showdefault hides both plugin domains.
			OpenEditor(plugin, new WindowDriver()
				.Then(w => Row(w, "User Bool 1").Cells["Caption"].Value = "Unsaved")
				.Then(w => Menu(w.MainMenuStrip.Items, "Refresh"))
				.Then(w => Assert.NotNull(Row(w, "User Bool 1")))
				.Then(w => Assert.False(shown(w, "Ratings")))
				.Then(w => w.otherplugins.Checked = true)
				.Then(w => Assert.True(shown(w, "Ratings") && shown(w, "SideCar")))
				.Then(w => w.showdefault.Checked = false)
				.Then(w => Assert.False(shown(w, "SideCar") || shown(w, "SideCarUser")))
				.Then(w => w.useGUICaption.Checked = false)
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes")));

			Assert.False(AuxData.useGUICaption);
			Assert.Contains("<useGUICaption>false</useGUICaption>", host.GetGlobalSetting("SideCar", "Xattributes", "", ""));
			// With useGUICaption off, tag names are field names rather than captions.
			Assert.Contains("DCopyType", (object[])plugin.GetCustomHTMLTagNames());
		}

		[Fact]
		public void DeleteSelectedRemovesTheFieldFromTheHost()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			Assert.Contains(host.Filters, f => f.Caption == "Custom Case Type");
			// Right-clicking a Caption cell opens contextMenuStrip1, whose Delete Selected removes
			// that row's field.
			Action<HtmlData, string> delete = (w, caption) =>
			{
				Click(w.fieldlist, Row(w, caption).Cells["Caption"], MouseButtons.Right);
				ContextMenuStrip menu = Get<ContextMenuStrip>(w, "contextMenuStrip1");
				Assert.True(menu.Visible);
				Menu(menu.Items, "Delete Selected");
			};

			// There is no Save step: deleting takes effect in the host at once, as the assertions
			// below show.
			WindowDriver driver = OpenEditor(plugin, new WindowDriver()
				.Then(w => delete(w, "Custom Case Type"))
				.Then(w => Assert.DoesNotContain(w.fieldlist.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["FieldName"].Value == "CustomCaseType"))
				.Then(w => delete(w, "User String 2")));

			Assert.Contains("Warning!: Please confirm that want to delete custom fields and data.", driver.Messages);
			Assert.Null(host.Field("SideCar", "CustomCaseType"));
			Assert.Null(host.Field("SideCarUser", "UserString2"));
			Assert.DoesNotContain(host.Filters, f => f.Caption == "Custom Case Type");
			Assert.DoesNotContain("CustomCaseType", host.GetGlobalSetting("SideCar", "Xattributes", "", ""));
			// A SideCarUser field's settings are kept under SideCar as well.
			Assert.DoesNotContain("UserString2", host.GetGlobalSetting("SideCar", "Xattributes", "", ""));
		}

		[Fact]
		public void ResetToDefaultsRestoresCaptionsAndItems()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// The first session saves a changed caption and a one-item list, so the reset has
			// something to undo.
			OpenEditor(plugin, new WindowDriver()
				.Then(w => Row(w, "Digital Copy Type").Cells["Caption"].Value = "Copy Type")
				.Then(w => EditItems(w, "Copy Type", "Apple"))
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes")));

			// Exits without saving, so the reset alone must restore the settings.
			OpenEditor(plugin, new WindowDriver()
				.Then(w => Menu(w.MainMenuStrip.Items, "Reset To Defaults"))
				.Then(w => Assert.NotNull(Row(w, "Digital Copy Type")))
				.Then(w => Menu(w.MainMenuStrip.Items, "Exit")));

			string settings = host.GetGlobalSetting("SideCar", "Xattributes", "", "");
			Assert.Contains("FieldName=\"DCopyType\" Caption=\"Digital Copy Type\"", settings);
			Assert.Contains("<Item>Disney</Item>", settings);
			// AuxData.datasources is a static map keyed by domain and field name that holds each
			// dropdown's item list; the reset refills it too.
			Assert.Contains("Disney", ((System.Collections.ArrayList)AuxData.datasources["SideCar.DCopyType"]).Cast<string>());
		}

		[Fact]
		public void ImageMenuSetsTheLayoutAndClearsTheImage()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			// Image cell of User Image 1; right-clicking it opens contextMenuStrip2.
			Func<HtmlData, DataGridViewImageCell> image = w => (DataGridViewImageCell)Row(w, "User Image 1").Cells["Contents"];
			Action<HtmlData, string> choose = (w, item) =>
			{
				Click(w.fieldlist, image(w), MouseButtons.Right);
				ContextMenuStrip menu = Get<ContextMenuStrip>(w, "contextMenuStrip2");
				Assert.True(menu.Visible);
				Menu(menu.Items, item);
			};

			// Default sets the layout to Zoom. Clear Image followed by Save Changes stores a 16 by
			// 16 image, not an empty value.
			WindowDriver driver = new WindowDriver()
				.Then(w => choose(w, "Image Stretch"))
				.Then(w => Assert.Equal(DataGridViewImageCellLayout.Stretch, image(w).ImageLayout))
				.Then(w => choose(w, "Image Normal"))
				.Then(w => Assert.Equal(DataGridViewImageCellLayout.Normal, image(w).ImageLayout))
				.Then(w => choose(w, "Default"))
				.Then(w => Assert.Equal(DataGridViewImageCellLayout.Zoom, image(w).ImageLayout))
				.Then(w => choose(w, "Clear Image"))
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes"));
			OpenDataEntry(plugin, host, "100001", driver);

			using (Image stored = Image.FromStream(new MemoryStream((byte[])host.Find("100001").GetCustomByteArray("SideCarUser", "UserImage1", ""))))
				Assert.Equal(new Size(16, 16), stored.Size);
		}
	}
}
