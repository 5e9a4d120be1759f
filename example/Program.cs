// Example host: plays the host application's part for the plug-in on a collection file. It
// registers and creates the plug-in, loads it with the stand-in API, then runs commands read from
// standard input and prints each result (see README).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using HostStandIn;
using Invelos.DVDProfilerPlugin;

/// <summary>
/// host is set first and plugin only after registration and creation; Run casts plugin on every
/// command, so it runs only once Main has loaded the plug-in.
/// </summary>
static class Program
{
	/// <summary>
	/// Once the registration functions have run, Main takes the first class id listed under this
	/// category and creates the plug-in from it.
	/// </summary>
	static readonly Guid PluginCategory = new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1");
	static HostApi host;
	static object plugin;

	[STAThread]
	static int Main(string[] args)
	{
		// Exactly one argument, the collection file, is accepted; anything else prints the usage
		// and exits with code 2.
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: Example.exe COLLECTION.xml");
			return 2;
		}
		host = new HostApi(args[0]);
		// The plug-in's assembly is reached through a type it contains, SideCar.AuxData.
		Assembly assembly = typeof(SideCar.AuxData).Assembly;
		// As an installer does: call each registration function with its class.
		foreach (Type t in assembly.GetTypes())
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (m.IsDefined(typeof(ComRegisterFunctionAttribute), false))
					m.Invoke(null, new object[] { t });
		// First throws when nothing was registered under the category; this is outside the command
		// loop's catch, so Main ends with that exception.
		Guid clsid = StdComponentCategoriesMgr.Categories[PluginCategory].First();
		// Types without a GuidAttribute are skipped before their GUID is compared; First throws
		// when no type has the registered class id.
		plugin = Activator.CreateInstance(assembly.GetTypes().First(t => t.IsDefined(typeof(GuidAttribute), false) && t.GUID == clsid));

		// The plug-in must implement IDVDProfilerPluginInfo, IDVDProfilerPlugin and, for Run,
		// IDVDProfilerDataAwarePlugin; a missing interface gives an InvalidCastException at its
		// cast.
		IDVDProfilerPluginInfo info = (IDVDProfilerPluginInfo)plugin;
		Console.WriteLine("plug-in: {0} {1}.{2} (API {3}) - {4}; {5}, {6}", info.GetName(), info.GetVersionMajor(), info.GetVersionMinor(),
			((IDVDProfilerPlugin)plugin).GetPluginAPIVersion(), info.GetDescription(), info.GetAuthorName(), info.GetAuthorWebsite());
		((IDVDProfilerPlugin)plugin).Load(host);
		PrintMenuItems();
		PrintFilters();

		// Standard input is read on its own thread, so the message queue keeps being pumped (the
		// plug-in's timers run) while the host waits for a command.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		// The collection is closed when standard input ends; IsBackground keeps this thread from
		// holding the process open after Main returns.
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (true)
		{
			Application.DoEvents();
			string line;
			// TryTake waits at most 20 ms for a line, so DoEvents runs again at least that often
			// while no command arrives.
			if (!lines.TryTake(out line, 20))
			{
				// Once input has ended and every line has been taken, quit is run, so the plug-in
				// is still unloaded.
				if (lines.IsCompleted) line = "quit";
				else continue;
			}
			// A failing command prints its message and the loop goes on with the next line; only
			// quit makes Main return.
			try
			{
				if (!Run(line.Trim())) return 0;
			}
			catch (Exception ex)
			{
				Console.WriteLine("error: " + ex.Message);
			}
		}
	}

	static void PrintMenuItems()
	{
		Console.WriteLine("menu items:");
		for (int i = 0; i < host.MenuItems.Count; i++)
			Console.WriteLine("  {0}. {1} > {2} (action {3})", i + 1, host.MenuItems[i].Path, host.MenuItems[i].Caption, host.MenuItems[i].ActionID);
	}

	static void PrintFilters()
	{
		Console.WriteLine("filters:");
		foreach (FilterField f in host.Filters)
			Console.WriteLine("  {0}: {1}{2}{3}", f.Token, f.Caption, f.Domain == null ? "" : " [" + f.Domain + "." + f.FieldName + "]",
				f.Choices.Length == 0 ? "" : " " + string.Join("/", f.Comparisons) + ": " + string.Join(", ", f.Choices));
	}

	static bool Run(string line)
	{
		IDVDProfilerPlugin plug = (IDVDProfilerPlugin)plugin;
		IDVDProfilerDataAwarePlugin data = (IDVDProfilerDataAwarePlugin)plugin;
		string command = line.Split(' ')[0];
		// The command is the text before the first space, and rest is everything after that one
		// space: "filter filter3 iTunes" gives "filter" and "filter3 iTunes". Without a space,
		// rest is empty.
		string rest = line.Length > command.Length ? line.Substring(command.Length + 1) : "";
		switch (command)
		{
			// An empty line does nothing.
			case "":
				break;
			case "select":
				// An unknown profile id makes Displayed null; the event is still sent with that
				// id.
				host.Displayed = host.Find(rest);
				plug.HandleEvent((int)Events.eDVDSelected, rest);
				// The exposed values are read only after the selection event has been handled.
				SideCar.Exposed values = new SideCar.DVDData();
				Console.WriteLine("Debug: " + values.Debug());
				Console.WriteLine("RetailerType: " + values.RetailerType());
				Console.WriteLine("RetailerWebsite: " + values.RetailerWebsite());
				Console.WriteLine("ParentProfile: " + values.ParentProfile());
				Console.WriteLine("WatchedHistory: " + values.WatchedHistory());
				Console.WriteLine("BoxSetContents: " + values.BoxSetContents());
				break;
			case "menu":
				// Menu numbers are one-based, as PrintMenuItems lists them; a number out of range
				// throws and is reported by the loop in Main.
				plug.HandleEvent((int)Events.eMenuItemClicked, host.MenuItems[int.Parse(rest) - 1].ActionID);
				Console.WriteLine("window closed");
				// Filters are listed again after the action returns, so any the plug-in added or
				// removed show up.
				PrintFilters();
				break;
			case "tags":
				// Null entries in a tag's parameter list are dropped before printing.
				foreach (object name in (object[])data.GetCustomHTMLTagNames())
					Console.WriteLine(name + ": " + string.Join(", ", ((object[])data.GetCustomHTMLParamsForTag((string)name)).Where(p => p != null)));
				break;
			case "tag":
				bool handled;
				// rest is the full tag text, and the name comes from its NAME attribute, matched
				// without regard to case. For <DP NAME="XML" Escaped="false"> the name is XML;
				// without the attribute an empty name is passed. The compare disc is always null
				// here.
				string html = data.GetHTMLForTag(Regex.Match(rest, "NAME=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value, rest, host.Displayed, null, out handled);
				Console.WriteLine("Handled: " + handled);
				Console.WriteLine(html);
				break;
			case "vars":
				Console.WriteLine("function section:" + data.GetHTMLForDPVarsFunctionSection());
				Console.WriteLine("data section:\r\n" + data.GetHTMLForDPVarsDataSection(host.Displayed, null));
				break;
			case "export":
				// Nothing is printed unless the plug-in says it exports; otherwise there is one
				// block per disc in file order, headed by its profile id.
				if (data.ExportsCustomDataXML())
					foreach (Disc disc in host.Discs)
						Console.WriteLine("<!-- " + disc.GetProfileID() + " -->\r\n" + data.GetCustomDataXMLForDVD(disc));
				break;
			case "filter":
				string[] parts = rest.Split(new[] { ' ' }, 2);
				// The comparison index is always 0, and the value is the text after the token, or
				// "" if there is none: "filter filter1 Disney" tests token filter1 against
				// "Disney".
				Console.WriteLine("matches: " + string.Join(" ", host.Discs.Where(d => data.FilterFieldMatch(parts[0], 0, parts.Length > 1 ? parts[1] : "", d)).Select(d => d.GetProfileID())));
				break;
			case "event":
				string[] ev = rest.Split(new[] { ' ' }, 2);
				// Enum.Parse takes a member name such as eDVDSelected, or a number, and throws for
				// anything else.
				Events type = (Events)Enum.Parse(typeof(Events), ev[0]);
				int number;
				// Data is null without a second word. For eDVDSelected it stays a string, so a
				// profile id like 100001 is not turned into an int. Other events get an int where
				// the text parses and the string otherwise.
				object eventData = ev.Length < 2 ? null : type != Events.eDVDSelected && int.TryParse(ev[1], out number) ? (object)number : ev[1];
				plug.HandleEvent((int)type, eventData);
				Console.WriteLine("sent " + type);
				break;
			case "xmlfind":
				string[] find = rest.Split(new[] { ' ' }, 4);
				string found = null;
				// The line is split into four parts: a number, two strings where "-" stands for
				// empty, and the rest of the line, which may hold spaces. The second argument is
				// always 0, and the result comes back through found.
				SideCar.XMLio.XMLFind(int.Parse(find[0]), 0, find[3], find[1] == "-" ? "" : find[1], find[2] == "-" ? "" : find[2], ref found);
				Console.WriteLine("found: " + found);
				break;
			case "quit":
				// After Unload the menu items are listed once more, showing which ones are still
				// registered.
				plug.Unload();
				PrintMenuItems();
				return false;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
		return true;
	}
}
