/*
 * Loads the test MIBs from the Mibs folder beside the test binaries through MibLoader. It checks
 * name and OID lookup, column marking, and error reporting for a broken file or one whose parent
 * is missing. It also checks both omit mechanisms: omitMibFilesLoad keeps files from loading,
 * while omitOidsReport and omitMibFilesReport feed Omission's report filter. The constructor
 * points a fresh Program.ti at the folder and clears MibLoader's caches. Dispose restores the
 * former Program.ti and clears them again, so no loaded state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LANLANIA.Tests
{
    // MIB loading and the OID / MIB-file omit lists, on the MIBs in the test output's Mibs folder.
    [Collection("programti")]
    public class MibTests : IDisposable
    {
        const string Device = ".1.3.6.1.4.1.99999.1.1";   // testDevice, under TEST-BASE-MIB's testProducts
        const string DevName = Device + ".1";
        const string DevPortName = Device + ".2.1.2";
        /// <summary>
        /// The MIB files are expected in the test output folder, so lookups here do not depend on
        /// the working directory.
        /// </summary>
        static readonly string MibDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mibs");

        /// <summary>
        /// xUnit creates a new instance for every test, so each test captures and later restores
        /// exactly the Program.ti it found.
        /// </summary>
        readonly CTaskInfo savedTi = Program.ti;
        readonly CTaskInfo ti = new CTaskInfo();

        public MibTests()
        {
            ti.lstMibFolders.Add(MibDir);
            Program.ti = ti;
            MibLoader.ClearCaches();   // each test starts as a fresh run of the program
        }

        public void Dispose()
        {
            Program.ti = savedTi;
            MibLoader.ClearCaches();
        }

        // As reportpuzzle.InitAllMIBs: every file of every configured MIB folder (sorted, so that
        // TEST-EXTRA-MIB, which imports TEST-DEVICE-MIB, loads after it on every file system).
        static MibLoader LoadAll()
        {
            List<string> files = new List<string>();
            // Folders that do not exist are skipped rather than failing the load.
            foreach (string folder in Program.ti.lstMibFolders)
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder));
            // Ordinal sorting gives the same order regardless of culture.
            files.Sort(StringComparer.Ordinal);
            return new MibLoader(files);
        }

        [Fact]
        public void OidsAndNamesResolveAcrossTheImport()
        {
            MibLoader ml = LoadAll();
            // A numeric OID with a trailing instance number comes back as the full path of names,
            // keeping ".0" as the last part.
            Assert.Equal(".iso.org.dod.internet.private.enterprises.testBase.testProducts.testDevice.devName.0",
                ml.GetOidNameFromMib(DevName + ".0"));
            // name_oid_session maps each defined name to its numeric OID.
            Assert.Equal(DevPortName, ml.name_oid_session["devPortName"]);
        }

        [Fact]
        public void AnOidNoMibNamesStaysNumeric()
        {
            // Only the predefined roots match, so the report shows (and then hides) the numeric OID.
            MibLoader ml = LoadAll();
            Assert.Equal(".1.3.6.1.4.1.12345.1", ml.GetOidNameFromMib(".1.3.6.1.4.1.12345.1"));
        }

        [Fact]
        public void NameWithNumberInAValueNamesThatNode()
        {
            MibLoader ml = LoadAll();
            // Both the node and the object under it resolve to numeric OIDs under testDevice.
            Assert.Equal(Device + ".3", ml.name_oid_session["extraNode"]);
            Assert.Equal(Device + ".3.1", ml.name_oid_session["devExtra"]);
        }

        [Fact]
        public void TableColumnsAreKnownAsColumns()
        {
            // TEST-EXTRA-MIB walks TEST-DEVICE-MIB again after its columns were marked.
            MibLoader ml = LoadAll();
            // loadedOids_session marks a table column with true; a scalar such as devName and the
            // table row entry both map to false.
            Assert.True(ml.loadedOids_session[DevPortName]);
            Assert.False(ml.loadedOids_session[DevName]);
            Assert.False(ml.loadedOids_session[Device + ".2.1"]);   // the row itself
        }

        [Fact]
        public void BrokenFileIsReportedWhileTheOthersLoad()
        {
            MibLoader ml = LoadAll();
            // Errors are keyed by full file path, and only the broken file has an entry, so the
            // other MIBs loaded despite it.
            Assert.Equal(new[] { Path.Combine(MibDir, "TEST-BROKEN-MIB.mib") }, ml.lstErrors.Keys);
            Assert.Contains("TEST-BROKEN-MIB", Assert.Single(ml.GetErrorList()));
            // Nothing from the broken file is kept, while names from the other files still
            // resolve.
            Assert.False(ml.name_oid_session.ContainsKey("brokenRoot"));
            Assert.Equal(DevName, ml.name_oid_session["devName"]);
        }

        [Fact]
        public void NamesWhoseParentIsNotLoadedAreReported()
        {
            // Keys are wildcard patterns on file names; leaving out the base MIB removes the
            // parent of TEST-DEVICE-MIB's nodes, so that file is reported and its names are
            // missing.
            ti.omitMibFilesLoad["*TEST-BASE-MIB*"] = 1;
            MibLoader ml = LoadAll();
            Assert.Contains(Path.Combine(MibDir, "TEST-DEVICE-MIB.mib"), ml.lstErrors.Keys);
            Assert.False(ml.name_oid_session.ContainsKey("devName"));
        }

        [Fact]
        public void OmitLoadLeavesOutTheFilesItNames()
        {
            // With the broken file left out, the remaining files load with no errors at all.
            ti.omitMibFilesLoad["*TEST-BROKEN-MIB*"] = 1;
            MibLoader ml = LoadAll();
            Assert.Empty(ml.GetErrorList());
            Assert.Equal(DevName, ml.name_oid_session["devName"]);
        }

        [Fact]
        public void TestBenchCheckerFindsEveryDefinitionBesideCommentsAndStrings()
        {
            // The header is split over two lines; a quote stands in a comment, and a comment
            // marker in a string that goes on to the next line.
            string file = Path.Combine(Path.GetTempPath(), "CHECK-MIB-" + Guid.NewGuid().ToString("N") + ".mib");
            // The GUID in "N" format makes a unique file name, so parallel or repeated runs do not
            // collide on the temp file.
            File.WriteAllText(file, "CHECK-MIB DEFINITIONS\n    ::= BEGIN\nIMPORTS OBJECT-TYPE, mib-2 FROM SNMPv2-SMI;\n" +
                "checkRoot OBJECT IDENTIFIER ::= { mib-2 4242 }  -- a 19\" rack\n" +
                "checkName OBJECT-TYPE\n    SYNTAX OCTET STRING MAX-ACCESS read-only STATUS current\n    DESCRIPTION \"Name -- of the\n    rack.\"\n    ::= { checkRoot 1 }\n" +
                "checkPlace OBJECT-TYPE\n    SYNTAX OCTET STRING MAX-ACCESS read-only STATUS current DESCRIPTION \"Place.\"\n    ::= { checkRoot 2 }\nEND\n");
            try
            {
                // frmTest takes its input files from listBox2 and writes its results to listBox1.
                using (var bench = new frmTest())
                {
                    ((ListBox)bench.Controls.Find("listBox2", true)[0]).Items.Add(file);
                    // The handler is private, so it is found and called by reflection with null
                    // sender and event arguments; if it were renamed, GetMethod would return null
                    // and Invoke would throw.
                    typeof(frmTest).GetMethod("btnSharpSnmpLibParseChecker_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bench, new object[] { null, null });

                    Assert.Contains("OK.", ((ListBox)bench.Controls.Find("listBox1", true)[0]).Items.Cast<object>().Select(i => i.ToString()));
                }
                // checkPlace comes after both the quote in a comment and the comment marker inside
                // a string, so it is recorded under the module name only if the checker skipped
                // both correctly.
                Assert.StartsWith("CHECK-MIB:", MibLoader.path_oids_checker[file]["checkPlace"]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OmitOidsLeaveOutTheNamedOids()
        {
            // Each key form is checked below. A plain name omits only that exact OID. A name
            // followed by ".*" omits what lies under it but not the node itself. A name with an
            // instance number omits just that instance. A name no MIB defines is reported as an
            // error.
            ti.omitOidsReport["devName"] = 1;
            ti.omitOidsReport["devPortName.*"] = 1;
            ti.omitOidsReport["testDevice.0"] = 1;
            ti.omitOidsReport["devPortState.7"] = 1;
            ti.omitOidsReport["noSuchName.0"] = 1;
            List<string> errors = new List<string>();
            // LoadAll is not called in this test, and the asserts expect the broken MIB's error
            // among the returned errors.
            Dictionary<string, bool> omit = Omission.GetListOidsFromOmitOidsAndMibs_Report(errors);

            Assert.True(Omission.OmitProp_Report(DevName, omit));
            Assert.False(Omission.OmitProp_Report(DevName + ".0", omit));
            Assert.True(Omission.OmitProp_Report(DevPortName + ".3", omit));
            Assert.False(Omission.OmitProp_Report(DevPortName, omit));
            Assert.True(Omission.OmitProp_Report(Device + ".0", omit));
            // devPortState is the column at Device.2.1.3, so instance 7 is omitted and instance 8
            // is not.
            Assert.True(Omission.OmitProp_Report(Device + ".2.1.3.7", omit));
            Assert.False(Omission.OmitProp_Report(Device + ".2.1.3.8", omit));
            // The expected order is the unknown name first, then the loader's error.
            Assert.Equal(2, errors.Count);
            Assert.Equal(string.Format(LANLANIA.Properties.Resources.STR_SNAP_ERR_OID_LIST_CREATING, "noSuchName", "noSuchName.0"), errors[0]);
            Assert.Contains("TEST-BROKEN-MIB", errors[1]);   // the loader's errors reach the report
        }

        [Fact]
        public void OmitMibFilesLeaveOutTheirOids()
        {
            // The pattern omits every OID defined in TEST-DEVICE-MIB, including instances below
            // them.
            ti.omitMibFilesReport["*TEST-DEVICE-MIB*"] = 1;
            LoadAll();   // the report loads all MIBs (InitAllMIBs) before it builds the omit list
            List<string> errors = new List<string>();
            Dictionary<string, bool> omit = Omission.GetListOidsFromOmitOidsAndMibs_Report(errors);

            // With LoadAll already run, no loader error reaches this list.
            Assert.Empty(errors);
            Assert.True(Omission.OmitProp_Report(DevName + ".0", omit));
            Assert.True(Omission.OmitProp_Report(DevPortName + ".5", omit));
            // devExtra lies under testDevice but is defined in TEST-EXTRA-MIB, so the file pattern
            // does not cover it.
            Assert.False(Omission.OmitProp_Report(Device + ".3.1.0", omit));   // TEST-EXTRA-MIB's devExtra
        }
    }
}
