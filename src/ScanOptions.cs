/// <summary>
/// Bundles five fields that start at -1 or an empty string.
/// </summary>
internal sealed class ScanOptions
{
    internal int ifIndex = -1;
    internal string MAC = string.Empty;
    internal string ifDescr = string.Empty;
    internal int ifType = -1;
    internal int ifOperStatus = -1;
}
