/*
 * Turns the program's custom field definitions into Field records and writes those records back
 * out as an attributes document. LoadCustomFields parses the definitions and the stored attributes
 * XML kept in a global setting. It then replaces the caller's array with one Field per definition.
 * Fields in the SideCar domains get read/write keys from AuxData, plus caption, dropdown and flag
 * values from the stored attributes. Other fields get a status derived from their key-required
 * flags. MakeAttributesXML writes AuxData settings and each field's caption, dropdown, flag and
 * data source items in the element and attribute names that LoadCustomFields reads back.
 */
using System;
using System.Xml;
using System.Collections;
using System.Linq;
using Invelos.DVDProfilerPlugin;

namespace SideCar
{
	public class CustomFields
	{

		public static void LoadCustomFields(IDVDProfilerAPI DVDProfilerAPI, bool showdefault, bool showother, ref Field[] Fields)
		{
			string strXML = DVDProfilerAPI.GetCustomDVDFieldDefinitions() ?? "";
			XmlDocument dom = new XmlDocument();
			dom.LoadXml(strXML);

			// define an xpath query (this one gets all the fields)
			XmlNodeList	fieldList = dom.SelectNodes("CustomPluginDataDefinitions/FieldDomain/Field");

			// Stored per-field attributes, read with the SideCar read key; the empty default means
			// nothing is stored.
			string configProfilerXML = DVDProfilerAPI.GetGlobalSetting("SideCar", "Xattributes", AuxData.sidcarReadKey, "");

			XmlDocument cpdaDom = new XmlDocument();

			// An unparsed empty document matches no nodes below, so every field keeps an empty
			// caption and default dropdown and flag values.
			if (!string.IsNullOrEmpty(configProfilerXML))
				cpdaDom.LoadXml(configProfilerXML);

			// Declared outside the loop, so it keeps the previous field's node until reassigned;
			// the type switch reads it only for SideCar and SideCarUser, which always reassign it
			// first.
			XmlNode xmlNode = null;


			if (fieldList != null)
			{
				// The caller's array is replaced, not appended to, with one entry per definition
				// in document order; no matching definitions gives an empty array.
				Fields = new Field[fieldList.Count];

				for (int i = 0; i < fieldList.Count; i++)
				{
					Fields[i] = new Field();

					string domain = "";
					string status = "";
					string sidecartype = "";
					string fieldname = "";
					string readreq = "";
					string writereq = "";
					string readkey = "";
					string writekey = "";

					string caption = "";

					XmlNode xn = fieldList[i];

					// Every Field element needs FieldName, FieldType, StoreInBackup, StoreInDPO,
					// ReadKeyRequired and WriteKeyRequired attributes; a missing one throws
					// NullReferenceException, and a malformed number or boolean throws from Parse.
					Fields[i].Domain = xn.ParentNode.Attributes["ID"].Value;
					Fields[i].FieldName = xn.Attributes["FieldName"].Value;

					Fields[i].InternalType = Int32.Parse(xn.Attributes["FieldType"].Value);
					Fields[i].ReadKey = null;
					Fields[i].WriteKey = null;

					Fields[i].Backup = Boolean.Parse(xn.Attributes["StoreInBackup"].Value);
					Fields[i].Online = Boolean.Parse(xn.Attributes["StoreInDPO"].Value);


					// Lower-cased so "True" and "true" match the comparisons below.
					readreq = xn.Attributes["ReadKeyRequired"].Value.ToLower();
					writereq = xn.Attributes["WriteKeyRequired"].Value.ToLower();

					Fields[i].ReadReq	= readreq;
					Fields[i].WriteReq	= writereq;



					domain		= Fields[i].Domain;
					fieldname	= Fields[i].FieldName;

					if (domain == "SideCarUser" | domain == "SideCar" | domain.ToLower() == "b498be25-8ab3-48a7-b6e6-f9a6af57751f")
					{
						// SkipLoad takes showdefault for these domains and showother for all
						// others.
						Fields[i].SkipLoad = showdefault;

						status = "Read/Write";

						// These domains get the SideCar keys and Read/Write status whatever their
						// key-required flags say.
						readkey = AuxData.sidcarReadKey;
						writekey = AuxData.sidcarWriteKey;

						// The name is compared outside the XPath, so a name with an apostrophe is
						// found too.
						xmlNode = cpdaDom.SelectNodes("CustomPluginDataAttributes/Field").Cast<XmlNode>().FirstOrDefault(n => n.Attributes["FieldName"]?.Value == fieldname);

						// The match uses FieldName only, so the first stored entry with this name
						// applies even if it was written for another domain.
						if (xmlNode != null)
						{
							// caption attribute may not exist (not ever found)
							if (xmlNode.Attributes["Caption"] != null)
							{
								caption = xmlNode.Attributes["Caption"].Value;
							}
							else
								caption = "";

							// dropdown attribute may not exist
							if (xmlNode.Attributes["Dropdown"] != null)
							{
								if (xmlNode.Attributes["Dropdown"].Value.ToLower() == "true")
									Fields[i].DropDown = true;
								else
									Fields[i].DropDown = false;
							}

							// flagged attribute may not exist
							if (xmlNode.Attributes["Flagged"] != null)
							{
								if (xmlNode.Attributes["Flagged"].Value.ToLower() == "true")
									Fields[i].Flagged = true;
								else
									Fields[i].Flagged = false;
							}
						}
					}
					else
					{
						Fields[i].SkipLoad = showother;

						// Each of the four true/false pairs sets status and keys; for example,
						// read "true" with write "false" gives "Pending", ReadKey null and
						// WriteKey "". Any other value leaves status and both keys as "".
						if (readreq.ToLower() == "true" & writereq.ToLower() == "true")
						{
							status = "Locked";
							readkey = null;
							writekey = null;
						}
						if (readreq.ToLower() == "false" & writereq.ToLower() == "false")
						{
							status = "Read/Write";
							readkey = "";
							writekey = "";
						}
						if (readreq.ToLower() == "false" & writereq.ToLower() == "true")
						{
							status = "Read Only";
							readkey = "";
							writekey = null;
						}
						if (readreq.ToLower() == "true" & writereq.ToLower() == "false")
						{
							status = "Pending";
							readkey = null;
							writekey = "";
						}

						switch(domain)
						{
								case "SideCar":
								case "SideCarUser":
									readkey = AuxData.sidcarReadKey;
									writekey = AuxData.sidcarWriteKey;
									status = "Read/Write";
									break;
								// Named domains override the flag-derived result: EnhancedTitles
								// and EnhancedNotes become Read Only, with the domain name as read
								// key and no write key.
								case "EnhancedTitles":
									readkey = "EnhancedTitles";
									writekey = null;
									status = "Read Only";
									break;
								case "EnhancedNotes":
									readkey = "EnhancedNotes";
									writekey = null;
									status = "Read Only";
									break;

						}
					}

					// Maps the numeric type to a display name; a type not listed leaves
					// SideCarType as "".
					switch (Fields[i].InternalType)
					{
						case (int)dpFieldDataType.dpBoolean:
							sidecartype = "Boolean";
							break;

						case (int)dpFieldDataType.dpCurrency:
							sidecartype = "Currency";
							break;

						case (int)dpFieldDataType.dpDateTime:
							sidecartype = "DateTime";
							break;

						case (int)dpFieldDataType.dpInteger:
							sidecartype = "Integer";
							break;

						case (int)dpFieldDataType.dpString:
							// Only SideCar and SideCarUser string fields can become "String
							// Dropdown", and only when their stored Dropdown attribute is "true".
							if (domain == "SideCar" | domain == "SideCarUser")
							{
								if (xmlNode != null)
								{
									// dropdown attribute may not exist
									if (xmlNode.Attributes["Dropdown"] != null)
									{
										if (xmlNode.Attributes["Dropdown"].Value.ToLower() == "true")
											sidecartype = "String Dropdown";
										else
											sidecartype = "String";
									}
									else
									{
										sidecartype = "String";
									}
								}
								else
								{
									sidecartype = "String";
								}
							}
							else
							{
								sidecartype = "String";
							}
							break;

						case (int)dpFieldDataType.dpImage:
							sidecartype = "Image";
							break;

						case (int)dpFieldDataType.dpShortInteger:
							// Short integers follow the same rule, giving "Integer Dropdown" or
							// "Integer".
							if (domain == "SideCar" | domain == "SideCarUser")
							{
								if (xmlNode != null)
								{
									// dropdown attribute may not exist
									if (xmlNode.Attributes["Dropdown"] != null)
									{
										if (xmlNode.Attributes["Dropdown"].Value.ToLower() == "true")
											sidecartype = "Integer Dropdown";
										else
											sidecartype = "Integer";
									}
									else
									{
										sidecartype = "Integer";
									}
								}
								else
								{
									sidecartype = "Integer";
								}
							}
							else
							{
								sidecartype = "Integer";
							}
							break;

						case (int)dpFieldDataType.dpStringArray:
							if (domain == "SideCar" | domain == "SideCarUser")
							{
								// String arrays look up the stored node again and re-read the
								// caption; they default to "List" and become "String Dropdown"
								// only when Dropdown is "true".
								xmlNode = cpdaDom.SelectNodes("CustomPluginDataAttributes/Field").Cast<XmlNode>().FirstOrDefault(n => n.Attributes["FieldName"]?.Value == fieldname);

								// caption attribute may not exist
								if (xmlNode != null)
								{
									// caption attribute may not exist (not ever found)
									if (xmlNode.Attributes["Caption"] != null)
									{
										caption = xmlNode.Attributes["Caption"].Value;
									}
									else
										caption = "";
								}
								

								
								if (xmlNode != null)
								{
									// dropdown attribute may not exist
									if (xmlNode.Attributes["Dropdown"] != null)
									{
										if (xmlNode.Attributes["Dropdown"].Value.ToLower() == "true")
											sidecartype = "String Dropdown";
										else
											sidecartype = "List";
									}
									else
									{
										sidecartype = "List";
									}
								}
								else
								{
									sidecartype = "List";
								}
							}
							else
							{
								sidecartype = "List";
							}
							break;
					}

					// All derived values are stored last, so keys that the status logic set to
					// null stay null on the Field.
					Fields[i].ReadKey		= readkey;
					Fields[i].WriteKey		= writekey;
					Fields[i].SideCarType	= sidecartype;
					Fields[i].Caption		= caption;
					Fields[i].Status		= status;

				} // end for loop
			} // end != null
		}

		/// <summary>
		/// Builds a DataSource block with one Item per non-null entry. Items are escaped for
		/// XML. For example, prefix "    " with the items "A" and "B" gives four lines.
		/// </summary>
		public static string MakeXMLDataSource(string prefix, ArrayList arrayitems)
		{

			// Built by string concatenation; each line ends in CRLF and is indented by the prefix.
			string retval = "";

			retval += prefix + " <DataSource>\r\n";

			// Each element is cast to string, so a non-string entry throws InvalidCastException,
			// while null entries are skipped.
			foreach (string item in arrayitems)
			{
				if (item != null)
				{
					retval += prefix + "  <Item>" + System.Security.SecurityElement.Escape(item) + "</Item>\r\n";
				}
			}

			retval += prefix + " </DataSource>\r\n";

			return retval;
		}
		/// <summary>
		/// Produces exactly the same text as MakeXMLDataSource for the same input.
		/// </summary>
		public static string MakeDataSource(string prefix, ArrayList arrayitems)
		{

			string retval = "";

			retval += prefix + " <DataSource>\r\n";

			foreach (string item in arrayitems)
			{
				if (item != null)
				{
					retval += prefix + "  <Item>" + System.Security.SecurityElement.Escape(item) + "</Item>\r\n";
				}
			}

			retval += prefix + " </DataSource>\r\n";

			return retval;
		}

		/// <summary>
		/// With header set, the output starts with an XML declaration naming windows-1252; the
		/// Settings block holds the AuxData booleans as lowercase "true" or "false".
		/// </summary>
		public static string MakeAttributesXML(Field[] fields, bool header)
		{
			string retval = "";

			if (header)
			{
				retval += "<?xml version=\"1.0\" encoding=\"windows-1252\"?>\r\n";
			}

			retval += "  <CustomPluginDataAttributes>\r\n";
			retval += "     <Settings>\r\n";
			retval += "        <useGUICaption>" + AuxData.useGUICaption.ToString().ToLower() + "</useGUICaption>\r\n";
			retval += "        <showSideCar>" + AuxData.showSideCar.ToString().ToLower() + "</showSideCar>\r\n";
			retval += "        <showOther>" + AuxData.showOther.ToString().ToLower() + "</showOther>\r\n";
			retval += "     </Settings>\r\n";

			foreach (Field field in fields)
			{


				// Null array slots are skipped rather than written as empty elements.
				if (field != null)
				{
					string caption = System.Security.SecurityElement.Escape(field.Caption);
					if (field.DropDown)
					{
						// Flagged is written through bool.ToString as "True" or "False", which
						// LoadCustomFields lower-cases when reading it back; Domain, FieldName and
						// Caption are escaped for use inside attribute quotes.
						retval += "     <Field Flagged=\"" + field.Flagged + "\" Domain=\"" + System.Security.SecurityElement.Escape(field.Domain) + "\"  FieldName=\"" + System.Security.SecurityElement.Escape(field.FieldName) + "\" Caption=\"" + caption + "\" Dropdown=\"true\">\r\n";
					}
					else
					{
						retval += "     <Field Flagged=\"" + field.Flagged + "\" Domain=\"" + System.Security.SecurityElement.Escape(field.Domain) + "\"  FieldName=\"" + System.Security.SecurityElement.Escape(field.FieldName) + "\" Caption=\"" + caption + "\" Dropdown=\"false\">\r\n";
					}
					if (field.DataSource != null)
					{
						// The data source is nested with a four-space prefix; an empty list still
						// writes an empty DataSource element.
						retval += MakeXMLDataSource("    ", field.DataSource);
					}

					retval += "      </Field>\r\n";
				}
			}

			retval += "  </CustomPluginDataAttributes>\r\n";

			return retval;
		}


	}

	/// <summary>
	/// Holds one custom field's definition, access state and display settings, as filled by
	/// LoadCustomFields and written by MakeAttributesXML.
	/// </summary>
	public class Field
	{
		public bool Flagged = false;
		public string Domain = "";
		public string FieldName = "";
		public string Caption = "";
		public int InternalType = 0;
		public string SideCarType = "";
		/// <summary>
		/// After loading, either key may be null when the derived status leaves that side without a
		/// key.
		/// </summary>
		public string ReadKey = "";
		public string WriteKey = "";
		public string ReadReq = "";
		public string WriteReq = "";
		public bool DropDown = false;
		public string Status = "";
		public bool Backup = true;
		public bool Online = true;
		/// <summary>
		/// Items are written as Item elements and must be strings or null.
		/// </summary>
		public ArrayList DataSource = new ArrayList();
		public string[] FilterCompares = new string[0]; // Global filter comparisons
		public string[] FilterMatches = new string[0]; // Global filter setting matches

		public string CurrentValue = "";

		public string XMLAttributes = "";

		public bool SkipLoad = false;

		public byte[] imageBytes = new byte[0];
	}
}
