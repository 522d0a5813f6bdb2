using System;
using System.Net;
using System.Windows.Forms;

/// <summary>
/// A class for manipulating ip as a number
/// </summary>
internal sealed class Subnet
{
    private string strIpAddress;
    private string strIpMask;
    private string strFirstAddress;
    private string strLastAddress;
    private int ihostsNum;
    private UInt32 iFirstAddr;//first host address as number
    private UInt32 iLastAddr;//last host address as number
    private IPAddress ipAddress = null;
    private int ibitsIpMask = -1;

    #region constructor
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="s">ip-адрес как строка</param>
    internal Subnet(string s) //пример ip(ip_address/bits_number) 
    {
        // Accepts "a.b.c.d/n" or "a.b.c.d\n". With no suffix the prefix is 32. Three or more
        // parts, or empty input, throw.
        string[] arr = s.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

        if (arr.Length <= 0 || arr.Length > 2) throw new System.ArgumentException(ResourceStrings.ResolveString(429099715) + s);

        string address = arr[0];
        int iBits = 32;

        if (arr.Length == 2) // если был указан второй параметр то в этом параметре маска
        {
            if (!int.TryParse(arr[1], out iBits)) //если нельзя перевести значение маски к int то такую маску использовать нельзя
            {
                // The message shows the text given, since a failed TryParse leaves iBits at 0.
                throw new System.ArgumentException(ResourceStrings.ResolveString(429099684) + arr[1]);//выкинуть исключения
            }
        }
        else
        {
            iBits = 32; // по умолчанию маска = 32 бита
        }
        // The prefix must be set before the address, because SetIpAddress computes the host range
        // from it.
        SetIpAddressBits(iBits);
        SetIpAddress(address);
    }

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="address">ip-адрес как строка</param>
    /// <param name="bitsIpMask">how many bits in mask</param>
    internal Subnet(string address, int bitsIpMask)
    {
        SetIpAddressBits(bitsIpMask);
        SetIpAddress(address);
    }

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="address">ip-адрес как строка</param>
    /// <param name="strIpMask">mask as a string</param>
    internal Subnet(string address, string strIpMask)
    {
        if (!NetworkValidator.IsIpAddress(strIpMask))
        {
            throw new System.ArgumentException(ResourceStrings.ResolveString(429099711) + strIpMask);
        }
        else
        {
            this.strIpMask = strIpMask;
            // The prefix comes from counting trailing zero bits of the mask.
            this.ibitsIpMask = MaskToPrefixLength(strIpMask);

            SetIpAddress(address);
        }
    }
    #endregion constructor

    #region internal Get methods

    internal string GetAddressText()
    {
        return this.strIpAddress;
    }

    internal int GetPrefixLength()
    {
        return this.ibitsIpMask;
    }

    internal string GetNetmask()
    {
        return this.strIpMask;
    }

    internal string GetFirstAddressText()
    {
        return this.strFirstAddress;
    }

    internal string GetLastAddressText()
    {
        return this.strLastAddress;
    }

    internal int GetHostCount()
    {
        return this.ihostsNum;
    }

    internal UInt32 GetFirstAddressValue()
    {
        return this.iFirstAddr;
    }

    internal UInt32 GetLastAddressValue()
    {
        return this.iLastAddr;
    }
    #endregion internal Get methods

    private void SetIpAddressBits(int iBits)
    {
        // Only prefixes from 8 to 32 are accepted.
        if (!(iBits >= 8 && iBits <= 32))
        {
            throw new System.ArgumentException(ResourceStrings.ResolveString(429099711) + iBits + ResourceStrings.ResolveString(429099667));//error has been found
        }
        else
        {
            this.ibitsIpMask = iBits;
            this.strIpMask = PrefixToNetmask(iBits);
        }
    }

    private void SetIpAddress(string address)
    {
        this.ipAddress = null;
        if (!NetworkValidator.TryParseIpAddress(address, out ipAddress))
        {
            throw new System.ArgumentException(ResourceStrings.ResolveString(429099635) + address);
        }
        else
        {
            this.strIpAddress = address;
            ComputeHostAddresses();
        }
    }

    /// <summary>
    /// Compute the first and the last host address of the network.
    /// </summary>
    private void ComputeHostAddresses()
    {
        if (GetPrefixLength() >= 32)
        {
            iFirstAddr = GetNetworkValue();
            iLastAddr = iFirstAddr;
        }
        else
        {
            iFirstAddr = GetNetworkValue() + 1;
            iLastAddr = GetBroadcastValue() - 1;
        }

        if (GetPrefixLength() < 32)
        {
            strFirstAddress = ToDottedString(iFirstAddr);
            strLastAddress = ToDottedString(iLastAddr);
        }
        else
        {
            // For /32 both texts are a fixed resource string, not the dotted address.
            strFirstAddress = ResourceStrings.ResolveString(429112141);
            strLastAddress = ResourceStrings.ResolveString(429112141);
        }

        this.ihostsNum = (int)(iLastAddr - iFirstAddr) + 1;
    }

    public override string ToString()
    {
        return this.GetAddressText() + ResourceStrings.ResolveString(429120720) + this.GetPrefixLength() + ResourceStrings.ResolveString(429120097) + this.GetNetmask() + ResourceStrings.ResolveString(429120106);
    }

    internal string ToShortString()
    {
        return this.GetAddressText() + ResourceStrings.ResolveString(429120720) + this.GetPrefixLength();
    }

    /******************static methods ************************/
    /// <summary>
    /// Setting of mask network
    /// </summary>
    /// <param name="ibitsIpMask">8 >= maskNetwork <= 32</param>
    /// <returns>mask in string</returns>
    internal static string PrefixToNetmask(int ibitsIpMask)
    {
        string strIpMask;
        UInt32 iMask;

        // The range check also keeps the shift count below 32; C# would treat a shift by 32 as a
        // shift by 0. For example, 24 gives 0xFFFFFF00, which is 255.255.255.0.
        if (!(ibitsIpMask <= 32 && ibitsIpMask >= 8))
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.ResolveString(429099598) + ibitsIpMask);
        }

        //count decimal notation 32 bits
        iMask = UInt32.MaxValue >> (32 - ibitsIpMask) << (32 - ibitsIpMask);

        // convert as decimal format
        strIpMask = ToDottedString(iMask);

        return strIpMask;
    }

    /// <summary>
    /// Convert ip as a number to a string
    /// </summary>
    /// <param name="iAddr">ip as number</param>
    /// <returns>ip as a string</returns>
    internal static string ToDottedString(UInt32 iAddr)
    {
        // Most significant octet first; 0x0A010203 gives 10.1.2.3.
        string str = (iAddr >> 24).ToString() + ResourceStrings.ResolveString(429122777);
        UInt32 part = (iAddr & 0x00FF0000u) >> 16;
        str = str + part.ToString() + ResourceStrings.ResolveString(429122777);
        part = (iAddr & 0x0000FF00u) >> 8;
        str = str + part.ToString() + ResourceStrings.ResolveString(429122777);
        part = iAddr & 0x000000FFu;
        str += part.ToString();
        return str;
    }

    /// <summary>
    /// Convert mask as a string to the number of bits in the mask
    /// </summary>
    /// <param name="address">mask as a string</param>
    /// <returns>number of bits in the mask</returns>
    internal static int MaskToPrefixLength(string address)
    {
        char[] charr;
        charr = new char[] { '.' };
        IPAddress ip = null;
        bool bIpCorrect = false;
        if (IPAddress.TryParse(address, out ip))
        {
            // Exactly four dotted parts are required, so short forms such as "255.255", which
            // IPAddress.TryParse accepts, are rejected.
            bIpCorrect = address.Split(charr, StringSplitOptions.RemoveEmptyEntries).Length == 4;
        }
        else
        {
            bIpCorrect = false;
        }


        if (!bIpCorrect)
        {
            throw new System.ArgumentException(ResourceStrings.ResolveString(429099615) + address);
        }

        int ibits;
        byte[] itemp = ip.GetAddressBytes();
        bool bStop;
        byte tmp;
        ibits = 0;
        bStop = false;
        for (int i = itemp.Length - 1; i >= 0; i--)
        {
            tmp = itemp[i];
            for (int j = 0; j < 8; j++)
            {
                tmp = (byte)((tmp >> (j + 1)) << (j + 1));
                if (tmp == itemp[i])
                    ++ibits;
                else
                {
                    bStop = true;
                    break;
                }
            }
            if (bStop)
                break;
        }
        ibits = 32 - ibits;
        return ibits;
    }

    //Converts an ip address to a number
    internal static UInt32 AddressToUInt32(IPAddress ip)
    {
        byte[] aByteAdr = ip.GetAddressBytes();
        UInt32 address = (UInt32)(((UInt32)aByteAdr[0] << 24)
            + ((UInt32)aByteAdr[1] << 16)
            + ((UInt32)aByteAdr[2] << 8)
            + (UInt32)aByteAdr[3]);

        return address;
    }

    internal string GetNetworkAddressText()
    {
        return ToDottedString(GetNetworkValue());
    }

    //Gets the network address as a number
    private UInt32 GetNetworkValue()
    {
        UInt32 address = AddressToUInt32(ipAddress);
        if (GetPrefixLength() < 32)
        {
            address = address >> (32 - GetPrefixLength()) << (32 - GetPrefixLength());
        }
        return address;
    }

    //Gets broadcast address
    internal string GetBroadcastAddressText()
    {
        return ToDottedString(GetBroadcastValue());
    }

    //Gets the broadcast address as a number
    private UInt32 GetBroadcastValue()
    {
        UInt32 address = AddressToUInt32(ipAddress);
        if (GetPrefixLength() < 32)
        {
            address = (((address >> (32 - GetPrefixLength())) + 1) << (32 - GetPrefixLength()))
                - 1;
        }
        return address;
    }

    //Gets the host address at the given offset from the first host address
    internal string GetAddressAt(int iAddr_Offset)
    {
        // A negative offset wraps to a large value after the cast and fails the range test, as
        // does an offset past the last host. Both throw.
        UInt32 numResult = iFirstAddr + (UInt32)iAddr_Offset;
        string num = GetFirstAddressText();
        if (numResult >= iFirstAddr && numResult <= iLastAddr)
        {
            num = ToDottedString(numResult);
        }
        else
        {
            throw new System.Exception(ResourceStrings.ResolveString(429099568) + iAddr_Offset); //if out of range
        }
        return num;
    }
}
