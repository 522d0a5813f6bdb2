/*
 * A Windows Forms test window that runs SNMP queries, subnet arithmetic and MIB file inspection,
 * and writes every result as lines in the status list box. InitializeComponent wires each button
 * to a handler. The SNMP handlers build a NetworkAgentOption from ResourceStrings values, pass it
 * to SnmpWalker or NetworkScanner, and list the returned parameters. The MIB handlers take the
 * paths held in the MIB file list box, load them through MibLoader or the SharpSnmpLib parser, and
 * print counts, messages, dependencies and symbol differences, reading several static MibLoader
 * tables right after each load. The subnet handlers read the address combo box and the mask text
 * box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Mib;
using LANLANIA;

/// <summary>
/// All work runs in click handlers on the UI thread, and output goes to listBoxStatus, which
/// several handlers clear first and others only append to.
/// </summary>
internal sealed class SnmpBrowserForm : System.Windows.Forms.Form
{
	private Button buttonGet;
	private Button buttonGetNext;
	private Button buttonWalk;
	private Button buttonNoOperation;
	private ListBox listBoxStatus;
	private Button buttonUnused1;
	private ListBox listBoxMibFiles;
	private TextBox textBoxInput;
	private Button buttonUnused2;
	private Button buttonScan;
	private TextBox textBoxMask;
	private Button buttonSubnetInfo;
	private Button buttonUnused3;
	private ComboBox comboBoxAddress;
	private Button buttonParseMibs;
	private Button buttonBulkRequest;
	private Button buttonPurgeHistory;
	private Button buttonShowMibDetails;
	private Button buttonValidateSubnet;
	private Button buttonMainWindow;
	private Button buttonAgentStore;
	private Button buttonBrowseMibs;
	private Button buttonClearMibs;
	private Button buttonMibCounts;
	private Button buttonClearStatus;
	private Button buttonShowDependencies;
	private Button buttonResetMibs;
	private Button buttonCompareSymbols;
	private Button buttonLoadDefaultMibs;
	private Button buttonCopyDependencies;
	private Label labelUnit;
	private TextBox textBoxSetting;
	private Label labelSetting;

	/// <summary>
	/// Holds the folder of the first file picked in the last accepted file dialog, so the next
	/// dialog opens there; while it is empty, the dialog opens in a folder taken from
	/// ResourceStrings.
	/// </summary>
	string iniDirectory = String.Empty;
	private System.ComponentModel.IContainer components = null;

	internal SnmpBrowserForm()
	{
		InitializeComponent();
	}

	void btn_snmp1(object sender, EventArgs e)
	{
		PerformGet();
	}

	void btn_snmp2(object sender, EventArgs e)
	{
		PerformGetNext();
	}

	void btn_snmp3(object sender, EventArgs e)
	{
		PerformWalk();
	}

	void btn_snmp4(object sender, EventArgs e)
	{
		NoOperation();
	}

	void btn_bulkrequest(object sender, EventArgs e)
	{
		RunGetBulkRequest();
	}

	internal void RunGetBulkRequest()
	{
		// Builds a version 2 agent whose single OID asks for a whole subtree; the V3 user, MD5
		// authentication and DES privacy settings below are the same ones PerformWalk uses.
		NetworkAgentOption agentOption = new NetworkAgentOption(ResourceStrings.ResolveString(429124853), SNMPVersion.V2);

		string baseTestArea = ResourceStrings.ResolveString(429124807);
		agentOption.OIDs.Add(new NetworkAgentOption.OID(baseTestArea, OIDAction.GetSubtree));

		agentOption.securityV3.userName = ResourceStrings.ResolveString(429124770);
		agentOption.securityV3.authAlgorithm = V3AuthAlgorithm.MD5;
		agentOption.securityV3.authPassword = ResourceStrings.ResolveString(429124779);
		agentOption.securityV3.privAlgorithm = V3PrivacyAlgorithm.DES;
		agentOption.securityV3.privPassword = ResourceStrings.ResolveString(429124779);

		string mibFolder = ResourceStrings.ResolveString(429124794);
		List<string> mibFiles = new List<string>();
		mibFiles.Add(mibFolder + ResourceStrings.ResolveString(429124725));
		mibFiles.Add(mibFolder + ResourceStrings.ResolveString(429124675));

		// IncludeNames is a static member, so the column flags loaded from these two MIB files
		// stay in place for every later NetworkScanner too; it is assigned before the scanner is
		// built and refreshed.
		NetworkScanner.IncludeNames = new MibLoader(mibFiles).TableColumnFlags;
		NetworkScanner scanner = new NetworkScanner(agentOption);
		scanner.RefreshDevices();

		listBoxStatus.Items.Clear();
		// Sorting is turned off so each device line stays directly above its own numbered
		// parameter lines instead of being mixed in alphabetically.
		listBoxStatus.Sorted = false;

		foreach (Device device in scanner.Devices.Values)
		{
			listBoxStatus.Items.Add(device.ToString());
			// Numbering restarts at 1 for each device and is padded to four characters, so
			// parameter 7 prints as "   7" and lines up with parameter 1234.
			int index = 0;
			foreach (NetworkDeviceParameter ndp in device.GetParameters().Values)
			{
				index++;
				listBoxStatus.Items.Add(index.ToString().PadLeft(4) + ResourceStrings.ResolveString(429124701) + ndp.TestString());
			}
			// A separator line closes each device's block.
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429124645));
		}
	}

	internal void NoOperation()
	{
	}

	internal void PerformGet()
	{
		List<NetworkAgentOption> agents = new List<NetworkAgentOption>();
		NetworkAgentOption agentOption = new NetworkAgentOption(ResourceStrings.ResolveString(429124618), SNMPVersion.V2);
		agentOption.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429124635), OIDAction.Get));
		agents.Add(agentOption);

		// The walker reads the parameters for the one Get OID; each parameter then gives two
		// lines, its ToString form and its TestString form.
		SnmpWalker walker = new SnmpWalker(agentOption);
		Dictionary<string, NetworkDeviceParameter> parameters = walker.ReadDeviceParameters();

		listBoxStatus.Sorted = false;
		listBoxStatus.Items.Clear();

		foreach (NetworkDeviceParameter ndp in parameters.Values)
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122507) + ndp.ToString());
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122467) + ndp.TestString());
		}
	}

	internal void PerformGetNext()
	{
		NetworkAgentOption agentOption = new NetworkAgentOption(ResourceStrings.ResolveString(429124618), SNMPVersion.V2);
		agentOption.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429122437), OIDAction.GetNext));

		SnmpWalker walker = new SnmpWalker(agentOption);
		Dictionary<string, NetworkDeviceParameter> parameters = walker.ReadDeviceParameters();

		// Unlike Get and Walk, this does not clear the list, so GetNext results are appended below
		// whatever is already shown.
		listBoxStatus.Sorted = false;

		foreach (NetworkDeviceParameter ndp in parameters.Values)
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122467) + ndp.TestString());
		}
	}

	internal void PerformWalk()
	{
		// Version 3 agent with both a read community and V3 user, MD5 authentication and DES
		// privacy; the OID is walked rather than read once.
		NetworkAgentOption agentOption = new NetworkAgentOption(ResourceStrings.ResolveString(429122411), SNMPVersion.V3);
		agentOption.communityRead = ResourceStrings.ResolveString(429122373);

		string baseTestArea = ResourceStrings.ResolveString(429124807);
		agentOption.OIDs.Add(new NetworkAgentOption.OID(baseTestArea, OIDAction.Walk));

		agentOption.securityV3.userName = ResourceStrings.ResolveString(429124770);
		agentOption.securityV3.authAlgorithm = V3AuthAlgorithm.MD5;
		agentOption.securityV3.authPassword = ResourceStrings.ResolveString(429124779);
		agentOption.securityV3.privAlgorithm = V3PrivacyAlgorithm.DES;
		agentOption.securityV3.privPassword = ResourceStrings.ResolveString(429124779);

		SnmpWalker walker = new SnmpWalker(agentOption);
		Dictionary<string, NetworkDeviceParameter> parameters = walker.ReadDeviceParameters();

		listBoxStatus.Sorted = false;
		listBoxStatus.Items.Clear();

		foreach (NetworkDeviceParameter ndp in parameters.Values)
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122467) + ndp.TestString());
		}
	}

	/// <summary>
	/// Formats with a single argument, e.g. "{0} files" with 5 gives "5 files", then shows it and
	/// writes the same text to the trace listeners.
	/// </summary>
	internal void LogFormatted(string stringFormat, object o)
	{
		stringFormat = string.Format(stringFormat, o);
		listBoxStatus.Items.Add(stringFormat);
		Trace.TraceInformation(stringFormat);
		// Update repaints the list at once, so the line is visible even while the UI thread stays
		// busy with the work that follows.
		listBoxStatus.Update();
	}

	internal void LogMessage(string message)
	{
		listBoxStatus.Items.Add(message);
		Trace.TraceInformation(message);
		listBoxStatus.Update();
	}

	/// <summary>
	/// Lists table keys as MIB names: anything from the first '[' on is cut off, so "IF-MIB[2]" and
	/// "IF-MIB[3]" both become "IF-MIB" and are listed once; keys without '[' are kept whole.
	/// </summary>
	void FillMibList(Hashtable table)
	{
		listBoxMibFiles.Items.Clear();

		foreach (object key in table.Keys)
		{
			string name = key.ToString();
			if (name.IndexOf('[') > -1)
			{
				name = name.Substring(0, name.IndexOf('['));
			}
			if (!listBoxMibFiles.Items.Contains(name))
			{
				listBoxMibFiles.Items.Add(name);
			}
		}
	}

	Subnet CreateSubnet()
	{
		if (textBoxMask.Text.IndexOf('.') > -1)
		{
			return new Subnet(comboBoxAddress.Text, textBoxMask.Text);
		}
		return new Subnet(comboBoxAddress.Text, int.Parse(textBoxMask.Text));
	}

	void btn_subnetinfoClick(object sender, EventArgs e)
	{
		// CreateSubnet runs before the list is cleared, so a mask that fails to parse throws while
		// the previous output is still shown.
		Subnet subnet = CreateSubnet();

		listBoxStatus.Items.Clear();
		listBoxStatus.Sorted = false;
		listBoxStatus.Update();

		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122379));
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122346) + subnet.ToString());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122362) + subnet.GetNetworkAddressText());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122315));
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122282) + subnet.GetNetworkAddressText());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122245) + subnet.GetBroadcastAddressText());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122315));
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122259) + subnet.GetHostCount());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122218) + subnet.GetFirstAddressText());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122182) + subnet.GetLastAddressText());
		listBoxStatus.Items.Add(string.Empty);
		listBoxStatus.Update();

		// Only sample addresses are listed: indices 0, 2, 112 and 1023 and the last two indices.
		// For a host count of 254 that is 0, 2, 112, 252 and 253; 1023 appears only when there are
		// more than 1023 hosts.
		for (int index = 0; index < subnet.GetHostCount(); index++)
		{
			string address = subnet.GetAddressAt(index);
			bool show;
			switch (index)
			{
				case 0:
				case 2:
				case 112:
				case 1023:
					show = true;
					break;
				default:
					show = index == subnet.GetHostCount() - 2 || index == subnet.GetHostCount() - 1 || index == subnet.GetHostCount();
					break;
			}

			if (show)
			{
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122193) + index);
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122202) + address);
			}
		}

		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122174));

		// The subnet is built a second time from the same two fields, and its count, first and
		// last address are printed again below the samples.
		subnet = CreateSubnet();

		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122085) + subnet.GetHostCount());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122218) + subnet.GetFirstAddressText());
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122182) + subnet.GetLastAddressText());
		listBoxStatus.Update();
	}

	void btn_scanClick(object sender, EventArgs e)
	{
		Subnet subnet = CreateSubnet();
		HostScanner scanner = new HostScanner();

		listBoxStatus.Items.Clear();
		listBoxStatus.Sorted = false;
		listBoxStatus.Update();

		// The subnet info handler ignores sender and e, so passing null for both is enough; it
		// clears the list again and prints the full subnet report.
		btn_subnetinfoClick(null, null);
	}

	/// <summary>
	/// Copies the MIB file list box items into a list; each item is cast to string, which holds
	/// because every shown code path adds path strings.
	/// </summary>
	List<string> GetListedMibFiles()
	{
		List<string> mibFiles = new List<string>(1);
		foreach (string file in listBoxMibFiles.Items)
		{
			mibFiles.Add(file);
		}
		return mibFiles;
	}

	void btnMibCountsClick(object sender, EventArgs e)
	{
		MibLoader loader = new MibLoader(GetListedMibFiles());

		// Labels are padded to 25 characters so the counts line up in one column; the list is not
		// cleared first, so repeated presses stack results.
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122097).PadRight(25) + loader.TableColumnFlags.Count);
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122059).PadRight(25) + loader.OidByObjectName.Count);
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122030).PadRight(25) + loader.ImportedModules.Count);
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121996).PadRight(25) + loader.ObjectNameByOid.Count);
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121959).PadRight(25) + loader.ModuleMessages.Count);
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));
	}

	void btnShowDependenciesClick(object sender, EventArgs e)
	{
		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429121910) + Environment.NewLine);

		MibLoader loader = new MibLoader(GetListedMibFiles());

		// Clears the list and draws a 500-character divider, then prints the loader's messages
		// followed by each imported module and the entries in its Dependents list.
		listBoxStatus.Items.Clear();
		listBoxStatus.Items.Add(new string('-', 500));

		foreach (string message in loader.GetAllMessages())
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121853) + message);
		}
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));

		foreach (KeyValuePair<string, IModule> module in loader.ImportedModules)
		{
			listBoxStatus.Items.Add(module.Key + ResourceStrings.ResolveString(429121795));
			foreach (string dependentFile in module.Value.Dependents)
			{
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121823) + dependentFile);
			}
		}

		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429121774) + Environment.NewLine);
	}

	void btnShowMibDetailsClick(object sender, EventArgs e)
	{
		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429121716) + Environment.NewLine);

		// Same output as the dependency view, followed by both name and OID maps, each key padded
		// to 25 characters.
		MibLoader loader = new MibLoader(GetListedMibFiles());

		listBoxStatus.Items.Clear();
		listBoxStatus.Items.Add(new string('-', 500));

		foreach (string message in loader.GetAllMessages())
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121853) + message);
		}
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));

		foreach (KeyValuePair<string, IModule> module in loader.ImportedModules)
		{
			listBoxStatus.Items.Add(module.Key + ResourceStrings.ResolveString(429121795));
			foreach (string dependentFile in module.Value.Dependents)
			{
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121823) + dependentFile);
			}
		}
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));

		foreach (KeyValuePair<string, string> entry in loader.ObjectNameByOid)
		{
			listBoxStatus.Items.Add(entry.Key.PadRight(25) + ResourceStrings.ResolveString(429121651) + entry.Value);
		}
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));

		foreach (KeyValuePair<string, string> entry in loader.OidByObjectName)
		{
			listBoxStatus.Items.Add(entry.Key.PadRight(25) + ResourceStrings.ResolveString(429121651) + entry.Value);
		}

		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429121659) + Environment.NewLine);
	}

	void btnCompareSymbolsClick(object sender, EventArgs e)
	{
		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429123154) + Environment.NewLine);

		List<string> mibFiles = GetListedMibFiles();

		// SkipValidation is static, so it is switched on only for this one load and switched off
		// right after, letting later loads validate again.
		MibLoader.SkipValidation = true;
		MibLoader loader = new MibLoader(mibFiles, true);
		MibLoader.SkipValidation = false;

		listBoxStatus.Items.Clear();
		listBoxStatus.Items.Add(new string('-', 500));

		foreach (string message in loader.GetAllMessages())
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121853) + message);
		}
		listBoxStatus.Items.Add(ResourceStrings.ResolveString(429121968));

		bool allMatch = true;
		Dictionary<string, int> importedNames = new Dictionary<string, int>();
		Dictionary<string, string> symbols = new Dictionary<string, string>();

		// For each module, every entity name of each dependency known to GlobalModules goes into
		// importedNames, used as a set: the indexer overwrites, so a name exported by two
		// dependencies counts once.
		foreach (KeyValuePair<string, List<string>> entry in MibLoader.ModuleDependencies)
		{
			string moduleName = entry.Key;
			importedNames.Clear();

			foreach (string dependency in entry.Value)
			{
				if (MibLoader.GlobalModules.ContainsKey(dependency))
				{
					IModule module = MibLoader.GlobalModules[dependency];
					foreach (IEntity entity in module.Entities)
					{
						importedNames[entity.Name] = 0;
					}
				}
			}

			// Indexing throws KeyNotFoundException if ModuleSymbols has no entry for a module
			// listed in ModuleDependencies.
			symbols = MibLoader.ModuleSymbols[moduleName];
			int nameCount = importedNames.Count;
			int symbolCount = symbols.Count;
			string comparison = string.Empty;

			// Only the counts decide whether a module is listed, e.g. 12 imported names against 10
			// symbols takes the greater-than branch; when they differ, both set differences are
			// printed below.
			if (nameCount == symbolCount)
			{
				comparison = ResourceStrings.ResolveString(429123098);
			}
			else if (nameCount < symbolCount)
			{
				comparison = ResourceStrings.ResolveString(429123042);
			}
			else if (nameCount > symbolCount)
			{
				comparison = ResourceStrings.ResolveString(429123050);
			}

			// Exactly one of the three branches always runs, so this test fails only when the
			// counts were equal.
			if (comparison != ResourceStrings.ResolveString(429123098))
			{
				Trace.TraceInformation(moduleName);
				allMatch = false;
				listBoxStatus.Items.Add(moduleName);
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123058) + nameCount + comparison + symbolCount);

				foreach (string symbol in symbols.Keys)
				{
					if (!importedNames.ContainsKey(symbol))
					{
						listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123019) + symbol);
						Trace.TraceInformation(ResourceStrings.ResolveString(429123019) + symbol);
					}
				}

				foreach (string name in importedNames.Keys)
				{
					if (!symbols.ContainsKey(name))
					{
						listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122984) + name);
						Trace.TraceInformation(ResourceStrings.ResolveString(429122984) + name);
					}
				}
			}
		}

		// The all-match line appears only if no module was listed above.
		if (allMatch)
		{
			Trace.TraceInformation(ResourceStrings.ResolveString(429122957));
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122957));
		}

		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429122967) + Environment.NewLine);
	}

	void btnCopyDependenciesClick(object sender, EventArgs e)
	{
		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429121537) + Environment.NewLine);

		// The default MIB folder is loaded first; GetFiles takes every file in that folder,
		// without a pattern and without subfolders.
		string[] defaultMibFiles = Directory.GetFiles(ResourceStrings.ResolveString(429123527));
		List<string> defaultFileList = new List<string>(defaultMibFiles);
		MibLoader defaultLoader = new MibLoader(defaultFileList, true);

		// The default load's dependency map is copied into a new dictionary before the second
		// load, so it is not affected by anything the second MibLoader does to the static
		// ModuleDependencies.
		Dictionary<string, List<string>> defaultFileModules = new Dictionary<string, List<string>>(MibLoader.ModuleDependencies);

		// The second set is every file matching the pattern anywhere below the search root.
		var foundFiles = Directory.GetFiles(ResourceStrings.ResolveString(429123548), ResourceStrings.ResolveString(429123486), SearchOption.AllDirectories);
		string destFolder = ResourceStrings.ResolveString(429123424);

		// CreateDirectory does nothing if the folder already exists, so the handler can be run
		// again.
		Directory.CreateDirectory(destFolder);

		var foundFileList = new List<string>(foundFiles);
		MibLoader foundLoader = new MibLoader(foundFileList, true);

		var foundFileModules = MibLoader.ModuleDependencies;
		var foundModules = MibLoader.GlobalModules;

		listBoxStatus.Items.Clear();

		// Keys of these maps are used as file paths and the first entry of each value as the
		// file's first module name. A default file with no modules, or whose first module is
		// unknown to the found set, is only reported.
		foreach (KeyValuePair<string, List<string>> module in defaultFileModules)
		{
			if (module.Value.Count == 0)
			{
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123363) + module.Key + ResourceStrings.ResolveString(429123381));
			}
			else if (!foundModules.ContainsKey(module.Value[0]))
			{
				listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123350) + module.Key + ResourceStrings.ResolveString(429123352) + module.Value[0]);
			}
			else
			{
				bool found = false;
				foreach (KeyValuePair<string, List<string>> other in foundFileModules)
				{
					// Every found file whose module list contains that module is checked, so
					// several can match: with equal module counts the first match is copied under
					// the default file's name, and later matches hit the exists branch and are
					// only traced.
					if (other.Value.Contains(module.Value[0]))
					{
						found = true;
						// A different module count between the two files is reported instead of
						// copied.
						if (module.Value.Count != other.Value.Count)
						{
							listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123315) + module.Key + ResourceStrings.ResolveString(429123269) + module.Value.Count + ResourceStrings.ResolveString(429123277) + other.Value.Count + ResourceStrings.ResolveString(429123269) + other.Key);
						}
						else if (!File.Exists(destFolder + ResourceStrings.ResolveString(429124503) + Path.GetFileName(module.Key)))
						{
							// File.Copy without the overwrite flag throws if the target exists,
							// which the check just above prevents.
							File.Copy(other.Key, destFolder + ResourceStrings.ResolveString(429124503) + Path.GetFileName(module.Key));
							Trace.TraceInformation(other.Key + ResourceStrings.ResolveString(429123286) + Path.GetFileName(module.Key));
						}
						else
						{
							Trace.TraceInformation(other.Key + ResourceStrings.ResolveString(429123290) + Path.GetFileName(module.Key));
						}
					}
				}

				if (!found)
				{
					listBoxStatus.Items.Add(ResourceStrings.ResolveString(429123246) + module.Key + ResourceStrings.ResolveString(429123248) + module.Value[0]);
				}
			}
		}

		Trace.TraceInformation(Environment.NewLine + ResourceStrings.ResolveString(429123209) + Environment.NewLine);
	}

	void btnClearMibsClick(object sender, EventArgs e)
	{
		listBoxMibFiles.Items.Clear();
	}

	void btnClearStatusClick(object sender, EventArgs e)
	{
		listBoxStatus.Items.Clear();
	}

	void btnResetMibsClick(object sender, EventArgs e)
	{
		// The loader is built over an empty list with the second argument true and then discarded,
		// so the call is made only for what the constructor itself does.
		MibLoader loader = new MibLoader(new List<string>(), true);
	}

	void btnLoadDefaultMibsClick(object sender, EventArgs e)
	{
		// Files are appended to the current list, so pressing this twice lists every default file
		// twice.
		string[] mibFiles = Directory.GetFiles(ResourceStrings.ResolveString(429123527));
		listBoxMibFiles.Items.AddRange(mibFiles);
	}

	void btn_unusedClick(object sender, EventArgs e)
	{
	}

	void listBoxStatusSelectedIndexChanged(object sender, EventArgs e)
	{
	}

	void listBoxMibFilesSelectedIndexChanged(object sender, EventArgs e)
	{
		try
		{
			if (listBoxMibFiles.Items.Count == 0)
				return;
		}
		catch (Exception) { }
	}

	void btn_loadnia2path(object sender, EventArgs e)
	{
		string[] mibFiles = SelectMibFiles(true);
		listBoxMibFiles.Items.AddRange(mibFiles);
	}

	string[] SelectMibFiles(bool doMultiSelect)
	{
		// An empty array is returned when the dialog is cancelled, so the caller's AddRange then
		// adds nothing.
		string[] mibFiles = new string[0];

		OpenFileDialog openFileDialog1 = new OpenFileDialog();

		openFileDialog1.RestoreDirectory = true;
		openFileDialog1.Multiselect = doMultiSelect;
		if (iniDirectory.Length == 0)
		{
			openFileDialog1.InitialDirectory = ResourceStrings.ResolveString(429122910);
		}
		else
		{
			openFileDialog1.InitialDirectory = iniDirectory;
		}

		openFileDialog1.Title = AppResources.ResourceText092();

		if (openFileDialog1.ShowDialog() == DialogResult.OK)
		{
			// Read the files
			mibFiles = openFileDialog1.FileNames;

			// Reading index 0 is safe here because an OK result from the dialog comes with at
			// least one chosen file.
			iniDirectory = Path.GetDirectoryName(mibFiles[0]);
		}
		// The dialog is disposed by hand because it is created here rather than owned by the
		// form's components.
		openFileDialog1.Dispose();
		return mibFiles;
	}

	void btn_parseclick1(object sender, EventArgs e)
	{
		List<string> mibFiles = new List<string>(1);
		foreach (string file in listBoxMibFiles.Items)
		{
			// Paths that do not exist are dropped here.
			if (File.Exists(file))
			{
				mibFiles.Add(file);
			}
		}

		Lextm.SharpSnmpLib.Mib.Parser parser = new Lextm.SharpSnmpLib.Mib.Parser();

		IEnumerable<MibException> parsingErrors;
		// ParseToModules returns the parsed modules and hands the parsing errors back through the
		// out parameter.
		IEnumerable<IModule> modules = parser.ParseToModules(mibFiles, out parsingErrors);

		listBoxStatus.Items.Clear();
		listBoxStatus.Sorted = false;
		listBoxStatus.Update();

		// For each module the output is: its name, its dependents, its entities, its objects with
		// a marker on table columns, then the entities with no matching object and the objects
		// with no matching entity.
		foreach (var module1 in modules)
		{
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122844) + module1.Name + ResourceStrings.ResolveString(429122844));
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122792));
			foreach (string str in module1.Dependents)
			{
				listBoxStatus.Items.Add(str);
			}
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122844));
			listBoxStatus.Update();

			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122757));
			foreach (IEntity entity1 in module1.Entities)
				listBoxStatus.Items.Add(entity1.ModuleName + ResourceStrings.ResolveString(429122768) + entity1.Name + ResourceStrings.ResolveString(429123098) + entity1.Parent + ResourceStrings.ResolveString(429122777) + entity1.Value);

			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122844));
			listBoxStatus.Update();

			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122721));
			foreach (ObjectType objType1 in module1.Objects)
			{
				var columnInfo = string.Empty;
				if (objType1.isColumnOfTable)
					columnInfo = ResourceStrings.ResolveString(429122739);

				listBoxStatus.Items.Add(objType1.Syntax + ResourceStrings.ResolveString(429122690) + objType1.ModuleName + ResourceStrings.ResolveString(429122768) + objType1.Name + columnInfo + ResourceStrings.ResolveString(429123098) + objType1.Parent + ResourceStrings.ResolveString(429122777) + objType1.Value);
			}
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122844));

			// An entity counts as matched only when some object has the same Parent, Name and
			// Value; e.g. an entity with Name ifIndex, Parent ifEntry and Value 1 needs an object
			// with exactly those three.
			foreach (IEntity entity1 in module1.Entities)
			{
				var found = false;
				foreach (ObjectType objType1 in module1.Objects)
				{
					if ((entity1.Parent == objType1.Parent) && (entity1.Name == objType1.Name) && (entity1.Value == objType1.Value))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					// Mismatches go into the status list, so the MIB file list keeps only files.
					listBoxStatus.Items.Add(entity1.ModuleName + ResourceStrings.ResolveString(429122768) + entity1.Name + ResourceStrings.ResolveString(429123098) + entity1.Parent + ResourceStrings.ResolveString(429122777) + entity1.Value);
				}
			}
			listBoxStatus.Items.Add(ResourceStrings.ResolveString(429122844));

			// The reverse check walks the objects as IEntity, so objects with no entity of the
			// same Parent, Name and Value are printed too.
			foreach (IEntity objType1 in module1.Objects)
			{
				var found = false;
				foreach (IEntity entity1 in module1.Entities)
				{
					if ((entity1.Parent == objType1.Parent) && (entity1.Name == objType1.Name) && (entity1.Value == objType1.Value))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					listBoxStatus.Items.Add(objType1.ModuleName + ResourceStrings.ResolveString(429122768) + objType1.Name + ResourceStrings.ResolveString(429123098) + objType1.Parent + ResourceStrings.ResolveString(429122777) + objType1.Value);
				}
			}
		}
	}

	void btn_purgehistoryClick(object sender, EventArgs e)
	{
		// The collection runs on the UI thread, so the window stays unresponsive until it returns.
		this.Cursor = Cursors.WaitCursor;

		HistoryCleanupTask cleanupTask = new HistoryCleanupTask();

		// The two trace lines bracket the collection, so the log shows when it started and when it
		// returned.
		Trace.TraceInformation(ResourceStrings.ResolveString(429122699));
		DateHelper result = cleanupTask.CollectData();
		Trace.TraceInformation(ResourceStrings.ResolveString(429122683));

		this.Cursor = Cursors.Default;
	}

	void btn_mainwindowClick(object sender, EventArgs e)
	{
		MainWindow window = new MainWindow(AppLauncher.TaskInfo);
		// ShowDialog makes the window modal with this form as owner; a form shown that way is not
		// disposed when it closes, hence the explicit Dispose.
		window.ShowDialog(this);
		window.Dispose();
	}

	void btn_agentstoreClick(object sender, EventArgs e)
	{
		AgentStore store = new AgentStore();
		store.ShowDialog(this);
		store.Dispose();
	}

	void btn_validatesubnetClick(object sender, EventArgs e)
	{
		try
		{
			Subnet subnet;
			int prefixLength;
			if (int.TryParse(textBoxMask.Text, out prefixLength))
			{
				subnet = new Subnet(comboBoxAddress.Text, prefixLength);
			}
			else
			{
				subnet = new Subnet(comboBoxAddress.Text, textBoxMask.Text);
			}
			// The success message is reached only if the Subnet constructor did not throw; any
			// exception's message is shown in a box instead of leaving the handler.
			MessageBox.Show(ResourceStrings.ResolveString(429122650));
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates, places and wires every control; names, captions and combo box entries come from
	/// ResourceStrings, and the copy button and setting text box start disabled. SuspendLayout and
	/// ResumeLayout batch the layout until all controls are added.
	/// </summary>
	private void InitializeComponent()
	{
		this.buttonGet = new Button();
		this.buttonGetNext = new Button();
		this.buttonWalk = new Button();
		this.buttonNoOperation = new Button();
		this.listBoxStatus = new ListBox();
		this.buttonUnused1 = new Button();
		this.listBoxMibFiles = new ListBox();
		this.textBoxInput = new TextBox();
		this.buttonUnused2 = new Button();
		this.buttonScan = new Button();
		this.textBoxMask = new TextBox();
		this.buttonSubnetInfo = new Button();
		this.buttonUnused3 = new Button();
		this.comboBoxAddress = new ComboBox();
		this.buttonParseMibs = new Button();
		this.buttonBulkRequest = new Button();
		this.buttonPurgeHistory = new Button();
		this.buttonShowMibDetails = new Button();
		this.buttonValidateSubnet = new Button();
		this.buttonMainWindow = new Button();
		this.buttonAgentStore = new Button();
		this.buttonBrowseMibs = new Button();
		this.buttonClearMibs = new Button();
		this.buttonMibCounts = new Button();
		this.buttonClearStatus = new Button();
		this.buttonShowDependencies = new Button();
		this.buttonResetMibs = new Button();
		this.buttonCompareSymbols = new Button();
		this.buttonLoadDefaultMibs = new Button();
		this.buttonCopyDependencies = new Button();
		this.labelUnit = new Label();
		this.textBoxSetting = new TextBox();
		this.labelSetting = new Label();
		this.SuspendLayout();
		// 
		// buttonGet
		// 
		this.buttonGet.Location = new Point(12, 12);
		this.buttonGet.Name = ResourceStrings.ResolveString(429122595);
		this.buttonGet.Size = new Size(75, 23);
		this.buttonGet.TabIndex = 0;
		this.buttonGet.Text = ResourceStrings.ResolveString(429122609);
		this.buttonGet.UseVisualStyleBackColor = true;
		this.buttonGet.Click += new EventHandler(this.btn_snmp1);
		// 
		// buttonGetNext
		// 
		this.buttonGetNext.Location = new Point(93, 12);
		this.buttonGetNext.Name = ResourceStrings.ResolveString(429122564);
		this.buttonGetNext.Size = new Size(75, 23);
		this.buttonGetNext.TabIndex = 1;
		this.buttonGetNext.Text = ResourceStrings.ResolveString(429122570);
		this.buttonGetNext.UseVisualStyleBackColor = true;
		this.buttonGetNext.Click += new EventHandler(this.btn_snmp2);
		// 
		// buttonWalk
		// 
		this.buttonWalk.Location = new Point(174, 12);
		this.buttonWalk.Name = ResourceStrings.ResolveString(429122589);
		this.buttonWalk.Size = new Size(75, 23);
		this.buttonWalk.TabIndex = 2;
		this.buttonWalk.Text = ResourceStrings.ResolveString(429128675);
		this.buttonWalk.UseVisualStyleBackColor = true;
		this.buttonWalk.Click += new EventHandler(this.btn_snmp3);
		// 
		// buttonNoOperation
		// 
		this.buttonNoOperation.Location = new Point(255, 12);
		this.buttonNoOperation.Name = ResourceStrings.ResolveString(429128694);
		this.buttonNoOperation.Size = new Size(75, 23);
		this.buttonNoOperation.TabIndex = 3;
		this.buttonNoOperation.Text = ResourceStrings.ResolveString(429128641);
		this.buttonNoOperation.UseVisualStyleBackColor = true;
		this.buttonNoOperation.Click += new EventHandler(this.btn_snmp4);
		// 
		// listBoxStatus
		// 
		this.listBoxStatus.FormattingEnabled = true;
		this.listBoxStatus.HorizontalScrollbar = true;
		this.listBoxStatus.Location = new Point(12, 65);
		this.listBoxStatus.Name = ResourceStrings.ResolveString(429128657);
		this.listBoxStatus.Size = new Size(611, 602);
		this.listBoxStatus.TabIndex = 4;
		// 
		// buttonUnused1
		// 
		this.buttonUnused1.Location = new Point(629, 480);
		this.buttonUnused1.Name = ResourceStrings.ResolveString(429128608);
		this.buttonUnused1.Size = new Size(75, 23);
		this.buttonUnused1.TabIndex = 5;
		this.buttonUnused1.Text = ResourceStrings.ResolveString(429128626);
		this.buttonUnused1.UseVisualStyleBackColor = true;
		this.buttonUnused1.Click += new EventHandler(this.btn_unusedClick);
		// 
		// listBoxMibFiles
		// 
		this.listBoxMibFiles.FormattingEnabled = true;
		this.listBoxMibFiles.HorizontalScrollbar = true;
		this.listBoxMibFiles.Location = new Point(710, 78);
		this.listBoxMibFiles.Name = ResourceStrings.ResolveString(429128588);
		this.listBoxMibFiles.Size = new Size(539, 589);
		this.listBoxMibFiles.TabIndex = 7;
		this.listBoxMibFiles.SelectedIndexChanged += new EventHandler(this.listBoxMibFilesSelectedIndexChanged);
		// 
		// textBoxInput
		// 
		this.textBoxInput.Location = new Point(12, 673);
		this.textBoxInput.Name = ResourceStrings.ResolveString(429128595);
		this.textBoxInput.Size = new Size(100, 20);
		this.textBoxInput.TabIndex = 8;
		// 
		// buttonUnused2
		// 
		this.buttonUnused2.Location = new Point(629, 509);
		this.buttonUnused2.Name = ResourceStrings.ResolveString(429128546);
		this.buttonUnused2.Size = new Size(75, 23);
		this.buttonUnused2.TabIndex = 9;
		this.buttonUnused2.Text = ResourceStrings.ResolveString(429128574);
		this.buttonUnused2.UseVisualStyleBackColor = true;
		this.buttonUnused2.Click += new EventHandler(this.btn_unusedClick);
		// 
		// buttonScan
		// 
		this.buttonScan.Location = new Point(12, 41);
		this.buttonScan.Name = ResourceStrings.ResolveString(429128520);
		this.buttonScan.Size = new Size(75, 23);
		this.buttonScan.TabIndex = 10;
		this.buttonScan.Text = ResourceStrings.ResolveString(429128480);
		this.buttonScan.UseVisualStyleBackColor = true;
		this.buttonScan.Click += new EventHandler(this.btn_scanClick);
		// 
		// textBoxMask
		// 
		this.textBoxMask.Location = new Point(200, 44);
		this.textBoxMask.Name = ResourceStrings.ResolveString(429128497);
		this.textBoxMask.Size = new Size(104, 20);
		this.textBoxMask.TabIndex = 12;
		this.textBoxMask.Text = ResourceStrings.ResolveString(429128455);
		// 
		// buttonSubnetInfo
		// 
		this.buttonSubnetInfo.Location = new Point(310, 42);
		this.buttonSubnetInfo.Name = ResourceStrings.ResolveString(429128456);
		this.buttonSubnetInfo.Size = new Size(75, 23);
		this.buttonSubnetInfo.TabIndex = 13;
		this.buttonSubnetInfo.Text = ResourceStrings.ResolveString(429128473);
		this.buttonSubnetInfo.UseVisualStyleBackColor = true;
		this.buttonSubnetInfo.Click += new EventHandler(this.btn_subnetinfoClick);
		// 
		// buttonUnused3
		// 
		this.buttonUnused3.Location = new Point(467, 12);
		this.buttonUnused3.Name = ResourceStrings.ResolveString(429128431);
		this.buttonUnused3.Size = new Size(75, 23);
		this.buttonUnused3.TabIndex = 14;
		this.buttonUnused3.Text = ResourceStrings.ResolveString(429128445);
		this.buttonUnused3.UseVisualStyleBackColor = true;
		this.buttonUnused3.Click += new EventHandler(this.btn_unusedClick);
		// 
		// comboBoxAddress
		// 
		this.comboBoxAddress.FormattingEnabled = true;
		this.comboBoxAddress.Items.AddRange(new object[] {
			ResourceStrings.ResolveString(429128384),
			ResourceStrings.ResolveString(429128400),
			ResourceStrings.ResolveString(429124853),
			ResourceStrings.ResolveString(429128354),
			ResourceStrings.ResolveString(429122411)});
		this.comboBoxAddress.Location = new Point(93, 44);
		this.comboBoxAddress.Name = ResourceStrings.ResolveString(429128380);
		this.comboBoxAddress.Size = new Size(101, 21);
		this.comboBoxAddress.TabIndex = 15;
		this.comboBoxAddress.Text = ResourceStrings.ResolveString(429128384);
		// 
		// buttonParseMibs
		// 
		this.buttonParseMibs.Location = new Point(629, 342);
		this.buttonParseMibs.Name = ResourceStrings.ResolveString(429128320);
		this.buttonParseMibs.Size = new Size(75, 23);
		this.buttonParseMibs.TabIndex = 16;
		this.buttonParseMibs.Text = ResourceStrings.ResolveString(429128338);
		this.buttonParseMibs.UseVisualStyleBackColor = true;
		this.buttonParseMibs.Click += new EventHandler(this.btn_parseclick1);
		// 
		// buttonBulkRequest
		// 
		this.buttonBulkRequest.Location = new Point(336, 12);
		this.buttonBulkRequest.Name = ResourceStrings.ResolveString(429128290);
		this.buttonBulkRequest.Size = new Size(75, 23);
		this.buttonBulkRequest.TabIndex = 18;
		this.buttonBulkRequest.Text = ResourceStrings.ResolveString(429128318);
		this.buttonBulkRequest.UseVisualStyleBackColor = true;
		this.buttonBulkRequest.Click += new EventHandler(this.btn_bulkrequest);
		// 
		// buttonPurgeHistory
		// 
		this.buttonPurgeHistory.Location = new Point(820, 3);
		this.buttonPurgeHistory.Name = ResourceStrings.ResolveString(429128271);
		this.buttonPurgeHistory.Size = new Size(93, 32);
		this.buttonPurgeHistory.TabIndex = 19;
		this.buttonPurgeHistory.Text = ResourceStrings.ResolveString(429128228);
		this.buttonPurgeHistory.UseVisualStyleBackColor = true;
		this.buttonPurgeHistory.Click += new EventHandler(this.btn_purgehistoryClick);
		// 
		// buttonShowMibDetails
		// 
		this.buttonShowMibDetails.Location = new Point(629, 203);
		this.buttonShowMibDetails.Name = ResourceStrings.ResolveString(429128241);
		this.buttonShowMibDetails.Size = new Size(75, 23);
		this.buttonShowMibDetails.TabIndex = 20;
		this.buttonShowMibDetails.Text = ResourceStrings.ResolveString(429128204);
		this.buttonShowMibDetails.UseVisualStyleBackColor = true;
		this.buttonShowMibDetails.Click += new EventHandler(this.btnShowMibDetailsClick);
		// 
		// buttonValidateSubnet
		// 
		this.buttonValidateSubnet.Location = new Point(961, 12);
		this.buttonValidateSubnet.Name = ResourceStrings.ResolveString(429128221);
		this.buttonValidateSubnet.Size = new Size(75, 23);
		this.buttonValidateSubnet.TabIndex = 21;
		this.buttonValidateSubnet.Text = ResourceStrings.ResolveString(429128163);
		this.buttonValidateSubnet.UseVisualStyleBackColor = true;
		this.buttonValidateSubnet.Click += new EventHandler(this.btn_validatesubnetClick);
		// 
		// buttonMainWindow
		// 
		this.buttonMainWindow.Location = new Point(721, 3);
		this.buttonMainWindow.Name = ResourceStrings.ResolveString(429128182);
		this.buttonMainWindow.Size = new Size(93, 32);
		this.buttonMainWindow.TabIndex = 22;
		this.buttonMainWindow.Text = ResourceStrings.ResolveString(429128130);
		this.buttonMainWindow.UseVisualStyleBackColor = true;
		this.buttonMainWindow.Click += new EventHandler(this.btn_mainwindowClick);
		// 
		// buttonAgentStore
		// 
		this.buttonAgentStore.Location = new Point(622, 3);
		this.buttonAgentStore.Name = ResourceStrings.ResolveString(429128158);
		this.buttonAgentStore.Size = new Size(93, 32);
		this.buttonAgentStore.TabIndex = 23;
		this.buttonAgentStore.Text = ResourceStrings.ResolveString(429128107);
		this.buttonAgentStore.UseVisualStyleBackColor = true;
		this.buttonAgentStore.Click += new EventHandler(this.btn_agentstoreClick);
		// 
		// buttonBrowseMibs
		// 
		this.buttonBrowseMibs.Location = new Point(678, 174);
		this.buttonBrowseMibs.Name = ResourceStrings.ResolveString(429128064);
		this.buttonBrowseMibs.Size = new Size(26, 23);
		this.buttonBrowseMibs.TabIndex = 25;
		this.buttonBrowseMibs.Text = ResourceStrings.ResolveString(429128036);
		this.buttonBrowseMibs.UseVisualStyleBackColor = true;
		this.buttonBrowseMibs.Click += new EventHandler(this.btn_loadnia2path);
		// 
		// buttonClearMibs
		// 
		this.buttonClearMibs.Location = new Point(629, 116);
		this.buttonClearMibs.Name = ResourceStrings.ResolveString(429128046);
		this.buttonClearMibs.Size = new Size(75, 23);
		this.buttonClearMibs.TabIndex = 26;
		this.buttonClearMibs.Text = ResourceStrings.ResolveString(429128061);
		this.buttonClearMibs.UseVisualStyleBackColor = true;
		this.buttonClearMibs.Click += new EventHandler(this.btnClearMibsClick);
		// 
		// buttonMibCounts
		// 
		this.buttonMibCounts.Location = new Point(629, 371);
		this.buttonMibCounts.Name = ResourceStrings.ResolveString(429128012);
		this.buttonMibCounts.Size = new Size(75, 23);
		this.buttonMibCounts.TabIndex = 27;
		this.buttonMibCounts.Text = ResourceStrings.ResolveString(429127968);
		this.buttonMibCounts.UseVisualStyleBackColor = true;
		this.buttonMibCounts.Click += new EventHandler(this.btnMibCountsClick);
		// 
		// buttonClearStatus
		// 
		this.buttonClearStatus.Location = new Point(629, 87);
		this.buttonClearStatus.Name = ResourceStrings.ResolveString(429127997);
		this.buttonClearStatus.Size = new Size(75, 23);
		this.buttonClearStatus.TabIndex = 28;
		this.buttonClearStatus.Text = ResourceStrings.ResolveString(429127944);
		this.buttonClearStatus.UseVisualStyleBackColor = true;
		this.buttonClearStatus.Click += new EventHandler(this.btnClearStatusClick);
		// 
		// buttonShowDependencies
		// 
		this.buttonShowDependencies.Location = new Point(629, 232);
		this.buttonShowDependencies.Name = ResourceStrings.ResolveString(429127967);
		this.buttonShowDependencies.Size = new Size(75, 23);
		this.buttonShowDependencies.TabIndex = 29;
		this.buttonShowDependencies.Text = ResourceStrings.ResolveString(429127920);
		this.buttonShowDependencies.UseVisualStyleBackColor = true;
		this.buttonShowDependencies.Click += new EventHandler(this.btnShowDependenciesClick);
		// 
		// buttonResetMibs
		// 
		this.buttonResetMibs.Location = new Point(629, 145);
		this.buttonResetMibs.Name = ResourceStrings.ResolveString(429127874);
		this.buttonResetMibs.Size = new Size(75, 23);
		this.buttonResetMibs.TabIndex = 30;
		this.buttonResetMibs.Text = ResourceStrings.ResolveString(429127903);
		this.buttonResetMibs.UseVisualStyleBackColor = true;
		this.buttonResetMibs.Click += new EventHandler(this.btnResetMibsClick);
		// 
		// buttonCompareSymbols
		// 
		this.buttonCompareSymbols.Location = new Point(629, 261);
		this.buttonCompareSymbols.Name = ResourceStrings.ResolveString(429127849);
		this.buttonCompareSymbols.Size = new Size(75, 23);
		this.buttonCompareSymbols.TabIndex = 31;
		this.buttonCompareSymbols.Text = ResourceStrings.ResolveString(429127819);
		this.buttonCompareSymbols.UseVisualStyleBackColor = true;
		this.buttonCompareSymbols.Click += new EventHandler(this.btnCompareSymbolsClick);
		// 
		// buttonLoadDefaultMibs
		// 
		this.buttonLoadDefaultMibs.Location = new Point(629, 174);
		this.buttonLoadDefaultMibs.Name = ResourceStrings.ResolveString(429127781);
		this.buttonLoadDefaultMibs.Size = new Size(43, 23);
		this.buttonLoadDefaultMibs.TabIndex = 32;
		this.buttonLoadDefaultMibs.Text = ResourceStrings.ResolveString(429127806);
		this.buttonLoadDefaultMibs.UseVisualStyleBackColor = true;
		this.buttonLoadDefaultMibs.Click += new EventHandler(this.btnLoadDefaultMibsClick);
		// 
		// buttonCopyDependencies
		// 
		this.buttonCopyDependencies.Enabled = false;
		this.buttonCopyDependencies.Location = new Point(629, 428);
		this.buttonCopyDependencies.Name = ResourceStrings.ResolveString(429127747);
		this.buttonCopyDependencies.Size = new Size(75, 23);
		this.buttonCopyDependencies.TabIndex = 33;
		this.buttonCopyDependencies.Text = ResourceStrings.ResolveString(429127768);
		this.buttonCopyDependencies.UseVisualStyleBackColor = true;
		this.buttonCopyDependencies.Click += new EventHandler(this.btnCopyDependenciesClick);
		// 
		// labelUnit
		// 
		this.labelUnit.AutoSize = true;
		this.labelUnit.Location = new Point(1053, 51);
		this.labelUnit.Name = ResourceStrings.ResolveString(429127726);
		this.labelUnit.Size = new Size(26, 13);
		this.labelUnit.TabIndex = 100;
		this.labelUnit.Text = ResourceStrings.ResolveString(429127740);
		// 
		// textBoxSetting
		// 
		this.textBoxSetting.Enabled = false;
		this.textBoxSetting.Location = new Point(1012, 48);
		this.textBoxSetting.Name = ResourceStrings.ResolveString(429127687);
		this.textBoxSetting.Size = new Size(35, 20);
		this.textBoxSetting.TabIndex = 99;
		this.textBoxSetting.Text = ResourceStrings.ResolveString(429127702);
		// 
		// labelSetting
		// 
		this.labelSetting.AutoSize = true;
		this.labelSetting.Location = new Point(786, 51);
		this.labelSetting.Name = ResourceStrings.ResolveString(429127711);
		this.labelSetting.Size = new Size(220, 13);
		this.labelSetting.TabIndex = 98;
		this.labelSetting.Text = ResourceStrings.ResolveString(429129709);
		// 
		// SnmpBrowserForm
		// 
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(1251, 691);
		this.Controls.Add(this.labelUnit);
		this.Controls.Add(this.textBoxSetting);
		this.Controls.Add(this.labelSetting);
		this.Controls.Add(this.buttonCopyDependencies);
		this.Controls.Add(this.buttonLoadDefaultMibs);
		this.Controls.Add(this.buttonCompareSymbols);
		this.Controls.Add(this.buttonResetMibs);
		this.Controls.Add(this.buttonShowDependencies);
		this.Controls.Add(this.buttonClearStatus);
		this.Controls.Add(this.buttonMibCounts);
		this.Controls.Add(this.buttonClearMibs);
		this.Controls.Add(this.buttonBrowseMibs);
		this.Controls.Add(this.buttonAgentStore);
		this.Controls.Add(this.buttonMainWindow);
		this.Controls.Add(this.buttonValidateSubnet);
		this.Controls.Add(this.buttonShowMibDetails);
		this.Controls.Add(this.buttonPurgeHistory);
		this.Controls.Add(this.buttonBulkRequest);
		this.Controls.Add(this.buttonParseMibs);
		this.Controls.Add(this.comboBoxAddress);
		this.Controls.Add(this.buttonUnused3);
		this.Controls.Add(this.buttonSubnetInfo);
		this.Controls.Add(this.textBoxMask);
		this.Controls.Add(this.buttonScan);
		this.Controls.Add(this.buttonUnused2);
		this.Controls.Add(this.textBoxInput);
		this.Controls.Add(this.listBoxMibFiles);
		this.Controls.Add(this.buttonUnused1);
		this.Controls.Add(this.listBoxStatus);
		this.Controls.Add(this.buttonNoOperation);
		this.Controls.Add(this.buttonWalk);
		this.Controls.Add(this.buttonGetNext);
		this.Controls.Add(this.buttonGet);
		this.Name = ResourceStrings.ResolveString(429129691);
		this.Text = ResourceStrings.ResolveString(429129641);
		this.WindowState = FormWindowState.Maximized;
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// Nested so its static method can reach the form's private listBoxStatus; it sends one GetBulk
	/// request directly through SharpSnmpLib instead of through SnmpWalker.
	/// </summary>
	internal sealed class BulkRequestSender
	{
		internal static void SendBulkRequest(SnmpBrowserForm form)
		{
			// The OID is created without an action; only its oid string is used below.
			NetworkAgentOption myAgent = new NetworkAgentOption(ResourceStrings.ResolveString(429124853), SNMPVersion.V2);
			myAgent.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429124807)));
			List<Variable> myVariable = new List<Variable>();

			// The first configured OID becomes the single variable binding of the request.
			var subTreeElement = new Variable(new ObjectIdentifier(myAgent.OIDs[0].oid));
			myVariable.Add(subTreeElement);

			// IPAddress.Parse accepts only a literal address and throws FormatException on
			// anything else, as no name lookup is done.
			IPEndPoint iep = new IPEndPoint(IPAddress.Parse(myAgent.ip), myAgent.port);

			int messageMaxRepetitions;
			int messageNonRepeaters;
			VersionCode vcode;

			// Only the non-V3 branch exists, so a V3 agent sends nothing and leaves the list as it
			// was.
			if (myAgent.version != SNMPVersion.V3)
			{
				// With no non-repeaters, the one binding is repeated up to max-repetitions times, so
				// the subtree is fetched in bulk.
				messageMaxRepetitions = 1000;
				messageNonRepeaters = 0;
				vcode = SnmpWalker.ToVersionCode(myAgent.version);

				// Request id 0 and the read community are sent with the bulk settings above.
				GetBulkRequestMessage message = new GetBulkRequestMessage(0, vcode, new OctetString(myAgent.communityRead), messageNonRepeaters, messageMaxRepetitions, myVariable);

				// Blocks the calling thread until the agent answers or the agent's timeout runs
				// out.
				ISnmpMessage response = message.GetResponse(myAgent.timeout, iep);

				// A non-zero error status becomes an exception carrying the agent address and the
				// response, and the list is left untouched.
				if (response.Pdu.ErrorStatus.ToInt32() != 0)
				{
					throw ErrorException.Create(ResourceStrings.ResolveString(429124810), iep.Address, response);
				}

				// The list is cleared only after a response without errors, then each returned
				// value's data is printed, without its OID.
				form.listBoxStatus.Items.Clear();
				foreach (Variable v in response.Pdu.Variables)
				{
					form.listBoxStatus.Items.Add(v.Data.ToString());
				}
			}
		}
	}
}
