/*
 * Holds process-wide settings: connect and read timeouts, a collection repetition limit, dump file
 * encodings, and file and folder paths, most built by appending a resolved resource string to the
 * startup folder. DumpFileExt returns one of two resolved strings depending on
 * AppLauncher.IsFullVersion. ChangeTracker runs a host scan over an IpRangeSet and keeps the
 * returned dictionary in aliveIPs.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;

internal static class AppConfig
{
	internal static string LineEnding = Environment.NewLine;

	internal static string ExecutablePath = Application.ExecutablePath;

	internal static string StartupPath = Application.StartupPath;

	internal static string oidStartBulkCollect = ResourceStrings.ResolveString (429124807);

	internal static string devIDFictitious = ResourceStrings.ResolveString (429113978);

	internal static int ConnectTimeout = 3000;

	internal static int ReadTimeout = 3000;

	internal static int maxRepetitionsCollect = 1024;

	internal static string LogFilePath = ResourceStrings.ResolveString (429114721);

	internal static string TempFilePath = ResourceStrings.ResolveString (429114741);

	/// <summary>
	/// String.Concat adds no separator, so each resolved resource string must carry any path
	/// separator it needs.
	/// </summary>
	internal static string HelpFilePath = String.Concat (StartupPath, ResourceStrings.ResolveString (429114745));

	internal static string TemplateFilePath = String.Concat (StartupPath, ResourceStrings.ResolveString (429114663));

	internal static string PluginFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114683));

	internal static string ThemeFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114596));

	internal static string CacheFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114565));

	internal static string BackupFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114528));

	internal static string ExportFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114509));

	internal static string UserFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114484));
	
	/// <summary>
	/// Static fields initialize in textual order, so StartupPath and UserFolder must stay declared
	/// above the fields built from them; moved lower they would still be null, and Concat would
	/// treat them as empty.
	/// </summary>
	internal static string UserSettingsFolder = String.Concat (UserFolder, ResourceStrings.ResolveString (429114488));

	internal static string UserCacheFolder = String.Concat (UserFolder, ResourceStrings.ResolveString (429114447));

	internal static string ImportFolder = String.Concat (StartupPath, ResourceStrings.ResolveString (429114458));

	public static Encoding EncodingDumpFile = Encoding.Unicode;

	public static Encoding EncodingDumpFileNosrt = Encoding.Unicode;

	public static Encoding EncodingDumpErrorFile = Encoding.Unicode;

	/// <summary>
	/// Resolved on every call rather than cached, so the result follows AppLauncher.IsFullVersion
	/// at call time.
	/// </summary>
	public static string DumpFileExt ()
	{
	    string result;
		if (AppLauncher.IsFullVersion)
		{
			result = ResourceStrings.ResolveString (429114760);
		}
		else
		{
			result = ResourceStrings.ResolveString (429114780);
		}
		return result;
	}
}
internal sealed class ChangeTracker
{
	internal Dictionary<string, int> aliveIPs = new Dictionary<string, int> ();

	internal ChangeTracker ()
	{
	}

	/// <summary>
	/// Typed object to match ParameterizedThreadStart; a value that is not an IpRangeSet throws
	/// InvalidCastException at the cast.
	/// </summary>
	internal void AsyncPing (object ranges)
	{
		HostScanner scanner = new HostScanner ();
		// The scanner's dictionary replaces the previous one outright rather than merging into it.
		this.aliveIPs = scanner.ScanHosts ((IpRangeSet)ranges);
		Thread.Sleep (1000);
	}
}
#pragma warning restore
