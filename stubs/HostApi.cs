// Stand-in of the host application's API, loaded from a collection XML file: users, discs, custom
// field definitions, global settings, menu items, events and filters, all kept in memory. It
// checks no keys and answers nothing canned: what is stored is what is read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Invelos.DVDProfilerPlugin;

namespace HostStandIn
{
	public class MenuItem
	{
		public string ID, Path, Caption;
		public int ActionID;
	}

	public class FilterField
	{
		public string Token, Domain, FieldName, Caption;
		public int EditType;
		public object[] Comparisons = new object[0], Choices = new object[0];
	}

	public class FieldDefinition
	{
		public string Domain, FieldName;
		public int FieldType;
		public bool ReadKeyRequired, WriteKeyRequired, StoreInBackup = true, StoreInDPO = true;
	}

	public class CollectionFilter : ICollectionFilter
	{
	}

	public class HostApi : IDVDProfilerAPI
	{
		public string FileName, DatabaseID;
		public bool IsLite;
		public int BuildNumber = 1400;
		public Disc Displayed;
		public readonly List<Disc> Discs = new List<Disc>();
		public readonly List<User> Users = new List<User>();
		public readonly List<int> RegisteredEvents = new List<int>();
		public readonly List<MenuItem> MenuItems = new List<MenuItem>();
		public readonly List<FilterField> Filters = new List<FilterField>();
		public readonly List<FieldDefinition> Fields = new List<FieldDefinition>();
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
		private int lastId;

		/// <summary>
		/// Reads a collection file: the root's Lite and ID attributes, Users/User, the custom fields
		/// other plug-ins defined (CustomFields/Field) and DVD elements.
		/// The first disc is the displayed one.
		/// </summary>
		public HostApi(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			FileName = fileName;
			IsLite = doc.DocumentElement.GetAttribute("Lite").ToLower() == "true";
			DatabaseID = doc.DocumentElement.GetAttribute("ID");
			foreach (XmlElement u in doc.SelectNodes("/Collection/Users/User"))
				Users.Add(new User { ID = int.Parse(u.GetAttribute("ID"), CultureInfo.InvariantCulture), FirstName = u.GetAttribute("FirstName"), LastName = u.GetAttribute("LastName") });
			foreach (XmlElement f in doc.SelectNodes("/Collection/CustomFields/Field"))
				Fields.Add(new FieldDefinition { Domain = f.GetAttribute("Domain"), FieldName = f.GetAttribute("FieldName"), FieldType = int.Parse(f.GetAttribute("FieldType"), CultureInfo.InvariantCulture),
					ReadKeyRequired = f.GetAttribute("ReadKeyRequired") == "true", WriteKeyRequired = f.GetAttribute("WriteKeyRequired") == "true" });
			foreach (XmlElement d in doc.SelectNodes("/Collection/DVD"))
				Discs.Add(new Disc(d, this));
			Displayed = Discs.FirstOrDefault();
		}

		private string NewId(string prefix)
		{
			return prefix + (++lastId).ToString(CultureInfo.InvariantCulture);
		}

		public Disc Find(string profileId)
		{
			return Discs.FirstOrDefault(d => d.GetProfileID() == profileId);
		}

		public FieldDefinition Field(string domain, string fieldName)
		{
			return Fields.FirstOrDefault(f => f.Domain == domain && f.FieldName == fieldName);
		}

		public void GetCurrentDatabaseInformation(out string FileName, out bool IsLite, out string DatabaseID)
		{
			FileName = this.FileName;
			IsLite = this.IsLite;
			DatabaseID = this.DatabaseID;
		}

		public int GetDVDProfilerBuildNumber() { return BuildNumber; }
		// No call of the stand-in fails, so there is no error to tell.
		public string GetLastError() { return ""; }

		/// <summary>
		/// Writes the message to the console instead of showing it to the user as the host
		/// application does.
		/// </summary>
		public void ShowNotification(string Text, string Title)
		{
			Console.WriteLine("notification: " + Title + ": " + Text);
		}

		public void RegisterForEvent(int EventType)
		{
			if (!RegisteredEvents.Contains(EventType))
				RegisteredEvents.Add(EventType);
		}

		public string RegisterMenuItem(int Context, int Flags, string MenuPath, string Caption, int ActionID)
		{
			MenuItem item = new MenuItem { ID = NewId("menu"), Path = MenuPath, Caption = Caption, ActionID = ActionID };
			MenuItems.Add(item);
			return item.ID;
		}

		/// <summary>
		/// Empty in this stub: no glyph is kept or shown, whereas the host application sets the
		/// menu item's images.
		/// </summary>
		public void SetMenuGlyph(string MenuID, object LargeGlyph, object SmallGlyph, string Group, string Hint)
		{
		}

		public void UnregisterMenuItem(string MenuID)
		{
			MenuItems.RemoveAll(m => m.ID == MenuID);
		}

		public IDVDInfo GetDisplayedDVD() { return Displayed; }

		/// <summary>
		/// CollectionNumber and Flags are ignored; the disc is looked up by profile id alone, and
		/// an id no disc has gives null.
		/// </summary>
		public void DVDByProfileID(out IDVDInfo DVD, string ProfileID, int CollectionNumber, int Flags)
		{
			DVD = Find(ProfileID);
		}

		public ICollectionFilter GetCollectionFilter() { return new CollectionFilter(); }

		/// <summary>
		/// The filter is ignored, so every disc's profile id comes back rather than only the ones
		/// the filter matches.
		/// </summary>
		public object GetFilteredProfileIDs(ICollectionFilter Filter)
		{
			return Discs.Select(d => (object)d.GetProfileID()).ToArray();
		}

		/// <summary>
		/// Active, Borrowers and Watchers are ignored, so every user's id is returned whatever the
		/// flags ask for.
		/// </summary>
		public object GetUserIDs(bool Active, bool Borrowers, bool Watchers)
		{
			return Users.Select(u => u.ID).ToArray();
		}

		public IDVDProfilerUser GetUserByID(int UserID)
		{
			return Users.FirstOrDefault(u => u.ID == UserID);
		}

		public string GetGlobalSetting(string Domain, string Name, string ReadKey, string Default)
		{
			string value;
			return settings.TryGetValue(Domain + "." + Name, out value) ? value : Default;
		}

		public void SetGlobalSetting(string Domain, string Name, string Value, string ReadKey, string WriteKey)
		{
			settings[Domain + "." + Name] = Value;
		}

		/// <summary>
		/// A field that exists is redefined and keeps its values; a key is required where the one
		/// given is not empty.
		/// </summary>
		public void CreateCustomDVDField(string Domain, string FieldName, int FieldType, string ReadKey, string WriteKey)
		{
			FieldDefinition field = Field(Domain, FieldName);
			if (field == null)
				Fields.Add(field = new FieldDefinition { Domain = Domain, FieldName = FieldName });
			field.FieldType = FieldType;
			field.ReadKeyRequired = !string.IsNullOrEmpty(ReadKey);
			field.WriteKeyRequired = !string.IsNullOrEmpty(WriteKey);
		}

		public void SetCustomDVDFieldStorage(string Domain, string FieldName, string WriteKey, bool StoreInBackup, bool StoreInDPO)
		{
			FieldDefinition field = Field(Domain, FieldName);
			if (field != null)
			{
				field.StoreInBackup = StoreInBackup;
				field.StoreInDPO = StoreInDPO;
			}
		}

		public void DeleteCustomDVDField(string Domain, string FieldName, string WriteKey)
		{
			Fields.RemoveAll(f => f.Domain == Domain && f.FieldName == FieldName);
			foreach (Disc disc in Discs)
				disc.Remove(Domain, FieldName);
		}

		public string GetCustomDVDFieldDefinitions()
		{
			StringBuilder xml = new StringBuilder("<CustomPluginDataDefinitions>");
			foreach (string domain in Fields.Select(f => f.Domain).Distinct().ToList())
			{
				xml.Append("<FieldDomain ID=\"" + System.Security.SecurityElement.Escape(domain) + "\">");
				foreach (FieldDefinition f in Fields.Where(f => f.Domain == domain))
					xml.AppendFormat("<Field FieldName=\"{0}\" FieldType=\"{1}\" ReadKeyRequired=\"{2}\" WriteKeyRequired=\"{3}\" StoreInBackup=\"{4}\" StoreInDPO=\"{5}\"/>",
						System.Security.SecurityElement.Escape(f.FieldName), f.FieldType, f.ReadKeyRequired, f.WriteKeyRequired, f.StoreInBackup, f.StoreInDPO);
				xml.Append("</FieldDomain>");
			}
			return xml.Append("</CustomPluginDataDefinitions>").ToString();
		}

		public string SetCustomFieldFilterable(string Domain, string FieldName, string ReadKey, string Caption)
		{
			FilterField filter = new FilterField { Token = NewId("filter"), Domain = Domain, FieldName = FieldName, Caption = Caption };
			Filters.Add(filter);
			return filter.Token;
		}

		public string SetCustomFieldFilterableA(string Caption, int EditType, object Comparisons, object Choices)
		{
			FilterField filter = new FilterField { Token = NewId("filter"), Caption = Caption, EditType = EditType };
			filter.Comparisons = ((IEnumerable)Comparisons).Cast<object>().ToArray();
			filter.Choices = ((IEnumerable)Choices).Cast<object>().ToArray();
			Filters.Add(filter);
			return filter.Token;
		}

		public void RemoveCustomFilterField(string FilterToken)
		{
			Filters.RemoveAll(f => f.Token == FilterToken);
		}
	}
}
