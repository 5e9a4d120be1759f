using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using Invelos.DVDProfilerPlugin;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using Microsoft.Win32;


namespace SideCar
{
    [
    Guid("b498be25-8ab3-48a7-b6e6-f9a6af57751f"),
    ComVisible(true)]
    public partial class AuxData : IDVDProfilerPlugin, IDVDProfilerPluginInfo, IDVDProfilerDataAwarePlugin
    {
        /// <summary>
        /// Load combines the two safety flags with |, giving 3, and passes that value both as the
        /// mask and as the options to DVDData.SetInterfaceSafetyOptions.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;

        /// <summary>
        /// Menu action ids given to RegisterMenuItem in Load. The host sends the clicked item's id
        /// back through eMenuItemClicked, and HandleMenuClick compares it with these two values to
        /// choose between the edit window and the data-entry window.
        /// </summary>
        public const int MenuAIDEditCustom = 1;
        public const int MenuAIDDataEntry = 2;

        /// <summary>
        /// Static map from "Domain.FieldName" to the ArrayList of dropdown items, rebuilt by
        /// RebuildGlobalDataSources from the Xattributes global setting. CreateFieldAndFilterA only
        /// checks whether it is empty to decide where filter choices come from. FilterFieldMatch
        /// copies a field's list from it when the key is present.
        /// </summary>
        public static SortedList datasources = new SortedList();
        /// <summary>
        /// SetupDefaultAttrutes replaces default_users with the database user names. The other
        /// default lists seed both the default attribute XML and the filter choices in
        /// CreateFieldAndFilterA. SetupDefaultAttrutes sorts each list in place, so any later
        /// reader sees them in sorted order.
        /// </summary>
        public static ArrayList default_users = new ArrayList() { "" };
        public static ArrayList default_Displaymodes = new ArrayList() { "1080i", "1080p", "4K" };
        public static ArrayList default_Casetypes = new ArrayList() { "Bust", "Wendecover" };
        public static ArrayList default_Filmmodes = new ArrayList() { "Cinemascope", "Panavision", "Todd - AO" };
        public static ArrayList default_features = new ArrayList() { "Play All", "Animated Menus" };
        public static ArrayList default_codecs = new ArrayList() { "VC1", "AVC" };
        public static ArrayList default_audios = new ArrayList() { "Auro-3D", "2.1 Mono", "1.0 Mono", "2.0 Dolby", "Dolby Atmos", "DTS:X", "Sensurround" };
        public static ArrayList default_digital = new ArrayList() { "Disney", "Fox", "iTunes", "Lionsgate", "Paramount", "Sony Pictures", "universal", "Warner Bros.", "Ultraviolet" };

        //===============================================================
        //  DLL Support
        //===============================================================

        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern int SetParent(int child, int parent);



        //===============================================================
        //  Data members
        //===============================================================

        private IDVDInfo dvdid = null;
        private IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Host API object stored by Load. Every other method reaches it through the DVDProfilerAPI
        /// property, so Load has to run before any of them.
        /// </summary>
        private IDVDProfilerAPI dvdProfilerAPI = null;
        internal System.Drawing.ImageConverter PlayBarLargeImage = new System.Drawing.ImageConverter();
        /// <summary>
        /// One-byte arrays that Load passes to SetMenuGlyph as the large and small glyph data for
        /// both menu items.
        /// </summary>
        internal byte[] PBLarge = new byte[1];
        internal System.Drawing.ImageConverter PlayBarSmallImage = new System.Drawing.ImageConverter();
        internal byte[] PBSmall = new byte[1];

        /// <summary>
        /// Handles returned by RegisterMenuItem. Unload unregisters each one only when it is
        /// non-empty, so the edit-menu handle, which is not registered on a Lite database, is
        /// skipped.
        /// </summary>
        private string MenuEditCustom = "";
        private string MenuDataEntry = "";

        /// <summary>
        /// BackedUp remembers a Yes answer to the backup reminder for the rest of this instance.
        /// RestoreInProgress holds between the restore start and end or cancel events, and makes
        /// GetCustomDataXMLForDVD and PopulateProfileCache return empty text. GlobalsExported marks
        /// that the global attribute XML was already appended to an export; the timer tick and
        /// profile selection clear it.
        /// </summary>
        private bool BackedUp = false;
        private bool RestoreInProgress = false;
        private bool GlobalsExported = false;
        /// <summary>
        /// Value returned by ExportsCustomDataXML, which tells the host whether to ask this plugin
        /// for custom XML per profile.
        /// </summary>
        private bool ExportsXMLSwitch = true;

        /// <summary>
        /// Watched events of the last profile passed to GetHTMLForDPVarsDataSection, each a
        /// string[4] of date, event name, user name and notes. The watched_history tag reads this
        /// list, so its output depends on that earlier call.
        /// </summary>
        private ArrayList events = new ArrayList();
        /// <summary>
        /// Field definitions that CustomFields.LoadCustomFields reloads in several methods.
        /// CreateFieldAndFilter and CreateFieldAndFilterA take captions from it, and
        /// GetCustomHTMLParamsForTag reads it without reloading.
        /// </summary>
        private Field[] customfields = new Field[0];

        //===============================================================
        //  DVD Profiler Plugin related stuff
        //===============================================================

        private IDVDProfilerAPI DVDProfilerAPI
        {
            get { return dvdProfilerAPI; }
            set { dvdProfilerAPI = value; }
        }

        /// <summary>
        /// Map from "Domain.FieldName" to the filter token the host returned when the field was
        /// made filterable. The token is needed to remove the filter again, and FilterFieldMatch
        /// searches the values to turn a token back into its field key. Unload clears the map
        /// without removing the filters from the host.
        /// </summary>
        public static SortedList FilterTokens = new SortedList();

        /// <summary>
        /// DVDP390 is true when the host build number is above 1392 (set in Load), and HandleEvent
        /// acts on the backup and restore events only then. GetSettings fills the other three flags
        /// from the Settings element of the attribute XML. useGUICaption decides whether tag and
        /// variable names come from captions or from field names.
        /// </summary>
        public static bool DVDP390 = false;
        public static bool useGUICaption = true;
        public static bool showOther = false;
        public static bool showSideCar = true;

        /// <summary>
        /// Tag names last reported by GetCustomHTMLTagNames, rebuilt from scratch on each call.
        /// </summary>
        public static ArrayList TagNames = new ArrayList();
        /// <summary>
        /// sidcarWriteKey is passed as the write key when fields are created. sidcarReadKey is
        /// passed to every custom-data read and every global-setting read in this class.
        /// </summary>
        internal static string sidcarWriteKey = "protectedwritekey";
        internal static string sidcarReadKey = "";
        //===============================================================
        //  Default XML creation stuff
        //===============================================================
        // Devs: 
        // Note that all descriptions, tags and captions can be changed by the user as needed.

        private string XmlEscape(string unescaped)
        {
            // Assigning InnerText and reading InnerXml back lets the XML writer do the escaping.
            // For example, "a<b & c" becomes "a&lt;b &amp; c".
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateElement("root");
            node.InnerText = unescaped;
            return node.InnerXml;
        }

        private static string JsEncode(string value)
        {
            if (value == null) return "";
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    case '&': sb.Append("\\u0026"); break;
                    default:
                        // U+2028 and U+2029 are escaped as well, because JavaScript before ES2019
                        // treats them as line terminators that may not appear inside a string
                        // literal.
                        if (ch < 0x20 || ch == '\u2028' || ch == '\u2029')
                            sb.AppendFormat("\\u{0:x4}", (int)ch);
                        else
                            sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends a JavaScript constructor function to ret that copies each parameter onto this.
        /// For DP_WatchedEvent with {date, notes}, the text is "function
        /// DP_WatchedEvent(date,notes" plus a tab and ")", followed by a body holding "this.date =
        /// date;" and "this.notes = notes;". FillDPArray later calls such a constructor with one
        /// string per parameter, so the order of variables sets the order of those arguments.
        /// </summary>
        private void MakeFunction(string name, string[] variables, ref string ret)
        {
            string functionsig = "\r\n\tfunction " + name + "(";
            string varssig = "";
            for (int i = 0; i < variables.Length; i++)
            {
                functionsig += (i == 0 ? "" : ",") + variables[i];
                varssig += "\t\tthis." + variables[i] + " = " + variables[i] + ";\r\n";
            }
            ret = ret + functionsig + "\t)\r\n\t{\r\n" + varssig + "\t}\r\n";
        }

        /// <summary>
        /// Reads a string-array custom field and returns its items as quoted JavaScript string
        /// literals joined by commas, with no brackets: {a, b} gives "a","b". An empty array gives
        /// an empty string. Any failure, such as a non-string item, also gives an empty string, so
        /// a tag never receives half a list.
        /// </summary>
        private string HTMLArrayFromField(IDVDInfo SourceDVD, string domain, string fieldname, string readkey)
        {
            string ret = string.Empty;
            try
            {
                // A null result casts to object[] without error, but AddRange then throws, and the
                // catch turns that into an empty string.
                object[] customdata = (object[])SourceDVD.GetCustomStringArray(domain, fieldname, sidcarReadKey);
                ArrayList a = new ArrayList();
                a.AddRange(customdata);
                ret = "";
                foreach (string s in a)
                {
                    // The first item is written without a comma because ret is still empty at that
                    // point. After the first item ret is never empty again, even if that item was
                    // an empty string, because the literal includes its quotes.
                    ret += (ret == "" ? "" : ",") + "\"" + JsEncode(s) + "\"";
                }
            }
            catch
            {
                ret = string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Wraps each array item in an Item element under an element named after the field. Items
        /// are escaped for XML. Any failure gives an empty string, so no partial element is
        /// returned.
        /// </summary>
        private string XMLArrayFromField(IDVDInfo SourceDVD, string domain, string fieldname, string readkey)
        {
            string ret = string.Empty;
            try
            {
                object[] customdata = (object[])SourceDVD.GetCustomStringArray(domain, fieldname, sidcarReadKey);
                ArrayList a = new ArrayList();
                a.AddRange(customdata);
                // For field UserList1 holding {a&b}, the result is <UserList1>, then
                // <Item>a&amp;b</Item>, then </UserList1>, each on its own line.
                ret += "<" + fieldname + ">\r\n";
                foreach (string s in a)
                {
                    ret += "  <Item>" + XmlEscape(s) + "</Item>\r\n";
                }
                ret += "</" + fieldname + ">\r\n";
            }
            catch
            {
                ret = string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Appends a JavaScript array declaration with one assignment per item. For DP_Features and
        /// {Play All, VC1}, it writes var DP_Features = new Array(2); then DP_Features[0] = "Play
        /// All"; and DP_Features[1] = "VC1";, each value passed through JsEncode. CopyTo into a
        /// string[] requires every item to be a string; any other item throws, and the caller's
        /// catch handles it.
        /// </summary>
        private void FillListArray(ArrayList dataarray, string arrayname, ref string ret)
        {
            ret += "\r\n\tvar " + arrayname + " = new Array(" + dataarray.Count.ToString() + ");\r\n";
            string[] items = new string[dataarray.Count];
            dataarray.CopyTo(items);
            int j = 0;
            foreach (string s in items)
            {
                ret += "\t" + arrayname + "[" + j.ToString() + "] = \"" + JsEncode(s) + "\";\r\n";
                j++;
            }
            ret += "\r\n";
        }

        /// <summary>
        /// Appends an array of constructed objects: element j becomes new functionname(...), with
        /// the JsEncode-quoted strings of dataarray[j] as arguments, so every element must be a
        /// string[]. With one event {d, n, u, x} it writes DP_WatchedEvents[0] = new
        /// DP_WatchedEvent("d","n","u","x");. That matches the four-parameter constructor
        /// MakeFunction emits in the function section.
        /// </summary>
        private void FillDPArray(ArrayList dataarray, string arrayname, string functionname, ref string ret)
        {
            ret += "\r\n\tvar " + arrayname + " = new Array(" + dataarray.Count.ToString() + ");\r\n";
            for (int j = 0; j < dataarray.Count; j++)
            {
                ret += "\t" + arrayname + "[" + j.ToString() + "] = new " + functionname + "(";
                string[] e = (string[])dataarray[j];
                int i = 0;
                foreach (string s in e)
                {
                    ret += (i > 0 ? "," : "") + "\"" + JsEncode(s) + "\"";
                    i++;
                }
                ret += ");\r\n";
            }
        }

        public bool ExportsCustomDataXML()
        {
            return ExportsXMLSwitch;
        }

        /// <summary>
        /// Called by the host per profile during XML export, and returns the flagged fields'
        /// elements built by PopulateProfileCache in DVDXml mode. On the first call after
        /// GlobalsExported was cleared, it also appends the XML from
        /// CustomFields.MakeAttributesXML, so the globals appear once rather than in every profile.
        /// A ten-second timer then clears the flag. During a restore it returns an empty string
        /// without reading the profile.
        /// </summary>
        public string GetCustomDataXMLForDVD(IDVDInfo SourceDVD)
        {
            if (!RestoreInProgress)
            {
                string myoutput = "";

                bool handled = true;

                myoutput += PopulateProfileCache(SourceDVD, ref customfields, "", "", "DVDXml", ref handled);

                if (!GlobalsExported)
                {
                    // SideCar handles global database settings
                    // These are set up via Create Custom Fields, etc.

                    myoutput += CustomFields.MakeAttributesXML(customfields, false);

                    // Timer here resolves to the Windows Forms timer, whose Tick runs on the UI
                    // thread. A new timer is created each time the globals are appended, and
                    // turnoff_Tick stops the one that fired.
                    Timer turnoff;
                    turnoff = new Timer();

                    turnoff.Interval = 10000;
                    turnoff.Start();
                    turnoff.Tick += new EventHandler(turnoff_Tick);
                }

                // The flag is set on every call made outside a restore, so profiles exported
                // within the ten seconds skip the global attributes.
                GlobalsExported = true;
                return myoutput;
            }
            else
                return "";
        }

        /// <summary>
        /// Clears GlobalsExported ten seconds after the globals were appended, so an export started
        /// after that includes them again. It stops the timer that raised the event, reached
        /// through sender.
        /// </summary>
        void turnoff_Tick(object sender, EventArgs e)
        {
            GlobalsExported = false;
            ((Timer)sender).Stop();
        }

        /// <summary>
        /// Flagged fields get their data source refreshed. Unflagged fields that still have a
        /// filter registered have it removed by the token stored under their "Domain.FieldName" key.
        /// </summary>
        public void ApplyFlagsandDatasources(ref Field[] customfields)
        {
            string key;
            foreach (Field f in customfields)
            {
                if (f.Flagged)
                {
                    f.DataSource = (ArrayList)HtmlData.GetGlobalDataSource(DVDProfilerAPI, f.Domain, f.FieldName, new ArrayList() { "" });
                }
                else
                {
                    key = f.Domain + "." + f.FieldName;
                    if (FilterTokens.ContainsKey(key))
                    {
                        // The token is removed from the host, but the entry stays in FilterTokens.
                        DVDProfilerAPI.RemoveCustomFilterField((string)FilterTokens[key]);
                    }
                }
            }
        }

        /// <summary>
        /// Shared formatter for flagged custom fields, where getmode selects the output. Init only
        /// loads CurrentValue and image bytes, and DVDXml writes one XML element per field. TagHTML
        /// writes the value of the single field named tagname, and Data writes JavaScript var
        /// statements. Any other mode, such as Functions, writes nothing per field but still
        /// refreshes each flagged field's DataSource and sets handled.
        /// </summary>
        public string PopulateProfileCache(IDVDInfo SourceDVD, ref Field[] customfields, string tagname, string FullTag, string getmode, ref bool handled)
        {
            string returnstatement = "";
            if (!RestoreInProgress)
            {
                IDVDInfo sourceDVD = null;
                // A null profile means the one currently displayed in the host, so callers without
                // a profile in hand still get values.
                if (SourceDVD == null)
                {
                    sourceDVD = DVDProfilerAPI.GetDisplayedDVD();
                }
                else
                {
                    sourceDVD = SourceDVD;
                }

                // Definitions are reloaded into the caller's array on each call, before any field
                // is read.
                CustomFields.LoadCustomFields(DVDProfilerAPI, true, false, ref customfields);

                try
                {
                    string name;
                    foreach (Field df in customfields)
                    {
                        // Names use the caption with spaces turned into underscores when
                        // useGUICaption is set, and the field name otherwise. The caption User
                        // Bool 1 gives User_Bool_1, so Data mode writes var DP_User_Bool_1 =
                        // "true";.
                        name = useGUICaption ? df.Caption.Replace(" ", "_") : df.FieldName;
                        if (df.Flagged)
                        {
                            // In TagHTML mode, only the field whose name equals tagname exactly,
                            // including case, is processed. Every other mode takes all flagged
                            // fields.
                            if (getmode != "TagHTML" || (getmode == "TagHTML" && tagname == name))
                            {
                                df.DataSource = (ArrayList)HtmlData.GetGlobalDataSource(DVDProfilerAPI, df.Domain, df.FieldName, new ArrayList() { "" });
                                // handled ends with the outcome of the last qualifying field: true
                                // for a known SideCarType, false when the default branch below
                                // meets an unknown one.
                                handled = true;
                                // Each type branch reads the stored value with a type-specific
                                // default (empty string, false, DateTime.MinValue, 0, or 1 for
                                // both integer types) and formats it for the mode. The catch
                                // blocks add an empty element in DVDXml mode, so the export keeps
                                // an element for every flagged field. Other modes add nothing for
                                // a field whose read failed.
                                switch (df.SideCarType)
                                {
                                    case "String":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    // Only text values go through XmlEscape. Booleans,
                                                    // dates and numbers are written exactly as their
                                                    // ToString output.
                                                    returnstatement += "   <" + df.FieldName + ">" + XmlEscape(df.CurrentValue) + "</" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    // TagHTML output is inserted straight into the page,
                                                    // so text values are HTML-encoded; a<b appears as
                                                    // a&lt;b.
                                                    returnstatement += System.Net.WebUtility.HtmlEncode(df.CurrentValue);
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    // Data mode writes a tab-indented var statement. A
                                                    // stored value a"b becomes var DP_Name = "a\"b";.
                                                    returnstatement += "	var DP_" + name + " = \"" + JsEncode(df.CurrentValue) + "\";\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "Boolean":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    // bool.ToString gives True or False, and lowering it
                                                    // yields the lowercase literals used in XML and
                                                    // JavaScript. A missing value reads as false.
                                                    df.CurrentValue = sourceDVD.GetCustomBool(df.Domain, df.FieldName, sidcarReadKey, false).ToString().ToLower();
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomBool(df.Domain, df.FieldName, sidcarReadKey, false).ToString().ToLower();
                                                    returnstatement += "   <" + df.FieldName + ">" + df.CurrentValue + "</" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomBool(df.Domain, df.FieldName, sidcarReadKey, false).ToString().ToLower();
                                                    returnstatement += df.CurrentValue;
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomBool(df.Domain, df.FieldName, sidcarReadKey, false).ToString().ToLower();
                                                    returnstatement += "	var DP_" + name + " = \"" + df.CurrentValue + "\";\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "DateTime":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    // A missing date reads as DateTime.MinValue, so it
                                                    // prints as the short date of 1 January of year 1 in
                                                    // the current culture's format rather than as empty
                                                    // text.
                                                    df.CurrentValue = sourceDVD.GetCustomDateTime(df.Domain, df.FieldName, sidcarReadKey, DateTime.MinValue).ToShortDateString();
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomDateTime(df.Domain, df.FieldName, sidcarReadKey, DateTime.MinValue).ToShortDateString();
                                                    returnstatement += "   <" + df.FieldName + ">" + df.CurrentValue + "</" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomDateTime(df.Domain, df.FieldName, sidcarReadKey, DateTime.MinValue).ToShortDateString();
                                                    returnstatement += df.CurrentValue;
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomDateTime(df.Domain, df.FieldName, sidcarReadKey, DateTime.MinValue).ToShortDateString();
                                                    returnstatement += "	var DP_" + name + " = \"" + df.CurrentValue + "\";\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "Currency":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    // A missing amount reads as the default 0, so a
                                                    // profile without a value and one with a zero amount
                                                    // produce the same text.
                                                    df.CurrentValue = sourceDVD.GetCustomCurrency(df.Domain, df.FieldName, sidcarReadKey, 0).ToString();
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomCurrency(df.Domain, df.FieldName, sidcarReadKey, 0).ToString();
                                                    returnstatement += "   <" + df.FieldName + ">" + df.CurrentValue + "</" + df.FieldName + ">";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomCurrency(df.Domain, df.FieldName, sidcarReadKey, 0).ToString();
                                                    returnstatement += df.CurrentValue;
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomCurrency(df.Domain, df.FieldName, sidcarReadKey, 0).ToString();
                                                    returnstatement += "	var DP_" + name + " = \"" + df.CurrentValue + "\";\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "Integer":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    // Integer fields default to 1 when no value is
                                                    // stored, not 0, and Integer Dropdown uses the same
                                                    // default.
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    returnstatement += "   <" + df.FieldName + ">" + df.CurrentValue + "</" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    returnstatement += df.CurrentValue;
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    returnstatement += "	var DP_" + name + " = \"" + df.CurrentValue + "\";\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "Integer Dropdown":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    // Integer Dropdown exports put the stored value in a
                                                    // Value element and append the field's dropdown
                                                    // items through MakeDataSource, so the XML carries
                                                    // both the choice and its list.
                                                    returnstatement += "   <" + df.FieldName + ">\r\n";
                                                    returnstatement += "   <Value>" + df.CurrentValue + "</Value>\r\n";
                                                    returnstatement += MakeDataSource("     ", df.DataSource);
                                                    returnstatement += "   </" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    returnstatement += df.CurrentValue;
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomInt(df.Domain, df.FieldName, sidcarReadKey, 1).ToString();
                                                    // Data mode emits two variables, DP_<name>_value and
                                                    // DP_<name>_datasource. Items {a, b} give var
                                                    // DP_X_datasource = new Array("a","b");.
                                                    returnstatement += "	var DP_" + name + "_value = \"" + df.CurrentValue + "\";\r\n";
                                                    string itemlist = "";
                                                    foreach (string s in df.DataSource)
                                                    {
                                                        itemlist += (itemlist == "" ? "" : ",") + "\"" + JsEncode(s) + "\"";
                                                    }
                                                    returnstatement += "	var DP_" + name + "_datasource = new Array(" + itemlist + ");\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "List":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                // List fields hold string arrays. DVDXml and TagHTML
                                                // therefore read them through XMLArrayFromField and
                                                // HTMLArrayFromField, which return empty text on
                                                // failure, and Init loads nothing for them.
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   " + XMLArrayFromField(sourceDVD, df.Domain, df.FieldName, sidcarReadKey);
                                                    break;
                                                case "TagHTML":
                                                    returnstatement += HTMLArrayFromField(sourceDVD, df.Domain, df.FieldName, sidcarReadKey);
                                                    break;
                                                case "Data":
                                                    // Data mode writes the field's dropdown items, not
                                                    // the profile's stored list. CurrentValue falls back
                                                    // to the first item, and an empty DataSource throws
                                                    // here, leaving no output for this field.
                                                    if (df.CurrentValue == null) { df.CurrentValue = df.DataSource[0].ToString(); }
                                                    FillListArray(df.DataSource, "DP_" + name, ref returnstatement);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "String Dropdown":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    break;
                                                case "DVDXml":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    returnstatement += "   <" + df.FieldName + ">\r\n";
                                                    // The chosen text is XML-escaped here;
                                                    // MakeDataSource escapes the items.
                                                    returnstatement += "   <Value>" + XmlEscape(df.CurrentValue) + "</Value>\r\n";
                                                    returnstatement += MakeDataSource("     ", df.DataSource);
                                                    returnstatement += "   </" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    returnstatement += System.Net.WebUtility.HtmlEncode(df.CurrentValue);
                                                    break;
                                                case "Data":
                                                    df.CurrentValue = sourceDVD.GetCustomString(df.Domain, df.FieldName, sidcarReadKey, "");
                                                    returnstatement += "	var DP_" + name + " = \"" + JsEncode(df.CurrentValue) + "\";\r\n";
                                                    string itemlist = "";
                                                    foreach (string s in df.DataSource)
                                                    {
                                                        itemlist += (itemlist == "" ? "" : ",") + "\"" + JsEncode(s) + "\"";
                                                    }
                                                    returnstatement += "	var DP_" + name + "_datasource = new Array(" + itemlist + ");\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    case "Image":
                                        try
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    // Init only checks that the stored bytes decode.
                                                    // Bytes that are not an image still yield
                                                    // BytesToImage's blank 16-by-16 bitmap and are
                                                    // stored. Null bytes make the MemoryStream
                                                    // constructor throw, so the catch runs and
                                                    // imageBytes keeps its earlier value.
                                                    byte[] storedbytes = (byte[])sourceDVD.GetCustomByteArray(df.Domain, df.FieldName, sidcarReadKey);
                                                    using (System.Drawing.Image decoded = BytesToImage(storedbytes))
                                                        new Bitmap(decoded).Dispose();
                                                    df.imageBytes = storedbytes;
                                                    break;
                                                case "DVDXml":
                                                    byte[] xmlbytes = (byte[])sourceDVD.GetCustomByteArray(df.Domain, df.FieldName, sidcarReadKey);
                                                    Bitmap xmlimage = new Bitmap(BytesToImage(xmlbytes));
                                                    df.imageBytes = xmlbytes;
                                                    // With 0, 0, SetupMemImage applies its default size
                                                    // rule. The returned data URI includes its own
                                                    // double quotes, and those quotes become part of the
                                                    // XML element text.
                                                    string xmlimagecode = SetupMemImage(ref xmlimage, 0, 0);
                                                    returnstatement += "   <" + df.FieldName + ">" + xmlimagecode + "</" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    // Height and width come from tag attributes such as
                                                    // Height="200". The regex allows any text between
                                                    // the name and ="digits", and IgnoreCase lets HEIGHT
                                                    // match too. A missing attribute keeps 500, so a tag
                                                    // with only Height="200" fits the image into 500 by
                                                    // 200 while keeping its aspect ratio.
                                                    Regex regexh = new Regex("height(.*?)=\"([0-9]+)\"", RegexOptions.IgnoreCase);
                                                    Regex regexw = new Regex("width(.*?)=\\\"([0-9]+)\"", RegexOptions.IgnoreCase);
                                                    int h = 500, w = 500;

                                                    if (regexh.IsMatch(FullTag))
                                                    {
                                                        string height = regexh.Match(FullTag).Groups[2].Value;
                                                        h = int.Parse(height);
                                                    }
                                                    if (regexw.IsMatch(FullTag))
                                                    {
                                                        string width = regexw.Match(FullTag).Groups[2].Value;
                                                        w = int.Parse(width);
                                                    }
                                                    byte[] tagbytes = (byte[])sourceDVD.GetCustomByteArray(df.Domain, df.FieldName, sidcarReadKey);
                                                    Bitmap tagimage = new Bitmap(BytesToImage(tagbytes));
                                                    // The data URI already carries its quotes, so plain
                                                    // concatenation forms
                                                    // src="data:image/jpeg;base64,...". The caption is
                                                    // HTML-encoded for the alt text.
                                                    string tagimagecode = SetupMemImage(ref tagimage, w, h);
                                                    returnstatement += "<img alt=\"" + System.Net.WebUtility.HtmlEncode(df.Caption) + "\" src=" + tagimagecode + "></img>";
                                                    break;
                                                case "Data":
                                                default:
                                                    break;
                                            }
                                        }
                                        catch
                                        {
                                            switch (getmode)
                                            {
                                                case "Init":
                                                    break;
                                                case "DVDXml":
                                                    returnstatement += "   <" + df.FieldName + "></" + df.FieldName + ">\r\n";
                                                    break;
                                                case "TagHTML":
                                                    // On failure, an img with an empty PNG data URI is
                                                    // written, so the page still gets an image element
                                                    // carrying the caption as alt text.
                                                    returnstatement += "<img alt=\"" + System.Net.WebUtility.HtmlEncode(df.Caption) + "\" src=\"data:image/png;base64,\"/>";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    default:
                                        handled = false;
                                        break;
                                }
                            }
                        }
                    }
                    return returnstatement;
                }
                catch
                {
                    // Errors outside the per-type try blocks land here, such as a null Caption or
                    // a DataSource that is not an ArrayList. Everything built so far is then
                    // discarded.
                    return string.Empty;
                }
            }
            else
                return returnstatement;
        }

        /// <summary>
        /// Host callback for a plugin tag in an HTML window. The switch handles the built-in tags
        /// case-insensitively and sets Handled. PopulateProfileCache in TagHTML mode then appends
        /// the value of any custom field whose name equals TagName and sets Handled to true for it.
        /// An exception shows the host's last error in a message box and returns null with Handled
        /// false.
        /// </summary>
        public string GetHTMLForTag(string TagName, string FullTag, IDVDInfo SourceDVD, IDVDInfo CompareDVD, out bool Handled)
        {
            string ret = null;
            if (String.IsNullOrEmpty(TagName) == false)
            {
                //Let's see if we're one of ours
                try
                {
                    switch (TagName.ToLower())
                    {
                        // With an empty FullTag, no XML is read, and the result is just what
                        // PopulateProfileCache appends. Otherwise the attribute checks remove
                        // spaces and lower the case first, so PersonalInfo = "False" also selects
                        // GetXML(false). Any other value, or no attribute, gives GetXML(true).
                        case "xml":
                            // show escaped XML or raw XML based on the params
                            if (!String.IsNullOrEmpty(FullTag))
                            {
                                // per-record PersonalInfo
                                if (FullTag.ToLower().Replace(" ", "").Contains("personalinfo=\"false\""))
                                {
                                    ret = SourceDVD.GetXML(false);
                                }
                                else
                                    ret = SourceDVD.GetXML(true);
                                //XPath

                                if (FullTag.ToLower().Replace(" ", "").Contains("xpath=\""))
                                {
                                    // The expression is taken from the original FullTag, where the
                                    // regex needs xpath=" written without spaces. When it does not
                                    // match, ret keeps the full XML.
                                    Regex regexxpath = new Regex("xpath=\"(.*?)\"", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                                    try
                                    {
                                        if (regexxpath.IsMatch(FullTag))
                                        {
                                            XmlDocument parser = new XmlDocument();
                                            parser.LoadXml(ret);
                                            // Each matching node's OuterXml goes on its own line,
                                            // and a query with no matches gives an empty string.
                                            // Parse or XPath errors are shown as a host
                                            // notification and leave the full XML in place,
                                            // because ret is cleared only after the query
                                            // succeeds.
                                            XmlNodeList matches = parser.SelectNodes(regexxpath.Match(FullTag).Groups[1].Value);
                                            ret = "";
                                            foreach (XmlNode node in matches)
                                            {
                                                ret += node.OuterXml + "\r\n";
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        DVDProfilerAPI.ShowNotification(ex.Message, "Warning");
                                    }
                                }

                                //Escaped
                                if (!FullTag.ToLower().Replace(" ", "").Contains("escaped=\"false\""))
                                {
                                    // Escaping is on unless Escaped="false" is given, so by
                                    // default the markup shows as visible text in the page rather
                                    // than being parsed as elements.
                                    ret = XmlEscape(ret);
                                }
                            }

                            Handled = true;
                            break;
                        case "watched_history":
                            // ret is null here, and += on a null string treats it as empty, so the
                            // output starts with <EVENTS>. Each entry of events becomes an EVENT
                            // element, with its second and third strings written into USERFIRST
                            // and USERLAST.
                            ret += "<EVENTS>\r\n";

                            for (int j = 0; j < events.Count; j++)
                            {
                                ret += " <EVENT>\r\n";
                                string[] b = (string[])events[j];
                                ret = ret + "  <DATE>" + b[0] + "</DATE>\r\n";
                                ret = ret + "  <USERFIRST>" + b[1] + "</USERFIRST>\r\n";
                                ret = ret + "  <USERLAST>" + b[2] + "</USERLAST>\r\n";
                                ret = ret + "  <NOTES>" + b[3] + "</NOTES>\r\n";

                                ret += " </EVENT>\r\n";
                            }

                            ret += "</EVENTS>\r\n";
                            Handled = true;
                            break;
                        case "retailer_type":
                            ret += SourceDVD.GetPurchasePlaceIsOnline() ? "Online" : "Local";

                            Handled = true;
                            break;
                        case "retailer_website":
                            ret += System.Net.WebUtility.HtmlEncode(SourceDVD.GetPurchasePlaceWebsite());

                            Handled = true;
                            break;
                        case "parent_profile":
                            ret += SourceDVD.GetParentProfileID();

                            Handled = true;
                            break;

                        default:
                            Handled = false;
                            break;
                    }
                    // This runs for every tag, including the built-in ones, so a custom field
                    // whose computed name equals a built-in tag name adds its value after the
                    // built-in output.
                    ret += PopulateProfileCache(SourceDVD, ref customfields, TagName, FullTag, "TagHTML", ref Handled);
                }
                catch
                {
                    MessageBox.Show(DVDProfilerAPI.GetLastError());
                    Handled = false;
                    ret = null;
                }
            }
            else
            {
                Handled = false;
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Builds the JavaScript function section. It first writes the DP_WatchedEvent constructor
        /// that FillDPArray calls in the data section, then calls PopulateProfileCache in Functions
        /// mode. That mode adds no text but refreshes the flagged fields' data sources. dvdid
        /// supplies the profile, and a null dvdid falls back to the displayed DVD.
        /// </summary>
        public String GetHTMLForDPVarsFunctionSection()
        {
            string ret = string.Empty;
            bool handled = true;

            MakeFunction("DP_WatchedEvent", new string[] { "date", "userfirst", "userlast", "notes" }, ref ret);

            ret += PopulateProfileCache(dvdid, ref customfields, "", "", "Functions", ref handled);

            return ret;
        }

        /// <summary>
        /// Builds the JavaScript data section for one profile. It first replaces the events list
        /// with this profile's watched events (event type 2). It then writes DP_Parent_Profile,
        /// DP_Retailer_Type and DP_Retailer_Website, the DP_WatchedEvents array and the Data-mode
        /// field variables. An exception ends the build and returns whatever text was produced up
        /// to that point.
        /// </summary>
        public String GetHTMLForDPVarsDataSection(IDVDInfo SourceDVD, IDVDInfo CompareDVD)
        {
            string ret = string.Empty;
            bool handled = true;

            int eventcount = SourceDVD.GetEventCount();
            events = new ArrayList();
            string eventname = "";
            string username = "";
            string notes = "";
            int eventtype = 0;
            DateTime dt = DateTime.Now;
            try
            {
                for (int i = 0; i < eventcount; i++)
                {
                    SourceDVD.GetEventByIndex(i, out eventname, out username, out eventtype, out dt, out notes);

                    if (eventtype == 2) //watched
                    {
                        // Each event is stored as four strings in the parameter order of
                        // DP_WatchedEvent, because FillDPArray passes them to that constructor in
                        // this order.
                        events.Add(new string[] { dt.ToString(), eventname, username, notes });
                    }
                }

                // The retailer type is one of two fixed words, so only the parent id and website
                // need JsEncode.
                ret += "	var DP_Parent_Profile = \"" + JsEncode(SourceDVD.GetParentProfileID()) + "\";\r\n";
                ret += "	var DP_Retailer_Type = \"" + (SourceDVD.GetPurchasePlaceIsOnline() ? "Online" : "Local") + "\";\r\n";
                ret += "	var DP_Retailer_Website = \"" + JsEncode(SourceDVD.GetPurchasePlaceWebsite()) + "\";\r\n";

                FillDPArray(events, "DP_WatchedEvents", "DP_WatchedEvent", ref ret);
                ret += PopulateProfileCache(SourceDVD, ref customfields, "", "", "Data", ref handled);
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Reports the tag names the host should offer: five built-in tags first, then the computed
        /// name of every flagged field in the SideCar or SideCarUser domain whose caption is
        /// non-empty. It also sets dvdid to the displayed DVD and reloads customfields.
        /// GetCustomHTMLParamsForTag then reads those fields without reloading them.
        /// </summary>
        public object GetCustomHTMLTagNames()
        {
            TagNames = new ArrayList();
            // Extra Attributes
            TagNames.Add("XML");

            // Special Attributes
            TagNames.Add("Watched_History");
            TagNames.Add("Retailer_Website");
            TagNames.Add("Retailer_Type");
            TagNames.Add("Parent_Profile");

            dvdid = DVDProfilerAPI.GetDisplayedDVD();
            CustomFields.LoadCustomFields(DVDProfilerAPI, true, false, ref customfields);

            string name;
            foreach (Field df in customfields)
            {
                name = useGUICaption ? df.Caption.Replace(" ", "_") : df.FieldName;
                if (df.Flagged)
                {
                    if (df.Domain == "SideCar" || df.Domain == "SideCarUser")
                    {
                        if (!string.IsNullOrEmpty(df.Caption))
                            TagNames.Add(name);
                    }
                }
            }
            return TagNames.ToArray();
        }

        public object GetCustomHTMLParamsForTag(string TagName)
        {
            // An unmatched tag gets a one-element array holding null, and the XML tag gets its
            // three parameter names. Any field in customfields whose computed name equals TagName,
            // compared case-sensitively, gets Height and Width instead. That also replaces the XML
            // list if a field's computed name is XML.
            object ret = new object[1];

            if (String.IsNullOrEmpty(TagName) == false)
            {
                switch (TagName.ToLower())
                {
                    case "xml":
                        ret = new object[] { "Escaped", "PersonalInfo", "XPath" };
                        break;
                    default:
                        break;
                }

                string name;
                foreach (Field df in customfields)
                {
                    name = useGUICaption ? df.Caption.Replace(" ", "_") : df.FieldName;
                    {
                        if (name == TagName)
                        {
                            // Adjust these for maximum width and height per DVD rec.
                            ret = new object[] { "Height", "Width" };
                            break;

                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Host callback deciding whether TestDVD passes a filter. The token is turned back into
        /// its Domain.FieldName key by searching the FilterTokens values, and a token not found
        /// there returns false. The greedy regex splits the key at its last dot, so
        /// SideCarUser.UserList1 gives domain SideCarUser and field UserList1. isMatch starts false
        /// and is assigned only in the List Contains and String Dropdown Equals branches.
        /// </summary>
        public bool FilterFieldMatch(string FieldFilterToken, int ComparisonTypeIndex, object ComparisonValue, IDVDInfo TestDVD)
        {
            bool isMatch = false;

            // Definitions are reloaded into HtmlData.CustomDataFields on every call, before the
            // field is looked up.
            CustomFields.LoadCustomFields(DVDProfilerAPI, false, false, ref HtmlData.CustomDataFields);
            Regex thefilters = new Regex(@"(.*)\.(.*)");
            // IndexOfValue scans the values in key order, so if two keys held the same token, the
            // first key in sorted order would win.
            int i = FilterTokens.IndexOfValue(FieldFilterToken);
            if (i >= 0)
            {
                string key = (string)FilterTokens.GetKey(i);
                if (thefilters.IsMatch(key))
                {
                    string domain = thefilters.Match(key).Groups[1].Value;
                    string fieldname = thefilters.Match(key).Groups[2].Value;
                    object fieldvalue = "";
                    object inputvalue = "";
                    foreach (Field df in HtmlData.CustomDataFields)
                    {
                        if (df.Domain == domain & df.FieldName == fieldname)
                        {
                            // When datasources has an entry for the field, that list replaces the
                            // field's DataSource. The String Dropdown branch indexes into this
                            // list.
                            if (datasources.ContainsKey(df.Domain + "." + df.FieldName))
                            {
                                df.DataSource = (ArrayList)datasources[df.Domain + "." + df.FieldName];
                            }
                            switch (df.SideCarType)
                            {
                                case "String":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "Integer":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "Boolean":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "DateTime":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "Currency":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "List":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Contains
                                        case 0:
                                            // Contains compares ComparisonValue's text with each
                                            // stored item exactly, including case, so a profile
                                            // holding Play All matches Play All but not play all.
                                            object[] listitems = (object[])TestDVD.GetCustomStringArray(df.Domain, df.FieldName, sidcarReadKey);

                                            df.DataSource = new ArrayList();
                                            df.DataSource.AddRange(listitems);
                                            isMatch = df.DataSource.Contains(ComparisonValue.ToString());

                                            break;
                                        //Does Not Contain
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "String Dropdown":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            // The comparison value is the index of the chosen
                                            // filter choice, given as text. If the data source
                                            // contains an empty item, the index is shifted by one,
                                            // so with {"", A, B} index 0 selects A. The profile
                                            // matches when its stored string equals that item
                                            // exactly. A non-numeric value, or an index that runs
                                            // past the list after the shift, gives false.
                                            int comparisonindex = 0;
                                            int.TryParse(ComparisonValue.ToString(), out comparisonindex);

                                            if (comparisonindex >= 0)
                                            {
                                                if (comparisonindex < df.DataSource.Count)
                                                {
                                                    int index = 0;
                                                    if (int.TryParse(ComparisonValue.ToString(), out index))
                                                    {
                                                        if (df.DataSource.Contains(""))
                                                            index += 1;
                                                        if (index < df.DataSource.Count)
                                                        {
                                                            inputvalue = df.DataSource[index].ToString();
                                                            fieldvalue = TestDVD.GetCustomString(domain, fieldname, sidcarReadKey, "");
                                                            isMatch = fieldvalue.ToString() == inputvalue.ToString();
                                                        }
                                                    }

                                                }
                                            }
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "Integer Dropdown":
                                    switch (ComparisonTypeIndex)
                                    {
                                        //Equals
                                        case 0:
                                            break;
                                        //Not Equals
                                        case 1:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            return isMatch;
        }

        #region Create Custom Fields, etc
        /// <summary>
        /// Ensures every plugin field exists with its storage options and filter. It collects user
        /// names as First Last and seeds the Xattributes setting with default XML when it is empty.
        /// It writes the setting back and rebuilds datasources and customfields before the field
        /// calls, because those calls read captions and filter choices from them. Dropdown and list
        /// fields are created inside try blocks that show a message box when a host call throws.
        /// </summary>
        public void CreateCustomFields(IDVDProfilerAPI DVDProfilerAPI, bool loading)
        {
            string dbpath = "";
            string thisid = "";
            bool isLite = false;

            DVDProfilerAPI.GetCurrentDatabaseInformation(out dbpath, out isLite, out thisid);
            // Each id becomes first name, a space and last name, so a user with an empty last name
            // gives a trailing space.
            int[] userids = (int[])DVDProfilerAPI.GetUserIDs(false, false, false);
            ArrayList users = new ArrayList();
            foreach (int v in userids)
            {
                IDVDProfilerUser user = DVDProfilerAPI.GetUserByID(v);
                users.Add(user.GetFirstName() + " " + user.GetLastName());
            }
            //Load the datasources from the Attributes setting, if provided.
            //The datasources live in the datasources sorted list.
            string xattributes = DVDProfilerAPI.GetGlobalSetting("SideCar", "Xattributes", sidcarReadKey, "");

            if (String.IsNullOrEmpty(xattributes))
            {
                xattributes = SetupDefaultAttrutes(users);
            }

            //End load datasources
            DVDProfilerAPI.SetGlobalSetting("SideCar", "Xattributes", xattributes, "", "protectedWrite");
            // Rebuilding after the write means that on a fresh database, datasources holds the
            // seeded default lists before any dropdown filter is registered.
            RebuildGlobalDataSources(DVDProfilerAPI, ref datasources);
            CustomFields.LoadCustomFields(DVDProfilerAPI, true, false, ref customfields);
            //Number of Copies
            CreateFieldAndFilter("SideCar", "NumCopies", (int)dpFieldDataType.dpInteger, "Number Of Copies", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserINT1", (int)dpFieldDataType.dpInteger, "User Integer 1", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserINT2", (int)dpFieldDataType.dpInteger, "User Integer 2", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCar", "DVDOwner", (int)dpFieldDataType.dpString, "DVD Owner", true, true, sidcarReadKey, sidcarWriteKey, loading);

            CreateFieldAndFilter("SideCar", "AltEAN", (int)dpFieldDataType.dpString, "Alternate  EAN", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCar", "DCopyCode", (int)dpFieldDataType.dpString, "Digital Copy Code", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserString1", (int)dpFieldDataType.dpString, "User String 1", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserString2", (int)dpFieldDataType.dpString, "User String 2", true, true, sidcarReadKey, sidcarWriteKey, loading);
            try{
                // String dropdown fields pass 4 as etype with an Equals comparison. ToArray turns
                // each ArrayList of items into the object[] used as the matches argument.
                CreateFieldAndFilterA("SideCar", "DCopyType", (int)dpFieldDataType.dpString, 4, "Digital Copy Type", new string[] { "Equals" }, default_digital.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
                CreateFieldAndFilterA("SideCarUser", "UserDrop1", (int)dpFieldDataType.dpString, 4, "User Dropdown 1", new string[] { "Equals" }, new ArrayList() { "" }.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
                CreateFieldAndFilterA("SideCarUser","UserDrop2", (int)dpFieldDataType.dpString, 4, "User Dropdown 2", new string[] { "Equals"}, new ArrayList() { "" }.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {
                string msg = "This should not happen. Custom field: CustomAudios is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }


            //Audio Format
            try
            {
                CreateFieldAndFilterA("SideCar", "CustomAudios", (int)dpFieldDataType.dpString, 4, "Custom Audio Format", new string[] { "Equals" }, default_audios.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {
                string msg = "This should not happen. Custom field: CustomAudios is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }

            //Custom Case Type
            try
            {
                CreateFieldAndFilterA("SideCar", "CustomCaseType", (int)dpFieldDataType.dpString, 4, "Custom Case Type", new string[] { "Equals" }, default_Casetypes.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {
                string msg = "This should not happen. Custom field: CustomCaseType is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }

            //Custom Codec
            try
            {
                CreateFieldAndFilterA("SideCar", "VideoCodecs", (int)dpFieldDataType.dpString, 4, "Custom Video Codec", new string[] { "Equals" }, default_codecs.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {
                string msg = "This should not happen. Custom field: VideoCodecs is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }
            //Custom Display Mode
            try
            {
                CreateFieldAndFilterA("SideCar", "CustomDisplayMode", (int)dpFieldDataType.dpString, 4, "Custom Display Mode", new string[] { "Equals" }, default_Displaymodes.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {
                string msg = "This should not happen. Custom field: CustomDisplayMode is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }
            //Custom Film Mode
            try
            {
                CreateFieldAndFilterA("SideCar", "CustomFilmMode", (int)dpFieldDataType.dpString, 4, "Custom Film Mode", new string[] { "Equals" }, default_Filmmodes.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {

                string msg = "This should not happen. Custom Field: CustomFilmMode is corrupt.\r\n";
                msg += "It is recommended that in addition to your database backup, that XML export be done.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }
            //Special Features
            try
            {
                // String-array fields pass 1 as etype with a Contains comparison, which is the
                // comparison the List branch of FilterFieldMatch evaluates.
                CreateFieldAndFilterA("SideCar", "CustomFeatures", (int)dpFieldDataType.dpStringArray, 1, "Custom Features", new string[] { "Contains" }, default_features.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
                CreateFieldAndFilterA("SideCarUser", "UserList1", (int)dpFieldDataType.dpStringArray, 1, "User List 1", new string[] { "Contains" }, new ArrayList() { "" }.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
                CreateFieldAndFilterA("SideCarUser", "UserList2", (int)dpFieldDataType.dpStringArray, 1, "User List 2", new string[] { "Contains" }, new ArrayList() { "" }.ToArray(), true, true, sidcarReadKey, sidcarWriteKey, loading);
            }
            catch
            {

                string msg = "This should not happen. Custom field: CustomFeatures is corrupt.\r\n";
                msg += "In addition to a database backup, please perform XML export and db repair.\r\n";
                msg += "Please contact the plugin author: pluginauthor for further advice.\r\n";
                MessageBox.Show(msg, "Error: " + DVDProfilerAPI.GetLastError());
            }

            // User Dates 1 and 2
            CreateFieldAndFilter("SideCarUser", "UserDate1", (int)dpFieldDataType.dpDateTime, "User Date 1", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserDate2", (int)dpFieldDataType.dpDateTime, "User Date 2", true, true, sidcarReadKey, sidcarWriteKey, loading);

            CreateFieldAndFilter("SideCarUser", "UserBool1", (int)dpFieldDataType.dpBoolean, "User Bool 1", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserBool2", (int)dpFieldDataType.dpBoolean, "User Bool 2", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserBool3", (int)dpFieldDataType.dpBoolean, "User Bool 3", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserBool4", (int)dpFieldDataType.dpBoolean, "User Bool 4", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserBool5", (int)dpFieldDataType.dpBoolean, "User Bool 5", true, true, sidcarReadKey, sidcarWriteKey, loading);
            // User Images 1 and 2
            CreateFieldAndFilter("SideCarUser", "UserImage1", (int)dpFieldDataType.dpImage, "User Image 1", true, true, sidcarReadKey, sidcarWriteKey, loading);
            CreateFieldAndFilter("SideCarUser", "UserImage2", (int)dpFieldDataType.dpImage, "User Image 2", true, true, sidcarReadKey, sidcarWriteKey, loading);
        }

        /// <summary>
        /// Adds newds under key, or replaces the list already stored there. Key
        /// SideCar.CustomAudios with {AVC} replaces any earlier list for that field.
        /// </summary>
        public static void UpdateGlobalDataSource(ref SortedList datasources, ArrayList newds, string key)
        {
            {
                if (datasources.Count > 0)
                {
                    if (datasources.ContainsKey(key))
                    {
                        datasources[key] = newds;
                    }
                    else
                    {
                        datasources.Add(key, newds);
                    }
                }
                else
                {
                    datasources.Add(key, newds);
                }
            }
        }

        /// <summary>
        /// Reloads datasources from the Xattributes global setting. Each
        /// CustomPluginDataAttributes/Field element adds an entry keyed Domain.FieldName, holding
        /// the inner text of its DataSource/Item children, or an empty list if it has none. An
        /// empty setting leaves the existing entries untouched. The map is cleared before parsing,
        /// so malformed XML, a missing attribute or a repeated key leaves it empty or partly
        /// filled.
        /// </summary>
        public static void RebuildGlobalDataSources(IDVDProfilerAPI dvdpro, ref SortedList datasources)
        {
            string xattributes = dvdpro.GetGlobalSetting("SideCar", "Xattributes", sidcarReadKey, "");
            XmlDocument parserx = new XmlDocument();
            if (!String.IsNullOrEmpty(xattributes))
            {
                datasources.Clear();
                parserx.LoadXml(xattributes);
                XmlNodeList fields = parserx.SelectNodes("CustomPluginDataAttributes/Field");
                if (fields != null)
                {
                    foreach (XmlNode fieldnode in fields)
                    {
                        //Load the pieces that are the same
                        string thedomain = fieldnode.Attributes["Domain"].Value;
                        string thefieldname = fieldnode.Attributes["FieldName"].Value;

                        ArrayList ds = new ArrayList();

                        XmlNodeList itmz = fieldnode.SelectNodes("DataSource/Item");
                        if (itmz != null && itmz.Count > 0)
                        {
                            foreach (XmlNode itmnode in itmz)
                            {
                                ds.Add(itmnode.InnerText);
                            }
                        }

                        datasources.Add(thedomain + "." + thefieldname, ds);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the default attribute XML used when the Xattributes setting is empty. It replaces
        /// default_users with the given names and sorts that list and the other default lists in
        /// place. It then writes a Settings element with the three display flags and one Field
        /// element per plugin field. Dropdown fields and CustomFeatures carry a DataSource block
        /// built by MakeDataSource.
        /// </summary>
        public string SetupDefaultAttrutes(ArrayList users)
        {
            default_users.Clear();
            default_users.AddRange(users);
            default_users.Sort();
            default_audios.Sort();


            string Audios = MakeDataSource("  ", default_audios);

            default_Casetypes.Sort();
            string CaseTypes = MakeDataSource("  ", default_Casetypes);

            default_codecs.Sort();
            string VideoCodecs = MakeDataSource("  ", default_codecs);

            default_Displaymodes.Sort();
            string DisplayModes = MakeDataSource("  ", default_Displaymodes);

            default_features.Sort();
            string Specials = MakeDataSource("  ", default_features);

            default_Filmmodes.Sort();
            string FilmModes = MakeDataSource("  ", default_Filmmodes);

            default_digital.Sort();
            string Digital = MakeDataSource("  ", default_digital);

            string xattributes = "";

            // XmlDocument.LoadXml, which reads this text back in RebuildGlobalDataSources and
            // GetSettings, parses the string directly and does not apply the declared encoding.
            xattributes = "<?xml version=\"1.0\" encoding=\"windows-1252\"?>\r\n";
            xattributes += " <CustomPluginDataAttributes>\r\n";
            xattributes += "   <Settings>\r\n";
            xattributes += "      <useGUICaption>true</useGUICaption>\r\n";
            xattributes += "      <showOther>false</showOther>\r\n";
            xattributes += "      <showSideCar>true</showSideCar>\r\n";
            xattributes += "   </Settings>\r\n";

            //Number of Copies
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"NumCopies\" Caption=\"Number of Copies\" Dropdown=\"false\"/>\r\n";


            //Alternate EAN
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"AltEAN\" Caption=\"Alternate EAN\" Dropdown=\"false\"/>\r\n";

            //Digital Copy Code
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"DCopyCode\" Caption=\"Digital Copy Code\" Dropdown=\"false\"/>\r\n";

            //Digital Copy Type
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"DCopyType\" Caption=\"Digital Copy Type\" Dropdown=\"true\">\r\n";
            xattributes += "   " + Digital;
            xattributes += "   </Field>\r\n";

            // DVD Owner
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"DVDOwner\" Caption=\"DVD Owner\" Dropdown=\"true\">\r\n";
            // DVD Owner's choices are the sorted user names; a database with no users gives an
            // empty DataSource.
            xattributes += "   " + MakeDataSource("   ", default_users);
            xattributes += "   </Field>\r\n";

            //UserDropdown1 & 2 - this is a free form user field.
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserDrop1\" Caption=\"User Dropdown 1\" Dropdown=\"true\">\r\n";
            // Free-form dropdowns start with a single empty item, which FilterFieldMatch accounts
            // for by shifting the filter index by one.
            xattributes += "   " + MakeDataSource("   ", new ArrayList() { "" });
            xattributes += "   </Field>\r\n";

            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserDrop2\" Caption=\"User Dropdown 2\" Dropdown=\"true\">\r\n";
            xattributes += "   " + MakeDataSource("   ", new ArrayList() { "" });
            xattributes += "   </Field>\r\n";

            //User Bools 1-5
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool1\" Caption=\"User Bool 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool2\" Caption=\"User Bool 2\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool3\" Caption=\"User Bool 3\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool4\" Caption=\"User Bool 4\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserBool5\" Caption=\"User Bool 5\" Dropdown=\"false\"/>\r\n";

            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserString1\" Caption=\"User String 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserString2\" Caption=\"User String 2\" Dropdown=\"false\"/>\r\n";

            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserINT1\" Caption=\"User Integer 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserINT2\" Caption=\"User Integer 2\" Dropdown=\"false\"/>\r\n";

            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserImage1\" Caption=\"User Image 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserImage2\" Caption=\"User Image 2\" Dropdown=\"false\"/>\r\n";

            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserList1\" Caption=\"User List 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserList2\" Caption=\"User List 2\" Dropdown=\"false\"/>\r\n";

            // User Dates
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserDate1\" Caption=\"User Date 1\" Dropdown=\"false\"/>\r\n";
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCarUser\" FieldName=\"UserDate2\" Caption=\"User Date 2\" Dropdown=\"false\"/>\r\n";

            //Custom Audio Format
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"CustomAudios\" Caption=\"Custom Audio Format\" Dropdown=\"true\">\r\n";
            xattributes += "   " + Audios;
            xattributes += "   </Field>\r\n";

            //Custom Case Type
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"CustomCaseType\" Caption=\"Custom Case Type\" Dropdown=\"true\">\r\n";
            xattributes += "   " + CaseTypes;
            xattributes += "   </Field>\r\n";

            //Custom Video Codec
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"VideoCodecs\" Caption=\"Custom Video Codec\" Dropdown=\"true\">\r\n";
            xattributes += "   " + VideoCodecs;
            xattributes += "   </Field>\r\n";

            //Custom Display Mode
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"CustomDisplayMode\" Caption=\"Custom Display Mode\" Dropdown=\"true\">\r\n";
            xattributes += "   " + DisplayModes;
            xattributes += "   </Field>\r\n";

            //Custom Film Mode
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"CustomFilmMode\" Caption=\"Custom Film Mode\" Dropdown=\"true\">\r\n";
            xattributes += "   " + FilmModes;
            xattributes += "   </Field>\r\n";

            //Custom Features
            xattributes += "   <Field Flagged=\"true\" Domain=\"SideCar\" FieldName=\"CustomFeatures\" Caption=\"Custom Features\" Dropdown=\"false\">\r\n";
            xattributes += "   " + Specials;
            xattributes += "   </Field>\r\n";

            xattributes += " </CustomPluginDataAttributes>";
            return xattributes;
        }

        /// <summary>
        /// Creates one scalar custom field and, unless it is an image field, its filter; on a Lite
        /// database it does nothing. A non-empty caption on the matching customfields entry
        /// overrides the caption argument. Any existing filter is removed from the host and from
        /// FilterTokens first, so repeated calls from Load and eSetBackupOnline do not stack
        /// filters. A failing SetCustomFieldFilterable is ignored and leaves the field without a
        /// token.
        /// </summary>
        private void CreateFieldAndFilter(string fdomain, string fname, int ftype, string caption, bool backup, bool online, string rkey, string wkey,bool loading)
        {
            //SIDECAR
            bool isLite = false;
            string dbpath = "";
            string thisid = "";
            foreach (Field df in customfields)
            {
                if (df.Domain == fdomain & df.FieldName == fname)
                {
                    if (!string.IsNullOrEmpty(df.Caption))
                        caption = df.Caption;
                    break;
                }
            }
            DVDProfilerAPI.GetCurrentDatabaseInformation(out dbpath, out isLite, out thisid);

            if (!isLite)
            {
                DVDProfilerAPI.CreateCustomDVDField(fdomain, fname, ftype, rkey, wkey);
                DVDProfilerAPI.SetCustomDVDFieldStorage(fdomain, fname, wkey, backup, online);
                // Image fields are created but never get a filter.
                if (ftype != (int)dpFieldDataType.dpImage)
                {
                    // The old filter is dropped before the flag check, so a field whose flag was
                    // cleared in the attributes loses its filter on the next run.
                    if (FilterTokens.ContainsKey(fdomain + "." + fname))
                    {
                        int index = FilterTokens.IndexOfKey(fdomain + "." + fname);
                        DVDProfilerAPI.RemoveCustomFilterField((string)FilterTokens.GetByIndex(index));
                        FilterTokens.RemoveAt(index);
                    }

                    if (HtmlData.GetFlagFromGlobalAttributes(DVDProfilerAPI,fdomain,fname)
                        & !FilterTokens.ContainsKey(fdomain + "." + fname))
                    {
                        string setting = "";
                        try
                        {
                            setting = DVDProfilerAPI.SetCustomFieldFilterable(fdomain, fname, rkey, caption);
                            // The token is stored under the same Domain.FieldName key that
                            // FilterFieldMatch and ApplyFlagsandDatasources look up.
                            FilterTokens.Add(fdomain + "." + fname, setting);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Dropdown and list variant of CreateFieldAndFilter, where etype, compares and matches
        /// describe the filter passed to SetCustomFieldFilterableA. When datasources holds any
        /// entry, the choices come from HtmlData.GetGlobalDataSource with matches as the fallback
        /// list; otherwise matches is used as given. On a non-Lite database it recreates the field
        /// and drops any old token. It stores a new token only when the host returned a non-empty
        /// string.
        /// </summary>
        private void CreateFieldAndFilterA(string fdomain, string fname, int ftype,int etype, string caption, object compares, object matches, bool backup, bool online, string rkey, string wkey, bool loading)
        {
            //SIDECAR
            bool isLite = false;
            string dbpath = "";
            string thisid = "";
            foreach (Field df in customfields)
            {
                if (df.Domain == fdomain & df.FieldName == fname)
                {
                    if (!string.IsNullOrEmpty(df.Caption))
                        caption = df.Caption;
                    break;
                }
            }
            DVDProfilerAPI.GetCurrentDatabaseInformation(out dbpath, out isLite, out thisid);

            if (!isLite)
            {
                DVDProfilerAPI.CreateCustomDVDField(fdomain, fname, ftype, rkey, wkey);
                DVDProfilerAPI.SetCustomDVDFieldStorage(fdomain, fname, wkey, backup, online);
                string key = fdomain + "." + fname;

                if (FilterTokens.ContainsKey(key))
                {
                    DVDProfilerAPI.RemoveCustomFilterField((string)FilterTokens[key]);
                    FilterTokens.Remove(key);
                }

                if (HtmlData.GetFlagFromGlobalAttributes(DVDProfilerAPI,fdomain,fname))
                {
                    string setting = "";

                    if (datasources.Count > 0)
                    {
                        ArrayList defaultchoices = new ArrayList();
                        // matches must be an ICollection, such as the object[] from
                        // ArrayList.ToArray that CreateCustomFields passes.
                        defaultchoices.AddRange((ICollection)matches);
                        ArrayList specialds = (ArrayList)HtmlData.GetGlobalDataSource(DVDProfilerAPI,fdomain,fname,defaultchoices);

                        try
                        {
                            setting = DVDProfilerAPI.SetCustomFieldFilterableA(caption, etype, compares, specialds.ToArray());
                        }
                        catch
                        {
                        }

                    }
                    else
                    {
                        try
                        {
                            setting = DVDProfilerAPI.SetCustomFieldFilterableA(caption, etype, compares, matches);
                        }
                        catch
                        {
                        }
                    }

                    if (!string.IsNullOrEmpty(setting) && !FilterTokens.ContainsKey(key))
                    {
                        FilterTokens.Add(key, setting);
                    }

                }
            }
        }

        /// <summary>
        /// Items are escaped for XML. For example,
        /// the prefix "  " and {"A"} give "  &lt;DataSource&gt;", "    &lt;Item&gt;A&lt;/Item&gt;"
        /// and "  &lt;/DataSource&gt;".
        /// </summary>
        public static string MakeDataSource(string prefix, ArrayList arrayitems)
        {
            string DataSource = "";
            DataSource += prefix + "<DataSource>\r\n";
            foreach (string s in arrayitems)
            {
                // SecurityElement.Escape replaces <, >, &, " and ' with entities, so an item a&b
                // is written as a&amp;b.
                DataSource += prefix + "  <Item>" + System.Security.SecurityElement.Escape(s) + "</Item>\r\n";
            }
             DataSource += prefix + "</DataSource>\r\n";

             return DataSource;
        }

        /// <summary>
        /// Removes every registered filter from the host, skipping empty tokens and ignoring
        /// failures, then empties the map so CreateCustomFields starts with no tokens.
        /// </summary>
        private void UnSetFilterTokens(ref SortedList filtertokens)
        {
            for (int i = 0; i < filtertokens.Count; i++)
            {
                string token = filtertokens.GetByIndex(i).ToString();
                if (!String.IsNullOrEmpty(token))
                {
                    try
                    {
                        DVDProfilerAPI.RemoveCustomFilterField(token);
                    }
                    catch
                    {
                    }
                }
            }
            filtertokens.Clear();
        }

        #endregion

        //===============================================================
        //  Additional plugin stuff - this should not need changed by plugin developers
        //===============================================================

        #region IDVDProfilerPlugin Members


        public void SideCar()
        {

        }

        /// <summary>
        /// Entry point the host calls when the plugin loads. It stores the API object first,
        /// because every later step goes through the DVDProfilerAPI property. It then registers for
        /// the backup, restore, list and selection events HandleEvent reacts to, and records
        /// whether the host build is above 1392. Finally it adds the menu items, creates the fields
        /// and reads the display settings.
        /// </summary>
        public void Load(IDVDProfilerAPI DVDProAPI)
        {
            DVDData dataprovider = new DVDData();
            Guid clsid = new Guid("eb677a84-5b4e-45fc-bad2-aea314af2924");

            // The same value 3 is passed as the mask and as the options, so both INTERFACESAFE
            // flags are turned on for the given class id.
            dataprovider.SetInterfaceSafetyOptions(ref clsid,
                INTERFACESAFE_FOR_UNTRUSTED_CALLER |
                INTERFACESAFE_FOR_UNTRUSTED_DATA,
                INTERFACESAFE_FOR_UNTRUSTED_CALLER |
                INTERFACESAFE_FOR_UNTRUSTED_DATA);

            DVDProfilerAPI = DVDProAPI;

            // Tell DVD Profiler that we want notification for DVDs being opened, as well as 
            // when we are to check menu status
            DVDProfilerAPI.RegisterForEvent((int)Events.eSetBackupOnline);
            DVDProfilerAPI.RegisterForEvent((int)Events.eRestoreBackupStart);
            DVDProfilerAPI.RegisterForEvent((int)Events.eRestoreBackupEnd);
            DVDProfilerAPI.RegisterForEvent((int)Events.eRestoreBackupCancelled);
            DVDProfilerAPI.RegisterForEvent((int)Events.eDVDListPopulated);
            DVDProfilerAPI.RegisterForEvent((int)Events.eDVDSelected);
            DVDProfilerAPI.RegisterForEvent((int)Events.eDVDDisplayed);
            // The comparison is strict, so build 1392 itself counts as older, and the backup and
            // restore events are then ignored.
            DVDP390 = DVDProfilerAPI.GetDVDProfilerBuildNumber() > 1392;
            bool isLite;
            string thisid;
            string dbfilename;
            DVDProfilerAPI.GetCurrentDatabaseInformation(out dbfilename, out isLite, out thisid);
            // The edit-fields menu is offered only on a non-Lite database, where
            // CreateFieldAndFilter actually creates fields. The data-entry menu is always added.
            if (!isLite)
            {
                this.MenuEditCustom = DVDProfilerAPI.RegisterMenuItem((int)eMenuItemContext.eDetailsWindow, (int)DPPMenuFlags.eMenuFlag_AnyDetailsView, "Tools\\SideCar", "Credate / Edit Custom Fields ...", MenuAIDEditCustom);
                DVDProfilerAPI.SetMenuGlyph(this.MenuEditCustom, PBLarge, PBSmall, "SideCar", "Create and Edit Custom Fields.");
            }

            this.MenuDataEntry = DVDProfilerAPI.RegisterMenuItem((int)eMenuItemContext.eDetailsWindow, (int)DPPMenuFlags.eMenuFlag_AnyDetailsView, "DVD", "Enter SideCar Data ...", MenuAIDDataEntry);

            DVDProfilerAPI.SetMenuGlyph(this.MenuDataEntry, PBLarge, PBSmall, "SideCar", "Enter Data into SideCar Custom Fields.");

            // loading is true here and false when HandleEvent calls this again after
            // eSetBackupOnline.
            CreateCustomFields(DVDProfilerAPI, true);
            GetSettings(DVDProfilerAPI);
        }

        /// <summary>
        /// Reads the three display flags from the Settings element of Xattributes. Each becomes
        /// true only for the text true in any case, and any other text gives false. A missing
        /// element, or an empty setting, leaves the current value, which starts from the static
        /// default.
        /// </summary>
        public void GetSettings(IDVDProfilerAPI api)
        {
            string xattributes = api.GetGlobalSetting("SideCar", "Xattributes", sidcarReadKey, "");
            XmlDocument parserx = new XmlDocument();

            if (!String.IsNullOrEmpty(xattributes))
            {
                parserx.LoadXml(xattributes);
                XmlNode settingnode = parserx.SelectSingleNode("CustomPluginDataAttributes/Settings/useGUICaption");
                if (settingnode != null)
                {
                    useGUICaption = settingnode.InnerText.ToLower() == "true";
                }
                settingnode = parserx.SelectSingleNode("CustomPluginDataAttributes/Settings/showSideCar");
                if (settingnode != null)
                {
                    showSideCar = settingnode.InnerText.ToLower() == "true";
                }
                settingnode = parserx.SelectSingleNode("CustomPluginDataAttributes/Settings/showOther");
                if (settingnode != null)
                {
                    showOther = settingnode.InnerText.ToLower() == "true";
                }
            }
        }

        /// <summary>
        /// Removes both menu items when they were registered, then clears FilterTokens. The filters
        /// themselves are not removed from the host here.
        /// </summary>
        public void Unload()
        {
            if (!String.IsNullOrEmpty(this.MenuEditCustom))
                DVDProfilerAPI.UnregisterMenuItem(this.MenuEditCustom);
            if (!String.IsNullOrEmpty(this.MenuDataEntry))
                DVDProfilerAPI.UnregisterMenuItem(this.MenuDataEntry);

            FilterTokens.Clear();

        }

        public int GetPluginAPIVersion()
        {
            return 4;
        }

        #endregion

        #region IDVDProfilerPluginInfo Members

        public string GetName()
        {
            return "SideCar";
        }

        public string GetDescription()
        {
            return "DVD Profiler HTML Window SideCar Data";
        }

        public string GetAuthorName()
        {
            return "Sample Author (a.k.a. pluginauthor)";
        }

        public string GetAuthorWebsite()
        {
            return "http://www.pluginauthor.example";
        }

        public int GetVersionMajor()
        {
            return 1;
        }

        public int GetVersionMinor()
        {
            return 35;
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Copies img into a new bitmap and returns a clone of cropArea with the same pixel format.
        /// cropArea has to lie inside the image.
        /// </summary>
        private static System.Drawing.Image cropImage(System.Drawing.Image img, System.Drawing.Rectangle cropArea)
        {
            Bitmap bmpImage = new Bitmap(img);
            Bitmap bmpCrop = bmpImage.Clone(cropArea,
            bmpImage.PixelFormat);
            return bmpCrop;
        }


        /// <summary>
        /// Encodes image in the given format and returns plain Base64, with no data URI prefix.
        /// SetupImage and SetupMemImage add the prefix and the quotes.
        /// </summary>
        public static string ImageToBase64(System.Drawing.Image image,
  System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }

        public static byte[] ImageToBytes(System.Drawing.Image image,
  System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();
                return imageBytes;
            }
        }

        public static string BytesToBase64(byte[] imageBytes,
  System.Drawing.Imaging.ImageFormat format)
        {
            // Convert byte[] to Base64 String
            string base64String = Convert.ToBase64String(imageBytes);
            return base64String;

        }

        /// <summary>
        /// The stream is not disposed, because GDI+ needs the source stream to stay open for the
        /// whole life of an image created with Image.FromStream.
        /// </summary>
        public static System.Drawing.Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms, true);
            return image;
        }

        /// <summary>
        /// Decodes stored image bytes. Data that is not an image yields a blank 16-by-16 bitmap
        /// instead of an exception. Null bytes throw from the MemoryStream constructor before the
        /// try is entered. The stream stays open for the same GDI+ reason as in Base64ToImage.
        /// </summary>
        public static System.Drawing.Image BytesToImage(byte[] imageBytes)
        {
            MemoryStream ms = new MemoryStream(imageBytes);
            System.Drawing.Image image = null;
            try
            {
                image = System.Drawing.Image.FromStream(ms, true);
            }
            catch
            {
                image = new Bitmap(16, 16);
            }
            return image;
        }

        public static byte[] Base64ToBytes(string base64String)
        {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            return imageBytes;
        }

        /// <summary>
        /// Scales imgToResize to fit inside size while keeping its aspect ratio, using the smaller
        /// of the width and height factors. A 1000-by-500 image fitted into 350 by 350 gets factors
        /// 0.35 and 0.7, uses 0.35 and becomes 350 by 175. Factors above 1 enlarge the image, and a
        /// target that yields a zero dimension makes the Bitmap constructor throw.
        /// </summary>
        public static System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, Size size)
        {

            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = (float)size.Width / sourceWidth;
            nPercentH = (float)size.Height / sourceHeight;

            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // The casts truncate, so a factor of 0.35 on 333 pixels gives 116, not 117.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }
        /// <summary>
        /// Loads an image file and returns it as a quoted JPEG data URI. Images with more than
        /// 122500 pixels are fitted into 350 by 350. Smaller ones go through resizeImage at their
        /// own size, which redraws them into a new bitmap. myimage ends up holding the resized
        /// bitmap.
        /// </summary>
        public string SetupImage(ref System.Drawing.Bitmap myimage, string filepath)
        {
            myimage = new Bitmap(filepath);
            int w = myimage.Size.Width;
            int h = myimage.Size.Height;
            if (w * h > 122500)
            {
                w = 350;
                h = 350;
            }
            myimage = (Bitmap)resizeImage(myimage, new Size(w, h));
            return "\"data:image/jpeg;base64," + ImageToBase64(myimage, ImageFormat.Jpeg) + "\"";
        }
        /// <summary>
        /// Returns myimage as a quoted JPEG data URI after resizing it. With both limits positive
        /// it is fitted into maxW by maxH. Otherwise an image of more than 10500 pixels is fitted
        /// into 350 by 350 and a smaller one is kept as it is. A 200-by-100 image (20000 pixels)
        /// with no limits gets factors 1.75 and 3.5 and is enlarged to 350 by 175.
        /// </summary>
        public string SetupMemImage(ref System.Drawing.Bitmap myimage, int maxW, int maxH)
        {
            int w = myimage.Size.Width;
            int h = myimage.Size.Height;
            if (maxH > 0 & maxW > 0)
            {
                myimage = (Bitmap)resizeImage(myimage, new Size(maxW, maxH));
            }
            else
            {
                if (w * h > 10500)
                {
                    w = 350;
                    h = 350;
                    myimage = (Bitmap)resizeImage(myimage, new Size(w, h));
                }
            }
            return "\"data:image/jpeg;base64," + ImageToBase64(myimage, ImageFormat.Jpeg) + "\"";
        }

        #endregion

        #region Events update globals for globals
        /// <summary>
        /// Formats strings as a JavaScript array expression: {a, b} gives new Array("a","b"), and
        /// null or an empty list gives new Array(). Items pass through JsEncode and must be
        /// strings.
        /// </summary>
        public static string ConvertStringListToJavascriptArrayString(ArrayList list)
        {
            StringBuilder ret = new StringBuilder();
            if (null != list && 0 < list.Count)
            {
                bool commaFlag = false;
                foreach (string item in list)
                {
                    if (commaFlag)
                    {
                        ret.Append(",");
                    }
                    ret.AppendFormat("\"{0}\"", JsEncode(item));
                    commaFlag = true;
                }
            }
            return "new Array(" + ret.ToString() + ")";
        }

        /// <summary>
        /// Host event dispatcher. Menu clicks go to HandleMenuClick. The backup and restore events
        /// act only when DVDP390 is set: restore start, end and cancel toggle RestoreInProgress,
        /// and bringing a backup online drops all filters, then recreates fields and rereads
        /// settings. Any event without its own case, such as eDVDDisplayed, refreshes dvdid from
        /// the displayed DVD. eDVDSelected rebuilds the DVDData strings for the selected profile.
        /// </summary>
        public void HandleEvent(int EventType, object EventData)
        {
            switch ((Events)EventType)
            {
                case Events.eMenuItemClicked:
                    HandleMenuClick((int)EventData);
                    break;
                //If the backup is restored (hence online set), we need to reset global fields.
                case Events.eSetBackupOnline:
                    if (DVDP390)
                    {
                        // Removing all tokens first means CreateCustomFields starts from an empty
                        // FilterTokens and registers each filter afresh.
                        this.UnSetFilterTokens(ref FilterTokens);
                        CreateCustomFields(DVDProfilerAPI, false);
                        GetSettings(DVDProfilerAPI);
                    }
                    break;
                case Events.eRestoreBackupStart:
                    if (DVDP390)
                    {
                        RestoreInProgress = true;
                    }
                    break;
                case Events.eRestoreBackupEnd:
                    if (DVDP390)
                    {
                        RestoreInProgress = false;
                    }
                    break;
                case Events.eRestoreBackupCancelled:
                    if (DVDP390)
                    {
                        RestoreInProgress = false;
                    }
                    break;
                case Events.eDVDListPopulated:
                    if ((int)EventData == 0)
                    {
                    }
                    break;
                // default appears before the eDVDSelected case, but case order does not affect
                // matching in a C# switch, so eDVDSelected still reaches its own case.
                default:
                    dvdid = DVDProfilerAPI.GetDisplayedDVD();
                    break;

                case Events.eDVDSelected:
                    if (!RestoreInProgress)
                    {
                        // Selecting a profile also clears GlobalsExported, so the next XML export
                        // includes the global attributes again. The DVDData strings are reset
                        // first, so a profile that cannot be read leaves empty values rather than
                        // the previous profile's.
                        GlobalsExported = false;
                        DVDData.debug = "002";
                        DVDData.watchedhistory = "";
                        DVDData.boxsetcontents = "";
                        DVDData.parentprofile = "";
                        DVDData.retailertype = "";
                        DVDData.retailerwebsite = "";

                        if (EventData != null)
                        {
                            // EventData carries the profile id, and the lookup replaces dvdid.
                            // When EventData is null, the previous dvdid is used.
                            DVDProfilerAPI.DVDByProfileID(out dvdid, ((string)EventData), -1, -1);
                        }

                        if (dvdid != null)
                        {
                            if (dvdid.GetProfileID() != null)
                            {
                                int boxc = dvdid.GetBoxSetContentCount();
                                ArrayList boxcontents = new ArrayList();
                                for (int i = 0; i < boxc; i++)
                                {
                                    boxcontents.Add(dvdid.GetBoxSetContentByIndex(i));
                                }
                                // Box set contents are sorted and written as a JavaScript array
                                // expression only when there are any; otherwise the string stays
                                // empty.
                                if (boxc > 0)
                                {
                                    boxcontents.Sort();
                                    DVDData.boxsetcontents = ConvertStringListToJavascriptArrayString(boxcontents);
                                }

                                int eventcount = dvdid.GetEventCount();

                                ArrayList wevs = new ArrayList();

                                string eventname = "";
                                string username = "";
                                string notes = "";
                                int eventtype = 0;
                                DateTime dt = DateTime.Now;
                                for (int i = 0; i < eventcount; i++)
                                {
                                    dvdid.GetEventByIndex(i, out eventname, out username, out eventtype, out dt, out notes);
                                    if (eventtype == 2)
                                    {
                                        // Watched events are joined as date|name|user|notes and
                                        // sorted as strings, so their order follows the date text
                                        // in the current culture rather than the time. A profile
                                        // with events but none watched gets new Array() rather
                                        // than an empty string.
                                        wevs.Add(dt.ToString() + "|" + eventname + "|" + username + "|" + notes);
                                    }
                                }
                                if (eventcount > 0)
                                {
                                    wevs.Sort();
                                    DVDData.watchedhistory = ConvertStringListToJavascriptArrayString(wevs);
                                }

                                // A null parent id or website becomes an empty string through ??,
                                // so the DVDData fields are never null after a successful lookup.
                                DVDData.parentprofile = dvdid.GetParentProfileID() ?? "";
                                DVDData.retailertype = dvdid.GetPurchasePlaceIsOnline() ? "Online" : "Local";
                                DVDData.retailerwebsite = dvdid.GetPurchasePlaceWebsite() ?? "";
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region Extra Menu Handler Methods
        /// <summary>
        /// Opens the HtmlData window for the profile in dvdid. The edit menu first asks whether the
        /// database is backed up; only a Yes answer opens the window, and later clicks in the same
        /// instance skip the question. The edit window hides Contents. The data-entry window shows
        /// Contents and hides the definition columns.
        /// </summary>
        private void HandleMenuClick(int MenuEventID)
        {
            string selprofid = dvdid == null ? "" : dvdid.GetProfileID();

            ICollectionFilter dvdpfilter = DVDProfilerAPI.GetCollectionFilter();
            object[] profids = (object[])DVDProfilerAPI.GetFilteredProfileIDs(dvdpfilter);

            if (MenuEventID == MenuAIDEditCustom)
            {
                if (!BackedUp)
                {
                    DialogResult result = MessageBox.Show("Have you backed up this database?", "Reminder!", MessageBoxButtons.YesNo);

                    if (result == DialogResult.Yes)
                    {
                        BackedUp = true;
                    }
                }

                if (BackedUp)
                {
                    HtmlData customdatafields = new HtmlData();

                    customdatafields.fieldlist.RowHeadersVisible = true;
                    customdatafields.DVDProfilerAPI = DVDProfilerAPI;//Use this API object for all
                    customdatafields.SourceDVD = dvdid;
                    customdatafields.mode = "edit";

                    customdatafields.fieldlist.AllowUserToAddRows = false;
                    customdatafields.fieldlist.Columns["Contents"].Visible = false;
                    customdatafields.itemsLabel.Text = "Dropdown Items";


                    customdatafields.LoadFieldArray(dvdid, DVDProfilerAPI);
                    customdatafields.fieldarraydata.Visible = true;
                    if (customdatafields.fieldlist.RowCount > 0)
                        customdatafields.fieldlist.Rows[0].Selected = true;

                    customdatafields.pictureBox1.Visible = false;
                    customdatafields.fieldlist.Sort(customdatafields.fieldlist.Columns["FieldName"], System.ComponentModel.ListSortDirection.Ascending);
                    customdatafields.ShowDialog();
                }
            }
            else if (MenuEventID == MenuAIDDataEntry)
            {
                HtmlData customdatafields = new HtmlData();

                customdatafields.fieldlist.RowHeadersVisible = false;
                customdatafields.MinimumSize = new System.Drawing.Size(400, 0);
                customdatafields.flagToolStripMenuItem.Visible = false;
                customdatafields.DVDProfilerAPI = DVDProfilerAPI;//Use this API object for all
                customdatafields.SourceDVD = dvdid;
                customdatafields.fieldlist.Columns["Flag"].Visible = false;
                customdatafields.fieldlist.Columns["Contents"].Visible = true;
                customdatafields.fieldlist.Columns["Status"].Visible = false;
                customdatafields.fieldlist.Columns["FieldName"].Visible = false;
                customdatafields.fieldlist.Columns["Type"].Visible = false;
                customdatafields.fieldlist.Columns["ReadKey"].Visible = false;
                customdatafields.fieldlist.Columns["WriteKey"].Visible = false;
                customdatafields.fieldlist.Columns["Backup"].Visible = false;
                customdatafields.fieldlist.Columns["Online"].Visible = false;
                customdatafields.itemsLabel.Visible = false;
                customdatafields.refreshToolStripMenuItem.Visible = false;
                customdatafields.resetToDefaultsToolStripMenuItem.Visible = false;
                customdatafields.fieldarraydata.Visible = false;
                customdatafields.pictureBox1.Visible = false;
                customdatafields.fieldlist.AllowUserToAddRows = false;
                customdatafields.fieldlist.AllowUserToDeleteRows = false;
                customdatafields.mode = "entry";

                customdatafields.LoadFieldArray(dvdid, DVDProfilerAPI);
                // ShowDialog cannot open a form that is already visible. The form is therefore
                // shown first and sized to its rows: 400 wide, and as tall as the visible rows
                // plus the grid's top offset and three column-header heights. It is then hidden
                // before being reopened modally.
                customdatafields.Show();
                customdatafields.Size = new Size(400, customdatafields.fieldlist.Rows.GetRowsHeight(DataGridViewElementStates.Visible) + customdatafields.fieldlist.Location.Y + 3 * customdatafields.fieldlist.ColumnHeadersHeight);
                customdatafields.Visible = false;
                customdatafields.fieldlist.Sort(customdatafields.fieldlist.Columns["FieldName"], System.ComponentModel.ListSortDirection.Ascending);
                // Mono keeps the grid scrolled after it grows to fit every row; making a cell of
                // the first visible row current scrolls it back to the top.
                int firstrow = customdatafields.fieldlist.Rows.GetFirstRow(DataGridViewElementStates.Visible);
                if (firstrow >= 0)
                    customdatafields.fieldlist.CurrentCell = customdatafields.fieldlist.Rows[firstrow].Cells["Contents"];
                // Mono's ShowDialog disables every open form, this one too once Show has opened
                // it, so it is enabled again when it shows.
                customdatafields.VisibleChanged += delegate { customdatafields.Enabled = true; };
                customdatafields.ShowDialog();
            }
        }
        #endregion

        #region COM Registration Function
        /// <summary>
        /// Called during .NET COM registration with the registered type. It adds the category to
        /// the class id that matches this class's Guid attribute.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterServer(Type t)
        {
            CategoryRegistrar.ICatRegister categoryRegistrarInstance = (CategoryRegistrar.ICatRegister)
            new StdComponentCategoriesMgr();

            // Register the class as implementing the DVD Profiler plugin category ID. 
            // Your object class guid in the second parameter before the category ID in the array
            Guid clsid = new Guid("b498be25-8ab3-48a7-b6e6-f9a6af57751f");
            categoryRegistrarInstance.RegisterClassImplCategories(ref clsid,
            1, new Guid[1] { new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1") });
        }

        /// <summary>
        /// Reverses RegisterServer by removing the same category from the same class id.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterServer(Type t)
        {
            // Unregister the class as implementing the DVD Profiler plugin category ID.
            CategoryRegistrar.ICatRegister categoryRegistrarInstance = (CategoryRegistrar.ICatRegister)
            new StdComponentCategoriesMgr();
            Guid clsid = new Guid("b498be25-8ab3-48a7-b6e6-f9a6af57751f");
            categoryRegistrarInstance.UnRegisterClassImplCategories(ref clsid,
            1, new Guid[1] { new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1") });
        }

        #endregion
    }
}
