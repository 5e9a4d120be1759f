// Stand-in of the host application: one disc of the collection file and the custom values stored
// on it. What is stored is what is read back; a getter gives its default where nothing is stored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Invelos.DVDProfilerPlugin;

namespace HostStandIn
{
	public class Disc : IDVDInfo
	{
		private readonly XmlElement element;
		private readonly HostApi host;
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Disc(XmlElement element, HostApi host)
		{
			this.element = element;
			this.host = host;
			foreach (XmlElement custom in element.SelectNodes("Custom"))
				values[Key(custom.GetAttribute("Domain"), custom.GetAttribute("Field"))] = ParseValue(custom);
		}

		private static string Key(string domain, string fieldName)
		{
			return domain + "." + fieldName;
		}

		private string Text(string xpath)
		{
			XmlNode node = element.SelectSingleNode(xpath);
			return node == null ? "" : node.InnerText;
		}

		private static object ParseValue(XmlElement custom)
		{
			string text = custom.InnerText;
			switch (custom.GetAttribute("Type"))
			{
				case "Int": return int.Parse(text, CultureInfo.InvariantCulture);
				case "Bool": return bool.Parse(text);
				case "DateTime": return DateTime.Parse(text, CultureInfo.InvariantCulture);
				case "Currency": return long.Parse(text, CultureInfo.InvariantCulture);
				case "StringArray": return custom.SelectNodes("Item").Cast<XmlNode>().Select(i => (object)i.InnerText).ToArray();
				case "IntArray": return custom.SelectNodes("Item").Cast<XmlNode>().Select(i => int.Parse(i.InnerText, CultureInfo.InvariantCulture)).ToArray();
				case "ByteArray": return Convert.FromBase64String(text.Trim());
				default: return text;
			}
		}

		private T Get<T>(string domain, string fieldName, T defaultValue)
		{
			object value;
			if (values.TryGetValue(Key(domain, fieldName), out value) && value is T)
				return (T)value;
			return defaultValue;
		}

		internal void Remove(string domain, string fieldName)
		{
			values.Remove(Key(domain, fieldName));
		}

		public string GetProfileID() { return Text("ID"); }

		/// <summary>
		/// The disc's element of the collection file, without the stand-in's own Custom values;
		/// without personal info the purchase place and the events are left out too.
		/// </summary>
		public string GetXML(bool IncludePersonalInfo)
		{
			XmlElement copy = (XmlElement)element.CloneNode(true);
			string drop = IncludePersonalInfo ? "Custom" : "Custom|PurchaseInfo|Events";
			foreach (XmlNode node in copy.SelectNodes(drop).Cast<XmlNode>().ToList())
				copy.RemoveChild(node);
			return copy.OuterXml;
		}

		public bool GetPurchasePlaceIsOnline() { return Text("PurchaseInfo/@Online").ToLower() == "true"; }
		public string GetPurchasePlaceWebsite() { return Text("PurchaseInfo/@Website"); }
		public string GetParentProfileID() { return Text("BoxSet/Parent"); }
		public int GetBoxSetContentCount() { return element.SelectNodes("BoxSet/Contents/Content").Count; }
		public string GetBoxSetContentByIndex(int Index) { return element.SelectNodes("BoxSet/Contents/Content")[Index].InnerText; }
		public int GetEventCount() { return element.SelectNodes("Events/Event").Count; }

		public void GetEventByIndex(int Index, out string UserFirstName, out string UserLastName, out int EventType, out DateTime Timestamp, out string Note)
		{
			XmlElement ev = (XmlElement)element.SelectNodes("Events/Event")[Index];
			IDVDProfilerUser user = host.GetUserByID(int.Parse(ev.GetAttribute("User"), CultureInfo.InvariantCulture));
			UserFirstName = user == null ? "" : user.GetFirstName();
			UserLastName = user == null ? "" : user.GetLastName();
			EventType = int.Parse(ev.GetAttribute("Type"), CultureInfo.InvariantCulture);
			Timestamp = DateTime.Parse(ev.GetAttribute("Timestamp"), CultureInfo.InvariantCulture);
			Note = ev.GetAttribute("Note");
		}

		/// <summary>
		/// The read key is ignored in this stub, so a field created with a read key still reads
		/// back without one; the host application checks ReadKey against the key the field was
		/// created with.
		/// </summary>
		public string GetCustomString(string Domain, string FieldName, string ReadKey, string Default) { return Get(Domain, FieldName, Default); }
		public int GetCustomInt(string Domain, string FieldName, string ReadKey, int Default) { return Get(Domain, FieldName, Default); }
		public bool GetCustomBool(string Domain, string FieldName, string ReadKey, bool Default) { return Get(Domain, FieldName, Default); }
		public DateTime GetCustomDateTime(string Domain, string FieldName, string ReadKey, DateTime Default) { return Get(Domain, FieldName, Default); }
		public long GetCustomCurrency(string Domain, string FieldName, string ReadKey, long Default) { return Get(Domain, FieldName, Default); }
		public object GetCustomStringArray(string Domain, string FieldName, string ReadKey) { return (object[])Get(Domain, FieldName, new object[0]).Clone(); }
		public object GetCustomIntArray(string Domain, string FieldName, string ReadKey) { return (int[])Get(Domain, FieldName, new int[0]).Clone(); }

		/// <summary>
		/// The stored bytes, or the int 0 where no image is stored.
		/// </summary>
		public object GetCustomByteArray(string Domain, string FieldName, string ReadKey)
		{
			byte[] bytes = Get<byte[]>(Domain, FieldName, null);
			return bytes == null ? (object)0 : bytes.Clone();
		}

		private void Set(string domain, string fieldName, object value)
		{
			values[Key(domain, fieldName)] = value;
		}

		/// <summary>
		/// WriteKey is ignored in this stub and every value is stored; the host application checks
		/// the write key of a field created with one.
		/// </summary>
		public void SetCustomString(string Domain, string FieldName, string WriteKey, string Value) { Set(Domain, FieldName, Value); }
		public void SetCustomInt(string Domain, string FieldName, string WriteKey, int Value) { Set(Domain, FieldName, Value); }
		public void SetCustomBool(string Domain, string FieldName, string WriteKey, bool Value) { Set(Domain, FieldName, Value); }
		public void SetCustomDateTime(string Domain, string FieldName, string WriteKey, DateTime Value) { Set(Domain, FieldName, Value); }
		public void SetCustomCurrency(string Domain, string FieldName, string WriteKey, long Value) { Set(Domain, FieldName, Value); }
		public void SetCustomStringArray(string Domain, string FieldName, string WriteKey, object Values) { Set(Domain, FieldName, ((IEnumerable)Values).Cast<object>().Select(v => (object)Convert.ToString(v)).ToArray()); }
		public void SetCustomByteArray(string Domain, string FieldName, string WriteKey, object Value) { Set(Domain, FieldName, ((byte[])Value).Clone()); }
	}

	public class User : IDVDProfilerUser
	{
		public int ID;
		public string FirstName = "";
		public string LastName = "";
		public string GetFirstName() { return FirstName; }
		public string GetLastName() { return LastName; }
	}
}
