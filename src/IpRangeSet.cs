/*
 * Turns a list of include and exclude entries, given as address ranges or subnets, into numeric
 * inclusive ranges, subtracts every exclusion from the inclusions, and counts the resulting
 * addresses. Callers then walk the addresses one by one with NextAddress, restart with Reset, or
 * test membership with Contains. Addresses are handled as 32-bit numbers through Subnet, with the
 * first octet as the highest byte.
 */
using System;
using System.Net;
using System.Collections.Generic;

/// <summary>
/// Список включений и исключений
/// </summary>
internal sealed partial class IpRangeSet
{
    internal List<string> Entries = new List<string>();
    /// <summary>
    /// arrAddressFrom and arrAddressTo are parallel: index i holds the first and last address of
    /// one inclusive range.
    /// </summary>
    private List<UInt32> arrAddressFrom = new List<UInt32>();
    private List<UInt32> arrAddressTo = new List<UInt32>();
    /// <summary>
    /// Exclusion ranges, emptied by the constructor as each one is subtracted.
    /// </summary>
    private List<UInt32> arrExcAddressFrom = new List<UInt32>();
    private List<UInt32> arrExcAddressTo = new List<UInt32>();
    internal int TotalCount = 0;
    /// <summary>
    /// Cursor for NextAddress: currFirstIndex is the current range and curIxAddr the last address
    /// returned; MaxValue with index 0 marks that nothing has been returned yet.
    /// </summary>
    int currFirstIndex = 0;
    UInt32 curIxAddr = UInt32.MaxValue;

    //Constructor
    internal IpRangeSet(List<RangeItem> ranges)
    {
        RangeKind state;
        string strAddr;
        NetworkValidator.ValidationResult ipCheck;
        string[] arr;
        IPAddress ipAddr;
        UInt32 fromIP;
        UInt32 toIP;
        Subnet ip;
        int iii;
        UInt32 iTempFrom;
        UInt32 iTempTo;

        foreach (RangeItem item in ranges)
        {
            {
                state = item.Kind;
                strAddr = item.Text;
                ipCheck = NetworkValidator.ValidIP_Range(strAddr);
                // Entries that fail validation are skipped; an invalid address or range shows an
                // error, while any other failed result is skipped silently.
                if (ipCheck != NetworkValidator.ValidationResult.Valid)
                {
                    if (ipCheck == NetworkValidator.ValidationResult.InvalidIP)
                    {
                        AgentStore.UserShowError(string.Format(AppResources.ResourceText020(), strAddr));
                    }
                    else
                    {
                        if (ipCheck == NetworkValidator.ValidationResult.InvalidRange)
                        {
                            AgentStore.UserShowError(string.Format(AppResources.ResourceText021(), strAddr));
                        }
                    }
                    continue;
                }
                // Entries containing the resolved separator are an explicit pair: the first two
                // parts after splitting on dashes and spaces become the bounds.
                if (strAddr.Contains(ResourceStrings.ResolveString(429123269)))
                {
                    arr = strAddr.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    ipAddr = System.Net.IPAddress.Parse(arr[0]);
                    fromIP = Subnet.AddressToUInt32(ipAddr);
                    ipAddr = System.Net.IPAddress.Parse(arr[1]);
                    toIP = Subnet.AddressToUInt32(ipAddr);

                    // Kind values other than Include and Exclude add nothing.
                    if (state == RangeKind.Include)
                    {
                        arrAddressFrom.Add(fromIP);
                        arrAddressTo.Add(toIP);
                    }
                    else
                    {
                        if (state == RangeKind.Exclude)
                        {
                            arrExcAddressFrom.Add(fromIP);
                            arrExcAddressTo.Add(toIP);
                        }
                    }
                    continue;
                }

                ip = new Subnet(strAddr);
                if (state == RangeKind.Include)
                {
                    arrAddressFrom.Add(ip.GetFirstAddressValue());
                    arrAddressTo.Add(ip.GetLastAddressValue());
                }
                else
                {
                    if (state == RangeKind.Exclude)
                    {
                        arrExcAddressFrom.Add(ip.GetFirstAddressValue());
                        arrExcAddressTo.Add(ip.GetLastAddressValue());
                    }
                }
            }
        }

        // Each exception cuts into every inclusion that it overlaps, for example 5-10 minus
        // 7-8 leaves 5-6 and 9-10. Pieces are appended at the end, so walking inclusions backwards
        // never revisits them in the same pass. Range order then no longer follows the input.
        for (iii = arrExcAddressFrom.Count - 1; iii >= 0; iii--)
        {
            iTempFrom = arrExcAddressFrom[iii];
            iTempTo = arrExcAddressTo[iii];

            arrExcAddressFrom.RemoveAt(iii);
            arrExcAddressTo.RemoveAt(iii);

            for (int ix = arrAddressFrom.Count - 1; ix >= 0; ix--)
            {
                uint t1 = arrAddressFrom[ix];
                uint t2 = arrAddressTo[ix];

                // Inclusions that do not overlap are kept. An exclusion covering a whole
                // inclusion, such as 3-12 against 5-10, fails both tests below, so the range is
                // removed with nothing added back.
                if (iTempTo < t1 || iTempFrom > t2) continue;

                arrAddressFrom.RemoveAt(ix);
                arrAddressTo.RemoveAt(ix);

                if (iTempFrom > t1) // need 5-6 not remove ALL 5-10; if remove ALL - break
                {
                    arrAddressFrom.Add(t1);
                    arrAddressTo.Add(iTempFrom - 1);
                }

                if (iTempTo < t2) // need 9-10 not remove ALL 5-10; if remove ALL - break
                {
                    arrAddressFrom.Add(iTempTo + 1);
                    arrAddressTo.Add(t2);
                }
            }
        }

        for (int i = 0; i < arrAddressFrom.Count; i++)
        {
            TotalCount += (int)(arrAddressTo[i] - arrAddressFrom[i]) + 1;
        }
    }

    /// <summary>
    /// Refresh an index
    /// </summary>
    internal void Reset()
    {
        // Returns the cursor to its starting marker so the next NextAddress call begins again at
        // the first range.
        currFirstIndex = 0;
        curIxAddr = UInt32.MaxValue;
    }

    /// <summary>
    /// Returns the next IP address of the list
    /// </summary>
    /// <returns>ip как строка</returns>
    internal string NextAddress()
    {
        string ip = String.Empty;
        bool bEnd;

        // With no ranges, every call returns an empty string.
        if (arrAddressFrom.Count > 0)
        {
            bEnd = false;

            // On the first call, the start of range 0 is returned without stepping.
            if (curIxAddr == UInt32.MaxValue && currFirstIndex == 0)
            {
                curIxAddr = arrAddressFrom[currFirstIndex];
            }
            else
            {
                // Later calls step one address and, past the end of the current range, move to the
                // next range. With ranges 5-6 and 9-10 the calls yield 5, 6, 9, 10, then an empty
                // string.
                curIxAddr++;
                if (curIxAddr > arrAddressTo[currFirstIndex])
                {
                    currFirstIndex++;
                    if (currFirstIndex < arrAddressFrom.Count)
                    {
                        curIxAddr = arrAddressFrom[currFirstIndex];
                    }
                    else
                    {
                        bEnd = true;
                    }
                }
            }

            if (bEnd)
            {
                ip = String.Empty;
            }
            else
            {
                ip = Subnet.ToDottedString(curIxAddr); // из числа в строковое представление
            }
        }
        return ip;
    }

    /// <summary>
    /// Сheck whether the IP address is within the list
    /// </summary>
    /// <param name="ip">IP as string</param>
    /// <returns>true, false</returns>
    internal bool Contains(string ip)
    {
        bool bWithin = false;
        // IPAddress.Parse throws FormatException for text that is not an address; otherwise a
        // linear scan returns true at the first range holding the number.
        IPAddress iPAdress = System.Net.IPAddress.Parse(ip);
        UInt32 netNum = Subnet.AddressToUInt32(iPAdress);
        for (int i = 0; i < arrAddressFrom.Count; i++)
        {
            if (netNum < arrAddressFrom[i] || netNum > arrAddressTo[i])
            {
                continue;
            }
            else
            {
                bWithin = true;
                break;
            }
        }
        return bWithin;
    }
    //Контейнер для хранения начального IP адреса и его состояния 
    internal sealed class RangeItem
    {
        internal string Text;
        internal RangeKind Kind; //состояние включения или исключения

        internal RangeItem(string strAddr, RangeKind state)
        {
            this.Text = strAddr;
            this.Kind = state;
        }
    }
}
