using System;
using System.Collections;

/// <summary>
/// Compare two object
/// </summary>
internal sealed class ChangeElemComparer : IComparer
{
    /// <summary>
    /// Orders by GUID, then by the change type's name as a string, then by time. Arguments of any
    /// other type throw on the cast.
    /// </summary>
    public int Compare(Object x, Object y)
    {
        int result = ((LANLANIA.LANLANIAChangeElem)x).strObjectGuid.CompareTo(((LANLANIA.LANLANIAChangeElem)y).strObjectGuid);
        if (result == 0)
        {//if GUIDs is the same we check the change type
            result = ((LANLANIA.LANLANIAChangeElem)x).ctChangeType.ToString().CompareTo(((LANLANIA.LANLANIAChangeElem)y).ctChangeType.ToString());
        }
        if (result == 0)
        {//if the change type is the same we check the time
            result = ((LANLANIA.LANLANIAChangeElem)x).when.CompareTo(((LANLANIA.LANLANIAChangeElem)y).when);
        }
        return result;
    }

}
