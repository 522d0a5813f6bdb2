/*
 * Pairs an index with a Subnet built from an address and a dotted mask; Subnet throws
 * ArgumentException when either is invalid.
 */
using System;


internal sealed class SubnetEntry
{
    internal int Index;
    internal Subnet Subnet;

    internal SubnetEntry(int index, string address, string strIpMask)
    {
        this.Index = index;
        this.Subnet = new Subnet(address, strIpMask);
    }

    public override string ToString()
    {
        return this.Index.ToString() + ResourceStrings.ResolveString(429121651) + this.Subnet.ToString();
    }
}
