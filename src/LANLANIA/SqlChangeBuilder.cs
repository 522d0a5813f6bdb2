namespace LANLANIA
{
  using System;
  using System.IO;
  using System.Text;
  using System.Threading;
  using System.Diagnostics;
  using System.Collections;
  using NetWrixLib;
  using NetWrixLib.DataBase;
  using NetWrixLib.DataBase.SQLCR;

  /// <summary>
  /// Class builds the list of changes between two snapshot files.
  /// </summary>    
  internal class SqlChangeBuilder
  {
    private Hashtable   m_PropsMap;
    private Hashtable   m_OmitObjs;
    private Hashtable   m_OmitPaths;
    public ProgressBarF pbar;
    private Hashtable   m_UAC;
    private string      sTaskCanceled = "Task canceled";
    private enum ADS_USER_FLAG : int 
    {      
      // Account does not require a log on script.
      ADS_UF_SCRIPT = 1, 

      // Account is disabled.
      ADS_UF_ACCOUNTDISABLE = 2,
      ADS_X4 = 4,

      // A home directory is required.
      ADS_UF_HOMEDIR_REQUIRED = 8,

      // Account is currently locked out.
      ADS_UF_LOCKOUT  = 16,

      // No password is required.
      ADS_UF_PASSWD_NOTREQD = 32,

      // The user cannot change the password. 
      ADS_UF_PASSWD_CANT_CHANGE = 64,
      
      // Text for password required. 
      // Setting this flag is equivalent to selecting the
      // Store password using reversible encryption
      // check box in the Properties 
      // dialog box for the user in Active Directory Users and 
      // Computers.
      //
      // Reversible encryption is essentially the same as storing 
      // clear text passwords. 
      // You should never enable this option 
      // unless system requirements outweigh the need to protect 
      // password information.
      ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 128,

      // Local user account. This account cannot log on to 
      // any domain trusted by this domain.
      ADS_UF_TEMP_DUPLICATE_ACCOUNT = 256,

      // Global user account. This account can be granted permissions
      // only on domain controllers in the domain where it is created
      // or any domain that trusts this domain.
      ADS_UF_NORMAL_ACCOUNT = 512,
      ADS_X400 = 1024,

      // Permit to trust an account for a system domain that trusts other
      // domains.
      ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 2048,

      // Computer account for a computer that is running
      // Windows XP, Windows 2000 Professional, or Windows NT
      // Workstation.
      ADS_UF_WORKSTATION_TRUST_ACCOUNT = 4096,

      // Computer account for a domain controller that is a member of
      // this domain.
      ADS_UF_SERVER_TRUST_ACCOUNT = 8192,
      ADS_X4000 = 16384,
      ADS_X8000 = 32768,

      // Defines flags that are always toggled together when 
      // necessary by the ADSI WinNT provider
      // to set bits defined in the AccountControl property of 
      // the User class.
      // Do not set this bit without also setting the 
      // ADS_UF_WORKSTATION_TRUST_ACCOUNT, 
      // ADS_UF_SERVER_TRUST_ACCOUNT, or ADS_UF_INTERDOMAIN_TRUST_ACCOUNT 
      // bit.
      //
      // The ADSI WinNT provider neither exposes nor allows this flag to be set.
      ADS_UF_DONT_EXPIRE_PASSWD = 65536,

      // Indicates that this is an MNS (Microsoft .NET Server) logon account
      // (Microsoft WinNT 4.0/2000/XP).      
      ADS_UF_MNS_LOGON_ACCOUNT = 131072,

      // The user must log on using a smart card.
      ADS_UF_SMARTCARD_REQUIRED = 262144,

      // When this flag is set, 
      // the service account (Kerberos service ticket) or 
      // the user account (Kerberos TGT) is trusted to perform delegation.
      // Any Windows 2000 domain controller that is trusted for 
      // delegation can obtain a Kerberos TGT for the user. The Kerberos
      // TGT contains delegation information. When the user presents
      // the TGT together with service credentials to the delegated service,
      // the service can effectively impersonate the client and 
      // access resources in the domain.
      // 
      // Any service that runs with this security context must be trusted for
      // delegation. To give any service that it runs with this security
      // context, set this flag in UserAccountControl.

      ADS_UF_TRUSTED_FOR_DELEGATION = 524288,

      // The security context of the user will not be delegated to
      // a service even if the service account is set as trusted
      // for delegation. 
      ADS_UF_NOT_DELEGATED = 1048576,

      // Flag from ACTIVE DIRECTORY SCHEMA (BOOK)
      // Restrict this principal to using DES encryption types for this account
      // Also from MSDN:
      // This option only effective when the account is restricted to
      // use of Kerberos as an authentication method.
      ADS_UF_USE_DES_KEY_ONLY = 2097152,

      ADS_UF_DONT_REQUIRE_PREAUTH = 4194304,

      // The user password has expired. This flag is created by the
      // system using data from the Pwd-Last-Set attribute and 
      // the domains account policy.
      ADS_UF_PASSWORD_EXPIRED = 8388608,

      // Flag from Active Directory (BOOK)
      // This account is enabled for delegation. This is a security-sensitive
      // setting; accounts with this option enabled should be strictly
      // controlled. This setting enables a service running under the account
      // to assume a client's identity and authenticate as that user to other
      // remote servers on the network
      ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 16777216,

      ADS_X2000000 = 33554432,
      ADS_X4000000 = 67108864,
      ADS_X8000000 = 134217728,
      ADS_X10000000 = 268435456,
      ADS_X20000000 = 536870912,
      ADS_X40000000 = 1073741824,
    }
    /// <summary>
    /// set flag for correct work of .Net COM library for GFS 
    /// </summary>
    public SqlChangeBuilder()
    {
      // Cleared so SQLObject rebuilds its omitted-property data for this run.
      SQLObject.m_bInitOmitProps = false;
    }

    public static Hashtable   m_WCOMap;
    public static Hashtable   m_WCNMap;

    /// <summary>
    /// Reads two csv files and compares them one
    /// by one checking objects GUIDs
    /// </summary>
    /// <param name="fname1">Name of file with old state</param>
    /// <param name="fname2">Name of file with new state</param>
    /// <returns>Task execution result</returns>
    /// 
    public SQLChanges Compare( string fname1, string fname2 )
    {
      // Static maps, reset on every Compare, so results of one comparison never carry into the
      // next.
      m_WCOMap = new Hashtable();
      m_WCNMap = new Hashtable();
      
      SQLChanges            changes = new SQLChanges();

      // An empty or null file name gives an empty change set, not an error.
      if ((fname1 == null) || (fname1.Length == 0) ||
          (fname2 == null) || (fname2.Length == 0))
        return changes;

      StreamReader          f1 = new StreamReader(fname1, AD_Utils.DetectEncoding(fname1));
      StreamReader          f2 = new StreamReader(fname2, AD_Utils.DetectEncoding(fname2));

      long                  pos_1 = 0;

      // The start offset skips the byte order mark: 2 bytes for UTF-16, 3 for UTF-8, none for
      // other encodings, so later seeks land on line starts.
      if (f1.CurrentEncoding == Encoding.Unicode)
        pos_1 = 2;
      else if (f1.CurrentEncoding == Encoding.UTF8)
        pos_1 = 3;

      long                  pos_2 = 0;

      if (f2.CurrentEncoding == Encoding.Unicode)
        pos_2 = 2;
      else if (f2.CurrentEncoding == Encoding.UTF8)
        pos_2 = 3;

      UTF8Encoding          utf8 = new UTF8Encoding();

      int                   iprogr_value = 0;
      //Initialize parameters of Progress bar
      int                   iProgressOnePercent = 1;

      int                   iLineProcessed = 0;

      if (pbar != null)
      {
        Trace.TraceInformation("Compare " + Path.GetFileName(fname1) +" AND "+ Path.GetFileName(fname2));
        pbar.current = 0;
        pbar.min = 0;
        pbar.max = 100000;
        if (pbar.max < 1)
          pbar.max = 1;
        iprogr_value = pbar.current;
        iProgressOnePercent = pbar.max / 100;
        if (iProgressOnePercent < 1)
          iProgressOnePercent = 1;
      }
      while (true)
      {
        if (pbar != null)
        {
          // Closes both readers and throws when the user cancels; callers have to catch
          // ApplicationException.
          ThrowIfCancelTask(f1, f2);
          // The progress value wraps at max, so the bar cycles for files of any length; it counts
          // lines, not percent done.
          if (iprogr_value >= pbar.max)
            iprogr_value = 0;
          iprogr_value++;
          iLineProcessed++;
          if(iprogr_value % iProgressOnePercent==0 || (iprogr_value==pbar.max))
          {
            pbar.ShowProgress(iprogr_value, string.Format(LANLANIA.Properties.Resources.STR_PROGRESS_COMPARE, iLineProcessed.ToString()) );
            // A short sleep yields the thread so the progress window can repaint.
            Thread.Sleep(1);
          }
        }
        // The positions are byte offsets kept by hand because StreamReader buffers ahead and
        // BaseStream.Position cannot be used to return to a line; they assume every line ends in
        // CRLF.
        long prevpos1 = pos_1;
        long prevpos2 = pos_2;
        string    line1 = f1.ReadLine();
        string    line2 = f2.ReadLine();

        if ((line1 == null) && (line2 == null))
        {
          break;
        }
        else if ((line1 != null) && (line2 != null))
        {          
          SQLObject     Obj1 = null;
          SQLObject     Obj2 = null;
          // UTF-16 counts two bytes per char including the CRLF pair: a 10-char line moves the
          // offset by (10 + 2) * 2 = 24. UTF-8 uses the real byte count plus 2, so "abé" adds 4 +
          // 2 = 6.
          if (f1.CurrentEncoding == Encoding.Unicode)
            pos_1 += (line1.Length + 2) * 2;
          else if (f1.CurrentEncoding == Encoding.UTF8)
            pos_1 += utf8.GetByteCount(line1) + 2; // 2 is for CRLF
          else
            pos_1 += line1.Length + 2; // 2 is for CRLF
          if (f2.CurrentEncoding == Encoding.Unicode)
            pos_2 += (line2.Length + 2) * 2;
          else if (f2.CurrentEncoding == Encoding.UTF8)
            pos_2 += utf8.GetByteCount(line2) + 2; // 2 is for CRLF
          else
            pos_2 += line2.Length + 2; // 2 is for CRLF
          // Offsets just past the first mismatching pair; when no match is found before both files
          // end, both readers return here so the rest is compared again from the next line.
          long oldpos_1 = pos_1;
          long oldpos_2 = pos_2;

          Obj1 = new SQLObject(line1);
          Obj2 = new SQLObject(line2);
          
          // Both files are expected to be sorted in the same identifier order; equal identifiers
          // mean the same object, so only property differences are recorded.
          if (Obj1.m_guid.CompareTo(Obj2.m_guid) == 0)
          {
            Obj1.FillFields();
            Obj2.FillFields();
            
            Obj1.CompareTo( Obj2, changes );
          }
          else
          {
            // The identifiers differ, so scanning goes forward in both files in step until one
            // side meets the other's current object. Objects collected before that point are
            // reported as added (from the new file) or removed (from the old file).
            ArrayList   tmplist1 = new ArrayList();
            ArrayList   tmplist2 = new ArrayList();

            Obj1.RemoveUnnecessary();
            tmplist1.Add(Obj1);

            Obj2.RemoveUnnecessary();
            tmplist2.Add(Obj2);
            while (true)
            {
              if (pbar != null)
              {
                ThrowIfCancelTask(f1, f2);
                if (iprogr_value >= pbar.max)
                  iprogr_value = 0;
                iprogr_value++;
                iLineProcessed++;
                if (iprogr_value % iProgressOnePercent == 0 || (iprogr_value == pbar.max))
                {
                  pbar.ShowProgress(iprogr_value, string.Format(LANLANIA.Properties.Resources.STR_PROGRESS_COMPARE, iLineProcessed.ToString()));
                }
              }

              // Offsets before this pair of reads, used to rewind one file to the line that
              // matched.
              long oldpos1_line = pos_1;
              long oldpos2_line = pos_2;
              line1 = f1.ReadLine();
              line2 = f2.ReadLine();
              // Neither object reappeared before both files ended. Only the first object of each
              // list is reported; the readers rewind so the following lines go through the outer
              // loop again.
              if ((line1 == null) && (line2 == null))
              {
                // If both files ends then jump out
                if (tmplist2.Count > 1)
                  tmplist2.RemoveRange(1, tmplist2.Count - 1);

                if (tmplist1.Count > 1)
                  tmplist1.RemoveRange(1, tmplist1.Count - 1);

                // bulk (skip all this records, we will read them later 
                // while checking last objects existance
                f1.BaseStream.Seek(oldpos_1, SeekOrigin.Begin);
                f1.DiscardBufferedData();
                pos_1 = oldpos_1;
                f2.BaseStream.Seek(oldpos_2, SeekOrigin.Begin);
                f2.DiscardBufferedData();
                pos_2 = oldpos_2;
                break;
              }
              SQLObject   tmpobj1 = null;
              if (line1 != null)
              {
                // Every non-Unicode line is counted in the reader's own encoding: UTF-8 as in the
                // first-pair step, and a single-byte code page one byte per char.
                if (f1.CurrentEncoding == Encoding.Unicode)
                  pos_1 += (line1.Length + 2) * 2;
                else
                  pos_1 += f1.CurrentEncoding.GetByteCount(line1) + 2; // 2 is for CRLF
                tmpobj1 = new SQLObject(line1);
              }

              SQLObject   tmpobj2 = null;
              if (line2 != null)
              {
                if (f2.CurrentEncoding == Encoding.Unicode)
                  pos_2 += (line2.Length + 2) * 2;
                else
                  pos_2 += f2.CurrentEncoding.GetByteCount(line2) + 2; // 2 is for CRLF
                tmpobj2 = new SQLObject(line2);
              }
              if (tmpobj1 != null)
              {
                // The old file has reached the new file's current object, so that object still
                // exists and is not added: the new list is dropped, the new file rewinds to that
                // object, and the old file rewinds to the matching line for the outer loop to
                // compare them.
                if (tmpobj1.m_guid.CompareTo(Obj2.m_guid)==0)
                {
                  tmplist2.Clear();
                  // bulk (skip all this records, we will read them later 
                  // while checking last objects existance
                  f2.BaseStream.Seek(prevpos2, SeekOrigin.Begin);
                  f2.DiscardBufferedData();
                  pos_2 = prevpos2;
                  f1.BaseStream.Seek(oldpos1_line, SeekOrigin.Begin);
                  f1.DiscardBufferedData();
                  pos_1 = oldpos1_line;
                  break;
                }
              }
              // Mirror case: the new file has reached the old file's current object, so the
              // skipped new-file lines stay as additions and the old object is not removed.
              if (tmpobj2 != null)
              {
                if (tmpobj2.m_guid.CompareTo(Obj1.m_guid)==0)
                {
                  tmplist1.Clear();
                  // bulk (skip all this records, we will read them later 
                  // while checking last objects existance
                  f1.BaseStream.Seek(prevpos1, SeekOrigin.Begin);
                  f1.DiscardBufferedData();
                  pos_1 = prevpos1;
                  f2.BaseStream.Seek(oldpos2_line, SeekOrigin.Begin);
                  f2.DiscardBufferedData();
                  pos_2 = oldpos2_line;
                  break;
                }
              }

              // Reached only when neither new line matched; each line is kept as a candidate
              // addition or removal.
              if (tmpobj1 != null)
              {
                tmplist1.Add(tmpobj1);
                tmpobj1.RemoveUnnecessary();
              }
              if (tmpobj2 != null)
              {
                tmplist2.Add(tmpobj2);
                tmpobj2.RemoveUnnecessary();
              }
            }

            // tmplist2 holds objects from the new file, so they are reported as added.
            foreach (SQLObject objNew in tmplist2)
            {
              SQLChangeElem tmpchange = new SQLChangeElem();
              tmpchange.ctChangeType = ChangeType.Added;
              tmpchange.strObjectPath = objNew.m_strObjectPath;
              tmpchange.strObjectType = objNew.m_strObjectType;
              tmpchange.WhenChanged = objNew.GetWhenChanged();
              tmpchange.SecurityDescriptor = objNew.GetSD();
              tmpchange.strObjectGuid = objNew.m_guid;
              changes.changes.Add(tmpchange);
            }           
            foreach (SQLObject objOld in tmplist1)
            {
              SQLChangeElem tmpchange = new SQLChangeElem();
              tmpchange.ctChangeType = ChangeType.Deleted;
              tmpchange.strObjectPath = objOld.m_strObjectPath;
              tmpchange.strObjectType = objOld.m_strObjectType;
              tmpchange.WhenChanged = objOld.GetWhenChanged();
              tmpchange.SecurityDescriptor = objOld.GetSD();
              tmpchange.strObjectGuid = objOld.m_guid;
              changes.changes.Add(tmpchange);
            }           
          }
          
          // A full collection runs after each compared pair to keep memory low on large snapshots;
          // it costs time on every line.
          GC.Collect();
          GC.WaitForPendingFinalizers();
        }
        else
        {
          // One of the files ends, the rest of the other one is added or removed
          SQLObject     obj = null;
          // Only one file has lines left, so each leftover line is a whole object added (new file)
          // or removed (old file).
          SQLChangeElem change = new SQLChangeElem();
          if (line1 == null)
          {
            obj = new SQLObject(line2);
            change.ctChangeType = ChangeType.Added;
          }
          if (line2 == null)
          {
            obj = new SQLObject(line1);
            change.ctChangeType = ChangeType.Deleted;
          }
          obj.FillFields();
          change.WhenChanged = obj.GetWhenChanged();
          change.SecurityDescriptor = obj.GetSD();
          change.strObjectPath = obj.m_strObjectPath;
          change.strObjectType = obj.m_strObjectType;
          change.strObjectGuid = obj.m_guid;
          changes.changes.Add(change);
        }
      }
      
      f1.Close();
      f2.Close();
      return changes;
    }
    
    /// <summary>
    /// Closes both readers before throwing so the snapshot files are not left open.
    /// </summary>
    private void ThrowIfCancelTask(StreamReader f1, StreamReader f2)
    {
      if (pbar != null)
      {
        if (pbar.doCancel)
        {
          f1.Close();
          f2.Close();
          throw new ApplicationException(sTaskCanceled);
        }
      }
    }

    /// <summary>
    /// Loads three optional files from the folder of the executable. Blank lines and lines starting
    /// with # are skipped; a missing file gives an empty table, so nothing is omitted or renamed.
    /// </summary>
    private void LoadObjectsList()
    {
      StreamReader      file = null;     
      m_OmitObjs = new Hashtable();
      String objectfilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "omitobjlist.txt");
      if (File.Exists(objectfilename))
      {
        file = new StreamReader(objectfilename, Encoding.Default);
        string line;
        // The read happens before the end check, so an empty file still reads once and gets null,
        // which the IsNullOrEmpty test skips.
        do
        {
          line = file.ReadLine();
          if (!string.IsNullOrEmpty(line)
              && !line.StartsWith("#"))
          {
            m_OmitObjs[line.Trim()] = 1;
          }
        }
        while (!file.EndOfStream);
        file.Close();
      }

      m_PropsMap = new Hashtable();
      objectfilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "propnames.txt");
      if (File.Exists(objectfilename))
      {
        file = new StreamReader(objectfilename, Encoding.Default);
        string line;
        try
        {
          do
          {
            line = file.ReadLine();
            if (!string.IsNullOrEmpty(line) 
                && !line.StartsWith("#"))
            {
              // Each line has the form key=readable name; a line without "=" makes Substring
              // throw, and the reader is still closed.
              m_PropsMap[line.Substring(0, line.IndexOf("=")).Trim()] =
                line.Substring(line.IndexOf("=") + 1).Trim();
            }
          }
          while (!file.EndOfStream);
        }
        finally
        {
          file.Close();
        }
      }

      m_OmitPaths = new Hashtable();
      objectfilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "omitpathlist.txt");
      if (File.Exists(objectfilename))
      {
        file = new StreamReader(objectfilename, Encoding.Default);
        string line;
        do
        {
          line = file.ReadLine();
          if (!string.IsNullOrEmpty(line) 
              && !line.StartsWith("#"))
          {
            m_OmitPaths[line.Trim()] = 1;
          }
        }
        while (!file.EndOfStream);
        file.Close();
      }
    }

    /// <param name="objecttype">Type of object </param>
    /// <returns>True if object specified must reported</returns>
    private bool ReportObject(string objecttype)
    {
      bool      bResult = true;
      // An object type matching any wildcard pattern in the omit list is left out of the report.
      foreach (DictionaryEntry oitem in m_OmitObjs)
      {        
        if (AD_Utils.IsInWildcards(objecttype,oitem.Key.ToString()))
        {
          bResult = false;
          break;
        }
      }
      return bResult;
    }

    /// <param name="objectpath">Path of object</param>
    /// <returns>True if object specified must reported</returns>
    /// <remarks>objectpath contains escaped values, so it is
    /// unescaped for checking against omit paths </remarks>
    private bool ReportPath(string objectpath)
    {
      bool      bResult = true;
      objectpath = AD_Utils.UnescapeString(objectpath);
      foreach (DictionaryEntry oitem in m_OmitPaths)
      {
        if (AD_Utils.IsInWildcards(objectpath,oitem.Key.ToString()))
        {
          bResult = false;
          break;
        }
      }
      return bResult;
    }

    private void ReportPathProp( SQLChangeElem sqlce )
    {
      string      strPath = AD_Utils.UnescapeString( sqlce.strObjectPath );
      foreach( DictionaryEntry oitem in m_OmitPaths )
      {
        try
        {
          // Only entries with exactly three parts split on ':' are path/property rules; the first
          // two parts rebuild the path pattern, since a path can hold one colon, and the third
          // part is the property pattern.
          string[]    arr = oitem.Key.ToString().Split( ':' );
          if( arr.Length == 3 )
          {
            // First element is path
            string          strop = arr[0]+":"+arr[1];
            if( AD_Utils.IsInWildcards( strPath, strop ) )
            {
              // Second element is property
              int           n = sqlce.arrDetails.Count;
              for( int i=0; i<n; i++ )
              {
                SQLChangeDetails      scd = (SQLChangeDetails)sqlce.arrDetails[i];
                if( AD_Utils.IsInWildcards( scd.strPropName, arr[2] ) )
                {
                  // After removing an item the index and count step back so the next detail is not
                  // skipped.
                  sqlce.arrDetails.RemoveAt( i );
                  n--;
                  i--;
                }
              }
            }
          }
        }
        catch( Exception )
        {
        }
      }
    }

    /// <summary>
    /// The first matching pattern wins; Hashtable order is not defined, so overlapping patterns can
    /// give either name. Null means keep the raw name.
    /// </summary>
    private string MapPropertyName(string propname)
    {
      string    strResult = null;
      foreach (DictionaryEntry oitem in m_PropsMap)
      {
        if (AD_Utils.IsInWildcards(propname, oitem.Key.ToString()))
        {
          strResult = oitem.Value.ToString();
          break;
        }
      }
      return strResult;
    }

    /// <summary>
    /// Value in sqlcd.strNewVal or sqlcd.strOldVal is UAC parameters
    /// mapping that to Account Action parameters on user particular
    /// report
    /// </summary>
    /// <param name="sqlcd"></param>
    private void ProcessUAC( SQLChangeDetails sqlcd )
    {
      // Built once per instance. Flags without readable text show their hex value.
      if (m_UAC == null)
      {
        m_UAC = new Hashtable();
        m_UAC[ADS_USER_FLAG.ADS_UF_SCRIPT] = "0x1";
        m_UAC[ADS_USER_FLAG.ADS_UF_ACCOUNTDISABLE] = "Account is disabled";
        m_UAC[ADS_USER_FLAG.ADS_X4] = "0x4";
        m_UAC[ADS_USER_FLAG.ADS_UF_HOMEDIR_REQUIRED] = "The home directory is required";
        m_UAC[ADS_USER_FLAG.ADS_UF_LOCKOUT] = "Account is locked out";
        m_UAC[ADS_USER_FLAG.ADS_UF_PASSWD_NOTREQD] = "No password is required";
        m_UAC[ADS_USER_FLAG.ADS_UF_PASSWD_CANT_CHANGE] = "User cannot change password";
        m_UAC[ADS_USER_FLAG.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED] = "Store password using reversible encryption";
        m_UAC[ADS_USER_FLAG.ADS_UF_TEMP_DUPLICATE_ACCOUNT] = "0x100";
        m_UAC[ADS_USER_FLAG.ADS_UF_NORMAL_ACCOUNT] = "0x200";
        m_UAC[ADS_USER_FLAG.ADS_X400] = "0x400";
        m_UAC[ADS_USER_FLAG.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT] = "0x800";
        m_UAC[ADS_USER_FLAG.ADS_UF_WORKSTATION_TRUST_ACCOUNT] = "0x1000";
        m_UAC[ADS_USER_FLAG.ADS_UF_SERVER_TRUST_ACCOUNT] = "0x2000";
        m_UAC[ADS_USER_FLAG.ADS_X4000] = "0x4000";
        m_UAC[ADS_USER_FLAG.ADS_X8000] = "0x8000";
        m_UAC[ADS_USER_FLAG.ADS_UF_DONT_EXPIRE_PASSWD] = "Password never expires";
        m_UAC[ADS_USER_FLAG.ADS_UF_MNS_LOGON_ACCOUNT] = "0x20000";
        m_UAC[ADS_USER_FLAG.ADS_UF_SMARTCARD_REQUIRED] = "Smart card is required for interactive logon";
        m_UAC[ADS_USER_FLAG.ADS_UF_TRUSTED_FOR_DELEGATION] = "Account is trusted for delegation";
        m_UAC[ADS_USER_FLAG.ADS_UF_NOT_DELEGATED] = "Account is sensitive and cannot be delegated";
        m_UAC[ADS_USER_FLAG.ADS_UF_USE_DES_KEY_ONLY] = "Use DES encryption types for this account";
        m_UAC[ADS_USER_FLAG.ADS_UF_DONT_REQUIRE_PREAUTH] = "Do not require Kerberos preauthentication";
        m_UAC[ADS_USER_FLAG.ADS_UF_PASSWORD_EXPIRED] = "The user password has expired";
        m_UAC[ADS_USER_FLAG.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION] = "0x1000000";
        m_UAC[ADS_USER_FLAG.ADS_X2000000] = "0x2000000";
        m_UAC[ADS_USER_FLAG.ADS_X4000000] = "0x4000000";
        m_UAC[ADS_USER_FLAG.ADS_X8000000] = "0x8000000";
        m_UAC[ADS_USER_FLAG.ADS_X10000000] = "0x10000000";
        m_UAC[ADS_USER_FLAG.ADS_X20000000] = "0x20000000";
        m_UAC[ADS_USER_FLAG.ADS_X40000000] = "0x40000000";
      }
      try
      {
        // Preprocessing
        if (String.IsNullOrEmpty(sqlcd.strOldVal))
          sqlcd.strOldVal = "0";
        if (String.IsNullOrEmpty(sqlcd.strNewVal))
          sqlcd.strNewVal = "0";

        string ostr = "";
        string nstr = "";
        foreach (DictionaryEntry de in m_UAC)
        {
          int flg = Convert.ToInt32(de.Key);
          // Only bits that differ are listed: set in the old value goes to the old text, set in
          // the new one to the new text. Old 512 and new 514 gives new "Account is disabled" and
          // empty old text.
          if (((Convert.ToInt32(sqlcd.strOldVal) & flg) ^ (Convert.ToInt32(sqlcd.strNewVal) & flg)) != 0)
          {
            if ((Convert.ToInt32(sqlcd.strOldVal) & flg) != 0)
              ostr = String.Concat(ostr, (String.IsNullOrEmpty(ostr) ? "" : ", "),
                                          m_UAC[de.Key]);
            else
              nstr = String.Concat(nstr, (String.IsNullOrEmpty(nstr) ? "" : ", "),
                                          m_UAC[de.Key]);
          }
        }
        sqlcd.strOldVal = ostr;
        sqlcd.strNewVal = nstr;
        
        // If a value is not an integer, the catch leaves both values unchanged and bMulti unset.
        sqlcd.bMulti = true;
      }
      catch (Exception ex)
      {
        Trace.TraceInformation(Properties.Resources.STR_ERROR_PARSING_UAC + ex.Message);
      }
    }

    /// <param name="sqlchanges">Change elements container</param>
    public void ProcessPropNames(SQLChanges sqlchanges)
    { 
      // Walks backward so RemoveAt does not shift changes not yet visited.
      LoadObjectsList();
      for (int i = sqlchanges.changes.Count - 1; i >= 0; i--)
      {
        SQLChangeElem sqlce = (SQLChangeElem)sqlchanges.changes[i];        
        if (!ReportObject(sqlce.strObjectType))
        {
          sqlchanges.changes.RemoveAt(i);
        }
        else if (!ReportPath(sqlce.strObjectPath))
        {
          sqlchanges.changes.RemoveAt(i);
        }
        else
        {
          ReportPathProp(sqlce);
          for (int j = sqlce.arrDetails.Count - 1; j >= 0; j--)
          {
            SQLChangeDetails sqlcd = (SQLChangeDetails)sqlce.arrDetails[j];
            if (string.Compare(sqlcd.strPropName, "userAccountControl") == 0)
            {
              ProcessUAC(sqlcd); 
            } 
            // The key is type.property, so propnames.txt patterns can be set per object type.
            string tmpString = MapPropertyName( sqlce.strObjectType+"."+sqlcd.strPropName ); 
            sqlcd.strPropName = tmpString==null ? sqlcd.strPropName : tmpString;  
          }
          // A modification whose details were all omitted is dropped entirely rather than shown
          // empty.
          if ( sqlce.ctChangeType == ChangeType.Modified && sqlce.arrDetails.Count == 0 )
          {
            sqlchanges.changes.RemoveAt(i);
          }
          else
          switch (sqlce.ctChangeType)
          {
            case ChangeType.Modified:
              sqlchanges.modified++;
              break;
            case ChangeType.Added:
              sqlchanges.added++;
              break;
            case ChangeType.Deleted:
              sqlchanges.removed++;
              break;
          }
        }
      }
    }
  }
}
