using System;
using System.Collections.Generic;
using System.Linq;
using LANLANIA.Properties;
using Xunit;

namespace LANLANIA.Tests
{
    /// <summary>
    /// The SnmpdFixture comes from the "snmpd" collection, so these tests share one agent and never
    /// run in parallel.
    /// </summary>
    [Collection("snmpd")]
    public class SnmpQueryTests
    {
        private const string SystemGroup = ".1.3.6.1.2.1.1";
        private const string SysNameOid = ".1.3.6.1.2.1.1.5.0";
        private const string SysLocationOid = ".1.3.6.1.2.1.1.6.0";
        private readonly SnmpdFixture agent;

        public SnmpQueryTests(SnmpdFixture agent)
        {
            this.agent = agent;
        }

        private NetworkAgentOption Option(SNMPVersion version, params NetworkAgentOption.OID[] oids)
        {
            // The 2000 ms timeout is checked again after CheckSnmp, which must not leave its own
            // timeout in the option.
            var opt = new NetworkAgentOption(SnmpdFixture.Address, version) { port = agent.Port, communityRead = SnmpdFixture.Community, timeout = 2000 };
            opt.OIDs.AddRange(oids);
            return opt;
        }

        private NetworkAgentOption V3(string user, V3AuthAlgorithm auth, string authPassword, V3PrivacyAlgorithm priv, string privPassword, params NetworkAgentOption.OID[] oids)
        {
            NetworkAgentOption opt = Option(SNMPVersion.V3, oids);
            opt.securityV3 = new NetworkAgentOption.SecurityV3 { userName = user, authAlgorithm = auth, authPassword = authPassword, privAlgorithm = priv, privPassword = privPassword };
            return opt;
        }

        private static Dictionary<string, NetworkDeviceParameter> Read(NetworkAgentOption opt, out List<string> errors)
        {
            var query = new SnmpQuery(opt);
            Dictionary<string, NetworkDeviceParameter> result = query.ExecQuery();
            // Failures are gathered on the query rather than thrown, so every test asserts the
            // list.
            errors = query.lstErrors;
            return result;
        }

        [Theory]
        [InlineData(SNMPVersion.V1)]
        [InlineData(SNMPVersion.V2)]
        public void GetReadsSysName(SNMPVersion version)
        {
            var result = Read(Option(version, new NetworkAgentOption.OID(SysNameOid)), out List<string> errors);
            Assert.Empty(errors);
            Assert.Equal(new[] { SysNameOid }, result.Keys);
            Assert.Equal(SnmpdFixture.SysName, result[SysNameOid].oidValueString);
        }

        [Theory]
        [InlineData(SNMPVersion.V1)]
        [InlineData(SNMPVersion.V2)]
        public void GetSubtreeReadsTheSystemGroupOnly(SNMPVersion version)
        {
            var result = Read(Option(version, new NetworkAgentOption.OID(SystemGroup, OIDAction.GetSubtree)), out List<string> errors);
            Assert.Empty(errors);
            // GetSubtree stops at the end of the start subtree, unlike Walk below.
            Assert.All(result.Keys, oid => Assert.StartsWith(SystemGroup + ".", oid));
            Assert.Equal(SnmpdFixture.SysName, result[SysNameOid].oidValueString);
            Assert.Equal("test-lab", result[SysLocationOid].oidValueString);
            Assert.True(result.Count > 7, "sysDescr..sysServices and sysORTable: " + result.Count);
        }

        // Walk goes on past the start subtree to the end of the MIB; with no OIDs the whole MIB-2 is walked.
        [Theory]
        [InlineData(SNMPVersion.V1, true)]
        [InlineData(SNMPVersion.V2, true)]
        [InlineData(SNMPVersion.V2, false)]
        public void WalkGoesPastTheSubtree(SNMPVersion version, bool fromSystemGroup)
        {
            NetworkAgentOption opt = fromSystemGroup ? Option(version, new NetworkAgentOption.OID(SystemGroup, OIDAction.Walk)) : Option(version);
            var result = Read(opt, out List<string> errors);
            Assert.Empty(errors);
            Assert.Equal(SnmpdFixture.SysName, result[SysNameOid].oidValueString);
            // .1.3.6.1.2.1.2 is the group after the system group, so a key from it proves the walk
            // went on past the subtree.
            Assert.Contains(result.Keys, oid => oid.StartsWith(".1.3.6.1.2.1.2.", StringComparison.Ordinal));
        }

        [Theory]
        [InlineData(SnmpdFixture.Md5DesUser, V3AuthAlgorithm.MD5, SnmpdFixture.Md5DesAuthPassword, V3PrivacyAlgorithm.DES, SnmpdFixture.Md5DesPrivPassword)]
        [InlineData(SnmpdFixture.ShaAesUser, V3AuthAlgorithm.SHA, SnmpdFixture.ShaAesAuthPassword, V3PrivacyAlgorithm.AES, SnmpdFixture.ShaAesPrivPassword)]
        public void V3AuthPrivGetsAndWalks(string user, V3AuthAlgorithm auth, string authPassword, V3PrivacyAlgorithm priv, string privPassword)
        {
            NetworkAgentOption opt = V3(user, auth, authPassword, priv, privPassword,
                new NetworkAgentOption.OID(SysNameOid), new NetworkAgentOption.OID(SystemGroup, OIDAction.GetSubtree));
            var result = Read(opt, out List<string> errors);
            Assert.Empty(errors);
            Assert.Equal(SnmpdFixture.SysName, result[SysNameOid].oidValueString);
            Assert.Equal("test-lab", result[SysLocationOid].oidValueString);
            Assert.All(result.Keys, oid => Assert.StartsWith(SystemGroup + ".", oid));
        }

        // A right option keeps its version; a silent agent (wrong community) or a refused v3 password gives UnsupportedDevice.
        [Theory]
        [InlineData(SNMPVersion.V1, SnmpdFixture.Community, null, SNMPVersion.V1)]
        [InlineData(SNMPVersion.V2, SnmpdFixture.Community, null, SNMPVersion.V2)]
        [InlineData(SNMPVersion.V3, null, SnmpdFixture.ShaAesAuthPassword, SNMPVersion.V3)]
        [InlineData(SNMPVersion.V2, "wrong", null, SNMPVersion.UnsupportedDevice)]
        [InlineData(SNMPVersion.V3, null, "wrongauthpass", SNMPVersion.UnsupportedDevice)]
        public void CheckSnmpFindsTheVersion(SNMPVersion version, string community, string authPassword, SNMPVersion expected)
        {
            NetworkAgentOption opt = version == SNMPVersion.V3
                ? V3(SnmpdFixture.ShaAesUser, V3AuthAlgorithm.SHA, authPassword, V3PrivacyAlgorithm.AES, SnmpdFixture.ShaAesPrivPassword, new NetworkAgentOption.OID(SysNameOid))
                : Option(version, new NetworkAgentOption.OID(SysNameOid));
            if (community != null)
                opt.communityRead = community;
            // The 500 ms probe must leave the option as it was: the timeout stays 2000 and the OID
            // list is unchanged.
            Assert.Equal(expected, new SnmpQuery(opt).CheckSnmp(500));
            Assert.Equal(2000, opt.timeout);
            Assert.Equal(SysNameOid, opt.OIDs.Single().oid);
        }

        // Each kind of request that times out (get, v1 walk, v2c bulk walk) is reported once, and nothing is read.
        [Theory]
        [InlineData(SNMPVersion.V2, OIDAction.Get)]
        [InlineData(SNMPVersion.V1, OIDAction.GetSubtree)]
        [InlineData(SNMPVersion.V2, OIDAction.GetSubtree)]
        public void WrongCommunityTimesOutAndIsReported(SNMPVersion version, OIDAction action)
        {
            NetworkAgentOption opt = Option(version, new NetworkAgentOption.OID(SystemGroup, action));
            opt.communityRead = "wrong";
            // A short timeout keeps these failing reads quick.
            opt.timeout = 500;
            var result = Read(opt, out List<string> errors);
            Assert.Empty(result);
            string error = Assert.Single(errors);
            // Each error starts with the address, port and version, so one agent's failures can be
            // told from another's.
            Assert.StartsWith(SnmpdFixture.Address + ":" + agent.Port + " (SNMP version: " + version + ")", error);
            Assert.Contains(string.Format(Resources.STR_SNMP_ERR_TIMEOUT, SnmpdFixture.Address), error);
        }

        // The get and the walk both fail on the setting before sending anything, and each is reported.
        [Fact]
        public void V3WithoutUserNameIsReported()
        {
            NetworkAgentOption opt = V3("", V3AuthAlgorithm.SHA, SnmpdFixture.ShaAesAuthPassword, V3PrivacyAlgorithm.AES, SnmpdFixture.ShaAesPrivPassword,
                new NetworkAgentOption.OID(SysNameOid), new NetworkAgentOption.OID(SystemGroup, OIDAction.GetSubtree));
            var result = Read(opt, out List<string> errors);
            Assert.Empty(result);
            // One error per OID entry, and there are two entries: the get and the subtree.
            Assert.Equal(2, errors.Count);
            Assert.All(errors, error => Assert.Contains(Resources.STR_SNMPV3_NEED_USERNAME, error));
        }

        // The agent's report (usmStatsWrongDigests) is an error answer: the bulk walk retries with fewer repetitions, then reports it.
        [Fact]
        public void V3WrongPasswordWalkIsReportedWithTheReportOid()
        {
            NetworkAgentOption opt = V3(SnmpdFixture.Md5DesUser, V3AuthAlgorithm.MD5, "wrongauthpass", V3PrivacyAlgorithm.DES, SnmpdFixture.Md5DesPrivPassword,
                new NetworkAgentOption.OID(SystemGroup, OIDAction.GetSubtree));
            var result = Read(opt, out List<string> errors);
            Assert.Empty(result);
            string error = Assert.Single(errors);
            Assert.Contains("wrong digest", error);
            // The error names the OID of the agent's report, not the OID that was asked for.
            Assert.Contains("for OID='.1.3.6.1.6.3.15.1.1.5.0'", error);
        }
    }
}
