/*
 * Checks NetAddrValidation on the address forms the settings accept: a single IPv4 address, CIDR
 * notation and a dash-separated range, each reported as an InvalidIp value.
 */
using LANLANIA;
using Xunit;

namespace LANLANIA.Tests
{
    public class NetAddrValidationTests
    {
        /// <summary>
        /// Among the cases, a two-part address is an invalid IP. A range whose ends differ in the
        /// third octet is an invalid range, and so is a range with a non-address end.
        /// </summary>
        [Theory]
        [InlineData("10.1.2.3", (int)NetAddrValidation.InvalidIp.Valid)]
        [InlineData("10.1.2.0/24", (int)NetAddrValidation.InvalidIp.Valid)]
        [InlineData("10.1.2.3 - 10.1.2.9", (int)NetAddrValidation.InvalidIp.Valid)]
        [InlineData("10.1", (int)NetAddrValidation.InvalidIp.InvalidIP)]
        [InlineData("10.1.2.3 - 10.1.3.9", (int)NetAddrValidation.InvalidIp.InvalidRange)]
        [InlineData("10.1.2.3 - x", (int)NetAddrValidation.InvalidIp.InvalidRange)]
        public void RangeChecks(string range, int expected)
        {
            // The int from the attribute is cast back to the enum before comparing.
            Assert.Equal((NetAddrValidation.InvalidIp)expected, NetAddrValidation.ValidIP_Range(range));
        }

        [Fact]
        public void ShortAddressIsNoAddress()
        {
            Assert.True(NetAddrValidation.ValidIP("192.168.0.1"));
            // A two-part address is rejected, although IPAddress.Parse would accept this shorter
            // dotted form.
            Assert.False(NetAddrValidation.ValidIP("192.168"));
        }
    }
}
