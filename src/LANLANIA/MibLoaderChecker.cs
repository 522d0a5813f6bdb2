/*
 * Scans one MIB text file line by line, skipping comments and quoted text. For each definition it
 * records the label, mapped to the current module name and the line number of its ::=. Results go
 * into the caller's nested dictionary under the file path. That dictionary, the path and the
 * module name are held in static fields that the helpers share. Afterwards AddOtherOids
 * cross-copies labels between this file's entries and the other files' entries in
 * MibLoader.path_oids_checker when their module prefixes match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace LANLANIA
{
    class MibLoaderChecker
    {
        /// <summary>
        /// Returns true when the file ends inside an unterminated quoted string, which is the state
        /// IsError tracks while reading. Any earlier entry for pathMib is first replaced by an
        /// empty dictionary.
        /// </summary>
        internal static bool ExtractOidsFromMib(string pathMib , Dictionary<string, Dictionary<string, string>> path_obj_checker)
        {
            bool IsError = false;
            MibLoaderChecker.path_obj_checker = path_obj_checker;
            MibLoaderChecker.path_obj_checker[pathMib] = new Dictionary<string, string>();
            MibLoaderChecker.pathMib = pathMib;

            using (TextReader tr = File.OpenText(pathMib))
            {
                int num_line = 0;
                string line;
                // True from the moment a definition keyword is seen until the ::= that completes
                // it, which may come several lines later.
                bool CheckingDefinitions = false;
             
                string prevLine = "";
                string currentLine = "";

                try
                {
                    while ((line = tr.ReadLine()) != null)
                    {
                        //replace tabs with spaces
                        line = line.Trim().Replace('\t', ' ');

                        // Counted before any skip, so it is the file's 1-based line number.
                        num_line++;

                        if (IsError == false)
                        {
                            if (line.TrimStart().StartsWith("--", StringComparison.Ordinal) == true)
                                continue;
                            // A line with a quote is treated as text: a complete quoted string
                            // drops the whole line, and a lone quote opens a multi-line string. A
                            // -- before the first quote starts a comment; a -- after it is part of
                            // the string.
                            int commentPos = line.IndexOf("--");
                            int quotationPos = line.IndexOf('\"');
                            int quotationPos2 = quotationPos > -1 ? line.IndexOf('\"', quotationPos + 1) : -1;
                            if ((commentPos > -1) && ( quotationPos == -1))
                                line = line.Substring(0, commentPos).Trim();
                            else
                                if ((commentPos == -1) && (quotationPos > -1))
                                {
                                    // Example: DESCRIPTION "first part has only one quote, so
                                    // IsError is set and the following lines are skipped.
                                    if (quotationPos2 == -1)
                                        IsError = true;
                                    continue;
                                }
                                else
                                    if ((commentPos > -1) && (quotationPos > -1))
                                    {
                                        if (quotationPos < commentPos)
                                        {
                                            if (quotationPos2 == -1)
                                                IsError = true;
                                            continue;
                                        }
                                        if(quotationPos > commentPos)
                                        {
                                            line = line.Substring(0, commentPos).Trim();
                                        }
                                    }
                            if (line.Length == 0)
                                continue;
                            
                        }
                        else
                        {
                            // Inside a multi-line string every line is skipped; the first line
                            // with a quote closes the string and is skipped too.
                            int quotationPos = line.IndexOf('\"');
                            if (quotationPos > -1)
                            {
                                IsError = false;
                            }
                            continue;
                        }
                        
                        

                        string mod = "";
                        
                        // Keywords are ignored inside a SYNTAX clause, whether on its own line or
                        // on the line right after a bare SYNTAX line. Elsewhere the first keyword
                        // found, in this order, wins.
                        if (!(line.Contains("SYNTAX") || (prevLine == "SYNTAX"))) // conditional if for a label SYNTAX OBJECT IDENTIFIER::={IETF section}
                        {
                            if (line.Contains("OBJECT IDENTIFIER")) mod = "OBJECT IDENTIFIER";
                            else if (line.Contains("OBJECT-IDENTITY") && !line.Contains("OBJECT-IDENTITY MACRO")) mod = "OBJECT-IDENTITY";
                            else if (line.Contains("MODULE-IDENTITY")) mod = "MODULE-IDENTITY";
                            else if (line.Contains("OBJECT-TYPE")) mod = "OBJECT-TYPE";
                            else if (line.Contains("NOTIFICATION-TYPE")) mod = "NOTIFICATION-TYPE";
                            else if (line.Contains("MODULE-COMPLIANCE")) mod = "MODULE-COMPLIANCE";
                            else if (line.Contains("OBJECT-GROUP")) mod = "OBJECT-GROUP";
                            else if (line.Contains("NOTIFICATION-GROUP")) mod = "NOTIFICATION-GROUP";
                            else if (line.Contains("AGENT-CAPABILITIES")) mod = "AGENT-CAPABILITIES";
                            else if (line.Contains("MODULE-COMPLIANCE")) mod = "MODULE-COMPLIANCE";
                            else if (line.Contains("DEFINITIONS")) mod = "DEFINITIONS";
                        }
                        
                        if (mod.Length > 0)
                        {
                            // A keyword to the right of ::=, or on the line after one ending in
                            // ::=, is an assignment's value and not a definition. IndexOf(mod) is
                            // never -1 here, since Contains found it.
                            if (line.Contains("::=") && (line.IndexOf("::=") < line.IndexOf(mod)))
                            {
                                mod = "";
                            }
                            else
                            {
                                int pos = prevLine.IndexOf("::=");
                                if (pos > -1 && pos + 3 == prevLine.Length)
                                    mod = "";
                            }       
                        }

                        if (mod.Length > 0)
                        {
                            CheckingDefinitions = true;

                            // When a line starts with the keyword, its label is on the line
                            // before, as with ifIndex followed by OBJECT-TYPE; otherwise the label
                            // opens this line.
                            if (line.StartsWith(mod) == true) currentLine = prevLine; else currentLine = line;
                            if (line.Contains("::=")==true)
                            {
                                CheckingDefinitions = false;

                                if (mod == "DEFINITIONS")
                                    GetModName(currentLine);
                                else
                                    FillDicPathObjChecker(currentLine, num_line);
                            }
                        }
                        else
                        {    
                            if (CheckingDefinitions==true)
                            {
                                if (line.Contains("::=") == true)
                                {
                                    CheckingDefinitions = false;
                                    if (prevLine.Contains("DEFINITIONS"))
                                        GetModName(currentLine);
                                    else
                                        FillDicPathObjChecker(currentLine, num_line);
                                }
                            }
                        }
                        
                        
                        
                        prevLine = line;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the read; labels recorded so far stay, and IsError keeps
                    // its value.
                    Trace.TraceWarning("FillDicPathObjChecker: " + ex.ToString());
                }
            }
            

            //add OID from different modules 
            AddOtherOids();



            return IsError;
        }

        /// <summary>
        /// Each copied entry is the module prefix (the value text before the first ':') followed by
        /// ':' with no line number. This runs outside the try, so its exceptions reach the caller.
        /// </summary>
        private static void AddOtherOids()
        {
            Dictionary<string, string> currentOids = MibLoader.path_oids_checker[pathMib];
            Dictionary<string, string> currentOids2 = new Dictionary<string, string>();
            foreach (var item in currentOids)
            {
                currentOids2[item.Key] = item.Value.Substring(0, item.Value.IndexOf(':'));
            } 

            List<string> path_mibPathes = new List<string>(MibLoader.path_oids_checker.Keys);
            path_mibPathes.Remove(pathMib);
            // Count - 1 is how many paths remain once pathMib is removed from the key copy.
            for (int i = 0; i < MibLoader.path_oids_checker.Count - 1; i++)
            {
                Dictionary<string,string> otherOids = MibLoader.path_oids_checker[path_mibPathes[i]];
                Dictionary<string,string> otherOids2 = new Dictionary<string,string>();
                foreach (var item in otherOids)
                {
                    otherOids2[item.Key] = item.Value.Substring(0, item.Value.IndexOf(':'));
                }
                // Once a prefix is found missing on the other side, later entries with that same
                // prefix skip the lookup until the prefix changes.
                string prevValue = ""; bool IsSourceClear = true;
                // Example: current has a=M1:10 and b=M1:20, other has c=M1:5 and d=M2:7. This pass
                // adds a and b to other as M1:. The next pass adds c to current, and d is skipped
                // because M2 is absent from current.
                foreach (var item in currentOids2)
                {
                    if ((IsSourceClear) || (prevValue != item.Value)) { prevValue = item.Value;
                        IsSourceClear = otherOids2.ContainsValue(prevValue);
                        if(IsSourceClear){// ok all mibs has similar source
                            if (!otherOids2.ContainsKey(item.Key))
                            {
                                // Writes go to the real dictionary while the prefix copy is
                                // enumerated.
                                otherOids[item.Key] = prevValue + ":";    
                            }    
                        }
                    }                       
                }
                
                prevValue = ""; IsSourceClear = true;
                foreach (var item in otherOids2)
                {
                    if ((IsSourceClear) || (prevValue != item.Value)) { prevValue = item.Value;
                        // currentOids2 was taken before the loop, so entries added to currentOids
                        // for earlier paths don't count as matches.
                        IsSourceClear = currentOids2.ContainsValue(prevValue);
                        if(IsSourceClear){// ok all mibs has similar source
                            if (!currentOids2.ContainsKey(item.Key))
                            {
                                currentOids[item.Key] = prevValue + ":";    
                            }    
                        }
                    }                       
                }  
            }    
        }

        /// <summary>
        /// The module name stays set for all later labels, across files too, until the next
        /// DEFINITIONS header.
        /// </summary>
        private static void GetModName(string line)
        {
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            currentModName = words[0];
        }

        /// <summary>
        /// A repeated label overwrites the earlier entry for this file.
        /// </summary>
        private static void FillDicPathObjChecker(string line, int num_line)
        {
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string label = words[0];
            path_obj_checker[pathMib][label] = currentModName+":"+num_line;
        }

        static string pathMib = "";
        static Dictionary<string, Dictionary<string, string>> path_obj_checker = new Dictionary<string, Dictionary<string, string>>();
        static string currentModName = "";
    }
}
