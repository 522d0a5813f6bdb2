/*
 * Parses one object record of the form guid#path#name~value#… and reports how it differs from
 * another record. The constructor keeps the raw text and the guid. The first instance also loads a
 * static list of omit patterns from omitproplist.txt. FillFields must run before CompareTo or
 * GetSD, because it builds the property table, the path, the type from objectClass and the change
 * time. CompareTo skips properties or individual values that match an omit pattern. It then adds
 * one Modified change, listing changed, removed and added properties, to the supplied collection.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace LANLANIA
{
	class SQLObject
	{
		/// <summary>
		/// Raw record text; CompareTo first checks this for equality to skip unchanged objects.
		/// </summary>
		public string m_str;

		/// <summary>
		/// Property name to SQLProp; stays null until FillFields runs.
		/// </summary>
		public Hashtable m_arrProps;
		public string m_guid;
		public string m_strObjectType;
		public string m_strObjectPath;
        public static bool m_bInitOmitProps = false;
        public string m_WhenChanged;
       
		/// <summary>
		/// Omit patterns shared by every instance; the key is the pattern and the value is always
		/// 1.
		/// </summary>
		public static Hashtable m_OmitProps;

		public void RemoveUnnecessary()
		{
			FillFields();
			
			// Afterwards only the guid, path, type and change time remain, so CompareTo on this
			// object sees an empty record and no properties.
			m_str = "";
			m_arrProps.Clear();
		}//RemoveUnnecessary 

		public SQLObject(string str)
		{
			m_str = str;

			int iFind = m_str.IndexOf('#');
			// The guid is the text before the first '#', or the whole string when there is none,
			// e.g. "g1#CN=a" gives "g1".
			if (iFind == -1)
			{
				m_guid = m_str;
			}
			else
			{
				iFind++;
				m_guid = m_str.Remove(m_str.IndexOf('#'));
			}

			if (!m_bInitOmitProps)
			{
				m_OmitProps = new Hashtable();
				string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "omitproplist.txt");

				if (File.Exists(strPath))
				{
					StreamReader sr = new StreamReader(strPath, System.Text.Encoding.Default);
					while (!sr.EndOfStream)
					{
						string LogLine = sr.ReadLine();
						LogLine = LogLine.Trim();

						// A line is kept only if it is non-empty, does not start with '#', and
						// passes IsOmitStringProperty, e.g. "user.description.*" is kept and
						// "description" is dropped.
						if (!string.IsNullOrEmpty(LogLine) && !LogLine.StartsWith("#") && IsOmitStringProperty(LogLine))
							m_OmitProps[LogLine] = 1;

					}

					sr.Close();
				}
				m_bInitOmitProps = true;
			}
		}//SQLObject 

		private bool IsOmitStringProperty(string str)
		{
			int iFind = str.IndexOf(".");
			int iFind2 = str.LastIndexOf(".");

			// True only when the first dot is past index 0 and a later dot exists, e.g. ".a.b"
			// gives false, "a.b" gives false and "a.b.c" gives true.
			return  (iFind > 0) && (iFind2 > 0) && (iFind < iFind2);
		}//IsOmitStringProperty

		public string GetSD()
		{
			string retStr = "";

			if (m_arrProps.Contains("nTSecurityDescriptor"))
			{
				retStr = ((SQLProp)m_arrProps["nTSecurityDescriptor"]).m_value;
			}

			return retStr;
		}//GetSD

		public string GetWhenChanged()
		{
			string retStr = "";

            if (m_WhenChanged == null)
                m_WhenChanged = "";

            retStr = m_WhenChanged;
            return retStr;
		}//GetWhenChanged

		public static void OmitPropertyArray(ref SQLProp prop, string nameObject)
		{
			// Keys to remove are collected first, because a Hashtable cannot be changed while it
			// is being enumerated.
			ArrayList al = new ArrayList();

			foreach (DictionaryEntry key in m_OmitProps)
			{
				if (key.Key.ToString().Contains("."))
				{
					foreach (DictionaryEntry vals in prop.m_vals)
					{
						try
						{
                            // Builds "type.property.value", cutting the property name at its first
                            // apostrophe and the value at its first '=', e.g. user, "memberOf'x",
                            // "CN=G,DC=d" gives "user.memberOf.CN".
                            string str = nameObject.Trim() + ".";
                            if (prop.m_name.IndexOf("'") != -1)
                                str = str + prop.m_name.Remove(prop.m_name.IndexOf("'")).Trim() + ".";
                            else
                                str = str + prop.m_name.Trim() + ".";

                            if (vals.Key.ToString().IndexOf("=") != -1)
                                str += vals.Key.ToString().Remove(vals.Key.ToString().IndexOf("=")).Trim();
                            else
                                str += vals.Key.ToString().Trim();

                            if (NetWrixLib.AD_Utils.IsInWildcards(str, key.Key.ToString()))
                                al.Add(vals.Key);
						}
						catch (Exception ex)
						{
						}
					}
				}
			}//foreach

            if (al.Count != 0)
            {
			for (int i = 0; i < al.Count; i++)
			{
				prop.m_vals.Remove(al[i]);
			}
		}
        }//OmitPropertyArray

		public static bool OmitProperty(SQLObject nameObjects, ref SQLProp prop, string M_ObjectType)
		{
			bool bRet = false;

			try
			{
				// A pattern that matches "type.name.*" drops the whole property. Otherwise only
				// the matching values are removed from prop in place, and false is returned so the
				// property is still compared.
				string omitstr = M_ObjectType + "." + prop.m_name + ".*";

				foreach (DictionaryEntry key in m_OmitProps)
				{
                    if (NetWrixLib.AD_Utils.IsInWildcards(omitstr, key.Key.ToString()))
                    {
						return true;
					}
				}

				OmitPropertyArray(ref prop, nameObjects.m_strObjectType);
			}
			catch (Exception ex)
			{
			}//try-catch

			return bRet;
		}//OmitProperty

		public void FillFields()
		{
			m_arrProps = new Hashtable();
			m_strObjectPath = "";

			// Without a '#' the record has only a guid: the path stays empty and the table stays
			// empty.
			int iFind = m_str.IndexOf('#');
			if (iFind == -1)
				return;

			iFind++;
			int iFind2 = m_str.IndexOf('#', iFind);
			// With only one '#', everything after it is the path and there are no properties.
			if (iFind2 == -1)
			{
				m_strObjectPath = m_str.Substring(iFind);
				return;
			}

			iFind2++;
			// The path lies between the first and second '#', e.g. "g#CN=a,DC=b#cn~a" gives
			// "CN=a,DC=b" and leaves "cn~a" to parse.
			m_strObjectPath = m_str.Substring(iFind, iFind2 - iFind - 1);
			
			string strProps = m_str.Substring(iFind2);
			string[] arrProps = strProps.Split('#');

			foreach (string strProp in arrProps)
			{
				if (strProp.Length <= 0)
					continue;

				string[] pair = strProp.Split('~');
				// Entries that do not split into exactly two parts on '~' are skipped, including
				// values that contain '~'.
				if (pair.Length != 2)
					continue;
				
				SQLProp p = new SQLProp(pair[0], pair[1]);
				// If a name repeats, the later entry replaces the earlier one.
				m_arrProps[p.m_name] = p;

				if (p.m_name.CompareTo("objectClass") == 0)
				{
					string[] arrClasses = pair[1].Split(';');
					// The last class in the list becomes the type, e.g. "top;person;user" gives
					// "user".
					m_strObjectType = arrClasses[arrClasses.Length - 1];
				}//if property is object type
			}//for int i

			if (m_arrProps.Contains("Date Modified"))
			{
				m_WhenChanged = ((SQLProp)m_arrProps["Date Modified"]).m_value;
			}
		}//FillFields

		public void CompareTo(SQLObject sql2, NetWrixLib.DataBase.SQLCR.SQLChanges sqlchanges)
		{
			// Identical raw records produce no change at all. Otherwise one change element
			// collects details from both passes.
			if (m_str.CompareTo(sql2.m_str) != 0)
			{
				NetWrixLib.DataBase.SQLCR.SQLChangeElem change = new NetWrixLib.DataBase.SQLCR.SQLChangeElem();

				foreach (DictionaryEntry o in m_arrProps)
				{
					SQLProp sqlProp = (SQLProp)o.Value;

					if (OmitProperty(sql2, ref sqlProp, m_strObjectType)) continue;

					if (sql2.m_arrProps.Contains(sqlProp.m_name))
					{
						SQLProp sqlProp2 = (SQLProp)sql2.m_arrProps[sqlProp.m_name];

						// The other side's values are pruned with the same patterns before
						// comparing, so omitted values do not count as differences.
						OmitPropertyArray(ref sqlProp2, m_strObjectType);

						//Strings temporary containers of different properties
						string val1 = "", val2 = "";
						bool bMulti = false;

						if (!sqlProp.IsValueEqualTo(sqlProp2, ref val1, ref val2, ref bMulti))
						{
							change.ctChangeType = NetWrixLib.DataBase.ChangeType.Modified;
							change.strObjectPath = m_strObjectPath;
							change.strObjectType = m_strObjectType;
							change.WhenChanged = sql2.GetWhenChanged();
							change.SecurityDescriptor = sql2.GetSD();
							change.strObjectGuid = sql2.m_guid;

							NetWrixLib.DataBase.SQLCR.SQLChangeDetails chDetails = new NetWrixLib.DataBase.SQLCR.SQLChangeDetails();
							chDetails.strPropName = sqlProp.m_name;
							chDetails.strOldVal_Full = sqlProp.m_value;
							chDetails.strOldVal = val1;
							chDetails.strNewVal = val2;
							chDetails.bMulti = bMulti;
							chDetails.WhenChanged = sql2.GetWhenChanged();

							change.arrDetails.Add(chDetails);
						}//if (!sqlProp.IsValueEqualTo(sqlProp2, ref val1, ref val2))
						// Marks the other side's properties that were matched by name; the second
						// loop reports only unmarked ones as added. The flag stays set on sql2
						// after this call.
						sqlProp2.bCounted = true;
					}//if m_arr2.Contains(elem.prop.PropName)
					else
					{
						change.ctChangeType = NetWrixLib.DataBase.ChangeType.Modified;
						change.strObjectPath = m_strObjectPath;
						change.strObjectType = m_strObjectType;
						change.WhenChanged = sql2.GetWhenChanged();
						change.SecurityDescriptor = sql2.GetSD();
						change.strObjectGuid = sql2.m_guid;

						NetWrixLib.DataBase.SQLCR.SQLChangeDetails chDetails = new NetWrixLib.DataBase.SQLCR.SQLChangeDetails();
						chDetails.strPropName = sqlProp.m_name;
						chDetails.strOldVal_Full = sqlProp.m_value;
						chDetails.strOldVal = sqlProp.m_value;
						chDetails.strNewVal = "empty";
						chDetails.bNewEmpty = true;
						chDetails.WhenChanged = sql2.GetWhenChanged();

						change.arrDetails.Add(chDetails);
					}//if m_arr2.Contains(elem.prop.PropName)
				}
				// Properties present only in sql2 are recorded with an empty old value.
				foreach (DictionaryEntry o in sql2.m_arrProps)
				{
					SQLProp sqlProp = (SQLProp)o.Value;

					if (OmitProperty(sql2, ref sqlProp, m_strObjectType)) continue;

					if (!sqlProp.bCounted)
					{
						change.ctChangeType = NetWrixLib.DataBase.ChangeType.Modified;
						change.strObjectPath = m_strObjectPath;
						change.strObjectType = m_strObjectType;
						change.WhenChanged = sql2.GetWhenChanged();
						change.SecurityDescriptor = sql2.GetSD();
						change.strObjectGuid = sql2.m_guid;

						NetWrixLib.DataBase.SQLCR.SQLChangeDetails chDetails = new NetWrixLib.DataBase.SQLCR.SQLChangeDetails();
						chDetails.strPropName = sqlProp.m_name;
						chDetails.strOldVal_Full = "empty";
						chDetails.strOldVal = "empty";
						chDetails.bOldEmpty = true;
						chDetails.strNewVal = sqlProp.m_value;
						chDetails.WhenChanged = sql2.GetWhenChanged();

						change.arrDetails.Add(chDetails);
					}
				}

				// The change is added only when at least one detail survived the omit filtering.
				if (change.arrDetails.Count > 0)
				{
					sqlchanges.changes.Add(change);
				}
			}//if (m_str.CompareTo(sql2.m_str) != 0)
		}//CompareTo

	} // SQLObject
} // LANLANIA
