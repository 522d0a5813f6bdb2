using System;


/// <summary>
/// Pairs a caller-given index with a subnet. An invalid mask or address makes the constructor throw
/// ArgumentException.
/// </summary>
internal sealed class SubnetEntry
{
    internal int Index;
    internal Subnet Subnet;

    internal SubnetEntry(int iKey, string address, string strIpMask)
    {
        this.Index = iKey;
        this.Subnet = new Subnet(address, strIpMask);
    }

    public override string ToString()
    {
        string str;
        str = this.Index.ToString() + ResourceStrings.ResolveString(429121651) + this.Subnet.ToString();
        return str;
    }
}
