/*
 * Writes one text record per device into a dump file ordered by record key. Records are first
 * appended to an unsorted file (dump path + ".nsrt"), while a sorted dictionary maps each key to
 * the byte offset where its line starts. SortDump then seeks to those offsets in key order, writes
 * dump path + ".srt" and copies it over the dump path. All SaveDump calls must come before
 * SortDump, which closes the unsorted writer; CloseDump closes the error file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using NetWrixLib;
using System.Diagnostics;


namespace LANLANIA
{
    class CRDumper
    {
        /// <summary>
        /// Held for a whole list in SaveDump, so one batch's write-then-offset pairs do not
        /// interleave with another batch's.
        /// </summary>
        private object m_lock = new Object();
        private string pathDumpNosorted;
        private string pathDumpSorted;
        public string pathErr;
        private StreamWriter swDumpNosorted;
        public StreamWriter swErr;
        /// <summary>
        /// Maps record key to line start in the unsorted file; its key order becomes the line order
        /// of the final dump, and a repeated key keeps only its latest record's offset.
        /// </summary>
        private SortedDictionary<string, Int64> dictDump = new SortedDictionary<string, Int64>();

        internal CRDumper(string pathDump)
        {
            pathDumpSorted = pathDump;
            pathDumpNosorted = pathDump + ".nsrt";
            pathErr = pathDump + "_errors.txt";

            swDumpNosorted = new StreamWriter(pathDumpNosorted, false, Globals.EncodingDumpFileNosrt);
            swErr = new StreamWriter(pathErr, false, Globals.EncodingDumpErrorFile);

            // Dump lines end in CRLF on every system: the offsets here and in SqlChangeBuilder count on it.
            swDumpNosorted.NewLine = "\r\n";
            // AutoFlush keeps BaseStream.Position equal to the bytes written after each line,
            // which DictionaryDumpAppend relies on.
            swDumpNosorted.AutoFlush = true;
            swErr.AutoFlush = true;
        }

        /// <summary>
        /// Works back from the stream end to the line start. A 3-char record is 5 bytes with CRLF,
        /// so a position of 105 gives a start of 100; under Encoding.Unicode it is 10 bytes, giving
        /// 95. This holds only when every char takes one byte, or two under Encoding.Unicode.
        /// </summary>
        private void DictionaryDumpAppend(int lenRecord, string key)
        {
            lenRecord += 2;     // length of \r\n
            if (Globals.EncodingDumpFileNosrt == Encoding.Unicode) 
                lenRecord *= 2;
            Int64 iStartPos = swDumpNosorted.BaseStream.Position - lenRecord;
            dictDump[key] = iStartPos;
        }

        internal void SortDump()
        {
            Trace.TraceInformation("Sorting..." + DateTime.Now.ToLongTimeString());

            // Closing the unsorted writer ends appending, so no SaveDump may follow.
            swDumpNosorted.Flush();
            swDumpNosorted.Close();

            StreamReader sr = new StreamReader(pathDumpNosorted, Globals.EncodingDumpFileNosrt);
            string pathSorting = pathDumpSorted + ".srt";
            StreamWriter swSorting = new StreamWriter(pathSorting, false, Globals.EncodingDumpFile);
            swSorting.NewLine = "\r\n";
            string line;

            try
            {
                Trace.TraceInformation("      Start bilding sorted file..." + DateTime.Now.ToLongTimeString());
                foreach (KeyValuePair<string, Int64> p in dictDump)
                {
                    Int64 pos = sr.BaseStream.Seek(p.Value, SeekOrigin.Begin);
                    // The reader buffers ahead, so after each Seek its buffer must be discarded;
                    // otherwise ReadLine would return text from the old position.
                    sr.DiscardBufferedData();
                    line = sr.ReadLine();
                    swSorting.WriteLine(line);
                }
                Trace.TraceInformation("      End bilding sorted file. " + DateTime.Now.ToLongTimeString());
                swSorting.Flush();
                swSorting.Close();
                sr.Close();
                Trace.TraceInformation("      Sorted file saved. " + DateTime.Now.ToLongTimeString());
                try
                {
                    Trace.TraceInformation("      Start moving sorted file..." + DateTime.Now.ToLongTimeString());
                    // The unsorted file is deleted before the copy, so if the copy fails the
                    // sorted records remain only in the .srt file, and the failure goes to the
                    // error file.
                    DeleteFile(pathDumpNosorted);
                    File.Copy(pathSorting, pathDumpSorted, true);
                    DeleteFile(pathSorting);
                    Trace.TraceInformation("      Sorted file moved. " + DateTime.Now.ToLongTimeString());
                }
                catch (Exception e)
                {
                    string serr = "Error moving file " + pathSorting + " to " + pathDumpSorted + ": " + e.Message;
                    swErr.WriteLine(System.DateTime.Now.ToString() + ": " + serr);
                    Trace.TraceInformation(serr + e.StackTrace);
                }
            }
            catch (Exception e)
            {
                string serr = "Error sorting file pathSorting: " + e.Message;
                swErr.WriteLine(System.DateTime.Now.ToString() + ": " + serr);
                Trace.TraceInformation(serr + e.StackTrace);
                sr.Close();
                swSorting.Close();
            }
            Trace.TraceInformation("End sorting. " + DateTime.Now.ToLongTimeString());
        }

        internal void WriteErrorFile(string serr)
        {
            try
            {
                // Any exception is swallowed, so a failed write never reaches the caller;
                // Environment.NewLine adds a blank line after each entry.
                swErr.WriteLine(DateTime.Now + ": " + serr + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Used without a dumper instance: creates or overwrites the error file beside the given
        /// dump path, so the file holds only this entry.
        /// </summary>
        internal static void WriteErrorFile(string pathDump, string serr)
        {
            try
            {
                string pathErr = pathDump + "_errors.txt";
                StreamWriter swErr = new StreamWriter(pathErr, false, Globals.EncodingDumpErrorFile);
                swErr.AutoFlush = true;
                swErr.WriteLine(DateTime.Now + ": " + serr + Environment.NewLine);
                swErr.Close();
            }
            catch (Exception)
            {
            }
        }

        internal void CloseDump()
        {
            // After SortDump the dump writer is already closed and its BaseStream is null, so the
            // flush is skipped; closing a StreamWriter again has no effect.
            if (swDumpNosorted.BaseStream != null) 
                swDumpNosorted.Flush();
            swDumpNosorted.Close();
            
            if (swErr.BaseStream != null)
                swErr.Flush();
            swErr.Close();
        }

        private void DeleteFile(string fname)
        {
            try
            {
                File.Delete(fname);
            }
            catch (Exception e)
            {
                Trace.TraceInformation(e.ToString());
            }
        }

        private void DeleteFile(FileInfo fi)
        {
            try
            {
                fi.Delete();
            }
            catch (Exception e)
            {
                Trace.TraceInformation(e.ToString());
            }
        }

        /// <summary>
        /// Writes "name~ v1; v2#": each value is escaped and preceded by a space, with ';' between
        /// values. A null list writes nothing; an empty list writes "name~#".
        /// </summary>
        private static void PropertyAppend(StringBuilder sb, string prop_name, List<string> prop_value)
        {
            if (prop_value == null)
                return;
            sb.Append(prop_name + '~');
            for (int i = 0; i < prop_value.Count; i++)
            {
                sb.Append(" ");
                sb.Append(AD_Utils.EscapeString(prop_value[i]));
                if (i < prop_value.Count - 1)
                    sb.Append(';');
            }
            sb.Append('#');
        }
        /// <summary>
        /// Same format as the List overload, for arrays.
        /// </summary>
        private static void PropertyAppend(StringBuilder sb, string prop_name, string[] prop_value)
        {
            if (prop_value == null)
                return;
            sb.Append(prop_name + '~');
            for (int i = 0; i < prop_value.Length; i++)
            {
                sb.Append(" ");
                sb.Append(AD_Utils.EscapeString(prop_value[i]));
                if (i < prop_value.Length - 1)
                    sb.Append(';');
            }
            sb.Append('#');
        }
        /// <summary>
        /// Writes "name~value#" with the value escaped; a null value leaves the property out.
        /// </summary>
        private static void PropertyAppend(StringBuilder sb, string prop_name, string prop_value)
        {
            if (prop_value == null)
                return;
            sb.Append(prop_name + '~');
            sb.Append(AD_Utils.EscapeString(prop_value));
            sb.Append('#');
        }
        /// <summary>
        /// Every record starts with "key#objectPath#", both escaped.
        /// </summary>
        private static void KeyAppend(StringBuilder sb, string key, string key_add)
        {
            sb.Append(AD_Utils.EscapeString(key));
            sb.Append('#');
            sb.Append(AD_Utils.EscapeString(key_add));
            sb.Append('#');
        }
        internal void SaveDump(List<CRInfo.NetworkDeviceInstance.Details> lstDetails)
        {
            lock (m_lock)
            {
                foreach (CRInfo.NetworkDeviceInstance.Details details in lstDetails)
                {
                    SaveDump(details);
                }
            }
        }

        internal void SaveDump(CRInfo.NetworkDeviceInstance.Details details)
        {
            // A record needs both a key and an object path; otherwise it is left out and only a
            // warning is traced.
            if (String.IsNullOrEmpty(details.key) || String.IsNullOrEmpty(details.object_path))
            {
                if (String.IsNullOrEmpty(details.key))
                    Trace.TraceWarning("Empty details.key on " + details.detailsType);
                else
                    Trace.TraceWarning("Empty details.object_path on " + details.key);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                KeyAppend(sb, details.key, details.object_path);

                // objectClass falls back to the details type text when the name is empty.
                string objectClass = details.name;
                if (objectClass.Length == 0)
                    objectClass = details.detailsType.GetText();
                PropertyAppend(sb, "objectClass", objectClass);

                PropertyAppend(sb, "_DeviceID", details.deviceID);
                PropertyAppend(sb, "_Name", details.name);
                PropertyAppend(sb, "_IsPing", details.isPing.ToString());
                PropertyAppend(sb, "_SupportedSnmpVersion", details.supportedSnmpVersion);
                PropertyAppend(sb, "_IP", details.IPs);
                PropertyAppend(sb, "_Status", details.status);
                // Each parameter is stored under its OID as the property name.
                foreach (NetworkDeviceParameter ndp in details.parameters.Values)
                {
                    PropertyAppend(sb, ndp.oid, ndp.ToString());
                }

                string str = sb.ToString();
                // The line must be written before the offset is taken, because the offset is
                // computed back from the position after the write.
                swDumpNosorted.WriteLine(str);
                DictionaryDumpAppend(str.Length, details.key);
            }
        }
    }
}
