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
		static void OpenDataEntry(AuxData plugin, HostApi host, string profileId, WindowDriver driver)
		{
			host.Displayed = host.Find(profileId);
			plugin.HandleEvent((int)Events.eDVDSelected, profileId);
			driver.Run(() => plugin.HandleEvent((int)Events.eMenuItemClicked, AuxData.MenuAIDDataEntry));
		}

		static void Type(HtmlData window, string caption, string text)
		{
			Click(window.fieldlist, Row(window, caption).Cells["Contents"], MouseButtons.Left);
			TextBox overlay = Get<TextBox>(window, "textover");
			Assert.True(overlay.Visible);
			overlay.Text = text;
			MouseLeave(overlay);
		}

		[Fact]
		public void DataEntrySavesTheValuesEnteredIntoTheDisc()
		{
			HostApi host = Host.Collection();
			AuxData plugin = Host.Load(host);
			string picture = Path.Combine(Path.GetTempPath(), "sidecar-test.png");
			using (Bitmap bitmap = new Bitmap(20, 10))
				bitmap.Save(picture, ImageFormat.Png);

			WindowDriver driver = new WindowDriver();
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
				ComboBox name = f.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
				if (name != null)
				{
					name.Text = picture;
					f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
					return true;
				}
				return false;
			};
			driver.Then(w => Type(w, "User String 1", "Shelf B"))
				.Then(w => Type(w, "User Integer 1", "9"))
				.Then(w =>
				{
					Click(w.fieldlist, Row(w, "User Date 1").Cells["Contents"], MouseButtons.Left);
					DateTimePicker picker = Get<DateTimePicker>(w, "dateover");
					Assert.True(picker.Visible);
					picker.Value = new DateTime(2026, 5, 1);
				})
				.Then(w => Row(w, "User Bool 2").Cells["Contents"].Value = "true")
				.Then(w => Row(w, "Digital Copy Type").Cells["Contents"].Value = "Fox")
				.Then(w => Click(w.fieldlist, Row(w, "User List 2").Cells["Contents"], MouseButtons.Left))
				.Then(w => Click(w.fieldlist, Row(w, "User Image 2").Cells["Contents"], MouseButtons.Left, true))
				.Then(w => Menu(w.MainMenuStrip.Items, "Save Changes"));
			OpenDataEntry(plugin, host, "100001", driver);

			Disc disc = host.Find("100001");
			Assert.Equal("Shelf B", disc.GetCustomString("SideCarUser", "UserString1", "", ""));
			Assert.Equal(9, disc.GetCustomInt("SideCarUser", "UserINT1", "", 0));
			Assert.Equal(new DateTime(2026, 5, 1), disc.GetCustomDateTime("SideCarUser", "UserDate1", "", DateTime.MinValue));
			Assert.True(disc.GetCustomBool("SideCarUser", "UserBool2", "", false));
			Assert.Equal("Fox", disc.GetCustomString("SideCar", "DCopyType", "", ""));
			Assert.Equal(new object[] { "alpha", "beta" }, (object[])disc.GetCustomStringArray("SideCarUser", "UserList2", ""));
			using (Image image = Image.FromStream(new MemoryStream((byte[])disc.GetCustomByteArray("SideCarUser", "UserImage2", ""))))
				Assert.Equal(new Size(20, 10), image.Size);
			Assert.True(driver.Messages.Count == 0, string.Join(" | ", driver.Messages));
		}
	}
}
