/// <summary>
/// Numeric fields default to -1 and text fields to empty strings.
/// </summary>
internal sealed class ScanOptions
{
    internal int MaxDepth = -1;
    internal string Prefix = string.Empty;
    internal string Suffix = string.Empty;
    internal int Limit = -1;
    internal int Offset = -1;
}
