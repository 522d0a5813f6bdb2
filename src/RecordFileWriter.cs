/*
 * Writes discovery rows as one-line records into a temporary data file, keeps the byte offset of
 * each line keyed by its title, and later rewrites the file in title order. Each Save…Entry method
 * formats a row through the Append helpers into a '#'-separated line, writes it and calls
 * RecordLineOffset. The batch Save…Entries methods hold syncRoot around a whole list.
 * CompactDataFile then closes the data writer, reads each recorded line back by seeking to its
 * offset, writes the lines to a sorted file and copies that over the output path. A log file
 * opened beside the data file receives errors, and CloseWriters closes both writers at the end.
 */
using NetWrixLib;
using LANLANIA;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// The call order is the constructor, any number of Save calls, CompactDataFile once, then
/// CloseWriters. A Save after CompactDataFile writes to a closed writer and throws
/// ObjectDisposedException.
/// </summary>
internal sealed class RecordFileWriter
{
    /// <summary>
    /// The temp file receives lines in arrival order, and CompactDataFile deletes it once the
    /// sorted copy has been written.
    /// </summary>
    private string tempDataPath;
    /// <summary>
    /// This is the final destination, overwritten by the sorted copy. It is also the prefix for the
    /// temp, sorted and log file names.
    /// </summary>
    private string outputPath;
    /// <summary>
    /// WriteErrorLog builds this same log file name from a base path without needing an instance.
    /// </summary>
    public string logFilePath;
    private StreamWriter dataWriter;
    public StreamWriter logWriter;
    /// <summary>
    /// The batch Save…Entries methods lock on this object.
    /// </summary>
    private object syncRoot = new object();
    /// <summary>
    /// Maps each row title to the byte position where its line starts in the temp file. The default
    /// string comparer orders the keys, and that order becomes the line order of the output. A
    /// repeated title replaces the earlier offset, so only the last line with that title reaches
    /// the output.
    /// </summary>
    private SortedDictionary<string, long> lineOffsets = new SortedDictionary<string, long>();

    internal RecordFileWriter(string basePath)
    {
        this.outputPath = basePath;
        this.tempDataPath = basePath + ResourceStrings.ResolveString(429114056);
        this.logFilePath = basePath + ResourceStrings.ResolveString(429114301);
        // The temp file is written in EncodingDumpFileNosrt. RecordLineOffset measures lines in it
        // and CompactDataFile reads them back with it, so all three must agree.
        this.dataWriter = new StreamWriter(this.tempDataPath, false, AppConfig.EncodingDumpFileNosrt);
        this.logWriter = new StreamWriter(this.logFilePath, false, AppConfig.EncodingDumpErrorFile);
        // AutoFlush pushes every WriteLine to the base stream at once, so RecordLineOffset can
        // read a true Position right after a write.
        this.dataWriter.AutoFlush = true;
        this.logWriter.AutoFlush = true;
    }

    /// <summary>
    /// Must run right after the WriteLine of the same line, with no other write in between, because
    /// it works backward from the stream's current end.
    /// </summary>
    private void RecordLineOffset(int length, string key)
    {
        // Adds the line terminator, which assumes WriteLine ends each line with two characters
        // such as CR LF.
        length += 2;
        // Bytes are taken as one per character, or two for UTF-16 (Encoding.Unicode). Characters
        // that encode to more bytes in another EncodingDumpFileNosrt would shift the offset. Example: 10
        // characters give 12 bytes, or 24 in UTF-16; a position of 100 gives offset 88, or 76.
        if (AppConfig.EncodingDumpFileNosrt == Encoding.Unicode)
        {
            length *= 2;
        }
        // Position is exact only because AutoFlush has already pushed the line to the stream. With
        // buffering it would lag behind the text written.
        long offset = this.dataWriter.BaseStream.Position - length;
        // The indexer replaces any earlier offset stored under the same title instead of throwing.
        this.lineOffsets[key] = offset;
    }

    /// <summary>
    /// Closes the data writer first so that all lines are on disk and the file can be reopened for
    /// reading. After this, no more lines can be saved.
    /// </summary>
    internal void CompactDataFile()
    {
        Trace.TraceInformation(ResourceStrings.ResolveString(429113878) + DateTime.Now.ToLongTimeString());
        this.dataWriter.Flush();
        this.dataWriter.Close();
        // Reads with the same encoding the temp file was written in, so the recorded byte offsets
        // land on line starts.
        StreamReader reader = new StreamReader(this.tempDataPath, AppConfig.EncodingDumpFileNosrt);
        string sortedPath = this.outputPath + ResourceStrings.ResolveString(429114076);
        // The sorted file is written in EncodingDumpFile, which can differ from the EncodingDumpFileNosrt
        // of the temp file.
        StreamWriter writer = new StreamWriter(sortedPath, false, AppConfig.EncodingDumpFile);
        try
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429113831) + DateTime.Now.ToLongTimeString());
            // Enumerates titles in sorted order, so the lines come out sorted by title even though
            // they were written in arrival order.
            foreach (KeyValuePair<string, long> entry in this.lineOffsets)
            {
                reader.BaseStream.Seek(entry.Value, SeekOrigin.Begin);
                // StreamReader keeps its own buffer. Without discarding it after the seek,
                // ReadLine would return text from the previous read position instead of the line
                // at the new offset.
                reader.DiscardBufferedData();
                // Each offset marks the start of a record, so one ReadLine yields exactly that
                // line.
                writer.WriteLine(reader.ReadLine());
            }
            Trace.TraceInformation(ResourceStrings.ResolveString(429113800) + DateTime.Now.ToLongTimeString());
            writer.Flush();
            writer.Close();
            reader.Close();
            Trace.TraceInformation(ResourceStrings.ResolveString(429113782) + DateTime.Now.ToLongTimeString());
            // The temp file is deleted before the copy. If the copy then fails, the catch logs it
            // and the sorted file stays in place, since its deletion is skipped.
            try
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429113750) + DateTime.Now.ToLongTimeString());
                this.DeleteFile(this.tempDataPath);
                // The true flag lets the copy overwrite an existing output file.
                File.Copy(sortedPath, this.outputPath, true);
                this.DeleteFile(sortedPath);
                Trace.TraceInformation(ResourceStrings.ResolveString(429113726) + DateTime.Now.ToLongTimeString());
            }
            catch (Exception exception)
            {
                string message = ResourceStrings.ResolveString(429113694) + sortedPath + ResourceStrings.ResolveString(429113655) + this.outputPath + ResourceStrings.ResolveString(429116398) + exception.Message;
                this.logWriter.WriteLine(DateTime.Now.ToString() + ResourceStrings.ResolveString(429116398) + message);
                Trace.TraceInformation(message + exception.StackTrace);
            }
        }
        catch (Exception exception)
        {
            // Only failures while reading or writing the lines reach here, before any copy, so the
            // output path is left untouched. Both streams are closed to release the files.
            string message = ResourceStrings.ResolveString(429113658) + exception.Message;
            this.logWriter.WriteLine(DateTime.Now.ToString() + ResourceStrings.ResolveString(429116398) + message);
            Trace.TraceInformation(message + exception.StackTrace);
            reader.Close();
            writer.Close();
        }
        Trace.TraceInformation(ResourceStrings.ResolveString(429113569) + DateTime.Now.ToLongTimeString());
    }

    /// <summary>
    /// Any write error is swallowed, so logging never interrupts the caller. The extra NewLine
    /// leaves a blank line after each entry.
    /// </summary>
    internal void LogMessage(string message)
    {
        try
        {
            this.logWriter.WriteLine(DateTime.Now + ResourceStrings.ResolveString(429116398) + message + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds the same log file name from basePath, truncates that file (append is false), writes a
    /// single entry and swallows any failure.
    /// </summary>
    internal static void WriteErrorLog(string basePath, string message)
    {
        try
        {
            string path = basePath + ResourceStrings.ResolveString(429114301);
            using (StreamWriter writer = new StreamWriter(path, false, AppConfig.EncodingDumpErrorFile))
            {
                writer.AutoFlush = true;
                writer.WriteLine(DateTime.Now + ResourceStrings.ResolveString(429116398) + message + Environment.NewLine);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// BaseStream becomes null once a StreamWriter is closed. The checks therefore skip flushing
    /// the data writer when CompactDataFile has already closed it, and Close on a closed writer
    /// does nothing.
    /// </summary>
    internal void CloseWriters()
    {
        if (this.dataWriter.BaseStream != null)
        {
            this.dataWriter.Flush();
        }
        this.dataWriter.Close();
        if (this.logWriter.BaseStream != null)
        {
            this.logWriter.Flush();
        }
        this.logWriter.Close();
    }

    /// <summary>
    /// Failures are only traced, so a temp file that cannot be deleted does not stop
    /// CompactDataFile from going on to the copy.
    /// </summary>
    private void DeleteFile(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (Exception exception)
        {
            Trace.TraceInformation(exception.ToString());
        }
    }

    /// <summary>
    /// Writes key~, then every value with the resolved prefix string before it, escaped and joined
    /// by ';', and ends the field with '#'. For key K and values a and b this gives K~{p}a;{p}b#,
    /// where p is the prefix. A null list adds nothing, an empty list adds K~# only, and the key is
    /// not escaped.
    /// </summary>
    private static void AppendList(StringBuilder builder, string key, List<string> values)
    {
        if (values != null)
        {
            builder.Append(key + '~');
            for (int i = 0; i < values.Count; i++)
            {
                builder.Append(ResourceStrings.ResolveString(429124701));
                builder.Append(AD_Utils.EscapeString(values[i]));
                if (i < (values.Count - 1))
                {
                    builder.Append(';');
                }
            }
            builder.Append('#');
        }
    }

    /// <summary>
    /// Uses the same field layout as AppendList, taking an array instead of a list.
    /// </summary>
    private static void AppendArray(StringBuilder builder, string key, string[] values)
    {
        if (values != null)
        {
            builder.Append(key + '~');
            for (int i = 0; i < values.Length; i++)
            {
                builder.Append(ResourceStrings.ResolveString(429124701));
                builder.Append(AD_Utils.EscapeString(values[i]));
                if (i < (values.Length - 1))
                {
                    builder.Append(';');
                }
            }
            builder.Append('#');
        }
    }

    /// <summary>
    /// A null value leaves out the whole field, while an empty string still writes key~#. For key K
    /// and value v this gives K~v#, with v escaped.
    /// </summary>
    private static void AppendValue(StringBuilder builder, string key, string value)
    {
        if (value != null)
        {
            builder.Append(key + '~');
            builder.Append(AD_Utils.EscapeString(value));
            builder.Append('#');
        }
    }

    /// <summary>
    /// Every record begins with title#description#, both escaped and written even when empty. The
    /// key~value fields follow.
    /// </summary>
    private static void AppendHeader(StringBuilder builder, string title, string description)
    {
        builder.Append(AD_Utils.EscapeString(title));
        builder.Append('#');
        builder.Append(AD_Utils.EscapeString(description));
        builder.Append('#');
    }

    /// <summary>
    /// Holds syncRoot across the whole list, so each batch's lines stay together and no other batch
    /// writes between a WriteLine and its RecordLineOffset.
    /// </summary>
    internal void SaveSubnetEntries(List<NetworkDiscovery.SubnetCollector.SubnetRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.SubnetCollector.SubnetRow row in rows)
            {
                this.SaveSubnetEntry(row);
            }
        }
    }

    /// <summary>
    /// A row is written only when both Title and Description are non-empty. Otherwise a warning is
    /// traced: it names the Kind when the title is missing, or the Title when only the description
    /// is missing. Title becomes the sort key in the compacted file, and this method takes no lock
    /// itself.
    /// </summary>
    internal void SaveSubnetEntry(NetworkDiscovery.SubnetCollector.SubnetRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Description))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Description);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendList(builder, ResourceStrings.ResolveString(429113533), row.Members);
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }

    /// <summary>
    /// Uses the same locking as SaveSubnetEntries.
    /// </summary>
    internal void SaveNextHopEntries(List<NetworkDiscovery.NextHopCollector.NextHopRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.NextHopCollector.NextHopRow row in rows)
            {
                this.SaveNextHopEntry(row);
            }
        }
    }

    /// <summary>
    /// Follows the same rules as SaveSubnetEntry, with the list field carrying Entries under its
    /// own key.
    /// </summary>
    internal void SaveNextHopEntry(NetworkDiscovery.NextHopCollector.NextHopRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Description))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Description);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendList(builder, ResourceStrings.ResolveString(429113485), row.Entries);
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }

    internal void SaveInterfaceEntries(List<NetworkDiscovery.InterfaceCollector.InterfaceRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.InterfaceCollector.InterfaceRow row in rows)
            {
                this.SaveInterfaceEntry(row);
            }
        }
    }

    /// <summary>
    /// Requires Title and Detail. Each optional field below is left out of the line when its value
    /// is null.
    /// </summary>
    internal void SaveInterfaceEntry(NetworkDiscovery.InterfaceCollector.InterfaceRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Detail))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Detail);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendValue(builder, ResourceStrings.ResolveString(429113495), row.IpAddress);
            AppendValue(builder, ResourceStrings.ResolveString(429113499), row.NetMask);
            AppendValue(builder, ResourceStrings.ResolveString(429113461), row.Mtu);
            AppendValue(builder, ResourceStrings.ResolveString(429113464), row.Speed);
            AppendValue(builder, ResourceStrings.ResolveString(429113410), row.PhysicalAddress);
            AppendValue(builder, ResourceStrings.ResolveString(429113430), row.AdminStatus);
            AppendValue(builder, ResourceStrings.ResolveString(429113376), row.OperStatus);
            AppendValue(builder, ResourceStrings.ResolveString(429113394), row.InterfaceType);
            AppendValue(builder, ResourceStrings.ResolveString(429113347), row.InterfaceDescription);
            AppendValue(builder, ResourceStrings.ResolveString(429113362), row.Alias);
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }

    internal void SaveParameterEntries(List<NetworkDiscovery.ParameterCollector.ParameterRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.ParameterCollector.ParameterRow row in rows)
            {
                this.SaveParameterEntry(row);
            }
        }
    }

    /// <summary>
    /// Requires Title and Identifier. The parameter field takes row.Label as its key, so its name
    /// varies per row, and it is left out when OidValue is null.
    /// </summary>
    internal void SaveParameterEntry(NetworkDiscovery.ParameterCollector.ParameterRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Identifier))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Identifier);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendValue(builder, row.Label, row.OidValue);
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }

    internal void SaveNetworkDeviceEntries(List<NetworkDiscovery.DeviceCollector.DeviceRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.DeviceCollector.DeviceRow row in rows)
            {
                this.SaveNetworkDeviceEntry(row);
            }
        }
    }

    /// <summary>
    /// Requires Title and Display. SortedKeys is written as a list field and is left out when the
    /// array is null.
    /// </summary>
    internal void SaveNetworkDeviceEntry(NetworkDiscovery.DeviceCollector.DeviceRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Display))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Display);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendValue(builder, ResourceStrings.ResolveString(429113371), row.DeviceID);
            AppendValue(builder, ResourceStrings.ResolveString(429115370), row.Hostname);
            AppendValue(builder, ResourceStrings.ResolveString(429115389), row.IsPing.ToString());
            AppendValue(builder, ResourceStrings.ResolveString(429115330), row.Version);
            AppendArray(builder, ResourceStrings.ResolveString(429113485), row.SortedKeys);
            AppendValue(builder, ResourceStrings.ResolveString(429115301), row.Status);
            AppendValue(builder, ResourceStrings.ResolveString(429115306), row.SysName);
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }

    internal void SaveDeviceEntries(List<NetworkDiscovery.SnmpDataCollector.SnmpDataRow> rows)
    {
        lock (this.syncRoot)
        {
            foreach (NetworkDiscovery.SnmpDataCollector.SnmpDataRow row in rows)
            {
                this.SaveDeviceEntry(row);
            }
        }
    }

    /// <summary>
    /// Works like SaveNetworkDeviceEntry, but also appends one field per parameter, keyed by its
    /// oid with the parameter's ToString text as the value, in the enumeration order of
    /// row.Parameters.Values. row.Parameters must not be null, since the loop enumerates it
    /// directly.
    /// </summary>
    internal void SaveDeviceEntry(NetworkDiscovery.SnmpDataCollector.SnmpDataRow row)
    {
        if (!string.IsNullOrEmpty(row.Title) && !string.IsNullOrEmpty(row.Display))
        {
            StringBuilder builder = new StringBuilder();
            AppendHeader(builder, row.Title, row.Display);
            AppendValue(builder, ResourceStrings.ResolveString(429115673), row.Kind.ToString());
            AppendValue(builder, ResourceStrings.ResolveString(429115269), row.DeviceID);
            AppendValue(builder, ResourceStrings.ResolveString(429115285), row.Hostname);
            AppendValue(builder, ResourceStrings.ResolveString(429115289), row.IsPing.ToString());
            AppendValue(builder, ResourceStrings.ResolveString(429115247), row.Version);
            AppendArray(builder, ResourceStrings.ResolveString(429115203), row.SortedKeys);
            foreach (NetworkDeviceParameter parameter in row.Parameters.Values)
            {
                AppendValue(builder, parameter.oid, parameter.ToString());
            }
            string line = builder.ToString();
            this.dataWriter.WriteLine(line);
            this.RecordLineOffset(line.Length, row.Title);
        }
        else if (string.IsNullOrEmpty(row.Title))
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113597) + row.Kind);
        }
        else
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429113553) + row.Title);
        }
    }
}
