// Stand-in for the vendor library's change-set classes: plain data filled by the snapshot comparison and read by the report.
using System.Collections;

namespace NetWrixLib.DataBase.SQLCR
{
    /// <summary>All changes between two snapshots (SQLChangeElem items) and their counts.</summary>
    public class SQLChanges
    {
        public ArrayList changes = new ArrayList();
        public int added;
        public int removed;
        public int modified;
    }

    /// <summary>One changed object; arrDetails holds SQLChangeDetails items.</summary>
    public class SQLChangeElem
    {
        public ChangeType ctChangeType;
        public string strObjectPath = string.Empty;
        public string strObjectType = string.Empty;
        public string strObjectGuid = string.Empty;
        public string WhenChanged = string.Empty;
        public string SecurityDescriptor = string.Empty;
        public ArrayList arrDetails = new ArrayList();
    }

    /// <summary>One changed property of an object.</summary>
    public class SQLChangeDetails
    {
        public string strPropName = string.Empty;
        public string strOldVal = string.Empty;
        public string strNewVal = string.Empty;
        public string strOldVal_Full = string.Empty;
        public string WhenChanged = string.Empty;
        public bool bMulti;
        public bool bOldEmpty;
        public bool bNewEmpty;
        public bool bDeleted;
    }
}
