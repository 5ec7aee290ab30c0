/*
 * Runs DrabelioInstaller's Install and Commit on a throwaway folder that holds an empty exe and a
 * copy of the built config. It then reads that config back from disk and checks that both
 * connection strings point at database files under the given data folder.
 */
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace DRABELIO.Tests
{
    public class DrabelioInstallerTests
    {
        [Fact]
        public void InstallPointsBothConnectionStringsAtTheDataFolder()
        {
            // The trailing separator lets plain concatenation (targetDir + "data") build paths
            // inside the folder.
            var targetDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(targetDir);
            // The exe is never run; only its path matters, because OpenExeConfiguration looks for
            // its config beside it.
            var exe = targetDir + "Drabelio.exe";
            File.WriteAllText(exe, "");
            // The config is copied from the folder the installer's assembly was loaded from.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(DrabelioInstaller).Assembly.Location), "DRABELIO.exe.config"), exe + ".config");
            try
            {
                // The setup host hands the CustomActionData in as Context.Parameters, then commits with the same state.
                var installer = new DrabelioInstaller { Context = new InstallContext() };
                installer.Context.Parameters["TargetDir"] = targetDir;
                // DataDir is passed apart from TargetDir; here it is a subfolder, so the expected
                // paths show which of the two the installer used.
                installer.Context.Parameters["DataDir"] = targetDir + "data";
                // One Hashtable goes to both Install and Commit, as the setup host does.
                var state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);

                // The config is opened again after Commit, so the assertions see what was written
                // to disk, not what is cached in memory.
                var config = ConfigurationManager.OpenExeConfiguration(exe);
                Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(targetDir + "data", @"database\DRABELIO_1_4_0.mdb") + ";Persist Security Info=True",
                    config.ConnectionStrings.ConnectionStrings["DRABELIO.Properties.Settings.DRABELIOConnectionString"].ConnectionString);
                Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(targetDir + "data", @"database\DRABELIORef_1_4_0.mdb") + ";Persist Security Info=True",
                    config.ConnectionStrings.ConnectionStrings["DRABELIO.Properties.Settings.DRABELIORefConnectionString"].ConnectionString);
            }
            finally
            {
                // Runs even when an assertion fails, and removes the folder recursively.
                Directory.Delete(targetDir, true);
            }
        }
    }
}
