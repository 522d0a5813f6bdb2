/*
 * Checks text entered as IPv4 addresses, address ranges and ports, returning either a bool or an
 * InvalidIp code that names which part failed. ValidIpRangeAndPort splits off an optional port
 * after ':' and passes the address part to ValidIP_Range. That method accepts a single address or
 * subnet, or a pair of dotted-quad addresses separated by a dash or space that share their first
 * three octets. Port text is parsed and then range-checked by ValidPortNumber.
 */
using System;
using System.Net;

namespace LANLANIA
{
    /// <summary>
    /// ip-address, ip-range, port(-range) validation
    /// </summary>
    static class NetAddrValidation
    {
        #region ip address validation
        /// <summary>
        /// InvalidIP marks a bad single address or a wrong part count, InvalidRange a bad address
        /// pair, and InvalidPort a bad port after a valid address part.
        /// </summary>
        internal enum InvalidIp
        {
            Valid,
            InvalidIP,
            InvalidRange,
            InvalidPort,
        }

        internal static bool ValidIP(string ip)
        {
            IPAddress ip_addr = null;
            return ValidIP(ip, out ip_addr);
        }

        /// <summary>
        /// validates ip-address
        /// </summary>
        /// <param name="ip">ip address to check</param>
        /// <param name="addrIP">ip address parsed</param>
        /// <returns>validation status</returns>
        internal static bool ValidIP(string ip, out IPAddress addrIP)
        {
            // IPAddress.TryParse also accepts short forms such as "10.1" and IPv6 text. Requiring
            // exactly four non-empty dot-separated parts limits acceptance to dotted-quad IPv4, so
            // "10.1" and "::1" both return false.
            return IPAddress.TryParse(ip, out addrIP) && ip.Length > 0 && ip.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length == 4;
        }

        /// <summary>
        /// validates ip-range
        /// </summary>
        /// <param name="ip_mask_or_range">ip-range string</param>
        internal static InvalidIp ValidIP_Range(string ip_mask_or_range)
        {
            InvalidIp valid = InvalidIp.Valid;
            string[] ip_mask_or_ipstr_split = ip_mask_or_range.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (ip_mask_or_ipstr_split.Length == 1) //ip or subnet
            {
                try
                {
                    // Only whether construction throws matters here. Any exception makes the
                    // result InvalidIP.
                    NetAddr na = new NetAddr(ip_mask_or_ipstr_split[0]); //check: ip or subnet address
                }
                catch (Exception) { valid = InvalidIp.InvalidIP;}
            }
            else if (ip_mask_or_ipstr_split.Length != 2) //2-> range=2 || port(-range)=2
            { valid = InvalidIp.InvalidIP; }
            else if(!ValidIP(ip_mask_or_ipstr_split[0]) || !ValidIP(ip_mask_or_ipstr_split[1]))
                valid = InvalidIp.InvalidRange;
            else
            {
                string[] ipStr1Split = ip_mask_or_ipstr_split[0].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] ipStr2Split = ip_mask_or_ipstr_split[1].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);                
                if (ipStr1Split[0] != ipStr2Split[0] ||
                    ipStr1Split[1] != ipStr2Split[1] ||
                    ipStr1Split[2] != ipStr2Split[2])
                    valid = InvalidIp.InvalidRange;            
            }
            
            return valid;
        }

        #endregion

        #region ip-range with port validation

        /// <summary>
        /// validates ip-range string with optional port
        /// </summary>
        /// <param name="ip_range_port">ip-range with port</param>
        internal static InvalidIp ValidIpRangeAndPort(string ip_range_port)
        {
            InvalidIp valid = InvalidIp.Valid;
            string[] ip_mask_or_ipstr_port_split = ip_range_port.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            valid = ValidIP_Range(ip_mask_or_ipstr_port_split[0]);
            // The port is checked only when the address part is valid, so input with both a bad
            // address and a bad port reports the address error.
            if (valid == InvalidIp.Valid && ip_mask_or_ipstr_port_split.Length > 1)
            {
                if (!ValidPort(ip_mask_or_ipstr_port_split[1]))
                    valid = InvalidIp.InvalidPort;
            }
            return valid;
        }

        #endregion

        #region snmp port/port-range validation

        /// <summary>
        /// validates port in string
        /// </summary>
        /// <param name="port">port in string</param>
        internal static bool ValidPort(string port)
        {
            int p;
            if (int.TryParse(port, out p))
                return ValidPortNumber(p);
            return false;
        }

        /// <summary>
        /// validates port
        /// </summary>
        /// <param name="port">port</param>
        internal static bool ValidPortNumber(int port)
        {
            // Accepts 1 through 65535, so port 0 is rejected.
            return port >= 1 && port <= UInt16.MaxValue;
        }

        #endregion
    }
}
