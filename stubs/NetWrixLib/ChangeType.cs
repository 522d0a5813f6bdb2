// Stand-in for the vendor library's change kind of a compared object.
namespace NetWrixLib.DataBase
{
    public enum ChangeType
    {
        Added = 1,
        Deleted = 2,
        Modified = 3
    }
}
