/*
 * Turns a list of include and exclude entries into address intervals held as unsigned 32-bit
 * numbers in parallel min/max lists. An entry is either a "first-last" range or a value read by
 * NetAddr. The constructor parses every entry, shows invalid ones to the user and skips them, then
 * cuts the exclude intervals out of the include intervals and counts the addresses left. GetNextIP
 * walks those intervals one address per call, and RangeContains tests an address against them.
 */
using System;
using System.Collections.Generic;
using NetWrixLib;
using System.Net;                   // IPAddress

namespace LANLANIA
{
    class IPRange
    {
        internal List<string> lstErrors = new List<string>();

        /// <summary>
        /// Entry i of each min list pairs with entry i of its max list, and both bounds are
        /// inclusive.
        /// </summary>
        private List<uint> includeRange_min = new List<uint>();
        private List<uint> includeRange_max = new List<uint>();
        private List<uint> excludeRange_min = new List<uint>();
        private List<uint> excludeRange_max = new List<uint>();

        internal int includeResultCount = 0;

        internal enum InclExcl { Include, Exclude };
        internal class InputData
        {
            internal string range;
            internal InclExcl incl_excl;

            internal InputData(string range, InclExcl incl_excl)
            {
                this.range = range;
                this.incl_excl = incl_excl;
            }
        }

        /// <summary>
        /// Shortcut for a single include entry.
        /// </summary>
        internal IPRange(string range)
            : this (new List<InputData>(new InputData[] { new InputData(range, InclExcl.Include) }))
        {
        }

        internal IPRange(List<InputData> ranges)
        {
            foreach(InputData input in ranges)
            {
                InclExcl incl_excl = input.incl_excl;
                string range = input.range;
                NetAddrValidation.InvalidIp invalid = NetAddrValidation.ValidIP_Range(range);
                bool isValid = (invalid == NetAddrValidation.InvalidIp.Valid);
                if (!isValid)
                {
                    if( invalid == NetAddrValidation.InvalidIp.InvalidIP )
                        MainDlg.UserShowError(String.Format(Properties.Resources.STR_ERR_INVALID_IP_OR_SUBNET, range));
                    else if (invalid == NetAddrValidation.InvalidIp.InvalidRange)
                        MainDlg.UserShowError(String.Format(Properties.Resources.STR_ERR_INVALID_IP_RANGE, range));                    
                    continue;
                }
                else if (range.Contains("-"))   // this is a range
                {
                    string[] sranges = range.Split(new char[]{'-', ' '}, StringSplitOptions.RemoveEmptyEntries);
                    IPAddress a = IPAddress.Parse(sranges[0]);
                    uint u_ipAddrFirst = NetAddr.ConvertIPAddressToUInt(a);
                    a = IPAddress.Parse(sranges[1]);
                    uint u_ipAddrLast = NetAddr.ConvertIPAddressToUInt(a);
                    if( incl_excl == InclExcl.Include)
                    {
                        includeRange_min.Add(u_ipAddrFirst);
                        includeRange_max.Add(u_ipAddrLast);
                    }
                    else if( incl_excl == InclExcl.Exclude)
                    {
                        excludeRange_min.Add(u_ipAddrFirst);
                        excludeRange_max.Add(u_ipAddrLast);
                    }
                }
                else
                {
                    NetAddr nad = new NetAddr(range);
                    if( incl_excl == InclExcl.Include)
                    {
                        includeRange_min.Add(nad.u_rangeIPFirst);
                        includeRange_max.Add(nad.u_rangeIPLast);
                    }
                    else if( incl_excl == InclExcl.Exclude)
                    {
                        excludeRange_min.Add(nad.u_rangeIPFirst);
                        excludeRange_max.Add(nad.u_rangeIPLast);
                    }
                }
            }


            // remove intervals in excludeRange from includeRange
            for (int iexc = excludeRange_min.Count - 1; iexc >= 0 ; iexc--)
            {
                // Each exclude is used once and removed. Includes are scanned from the end, so
                // removing one does not shift those still to visit, and pieces appended at the end
                // are not rechecked against this exclude, which they cannot overlap.
                uint uexc_min = excludeRange_min[iexc];
                uint uexc_max = excludeRange_max[iexc];
                excludeRange_min.RemoveAt(iexc);
                excludeRange_max.RemoveAt(iexc);
                for (int iinc = includeRange_min.Count - 1; iinc >= 0; iinc--)
                {
                    uint uinc_min = includeRange_min[iinc];
                    uint uinc_max = includeRange_max[iinc];
                    if (uexc_max < uinc_min || uexc_min > uinc_max)   // intervals not intersect
                        continue;
                    // An overlapping include is replaced by whatever lies outside the exclude:
                    // including 0..255 and excluding 100..120 leaves 0..99 and 121..255. The -1
                    // and +1 below cannot wrap, since each runs only when that exclude bound lies
                    // strictly inside the include.
                    includeRange_min.RemoveAt(iinc);
                    includeRange_max.RemoveAt(iinc);
                    if (uexc_min > uinc_min)
                    {
                        includeRange_min.Add(uinc_min);
                        includeRange_max.Add(uexc_min - 1);
                    }
                    if (uexc_max < uinc_max)
                    {
                        includeRange_min.Add(uexc_max + 1);
                        includeRange_max.Add(uinc_max);
                    }
                }
            }

            for( int i = 0; i < includeRange_min.Count; i++)
            {
                // For the example above, this gives 100 + 135 = 235 addresses. Overlapping include
                // entries are not merged, so a shared address counts once per entry.
                includeResultCount += (int)(includeRange_max[i] - includeRange_min[i]) + 1;
            }
        }

        /// <summary>
        /// Enumeration state: the index of the current interval and the last address returned;
        /// MaxValue with index 0 means nothing has been returned yet.
        /// </summary>
        private int currentIndex = 0;
        private uint u_currentIP = UInt32.MaxValue;

        internal void InitIPEnumerator()
        {
            currentIndex = 0;
            u_currentIP = UInt32.MaxValue;
        }
        /// <summary>
        /// Returns the next address as a string, or an empty string when there are no intervals or
        /// all are done. Intervals are visited in list order, which after splitting is not always
        /// ascending. Example: one interval 10..12 gives 10, 11, 12, then empty strings.
        /// </summary>
        internal string GetNextIP()
        {
            string ip = "";
            if (includeRange_min.Count > 0)
            {
                bool allDone = false;
                if (u_currentIP == UInt32.MaxValue && currentIndex == 0)        // initial state
                {
                    u_currentIP = includeRange_min[currentIndex];
                }
                else
                {
                    u_currentIP++;
                    // The index check comes first, so once past the last interval no bound is read
                    // beyond the list.
                    if (currentIndex >= includeRange_min.Count || u_currentIP > includeRange_max[currentIndex])
                    {
                        if (++currentIndex >= includeRange_min.Count)
                        {
                            allDone = true;
                        }
                        else
                        {
                            u_currentIP = includeRange_min[currentIndex];
                        }
                    }
                }
                if (allDone)
                    ip = "";
                else
                    ip = NetAddr.ConvertUIntIPToString(u_currentIP);
            }
            return ip;
        }

        internal bool RangeContains(string ip)
        {
            bool ret = false;
            // IPAddress.Parse throws on text that is not an IP address.
            IPAddress a = IPAddress.Parse(ip);
            uint uip = NetAddr.ConvertIPAddressToUInt(a);
            for (int i = 0; i < includeRange_min.Count; i++)
            {
                if (uip >= includeRange_min[i] && uip <= includeRange_max[i])
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }


    }
}
