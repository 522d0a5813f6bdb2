/*
 * Compares two line-per-object text snapshots and turns the differences into change records, then
 * filters and annotates those records for a report. CompareFiles reads both files in step, one
 * line at a time. When the GUIDs on a line pair match, ObjectSpec.DiffAgainst records the
 * differences. When they differ, the method reads ahead and seeks back to decide which lines were
 * added or deleted. ProcessReport then loads three optional filter files next to the executable
 * and removes excluded types, paths and properties. It also attaches display names, rewrites
 * account-control flag changes as readable flag lists and counts the records that remain.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Text;
using NetWrixLib;
using System.Threading;

internal sealed class ChangeComparer {
   public ChangeComparer() {
      // The flag is static on ObjectSpec, so creating any comparer resets it for every ObjectSpec
      // in the process, not just for this instance.
      ObjectSpec.PatternsLoaded = false;
   }

   /// <summary>
   /// Returns an empty ScanStatistics when either file name is null or empty. Otherwise both files
   /// are read to their ends and every added, deleted or modified object goes into result.Items.
   /// The method tracks a byte offset in each file by hand so that it can seek back after reading
   /// ahead. A cancel through ProgressBar surfaces as the ApplicationException thrown by
   /// CheckCancel.
   /// </summary>
   public ScanStatistics CompareFiles( string oldFile, string newFile ) {
      long oldOffset = 0;
      long newOffset = 0;
      UTF8Encoding utf8 = new UTF8Encoding();
      // These tables are static, so each call replaces them for every instance.
      ProcessedEntries = new Hashtable();
      ProcessedKeys = new Hashtable();
      ScanStatistics result = new ScanStatistics();
      if ( oldFile != null && oldFile.Length > 0 && newFile != null && newFile.Length > 0 ) {
         StreamReader oldReader = new StreamReader( oldFile, AD_Utils.DetectEncoding( oldFile ) );
         StreamReader newReader = new StreamReader( newFile, AD_Utils.DetectEncoding( newFile ) );
         // The starting offset skips the byte-order mark: 2 bytes for UTF-16 and 3 for UTF-8. Any
         // other encoding starts at byte 0.
         if ( oldReader.CurrentEncoding == Encoding.Unicode ) {
            oldOffset = 2;
         } else {
            if ( oldReader.CurrentEncoding == Encoding.UTF8 ) {
               oldOffset = 3;
            }
         }
         if ( newReader.CurrentEncoding == Encoding.Unicode ) {
            newOffset = 2;
         } else {
            if ( newReader.CurrentEncoding == Encoding.UTF8 ) {
               newOffset = 3;
            }
         }
         int progressValue = 0;
         int progressStep = 1;
         int linesRead = 0;
         if ( this.ProgressBar != null ) {
            Trace.TraceInformation( ResourceStrings.ResolveString( 429115559 ) + Path.GetFileName( oldFile ) + ResourceStrings.ResolveString( 429115574 ) + Path.GetFileName( newFile ) );
            this.ProgressBar.current = 0;
            this.ProgressBar.min = 0;
            // With max fixed at 100000, progressStep becomes 1000, so the bar is redrawn about
            // once every thousand lines. The clamps to 1 keep the modulo below from dividing by
            // zero.
            this.ProgressBar.max = 100000;
            if ( this.ProgressBar.max < 1 ) {
               this.ProgressBar.max = 1;
            }
            progressValue = this.ProgressBar.current;
            progressStep = this.ProgressBar.max / 100;
            if ( progressStep < 1 ) {
               progressStep = 1;
            }
         }
         while ( true ) {
            if ( this.ProgressBar != null ) {
               this.CheckCancel( oldReader, newReader );
               // The progress value wraps back to 1 after reaching max, while linesRead keeps
               // counting, so the text stays accurate on inputs longer than 100000 lines.
               if ( progressValue >= this.ProgressBar.max ) {
                  progressValue = 0;
               }
               progressValue++;
               linesRead++;
               if ( ( progressValue % progressStep ) == 0 || progressValue == this.ProgressBar.max ) {
                  this.ProgressBar.ShowProgress( progressValue, string.Format( AppResources.ResourceText075(), linesRead.ToString() ) );
                  Thread.Sleep( 1 );
               }
            }
            // These are the byte positions of the lines about to be read. The lookahead seeks back
            // to them when the other file turns out to contain the same GUID further on.
            long oldLineStart = oldOffset;
            long newLineStart = newOffset;
            string oldLine = oldReader.ReadLine();
            string newLine = newReader.ReadLine();
            // The loop ends only when both files are exhausted. If one ends first, each remaining
            // line of the other becomes a single-sided change.
            if ( oldLine == null && newLine == null ) {
               break;
            }
            ObjectSpec singleSpec = null;
            LANLANIA.LANLANIAChangeElem change = new LANLANIA.LANLANIAChangeElem();
            // Only one of these two branches can run, because the case where both lines are null
            // has already left the loop.
            if ( oldLine == null ) {
               singleSpec = new ObjectSpec( newLine );
               change.ctChangeType = NetWrixLib.DataBase.ChangeType.Added;
            }
            if ( newLine == null ) {
               singleSpec = new ObjectSpec( oldLine );
               change.ctChangeType = NetWrixLib.DataBase.ChangeType.Deleted;
            }
            // A one-sided line is reported whole as Added or Deleted. Offsets are not advanced
            // here because no seek can follow once one file has ended.
            if ( singleSpec != null ) {
               singleSpec.ParseSpec();
               change.WhenChanged = singleSpec.GetWhenChanged();
               change.SecurityDescriptor = singleSpec.GetSecurityDescriptor();
               change.strObjectPath = singleSpec.ObjectPath;
               change.strObjectType = singleSpec.ObjectType;
               change.strObjectGuid = singleSpec.ObjectGuid;
               result.Items.Add( change );
               singleSpec.FillChangeDetails( change );
            } else {
               // Offsets assume each line ended with two characters. For UTF-16 a 10-character
               // line adds (10 + 2) * 2 = 24 bytes. For UTF-8 it adds the encoded byte count plus
               // 2.
               if ( oldReader.CurrentEncoding == Encoding.Unicode ) {
                  oldOffset += ( oldLine.Length + 2 ) * 2;
               } else {
                  if ( oldReader.CurrentEncoding == Encoding.UTF8 ) {
                     oldOffset += utf8.GetByteCount( oldLine ) + 2;
                  } else {
                     oldOffset += oldLine.Length + 2;
                  }
               }
               if ( newReader.CurrentEncoding == Encoding.Unicode ) {
                  newOffset += ( newLine.Length + 2 ) * 2;
               } else {
                  if ( newReader.CurrentEncoding == Encoding.UTF8 ) {
                     newOffset += utf8.GetByteCount( newLine ) + 2;
                  } else {
                     newOffset += newLine.Length + 2;
                  }
               }
               // These are the positions just after the current pair, used when the lookahead
               // finds no match in either file.
               long oldResume = oldOffset;
               long newResume = newOffset;
               ObjectSpec oldSpec = new ObjectSpec( oldLine );
               ObjectSpec newSpec = new ObjectSpec( newLine );
               // If the GUIDs differ, the pair belongs to different objects. The lookahead decides
               // whether the old object was deleted, the new one was added, or both.
               if ( oldSpec.ObjectGuid.CompareTo( newSpec.ObjectGuid ) != 0 ) {
                  ArrayList removedSpecs = new ArrayList();
                  ArrayList addedSpecs = new ArrayList();
                  oldSpec.ParseSpec();
                  removedSpecs.Add( oldSpec );
                  newSpec.ParseSpec();
                  addedSpecs.Add( newSpec );
                  // Each pass reads one more line from each file. The loop stops as soon as one
                  // side shows the GUID that the other side started with.
                  while ( true ) {
                     if ( this.ProgressBar != null ) {
                        this.CheckCancel( oldReader, newReader );
                        if ( progressValue >= this.ProgressBar.max ) {
                           progressValue = 0;
                        }
                        progressValue++;
                        linesRead++;
                        if ( ( progressValue % progressStep ) == 0 || progressValue == this.ProgressBar.max ) {
                           this.ProgressBar.ShowProgress( progressValue, string.Format( AppResources.ResourceText075(), linesRead.ToString() ) );
                        }
                     }
                     long oldBeforeRead = oldOffset;
                     long newBeforeRead = newOffset;
                     oldLine = oldReader.ReadLine();
                     newLine = newReader.ReadLine();
                     // If both files end without a match, only the first old and first new line
                     // are reported. Both readers return to just after that pair, so the lines
                     // read ahead are compared again by the outer loop.
                     if ( oldLine == null && newLine == null ) {
                        if ( addedSpecs.Count > 1 ) {
                           addedSpecs.RemoveRange( 1, addedSpecs.Count - 1 );
                        }
                        if ( removedSpecs.Count > 1 ) {
                           removedSpecs.RemoveRange( 1, removedSpecs.Count - 1 );
                        }
                        // DiscardBufferedData must follow every Seek, or StreamReader would keep
                        // returning text from before the seek. The offset variable is reset to
                        // match.
                        oldReader.BaseStream.Seek( oldResume, SeekOrigin.Begin );
                        oldReader.DiscardBufferedData();
                        oldOffset = oldResume;
                        newReader.BaseStream.Seek( newResume, SeekOrigin.Begin );
                        newReader.DiscardBufferedData();
                        newOffset = newResume;
                        break;
                     }
                     ObjectSpec nextOldSpec = null;
                     if ( oldLine != null ) {
                        if ( oldReader.CurrentEncoding == Encoding.Unicode ) {
                           oldOffset += ( oldLine.Length + 2 ) * 2;
                        } else {
                           oldOffset += oldReader.CurrentEncoding.GetByteCount( oldLine ) + 2;
                        }
                        nextOldSpec = new ObjectSpec( oldLine );
                     }
                     ObjectSpec nextNewSpec = null;
                     if ( newLine != null ) {
                        if ( newReader.CurrentEncoding == Encoding.Unicode ) {
                           newOffset += ( newLine.Length + 2 ) * 2;
                        } else {
                           newOffset += newReader.CurrentEncoding.GetByteCount( newLine ) + 2;
                        }
                        nextNewSpec = new ObjectSpec( newLine );
                     }
                     // The old file reached the object that the new line held. Every old line read
                     // so far, starting with oldSpec, is reported as deleted. The new reader goes
                     // back to newLine and the old reader to this matching line, so the two pair
                     // up on the next outer pass.
                     if ( nextOldSpec != null && nextOldSpec.ObjectGuid.CompareTo( newSpec.ObjectGuid ) == 0 ) {
                        addedSpecs.Clear();
                        newReader.BaseStream.Seek( newLineStart, SeekOrigin.Begin );
                        newReader.DiscardBufferedData();
                        newOffset = newLineStart;
                        oldReader.BaseStream.Seek( oldBeforeRead, SeekOrigin.Begin );
                        oldReader.DiscardBufferedData();
                        oldOffset = oldBeforeRead;
                        break;
                     }
                     // This is the mirror case. The new file reached the old line's object, so the
                     // new lines read so far are reported as added. The old reader rewinds to
                     // oldLine, and the new reader to the matching line.
                     if ( nextNewSpec != null && nextNewSpec.ObjectGuid.CompareTo( oldSpec.ObjectGuid ) == 0 ) {
                        removedSpecs.Clear();
                        oldReader.BaseStream.Seek( oldLineStart, SeekOrigin.Begin );
                        oldReader.DiscardBufferedData();
                        oldOffset = oldLineStart;
                        newReader.BaseStream.Seek( newBeforeRead, SeekOrigin.Begin );
                        newReader.DiscardBufferedData();
                        newOffset = newBeforeRead;
                        break;
                     }
                     // Neither side matched yet, so both lines are kept as candidates. When one
                     // file has already ended, only the other side grows.
                     if ( nextOldSpec != null ) {
                        removedSpecs.Add( nextOldSpec );
                        nextOldSpec.ParseSpec();
                     }
                     if ( nextNewSpec != null ) {
                        addedSpecs.Add( nextNewSpec );
                        nextNewSpec.ParseSpec();
                     }
                  }
                  // At this point either both lists hold exactly one spec, or one list was cleared
                  // by a match. Each remaining spec becomes one Added or Deleted record, filled
                  // the same way as single-sided lines.
                  foreach ( ObjectSpec spec in addedSpecs ) {
                     LANLANIA.LANLANIAChangeElem addedChange = new LANLANIA.LANLANIAChangeElem();
                     addedChange.ctChangeType = NetWrixLib.DataBase.ChangeType.Added;
                     addedChange.strObjectPath = spec.ObjectPath;
                     addedChange.strObjectType = spec.ObjectType;
                     addedChange.WhenChanged = spec.GetWhenChanged();
                     addedChange.SecurityDescriptor = spec.GetSecurityDescriptor();
                     addedChange.strObjectGuid = spec.ObjectGuid;
                     result.Items.Add( addedChange );
                     spec.FillChangeDetails( addedChange );
                  }
                  foreach ( ObjectSpec spec in removedSpecs ) {
                     LANLANIA.LANLANIAChangeElem removedChange = new LANLANIA.LANLANIAChangeElem();
                     removedChange.ctChangeType = NetWrixLib.DataBase.ChangeType.Deleted;
                     removedChange.strObjectPath = spec.ObjectPath;
                     removedChange.strObjectType = spec.ObjectType;
                     removedChange.WhenChanged = spec.GetWhenChanged();
                     removedChange.SecurityDescriptor = spec.GetSecurityDescriptor();
                     removedChange.strObjectGuid = spec.ObjectGuid;
                     result.Items.Add( removedChange );
                     spec.FillChangeDetails( removedChange );
                  }
               } else {
                  // The same GUID on both sides means the same object. DiffAgainst compares the
                  // parsed specs and adds any resulting change to result.
                  oldSpec.ParseSpec();
                  newSpec.ParseSpec();
                  oldSpec.DiffAgainst( newSpec, result );
               }
               // A full collection runs after every paired line, but not after single-sided lines.
               GC.Collect();
               GC.WaitForPendingFinalizers();
            }
         }
         // The readers are closed only on normal completion. On cancellation CheckCancel closes
         // them before throwing.
         oldReader.Close();
         newReader.Close();
         return result;
      }
      return result;
   }

   /// <summary>
   /// Does nothing without a ProgressBar. When cancellation has been requested, it closes both
   /// readers first and then throws with cancelMessage, which ends CompareFiles.
   /// </summary>
   private void CheckCancel( StreamReader first, StreamReader second ) {
      if ( this.ProgressBar != null ) {
         if ( this.ProgressBar.doCancel ) {
            first.Close();
            second.Close();
            throw new ApplicationException( this.cancelMessage );
         }
      }
   }

   /// <summary>
   /// Fills excludedTypes, displayNames and excludedPaths from three optional files next to the
   /// executable. A missing file leaves its table empty, which includes or names nothing.
   /// ProcessReport calls this first because the lookup helpers enumerate these tables and would
   /// fail on null.
   /// </summary>
   private void LoadFilters() {
      StreamReader reader = null;
      this.excludedTypes = new Hashtable();
      string path = Process.GetCurrentProcess().MainModule.FileName;
      // The directory is taken by cutting the executable path at the last occurrence of the
      // resolved separator, and the filter file name is then appended.
      path = path.Remove( path.LastIndexOf( ResourceStrings.ResolveString( 429124503 ) ) );
      path = path + ResourceStrings.ResolveString( 429115578 );
      if ( File.Exists( path ) ) {
         reader = new StreamReader( path, Encoding.Default );
         string line;
         do {
            line = reader.ReadLine();
            // Empty lines and lines starting with the resolved prefix are skipped. Only the
            // trimmed keys matter, and duplicates collapse into one entry.
            if ( !string.IsNullOrEmpty( line ) && !line.StartsWith( ResourceStrings.ResolveString( 429115702 ) ) ) {
               this.excludedTypes[ line.Trim() ] = 1;
            }
         } while ( !reader.EndOfStream );
         reader.Close();
      }
      this.displayNames = new Hashtable();
      path = Process.GetCurrentProcess().MainModule.FileName;
      path = path.Remove( path.LastIndexOf( ResourceStrings.ResolveString( 429124503 ) ) );
      path = path + ResourceStrings.ResolveString( 429115544 );
      if ( File.Exists( path ) ) {
         reader = new StreamReader( path, Encoding.Default );
         string line;
         try {
            do {
               line = reader.ReadLine();
               if ( !string.IsNullOrEmpty( line ) && !line.StartsWith( ResourceStrings.ResolveString( 429115702 ) ) ) {
                  // Each line must contain the separator. The key is the trimmed text before its
                  // first occurrence, and the value is everything after that one character. A line
                  // without the separator makes Substring throw, and the exception leaves
                  // ProcessReport once the reader is closed. A repeated key keeps the last value.
                  this.displayNames[ line.Substring( 0, line.IndexOf( ResourceStrings.ResolveString( 429123098 ) ) ).Trim() ] = line.Substring( line.IndexOf( ResourceStrings.ResolveString( 429123098 ) ) + 1 ).Trim();
               }
            } while ( !reader.EndOfStream );
         } finally {
            reader.Close();
         }
      }
      // Entries here serve two purposes. IsPathIncluded matches every key as a whole-path pattern,
      // and RemoveExcludedProperties also reads keys of the form a:b:c as a path pattern plus a
      // property pattern.
      this.excludedPaths = new Hashtable();
      path = Process.GetCurrentProcess().MainModule.FileName;
      path = path.Remove( path.LastIndexOf( ResourceStrings.ResolveString( 429124503 ) ) );
      path = path + ResourceStrings.ResolveString( 429115516 );
      if ( File.Exists( path ) ) {
         reader = new StreamReader( path, Encoding.Default );
         string line;
         do {
            line = reader.ReadLine();
            if ( !string.IsNullOrEmpty( line ) && !line.StartsWith( ResourceStrings.ResolveString( 429115702 ) ) ) {
               this.excludedPaths[ line.Trim() ] = 1;
            }
         } while ( !reader.EndOfStream );
         reader.Close();
      }
   }

   /// <summary>
   /// An object type is excluded when it matches any wildcard key. With no entries, every type is
   /// included.
   /// </summary>
   private bool IsTypeIncluded( string objectType ) {
      bool included = true;
      foreach ( DictionaryEntry entry in this.excludedTypes ) {
         if ( AD_Utils.IsInWildcards( objectType, entry.Key.ToString() ) ) {
            included = false;
            break;
         }
      }
      return included;
   }

   private bool IsPathIncluded( string objectPath ) {
      bool included = true;
      // Paths are unescaped before matching, so patterns are written against the unescaped form.
      objectPath = AD_Utils.UnescapeString( objectPath );
      foreach ( DictionaryEntry entry in this.excludedPaths ) {
         if ( AD_Utils.IsInWildcards( objectPath, entry.Key.ToString() ) ) {
            included = false;
            break;
         }
      }
      return included;
   }

   /// <summary>
   /// For each excluded-path key that splits on ':' into exactly three parts, the first two parts
   /// are joined with the resolved separator to form a path pattern. When the change's unescaped
   /// path matches that pattern, every detail whose property name matches the third part is
   /// removed. For example, "x:y:p*" removes properties beginning with p from objects matching the
   /// joined x and y pattern.
   /// </summary>
   private void RemoveExcludedProperties( LANLANIA.LANLANIAChangeElem change ) {
      string path = AD_Utils.UnescapeString( change.strObjectPath );
      foreach ( DictionaryEntry entry in this.excludedPaths ) {
         // Any exception from one entry is swallowed, so a malformed entry skips only itself.
         try {
            string[] parts = entry.Key.ToString().Split( ':' );
            if ( parts.Length == 3 ) {
               string pattern = parts[ 0 ] + ResourceStrings.ResolveString( 429121651 ) + parts[ 1 ];
               if ( AD_Utils.IsInWildcards( path, pattern ) ) {
                  int count = change.arrDetails.Count;
                  // After RemoveAt, both index and count step back so the element that moved into
                  // the removed slot is checked next.
                  for ( int index = 0; index < count; index++ ) {
                     LANLANIA.LANLANIAChangeDetails details = ( LANLANIA.LANLANIAChangeDetails )change.arrDetails[ index ];
                     if ( AD_Utils.IsInWildcards( details.strPropName, parts[ 2 ] ) ) {
                        change.arrDetails.RemoveAt( index );
                        count--;
                        index--;
                     }
                  }
               }
            }
         } catch ( Exception ) {
         }
      }
   }

   /// <summary>
   /// Returns the value of the first wildcard key that matches, or null when none does. Hashtable
   /// enumeration order is not defined, so when several patterns match, which name is returned is
   /// not fixed.
   /// </summary>
   private string LookupDisplayName( string key ) {
      string displayName = null;
      foreach ( DictionaryEntry entry in this.displayNames ) {
         if ( AD_Utils.IsInWildcards( key, entry.Key.ToString() ) ) {
            displayName = entry.Value.ToString();
            break;
         }
      }
      return displayName;
   }

   /// <summary>
   /// Rewrites a change of the account-control value into lists of flag names. strOldVal receives
   /// the names of bits that were cleared and strNewVal the names of bits that were set. bMulti is
   /// then set to true.
   /// </summary>
   private void DescribeAccountControlChange( LANLANIA.LANLANIAChangeDetails details ) {
      // The name table is built once per comparer, on first use, with one entry for each of bits 0
      // to 30.
      if ( this.flagNames == null ) {
         this.flagNames = new Hashtable();
         this.flagNames[ UserAccountFlags.ADS_UF_SCRIPT ] = ResourceStrings.ResolveString( 429115475 );
         this.flagNames[ UserAccountFlags.ADS_UF_ACCOUNTDISABLE ] = ResourceStrings.ResolveString( 429115429 );
         this.flagNames[ UserAccountFlags.Bit2 ] = ResourceStrings.ResolveString( 429115455 );
         this.flagNames[ UserAccountFlags.ADS_UF_HOMEDIR_REQUIRED ] = ResourceStrings.ResolveString( 429115393 );
         this.flagNames[ UserAccountFlags.ADS_UF_LOCKOUT ] = ResourceStrings.ResolveString( 429117422 );
         this.flagNames[ UserAccountFlags.ADS_UF_PASSWD_NOTREQD ] = ResourceStrings.ResolveString( 429117378 );
         this.flagNames[ UserAccountFlags.ADS_UF_PASSWD_CANT_CHANGE ] = ResourceStrings.ResolveString( 429117344 );
         this.flagNames[ UserAccountFlags.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED ] = ResourceStrings.ResolveString( 429117314 );
         this.flagNames[ UserAccountFlags.ADS_UF_TEMP_DUPLICATE_ACCOUNT ] = ResourceStrings.ResolveString( 429117299 );
         this.flagNames[ UserAccountFlags.ADS_UF_NORMAL_ACCOUNT ] = ResourceStrings.ResolveString( 429117255 );
         this.flagNames[ UserAccountFlags.Bit10 ] = ResourceStrings.ResolveString( 429117259 );
         this.flagNames[ UserAccountFlags.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT ] = ResourceStrings.ResolveString( 429117279 );
         this.flagNames[ UserAccountFlags.ADS_UF_WORKSTATION_TRUST_ACCOUNT ] = ResourceStrings.ResolveString( 429117219 );
         this.flagNames[ UserAccountFlags.ADS_UF_SERVER_TRUST_ACCOUNT ] = ResourceStrings.ResolveString( 429117232 );
         this.flagNames[ UserAccountFlags.Bit14 ] = ResourceStrings.ResolveString( 429117189 );
         this.flagNames[ UserAccountFlags.Bit15 ] = ResourceStrings.ResolveString( 429117194 );
         this.flagNames[ UserAccountFlags.ADS_UF_DONT_EXPIRE_PASSWD ] = ResourceStrings.ResolveString( 429117215 );
         this.flagNames[ UserAccountFlags.ADS_UF_MNS_LOGON_ACCOUNT ] = ResourceStrings.ResolveString( 429117180 );
         this.flagNames[ UserAccountFlags.ADS_UF_SMARTCARD_REQUIRED ] = ResourceStrings.ResolveString( 429117122 );
         this.flagNames[ UserAccountFlags.ADS_UF_TRUSTED_FOR_DELEGATION ] = ResourceStrings.ResolveString( 429117117 );
         this.flagNames[ UserAccountFlags.ADS_UF_NOT_DELEGATED ] = ResourceStrings.ResolveString( 429117029 );
         this.flagNames[ UserAccountFlags.ADS_UF_USE_DES_KEY_ONLY ] = ResourceStrings.ResolveString( 429117008 );
         this.flagNames[ UserAccountFlags.ADS_UF_DONT_REQUIRE_PREAUTH ] = ResourceStrings.ResolveString( 429116928 );
         this.flagNames[ UserAccountFlags.ADS_UF_PASSWORD_EXPIRED ] = ResourceStrings.ResolveString( 429116912 );
         this.flagNames[ UserAccountFlags.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION ] = ResourceStrings.ResolveString( 429116892 );
         this.flagNames[ UserAccountFlags.Bit25 ] = ResourceStrings.ResolveString( 429116844 );
         this.flagNames[ UserAccountFlags.Bit26 ] = ResourceStrings.ResolveString( 429116860 );
         this.flagNames[ UserAccountFlags.Bit27 ] = ResourceStrings.ResolveString( 429116812 );
         this.flagNames[ UserAccountFlags.Bit28 ] = ResourceStrings.ResolveString( 429116828 );
         this.flagNames[ UserAccountFlags.Bit29 ] = ResourceStrings.ResolveString( 429116781 );
         this.flagNames[ UserAccountFlags.Bit30 ] = ResourceStrings.ResolveString( 429116798 );
      }
      try {
         // Empty values are replaced with a resolved default before being parsed as integers.
         if ( string.IsNullOrEmpty( details.strOldVal ) ) {
            details.strOldVal = ResourceStrings.ResolveString( 429115727 );
         }
         if ( string.IsNullOrEmpty( details.strNewVal ) ) {
            details.strNewVal = ResourceStrings.ResolveString( 429115727 );
         }
         string clearedFlags = string.Empty;
         string setFlags = string.Empty;
         foreach ( DictionaryEntry entry in this.flagNames ) {
            int flag = Convert.ToInt32( entry.Key );
            // A bit is listed when it differs between the two values. For example, old 514 (0x202)
            // and new 512 (0x200) differ only in 0x2. That bit was set in the old value, so its
            // name goes to clearedFlags, and setFlags stays empty.
            if ( ( ( Convert.ToInt32( details.strOldVal ) & flag ) ^ ( Convert.ToInt32( details.strNewVal ) & flag ) ) != 0 ) {
               if ( ( Convert.ToInt32( details.strOldVal ) & flag ) != 0 ) {
                  // Names are joined with the resolved separator in Hashtable enumeration order,
                  // not in bit order.
                  clearedFlags = clearedFlags + ( ( string.IsNullOrEmpty( clearedFlags ) ? string.Empty : ResourceStrings.ResolveString( 429116751 ) ) ) + this.flagNames[ entry.Key ];
               } else {
                  setFlags = setFlags + ( ( string.IsNullOrEmpty( setFlags ) ? string.Empty : ResourceStrings.ResolveString( 429116751 ) ) ) + this.flagNames[ entry.Key ];
               }
            }
         }
         // Both fields are overwritten only after every flag has been checked. If Convert.ToInt32
         // throws, the catch logs the message and the fields keep any defaults applied above.
         details.strOldVal = clearedFlags;
         details.strNewVal = setFlags;
         details.bMulti = true;
      } catch ( Exception ex ) {
         Trace.TraceInformation( AppResources.ResourceText040() + ex.Message );
      }
   }

   /// <summary>
   /// Filters and annotates statistics.Items in place and increments the added, modified and
   /// removed counters, which are not reset here. Items are walked from last to first so that
   /// RemoveAt never shifts an item that has not yet been visited.
   /// </summary>
   public void ProcessReport( ScanStatistics statistics ) {
      this.LoadFilters();
      for ( int index = statistics.Items.Count - 1; index >= 0; index-- ) {
         LANLANIA.LANLANIAChangeElem change = ( LANLANIA.LANLANIAChangeElem )statistics.Items[ index ];
         // The type display name is set before filtering, so it is computed even for items removed
         // just below.
         change.strObjectTypeDisplay = this.LookupDisplayName( change.strObjectType );
         if ( !this.IsTypeIncluded( change.strObjectType ) ) {
            statistics.Items.RemoveAt( index );
         } else {
            if ( !this.IsPathIncluded( change.strObjectPath ) ) {
               statistics.Items.RemoveAt( index );
            } else {
               this.RemoveExcludedProperties( change );
               for ( int detailIndex = change.arrDetails.Count - 1; detailIndex >= 0; detailIndex-- ) {
                  LANLANIA.LANLANIAChangeDetails details = ( LANLANIA.LANLANIAChangeDetails )change.arrDetails[ detailIndex ];
                  // Details whose property name equals the resolved name are rewritten as flag
                  // lists before their display name is looked up.
                  if ( string.Compare( details.strPropName, ResourceStrings.ResolveString( 429116752 ) ) == 0 ) {
                     this.DescribeAccountControlChange( details );
                  }
                  // Property display names use the key object type, resolved separator, property
                  // name. When no pattern matches, the raw property name is shown.
                  string propDisplay = this.LookupDisplayName( change.strObjectType + ResourceStrings.ResolveString( 429122777 ) + details.strPropName );
                  details.strPropNameDisplay = propDisplay == null ? details.strPropName : propDisplay;
               }
               // A Modified record left with no details after property filtering is dropped. Added
               // and Deleted records are kept even when they have no details.
               if ( change.ctChangeType == NetWrixLib.DataBase.ChangeType.Modified && change.arrDetails.Count == 0 ) {
                  statistics.Items.RemoveAt( index );
               } else {
                  switch ( change.ctChangeType ) {
                  case NetWrixLib.DataBase.ChangeType.Modified:
                     statistics.modified++;
                     break;
                  case NetWrixLib.DataBase.ChangeType.Added:
                     statistics.added++;
                     break;
                  case NetWrixLib.DataBase.ChangeType.Deleted:
                     statistics.removed++;
                     break;
                  }
               }
            }
         }
      }
   }

   /// <summary>
   /// Keys are wildcard patterns from LoadFilters. displayNames maps each pattern to the text
   /// shown.
   /// </summary>
   private Hashtable displayNames;
   private Hashtable excludedTypes;
   private Hashtable excludedPaths;
   /// <summary>
   /// The two static tables are recreated by every CompareFiles call and shared by all instances.
   /// </summary>
   public static Hashtable ProcessedEntries;
   public static Hashtable ProcessedKeys;
   /// <summary>
   /// When this is null, CompareFiles runs without progress reports or cancellation checks.
   /// </summary>
   public ProgressBarF ProgressBar;
   private Hashtable flagNames;
   /// <summary>
   /// Resolved once per instance and used as the message of the cancellation exception.
   /// </summary>
   private string cancelMessage = ResourceStrings.ResolveString( 429115595 );

   /// <summary>
   /// Has one member per bit from bit 0 (value 1) to bit 30 (0x40000000). Bit 31 has no member, so
   /// DescribeAccountControlChange never lists it.
   /// </summary>
   private enum UserAccountFlags : int {
      ADS_UF_SCRIPT = 1,
      ADS_UF_ACCOUNTDISABLE = 2,
      Bit2 = 4,
      ADS_UF_HOMEDIR_REQUIRED = 8,
      ADS_UF_LOCKOUT = 0x0010,
      ADS_UF_PASSWD_NOTREQD = 0x0020,
      ADS_UF_PASSWD_CANT_CHANGE = 0x0040,
      ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 0x0080,
      ADS_UF_TEMP_DUPLICATE_ACCOUNT = 0x0100,
      ADS_UF_NORMAL_ACCOUNT = 0x0200,
      Bit10 = 0x0400,
      ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 0x0800,
      ADS_UF_WORKSTATION_TRUST_ACCOUNT = 0x1000,
      ADS_UF_SERVER_TRUST_ACCOUNT = 0x2000,
      Bit14 = 0x4000,
      Bit15 = 0x8000,
      ADS_UF_DONT_EXPIRE_PASSWD = 0x010000,
      ADS_UF_MNS_LOGON_ACCOUNT = 0x020000,
      ADS_UF_SMARTCARD_REQUIRED = 0x040000,
      ADS_UF_TRUSTED_FOR_DELEGATION = 0x080000,
      ADS_UF_NOT_DELEGATED = 0x100000,
      ADS_UF_USE_DES_KEY_ONLY = 0x200000,
      ADS_UF_DONT_REQUIRE_PREAUTH = 0x400000,
      ADS_UF_PASSWORD_EXPIRED = 0x800000,
      ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x1000000,
      Bit25 = 0x2000000,
      Bit26 = 0x4000000,
      Bit27 = 0x8000000,
      Bit28 = 0x10000000,
      Bit29 = 0x20000000,
      Bit30 = 0x40000000
   }
}
