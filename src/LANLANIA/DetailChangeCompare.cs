using System.Collections;
using NetWrixLib.DataBase.SQLCR;

namespace LANLANIA
{
internal sealed class DetailChangeCompare : IComparer
{
	public int Compare (object obj, object obj2)
	{
		// Both arguments must be SQLChangeDetails or the cast throws. A null display name on the
		// first throws, while a null second one sorts before any string. The comparison is
		// culture-sensitive.
		return ((SQLChangeDetails)obj).strPropName.CompareTo (((SQLChangeDetails)obj2).strPropName);
	}
}
}
