using System;
using System.Collections;
using System.IO;
using EllaVanLib;
using EllaVanLib.DataBase;

/// <summary>
/// Holds one object snapshot parsed from a '#'-separated spec, plus a process-wide set of exclusion
/// patterns shared by all instances.
/// </summary>
internal sealed class ObjectSpec
{
	public static bool PatternsLoaded = false;

	public string RawSpec;

	public Hashtable Attributes;

	public string ObjectGuid;

	public string ObjectType;

	public string ObjectPath;

	public string WhenChangedText;

	public static Hashtable WildcardPatterns;

	public ObjectSpec(string spec)
	{
		RawSpec = spec;
		// The identifier is the text before the first '#', or the whole spec when there is none.
		int num = RawSpec.IndexOf('#');
		if (num == -1)
		{
			ObjectGuid = RawSpec;
		}
		else
		{
			ObjectGuid = RawSpec.Remove(RawSpec.IndexOf('#'));
		}
		// Patterns load only once per process, on the first construction. If the file is missing,
		// the set stays empty and nothing is ever excluded.
		if (!PatternsLoaded)
		{
			WildcardPatterns = new Hashtable();
			string text = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
			// Cuts the executable path at the last occurrence of the resolved text, then appends
			// the pattern file name, so the file is looked up beside the program.
			text = text.Remove(text.LastIndexOf(ResourceStrings.ResolveString(429124503)));
			text += ResourceStrings.ResolveString(429115735);
			if (File.Exists(text))
			{
				StreamReader streamReader = new StreamReader(text, System.Text.Encoding.Default);
				while (!streamReader.EndOfStream)
				{
					string text2 = streamReader.ReadLine();
					text2 = text2.Trim();
					if (!string.IsNullOrEmpty(text2) && !text2.StartsWith(ResourceStrings.ResolveString(429115702)))
					{
						// The Hashtable acts as a set, so duplicate lines collapse to one pattern.
						// Blank lines and lines with the resolved prefix are skipped.
						WildcardPatterns[text2] = 1;
					}
				}
				streamReader.Close();
			}
			PatternsLoaded = true;
		}
	}

	public void Reset()
	{
		// ParseSpec must run before RawSpec is cleared. The path, type and change time stay set
		// from the old spec, while the attribute table ends up empty.
		ParseSpec();
		RawSpec = string.Empty;
		Attributes.Clear();
	}

	public string GetSecurityDescriptor()
	{
		// Returns an empty string when the attribute is absent.
		string result = string.Empty;
		if (Attributes.Contains(ResourceStrings.ResolveString(429115710)))
		{
			result = ((AttributeEntry)Attributes[ResourceStrings.ResolveString(429115710)]).kq;
		}
		return result;
	}

	public string GetWhenChanged()
	{
		string result = string.Empty;
		if (WhenChangedText == null)
		{
			WhenChangedText = string.Empty;
		}
		result = WhenChangedText;
		return result;
	}

	/// <summary>
	/// Removes from entry.kr the keys whose composed "type, name, key" text matches a pattern
	/// containing the resolved separator. Attribute names and keys are trimmed at their resolved
	/// markers first.
	/// </summary>
	public static void RemoveExcludedEntries(ref AttributeEntry entry, string objectType)
	{
		ArrayList arrayList = new ArrayList();
		foreach (DictionaryEntry item in WildcardPatterns)
		{
			DictionaryEntry pattern = item;
			if (!pattern.Key.ToString().Contains(ResourceStrings.ResolveString(429122777)))
			{
				continue;
			}
			IDictionaryEnumerator enumerator = entry.kr.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DictionaryEntry value = (DictionaryEntry)enumerator.Current;
					// An exception on one key only skips that key.
					try
					{
						string text = objectType.Trim() + ResourceStrings.ResolveString(429122777);
						if (entry.kp.IndexOf(ResourceStrings.ResolveString(429115665)) != -1)
						{
							text = text + entry.kp.Remove(entry.kp.IndexOf(ResourceStrings.ResolveString(429115665))).Trim() + ResourceStrings.ResolveString(429122777);
						}
						else
						{
							text = text + entry.kp.Trim() + ResourceStrings.ResolveString(429122777);
						}
						if (value.Key.ToString().IndexOf(ResourceStrings.ResolveString(429123098)) != -1)
						{
							text += value.Key.ToString().Remove(value.Key.ToString().IndexOf(ResourceStrings.ResolveString(429123098))).Trim();
						}
						else
						{
							text += value.Key.ToString().Trim();
						}
						if (AD_Utils.IsInWildcards(text, pattern.Key.ToString()))
						{
							arrayList.Add(value.Key);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		if (arrayList.Count == 0)
		{
			return;
		}
		// Removal happens after enumeration because a Hashtable cannot be modified while it is
		// being enumerated.
		for (int i = 0; i < arrayList.Count; i++)
		{
			entry.kr.Remove(arrayList[i]);
		}
	}

	/// <summary>
	/// True when "objectType + separator + name" matches any pattern. An empty pattern set or any
	/// exception gives false.
	/// </summary>
	public static bool IsExcluded(ref AttributeEntry entry, string objectType)
	{
		bool flag = false;
		try
		{
			string text = objectType + ResourceStrings.ResolveString(429122777) + entry.kp;
			IDictionaryEnumerator enumerator = WildcardPatterns.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
					if (AD_Utils.IsInWildcards(text, dictionaryEntry.Key.ToString()))
					{
						return true;
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		catch (Exception)
		{
		}
		return flag;
	}

	/// <summary>
	/// Same check as IsExcluded. When nothing matches, it also strips matching keys from entry
	/// using spec's ObjectType, then returns false.
	/// </summary>
	public static bool IsExcludedBy(ObjectSpec spec, ref AttributeEntry entry, string objectType)
	{
		bool flag = false;
		try
		{
			string text = objectType + ResourceStrings.ResolveString(429122777) + entry.kp;
			IDictionaryEnumerator enumerator = WildcardPatterns.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
					if (AD_Utils.IsInWildcards(text, dictionaryEntry.Key.ToString()))
					{
						return true;
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			RemoveExcludedEntries(ref entry, spec.ObjectType);
		}
		catch (Exception)
		{
		}
		return flag;
	}

	/// <summary>
	/// Spec layout is id#path#name~value#name~value… With no '#', the path is empty and there are
	/// no attributes. With one '#', everything after it is the path.
	/// </summary>
	public void ParseSpec()
	{
		Attributes = new Hashtable();
		ObjectPath = string.Empty;
		int num = RawSpec.IndexOf('#');
		if (num == -1)
		{
			return;
		}
		num++;
		int num2 = RawSpec.IndexOf('#', num);
		if (num2 == -1)
		{
			ObjectPath = RawSpec.Substring(num);
			return;
		}
		num2++;
		// num2 already points past the second '#'. For "g#p#x", num=2 and num2=4, so the length is
		// 1 and the path is "p".
		ObjectPath = RawSpec.Substring(num, num2 - num - 1);
		string text = RawSpec.Substring(num2);
		string[] array = text.Split('#');
		foreach (string arg in array)
		{
			// Empty segments, for example from a trailing '#', are skipped. A segment counts only
			// when it holds exactly one '~'.
			if (arg.Length <= 0)
			{
				continue;
			}
			string[] array2 = arg.Split('~');
			if (array2.Length == 2)
			{
				AttributeEntry entry = new AttributeEntry(array2[0], array2[1]);
				// A repeated attribute name keeps its last value.
				Attributes[entry.kp] = entry;
				if (entry.kp.CompareTo(ResourceStrings.ResolveString(429115673)) == 0)
				{
					// The type is the last ';'-separated piece of the value: "a;b;c" gives "c".
					ObjectType = (array2[1].Split(';'))[array2[1].Split(';').Length - 1];
				}
			}
		}
		// If the attribute is absent, WhenChangedText keeps its earlier value, which may be null.
		// GetWhenChanged turns null into an empty string.
		if (Attributes.Contains(ResourceStrings.ResolveString(429115627)))
		{
			WhenChangedText = ((AttributeEntry)Attributes[ResourceStrings.ResolveString(429115627)]).kq;
		}
	}

	/// <summary>
	/// Excluded attributes are skipped. For a delete, values go to the old side and the new side is
	/// flagged empty; for anything else, the reverse.
	/// </summary>
	public void FillChangeDetails(LANLANIA.LANLANIAChangeElem changeElem)
	{
		foreach (DictionaryEntry item in Attributes)
		{
			AttributeEntry entry = (AttributeEntry)item.Value;
			if (IsExcluded(ref entry, ObjectType))
			{
				continue;
			}
			LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
			lanlaNiaChangeDetails.strPropName = entry.kp;
			if (changeElem.ctChangeType == ChangeType.CHANGE_DELETE)
			{
				lanlaNiaChangeDetails.strOldVal_Full = entry.kq;
				lanlaNiaChangeDetails.strOldVal = entry.kq;
				lanlaNiaChangeDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				lanlaNiaChangeDetails.bNewEmpty = true;
			}
			else
			{
				lanlaNiaChangeDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
				lanlaNiaChangeDetails.strOldVal = ResourceStrings.ResolveString(429115591);
				lanlaNiaChangeDetails.bOldEmpty = true;
				lanlaNiaChangeDetails.strNewVal = entry.kq;
			}
			changeElem.arrDetails.Add(lanlaNiaChangeDetails);
		}
	}

	/// <summary>
	/// Identical raw specs produce nothing. Otherwise it reports attributes removed, compared as
	/// unequal by kt, or added. One element with every detail goes to statistics only if at least
	/// one detail exists.
	/// </summary>
	public void DiffAgainst(ObjectSpec other, ScanStatistics statistics)
	{
		bool flag = RawSpec.CompareTo(other.RawSpec) != 0;
		if (!flag)
		{
			return;
		}
		LANLANIA.LANLANIAChangeElem lanlaNiaChangeElem = new LANLANIA.LANLANIAChangeElem();
		foreach (DictionaryEntry item in Attributes)
		{
			AttributeEntry entry = (AttributeEntry)item.Value;
			if (IsExcluded(ref entry, ObjectType))
			{
				continue;
			}
			flag = !other.Attributes.Contains(entry.kp);
			if (flag)
			{
				lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
				// The path and type come from this snapshot, while the change time, descriptor and
				// identifier come from other.
				lanlaNiaChangeElem.strObjectPath = ObjectPath;
				lanlaNiaChangeElem.strObjectType = ObjectType;
				lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
				lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
				lanlaNiaChangeDetails.strPropName = entry.kp;
				lanlaNiaChangeDetails.strOldVal_Full = entry.kq;
				lanlaNiaChangeDetails.strOldVal = entry.kq;
				lanlaNiaChangeDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				lanlaNiaChangeDetails.bNewEmpty = true;
				lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
				continue;
			}
			AttributeEntry otherEntry = (AttributeEntry)other.Attributes[entry.kp];
			// This mutates both entries, so differences only in excluded keys do not reach kt.
			RemoveExcludedEntries(ref entry, ObjectType);
			RemoveExcludedEntries(ref otherEntry, ObjectType);
			bool flag2 = false;
			string text = string.Empty;
			string text2 = string.Empty;
			bool flag3 = entry.kt(otherEntry, ref text, ref text2, ref flag2);
			if (!flag3)
			{
				lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
				lanlaNiaChangeElem.strObjectPath = ObjectPath;
				lanlaNiaChangeElem.strObjectType = ObjectType;
				lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
				lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
				lanlaNiaChangeDetails.strPropName = entry.kp;
				lanlaNiaChangeDetails.strOldVal_Full = entry.kq;
				lanlaNiaChangeDetails.strOldVal = text;
				lanlaNiaChangeDetails.strNewVal = text2;
				lanlaNiaChangeDetails.bMulti = flag2;
				lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
			}
			// Setting ks here keeps the next loop from reporting this attribute as added.
			otherEntry.ks = true;
		}
		IDictionaryEnumerator enumerator = other.Attributes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
				AttributeEntry otherEntry = (AttributeEntry)dictionaryEntry.Value;
				// The exclusion check uses this snapshot's ObjectType, not other's.
				if (IsExcluded(ref otherEntry, ObjectType))
				{
					continue;
				}
				flag = otherEntry.ks;
				if (!flag)
				{
					lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
					lanlaNiaChangeElem.strObjectPath = ObjectPath;
					lanlaNiaChangeElem.strObjectType = ObjectType;
					lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
					lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
					lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
					LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
					lanlaNiaChangeDetails.strPropName = otherEntry.kp;
					lanlaNiaChangeDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
					lanlaNiaChangeDetails.strOldVal = ResourceStrings.ResolveString(429115591);
					lanlaNiaChangeDetails.bOldEmpty = true;
					lanlaNiaChangeDetails.strNewVal = otherEntry.kq;
					lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
					lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
				}
			}
		}
		finally
		{
			System.IDisposable disposable = enumerator as System.IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		flag = lanlaNiaChangeElem.arrDetails.Count > 0;
		if (flag)
		{
			statistics.Items.Add(lanlaNiaChangeElem);
		}
	}

	/// <summary>
	/// Same as DiffAgainst, except IsExcludedBy also strips excluded keys from the entries it
	/// checks, using other's ObjectType.
	/// </summary>
	public void DiffAgainstCovered(ObjectSpec other, ScanStatistics statistics)
	{
		bool flag = RawSpec.CompareTo(other.RawSpec) != 0;
		if (!flag)
		{
			return;
		}
		LANLANIA.LANLANIAChangeElem lanlaNiaChangeElem = new LANLANIA.LANLANIAChangeElem();
		foreach (DictionaryEntry item in Attributes)
		{
			AttributeEntry entry = (AttributeEntry)item.Value;
			if (IsExcludedBy(other, ref entry, ObjectType))
			{
				continue;
			}
			flag = !other.Attributes.Contains(entry.kp);
			if (flag)
			{
				lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
				lanlaNiaChangeElem.strObjectPath = ObjectPath;
				lanlaNiaChangeElem.strObjectType = ObjectType;
				lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
				lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
				lanlaNiaChangeDetails.strPropName = entry.kp;
				lanlaNiaChangeDetails.strOldVal_Full = entry.kq;
				lanlaNiaChangeDetails.strOldVal = entry.kq;
				lanlaNiaChangeDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				lanlaNiaChangeDetails.bNewEmpty = true;
				lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
				continue;
			}
			AttributeEntry otherEntry = (AttributeEntry)other.Attributes[entry.kp];
			RemoveExcludedEntries(ref otherEntry, ObjectType);
			bool flag2 = false;
			string text = string.Empty;
			string text2 = string.Empty;
			bool flag3 = entry.kt(otherEntry, ref text, ref text2, ref flag2);
			if (!flag3)
			{
				lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
				lanlaNiaChangeElem.strObjectPath = ObjectPath;
				lanlaNiaChangeElem.strObjectType = ObjectType;
				lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
				lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
				lanlaNiaChangeDetails.strPropName = entry.kp;
				lanlaNiaChangeDetails.strOldVal_Full = entry.kq;
				lanlaNiaChangeDetails.strOldVal = text;
				lanlaNiaChangeDetails.strNewVal = text2;
				lanlaNiaChangeDetails.bMulti = flag2;
				lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
				lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
			}
			otherEntry.ks = true;
		}
		IDictionaryEnumerator enumerator = other.Attributes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
				AttributeEntry otherEntry = (AttributeEntry)dictionaryEntry.Value;
				if (IsExcludedBy(other, ref otherEntry, ObjectType))
				{
					continue;
				}
				flag = otherEntry.ks;
				if (!flag)
				{
					lanlaNiaChangeElem.ctChangeType = ChangeType.CHANGE_MODIFY;
					lanlaNiaChangeElem.strObjectPath = ObjectPath;
					lanlaNiaChangeElem.strObjectType = ObjectType;
					lanlaNiaChangeElem.WhenChanged = other.GetWhenChanged();
					lanlaNiaChangeElem.SecurityDescriptor = other.GetSecurityDescriptor();
					lanlaNiaChangeElem.strObjectGuid = other.ObjectGuid;
					LANLANIA.LANLANIAChangeDetails lanlaNiaChangeDetails = new LANLANIA.LANLANIAChangeDetails();
					lanlaNiaChangeDetails.strPropName = otherEntry.kp;
					lanlaNiaChangeDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
					lanlaNiaChangeDetails.strOldVal = ResourceStrings.ResolveString(429115591);
					lanlaNiaChangeDetails.bOldEmpty = true;
					lanlaNiaChangeDetails.strNewVal = otherEntry.kq;
					lanlaNiaChangeDetails.WhenChanged = other.GetWhenChanged();
					lanlaNiaChangeElem.arrDetails.Add(lanlaNiaChangeDetails);
				}
			}
		}
		finally
		{
			System.IDisposable disposable = enumerator as System.IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		flag = lanlaNiaChangeElem.arrDetails.Count > 0;
		if (flag)
		{
			statistics.Items.Add(lanlaNiaChangeElem);
		}
	}
}
