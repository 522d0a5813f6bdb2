/*
 * Parses a '#'-delimited spec string into a GUID, an object path and '~'-separated name/value
 * attributes, and compares two parsed specs into one change element added to scan statistics. The
 * first constructor call loads a process-wide set of wildcard patterns from a file beside the
 * running executable. All instances share these patterns to skip whole attributes or to strip
 * individual keys from an attribute's values. ParseSpec must run before Attributes, ObjectType or
 * ObjectPath are used, since the constructor sets only RawSpec and ObjectGuid. The diff methods
 * change the entries they compare: they strip excluded keys and set bCounted on the other spec's
 * entries.
 */
using System;
using System.Collections;
using System.IO;
using EllaVanLib;
using EllaVanLib.DataBase;

internal sealed class ObjectSpec
{
	/// <summary>
	/// The pattern file is read only while this is false; because it is static and set after the
	/// first load, every later instance reuses WildcardPatterns.
	/// </summary>
	public static bool PatternsLoaded = false;

	/// <summary>
	/// Layout as parsed here: a GUID, optionally followed by '#' and a path, then '#'-separated
	/// "name~value" segments.
	/// </summary>
	public string RawSpec;

	/// <summary>
	/// Keyed by AttributeEntry.m_name. It stays null until ParseSpec creates it, so methods that
	/// read it need ParseSpec first.
	/// </summary>
	public Hashtable Attributes;

	public string ObjectGuid;

	/// <summary>
	/// Set by ParseSpec only when one particular resolved attribute is present; otherwise it stays
	/// null, which concatenates as empty in the exclusion checks.
	/// </summary>
	public string ObjectType;

	public string ObjectPath;

	public string WhenChangedText;

	/// <summary>
	/// Keys are the trimmed pattern lines and the value 1 is never read, so a line repeated in the
	/// file is stored once.
	/// </summary>
	public static Hashtable WildcardPatterns;

	public ObjectSpec(string spec)
	{
		RawSpec = spec;
		// For "g#p#a~v" the GUID is "g"; with no '#' the whole spec is the GUID.
		int hashIndex = RawSpec.IndexOf('#');
		if (hashIndex == -1)
		{
			ObjectGuid = RawSpec;
		}
		else
		{
			ObjectGuid = RawSpec.Remove(RawSpec.IndexOf('#'));
		}
		if (!PatternsLoaded)
		{
			WildcardPatterns = new Hashtable();
			string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
			// The directory is taken by cutting the executable path at the last occurrence of one
			// resolved string and then appending a second resolved string as the file name.
			path = path.Remove(path.LastIndexOf(ResourceStrings.ResolveString(429124503)));
			path += ResourceStrings.ResolveString(429115735);
			// When the file is missing the pattern set stays empty, so nothing is ever excluded.
			if (File.Exists(path))
			{
				StreamReader streamReader = new StreamReader(path, System.Text.Encoding.Default);
				while (!streamReader.EndOfStream)
				{
					string line = streamReader.ReadLine();
					line = line.Trim();
					// Blank lines and lines starting with a resolved prefix are not stored as
					// patterns.
					if (!string.IsNullOrEmpty(line) && !line.StartsWith(ResourceStrings.ResolveString(429115702)))
					{
						WildcardPatterns[line] = 1;
					}
				}
				streamReader.Close();
			}
			// This is set even when no file existed, so a file created later is not read by this
			// process.
			PatternsLoaded = true;
		}
	}

	/// <summary>
	/// ParseSpec rebuilds Attributes from the current RawSpec before both are emptied. ObjectPath,
	/// ObjectType and WhenChangedText keep the values just parsed.
	/// </summary>
	public void Reset()
	{
		ParseSpec();
		RawSpec = string.Empty;
		Attributes.Clear();
	}

	/// <summary>
	/// Returns the value of one resolved attribute name, or empty when that attribute is absent.
	/// </summary>
	public string GetSecurityDescriptor()
	{
		string result = string.Empty;
		if (Attributes.Contains(ResourceStrings.ResolveString(429115710)))
		{
			result = ((AttributeEntry)Attributes[ResourceStrings.ResolveString(429115710)]).m_value;
		}
		return result;
	}

	public string GetWhenChanged()
	{
		// Null becomes empty and is stored, so callers never receive null.
		if (WhenChangedText == null)
		{
			WhenChangedText = string.Empty;
		}
		return WhenChangedText;
	}

	/// <summary>
	/// Removes from entry.m_vals the keys whose composed "type, name, key" text matches a pattern
	/// containing the resolved separator. Attribute names and keys are trimmed at their resolved
	/// markers first.
	/// </summary>
	public static void RemoveExcludedEntries(ref AttributeEntry entry, string objectType)
	{
		// Matching keys are collected first and removed after enumeration, because removing from a
		// Hashtable while enumerating it invalidates the enumerator.
		ArrayList keysToRemove = new ArrayList();
		foreach (DictionaryEntry pattern in WildcardPatterns)
		{
			// Only patterns containing the separator can match a composed three-part key.
			// IsExcluded, by contrast, tests every pattern.
			if (!pattern.Key.ToString().Contains(ResourceStrings.ResolveString(429122777)))
			{
				continue;
			}
			IDictionaryEnumerator enumerator = entry.m_vals.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DictionaryEntry value = (DictionaryEntry)enumerator.Current;
					// An exception while composing or matching one value skips only that value.
					try
					{
						// With objectType " user ", name "n" and key "k", and with no markers
						// present, the composed text is "user", separator, "n", separator, "k".
						string composedKey = objectType.Trim() + ResourceStrings.ResolveString(429122777);
						if (entry.m_name.IndexOf(ResourceStrings.ResolveString(429115665)) != -1)
						{
							composedKey = composedKey + entry.m_name.Remove(entry.m_name.IndexOf(ResourceStrings.ResolveString(429115665))).Trim() + ResourceStrings.ResolveString(429122777);
						}
						else
						{
							composedKey = composedKey + entry.m_name.Trim() + ResourceStrings.ResolveString(429122777);
						}
						if (value.Key.ToString().IndexOf(ResourceStrings.ResolveString(429123098)) != -1)
						{
							composedKey += value.Key.ToString().Remove(value.Key.ToString().IndexOf(ResourceStrings.ResolveString(429123098))).Trim();
						}
						else
						{
							composedKey += value.Key.ToString().Trim();
						}
						if (AD_Utils.IsInWildcards(composedKey, pattern.Key.ToString()))
						{
							keysToRemove.Add(value.Key);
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
		if (keysToRemove.Count == 0)
		{
			return;
		}
		// A key matched by several patterns appears here more than once; removing an absent key
		// from a Hashtable does nothing.
		for (int i = 0; i < keysToRemove.Count; i++)
		{
			entry.m_vals.Remove(keysToRemove[i]);
		}
	}

	/// <summary>
	/// Matches the untrimmed "type, separator, name" text against every pattern. Any exception is
	/// swallowed and reported as not excluded.
	/// </summary>
	public static bool IsExcluded(ref AttributeEntry entry, string objectType)
	{
		try
		{
			string qualifiedName = objectType + ResourceStrings.ResolveString(429122777) + entry.m_name;
			foreach (DictionaryEntry pattern in WildcardPatterns)
			{
				if (AD_Utils.IsInWildcards(qualifiedName, pattern.Key.ToString()))
				{
					return true;
				}
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	/// <summary>
	/// Same whole-attribute test as IsExcluded, but when nothing matches it also strips excluded
	/// keys from entry. That stripping uses spec.ObjectType, not the objectType argument.
	/// </summary>
	public static bool IsExcludedBy(ObjectSpec spec, ref AttributeEntry entry, string objectType)
	{
		try
		{
			string qualifiedName = objectType + ResourceStrings.ResolveString(429122777) + entry.m_name;
			foreach (DictionaryEntry pattern in WildcardPatterns)
			{
				if (AD_Utils.IsInWildcards(qualifiedName, pattern.Key.ToString()))
				{
					return true;
				}
			}
			RemoveExcludedEntries(ref entry, spec.ObjectType);
		}
		catch (Exception)
		{
		}
		return false;
	}

	/// <summary>
	/// For "g#p#a~1#b~x;y" this yields ObjectPath "p" and attributes a="1" and b="x;y". ParseSpec
	/// does not reset ObjectType or WhenChangedText first, so earlier values remain when their
	/// attributes are absent.
	/// </summary>
	public void ParseSpec()
	{
		Attributes = new Hashtable();
		ObjectPath = string.Empty;
		int pathStart = RawSpec.IndexOf('#');
		if (pathStart == -1)
		{
			// With no '#' the spec has neither a path nor attributes.
			return;
		}
		pathStart++;
		int attributesStart = RawSpec.IndexOf('#', pathStart);
		if (attributesStart == -1)
		{
			// With a single '#' everything after it is the path and there are no attributes.
			ObjectPath = RawSpec.Substring(pathStart);
			return;
		}
		attributesStart++;
		// attributesStart already points past the second '#'. For "g#p#x", pathStart=2 and
		// attributesStart=4, so the length is 1 and the path is "p".
		ObjectPath = RawSpec.Substring(pathStart, attributesStart - pathStart - 1);
		string[] segments = RawSpec.Substring(attributesStart).Split('#');
		foreach (string segment in segments)
		{
			// Empty segments come from "##" or a trailing '#' and are skipped.
			if (segment.Length <= 0)
			{
				continue;
			}
			string[] pair = segment.Split('~');
			// Segments with no '~' or with more than one '~' are dropped silently.
			if (pair.Length == 2)
			{
				AttributeEntry entry = new AttributeEntry(pair[0], pair[1]);
				// A later segment with the same name replaces the earlier one.
				Attributes[entry.m_name] = entry;
				if (entry.m_name.CompareTo(ResourceStrings.ResolveString(429115673)) == 0)
				{
					// The type is the last ';'-separated part: "a;b;c" gives "c", and a value
					// without ';' gives the whole value.
					ObjectType = pair[1].Split(';')[pair[1].Split(';').Length - 1];
				}
			}
		}
		if (Attributes.Contains(ResourceStrings.ResolveString(429115627)))
		{
			WhenChangedText = ((AttributeEntry)Attributes[ResourceStrings.ResolveString(429115627)]).m_value;
		}
	}

	/// <summary>
	/// Adds one detail to changeElem for each non-excluded attribute. For a delete the value is
	/// reported as old with an empty new side; any other change type reports it as new with an
	/// empty old side.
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
			LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
			chDetails.strPropName = entry.m_name;
			if (changeElem.ctChangeType == ChangeType.CHANGE_DELETE)
			{
				chDetails.strOldVal_Full = entry.m_value;
				chDetails.strOldVal = entry.m_value;
				chDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				chDetails.bNewEmpty = true;
			}
			else
			{
				chDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
				chDetails.strOldVal = ResourceStrings.ResolveString(429115591);
				chDetails.bOldEmpty = true;
				chDetails.strNewVal = entry.m_value;
			}
			changeElem.arrDetails.Add(chDetails);
		}
	}

	/// <summary>
	/// Identical raw specs produce nothing. Otherwise it reports attributes removed, compared as
	/// unequal by IsValueEqualTo, or added. One element with every detail goes to statistics only if
	/// at least one detail exists.
	/// </summary>
	public void DiffAgainst(ObjectSpec other, ScanStatistics statistics)
	{
		if (RawSpec.CompareTo(other.RawSpec) == 0)
		{
			return;
		}
		// Header fields are rewritten with the same values each time a detail is added, so they
		// are filled only when at least one difference is found.
		LANLANIA.LANLANIAChangeElem change = new LANLANIA.LANLANIAChangeElem();
		foreach (DictionaryEntry item in Attributes)
		{
			AttributeEntry entry = (AttributeEntry)item.Value;
			if (IsExcluded(ref entry, ObjectType))
			{
				continue;
			}
			// An attribute missing from the other spec is reported as removed: its old value is
			// kept and the new side is marked empty.
			if (!other.Attributes.Contains(entry.m_name))
			{
				change.ctChangeType = ChangeType.CHANGE_MODIFY;
				change.strObjectPath = ObjectPath;
				change.strObjectType = ObjectType;
				change.WhenChanged = other.GetWhenChanged();
				change.SecurityDescriptor = other.GetSecurityDescriptor();
				change.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
				chDetails.strPropName = entry.m_name;
				chDetails.strOldVal_Full = entry.m_value;
				chDetails.strOldVal = entry.m_value;
				chDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				chDetails.bNewEmpty = true;
				chDetails.WhenChanged = other.GetWhenChanged();
				change.arrDetails.Add(chDetails);
				continue;
			}
			AttributeEntry otherEntry = (AttributeEntry)other.Attributes[entry.m_name];
			// This mutates both entries, so differences only in excluded keys do not reach
			// IsValueEqualTo.
			RemoveExcludedEntries(ref entry, ObjectType);
			RemoveExcludedEntries(ref otherEntry, ObjectType);
			bool isMulti = false;
			string oldText = string.Empty;
			string newText = string.Empty;
			// IsValueEqualTo fills oldText, newText and isMulti, and these fill the detail only
			// when the values differ.
			if (!entry.IsValueEqualTo(otherEntry, ref oldText, ref newText, ref isMulti))
			{
				change.ctChangeType = ChangeType.CHANGE_MODIFY;
				change.strObjectPath = ObjectPath;
				change.strObjectType = ObjectType;
				change.WhenChanged = other.GetWhenChanged();
				change.SecurityDescriptor = other.GetSecurityDescriptor();
				change.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
				chDetails.strPropName = entry.m_name;
				chDetails.strOldVal_Full = entry.m_value;
				chDetails.strOldVal = oldText;
				chDetails.strNewVal = newText;
				chDetails.bMulti = isMulti;
				chDetails.WhenChanged = other.GetWhenChanged();
				change.arrDetails.Add(chDetails);
			}
			// Setting bCounted here keeps the next loop from reporting this attribute as added.
			otherEntry.bCounted = true;
		}
		// The second pass reports attributes present only in the other spec. Those are the entries
		// not marked bCounted during the first pass.
		IDictionaryEnumerator enumerator = other.Attributes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
				AttributeEntry otherEntry = (AttributeEntry)dictionaryEntry.Value;
				if (IsExcluded(ref otherEntry, ObjectType))
				{
					continue;
				}
				// bCounted is set on the other spec's entries and is never cleared in this class,
				// so it stays set after the diff.
				if (!otherEntry.bCounted)
				{
					change.ctChangeType = ChangeType.CHANGE_MODIFY;
					change.strObjectPath = ObjectPath;
					change.strObjectType = ObjectType;
					change.WhenChanged = other.GetWhenChanged();
					change.SecurityDescriptor = other.GetSecurityDescriptor();
					change.strObjectGuid = other.ObjectGuid;
					LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
					chDetails.strPropName = otherEntry.m_name;
					chDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
					chDetails.strOldVal = ResourceStrings.ResolveString(429115591);
					chDetails.bOldEmpty = true;
					chDetails.strNewVal = otherEntry.m_value;
					chDetails.WhenChanged = other.GetWhenChanged();
					change.arrDetails.Add(chDetails);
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
		if (change.arrDetails.Count > 0)
		{
			statistics.Items.Add(change);
		}
	}

	/// <summary>
	/// Follows DiffAgainst, but its exclusion checks go through IsExcludedBy. That call also strips
	/// keys from each non-excluded entry using the other spec's ObjectType.
	/// </summary>
	public void DiffAgainstCovered(ObjectSpec other, ScanStatistics statistics)
	{
		if (RawSpec.CompareTo(other.RawSpec) == 0)
		{
			return;
		}
		LANLANIA.LANLANIAChangeElem change = new LANLANIA.LANLANIAChangeElem();
		foreach (DictionaryEntry item in Attributes)
		{
			AttributeEntry entry = (AttributeEntry)item.Value;
			// For a non-excluded entry, this call has already stripped excluded keys from it, so
			// only otherEntry is stripped explicitly below.
			if (IsExcludedBy(other, ref entry, ObjectType))
			{
				continue;
			}
			if (!other.Attributes.Contains(entry.m_name))
			{
				change.ctChangeType = ChangeType.CHANGE_MODIFY;
				change.strObjectPath = ObjectPath;
				change.strObjectType = ObjectType;
				change.WhenChanged = other.GetWhenChanged();
				change.SecurityDescriptor = other.GetSecurityDescriptor();
				change.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
				chDetails.strPropName = entry.m_name;
				chDetails.strOldVal_Full = entry.m_value;
				chDetails.strOldVal = entry.m_value;
				chDetails.strNewVal = ResourceStrings.ResolveString(429115591);
				chDetails.bNewEmpty = true;
				chDetails.WhenChanged = other.GetWhenChanged();
				change.arrDetails.Add(chDetails);
				continue;
			}
			AttributeEntry otherEntry = (AttributeEntry)other.Attributes[entry.m_name];
			// This strip uses this spec's ObjectType, while IsExcludedBy strips using
			// other.ObjectType.
			RemoveExcludedEntries(ref otherEntry, ObjectType);
			bool isMulti = false;
			string oldText = string.Empty;
			string newText = string.Empty;
			if (!entry.IsValueEqualTo(otherEntry, ref oldText, ref newText, ref isMulti))
			{
				change.ctChangeType = ChangeType.CHANGE_MODIFY;
				change.strObjectPath = ObjectPath;
				change.strObjectType = ObjectType;
				change.WhenChanged = other.GetWhenChanged();
				change.SecurityDescriptor = other.GetSecurityDescriptor();
				change.strObjectGuid = other.ObjectGuid;
				LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
				chDetails.strPropName = entry.m_name;
				chDetails.strOldVal_Full = entry.m_value;
				chDetails.strOldVal = oldText;
				chDetails.strNewVal = newText;
				chDetails.bMulti = isMulti;
				chDetails.WhenChanged = other.GetWhenChanged();
				change.arrDetails.Add(chDetails);
			}
			otherEntry.bCounted = true;
		}
		IDictionaryEnumerator enumerator = other.Attributes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
				AttributeEntry otherEntry = (AttributeEntry)dictionaryEntry.Value;
				// For other-only entries, this also strips their excluded keys before they are
				// reported as added.
				if (IsExcludedBy(other, ref otherEntry, ObjectType))
				{
					continue;
				}
				if (!otherEntry.bCounted)
				{
					change.ctChangeType = ChangeType.CHANGE_MODIFY;
					change.strObjectPath = ObjectPath;
					change.strObjectType = ObjectType;
					change.WhenChanged = other.GetWhenChanged();
					change.SecurityDescriptor = other.GetSecurityDescriptor();
					change.strObjectGuid = other.ObjectGuid;
					LANLANIA.LANLANIAChangeDetails chDetails = new LANLANIA.LANLANIAChangeDetails();
					chDetails.strPropName = otherEntry.m_name;
					chDetails.strOldVal_Full = ResourceStrings.ResolveString(429115591);
					chDetails.strOldVal = ResourceStrings.ResolveString(429115591);
					chDetails.bOldEmpty = true;
					chDetails.strNewVal = otherEntry.m_value;
					chDetails.WhenChanged = other.GetWhenChanged();
					change.arrDetails.Add(chDetails);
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
		// Identical specs and differences confined to excluded attributes or keys both leave
		// arrDetails empty, so nothing is recorded.
		if (change.arrDetails.Count > 0)
		{
			statistics.Items.Add(change);
		}
	}
}
