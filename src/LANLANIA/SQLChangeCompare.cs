using System;
using System.Collections;
using NetWrixLib.DataBase.SQLCR;

namespace LANLANIA
{
/// <summary>
/// Compare two object
/// </summary>
internal sealed class SQLChangeCompare : IComparer
{
    /// <summary>
    /// Orders by GUID, then by the change type's name as a string, then by time. Arguments of any
    /// other type throw on the cast.
    /// </summary>
    public int Compare(Object x, Object y)
    {
        int result = ((SQLChangeElem)x).strObjectGuid.CompareTo(((SQLChangeElem)y).strObjectGuid);
        if (result == 0)
        {//if GUIDs is the same we check the change type
            result = ((SQLChangeElem)x).ctChangeType.ToString().CompareTo(((SQLChangeElem)y).ctChangeType.ToString());
        }
        if (result == 0)
        {//if the change type is the same we check the time
            result = ((SQLChangeElem)x).WhenChanged.CompareTo(((SQLChangeElem)y).WhenChanged);
        }
        return result;
    }

}
}
