using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// AutoRun installs the packages that AutoRun.dat beside the exe lists, through the
    /// stand-in installer \Windows\wceload.exe that the device setup lays out.
    /// </summary>
    [Collection("UI")]
    public class AutoRunTests : IDisposable
    {
        /// <summary>
        /// FormProgress serves only to reach the AutoRun assembly; its folder is where AutoRun.dat
        /// and the packages are written.
        /// </summary>
        static readonly Assembly autoRun = typeof(AutoRun.FormProgress).Assembly;
        static readonly string folder = Path.GetDirectoryName(autoRun.Location);
        static readonly string datFile = Path.Combine(folder, "AutoRun.dat");

        public AutoRunTests()
        {
            // xUnit builds a new instance for each test, so both packages are written fresh every
            // time.
            File.WriteAllText(Path.Combine(folder, "good.cab"), "MSCF and the rest of a cabinet");
            File.WriteAllText(Path.Combine(folder, "bad.cab"), "not a cabinet");
        }

        public void Dispose()
        {
            File.Delete(datFile);
        }

        static List<string> RunAutoRun(DialogResult answer, params string[] args)
        {
            // Main is private and static, so both binding flags are needed; args goes in as the
            // one element of the parameter array.
            MethodInfo main = autoRun.GetType("AutoRun.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Every box shown while Main runs is answered with the same result.
            return Dialogs.Answer(answer, () => main.Invoke(null, new object[] { args }));
        }

        [Fact]
        public void InstallsEachSilentEntryAndCountsThem()
        {
            // One entry with the silent option: no install question, only the final count of 1.
            File.WriteAllText(datFile, "good.cab -silent\n");

            List<string> boxes = RunAutoRun(DialogResult.OK);

            Assert.Equal(new[] { "Information: Installation of 1 CAB-Files was successfull!" }, boxes);
        }

        [Fact]
        public void UninstallEndsBeforeAutoRunDatIsRead()
        {
            // Without AutoRun.dat, the "uninstall" argument still shows no box, while a run
            // without arguments reports the missing file.
            File.Delete(datFile);

            Assert.Empty(RunAutoRun(DialogResult.OK, "uninstall"));
            Assert.Equal(new[] { "Error: Couldn't find 'AutoRun.dat' for the Installation!" }, RunAutoRun(DialogResult.OK));
        }

        [Fact]
        public void OptionIsComparedIgnoringCase()
        {
            // The box is answered with Cancel, so an install question, had one been shown, would
            // appear in the list; none does, and the install still counts.
            File.WriteAllText(datFile, "good.cab -SILENT\n");

            List<string> boxes = RunAutoRun(DialogResult.Cancel);

            Assert.DoesNotContain(boxes, box => box.StartsWith("Installation: "));
            Assert.Contains("Information: Installation of 1 CAB-Files was successfull!", boxes);
        }

        [Fact]
        public void FailedInstallIsReportedAndNotCounted()
        {
            // Without an option the install question is asked and answered OK; bad.cab makes the
            // installer exit 1, and no count box follows the warning.
            File.WriteAllText(datFile, "bad.cab\n");

            List<string> boxes = RunAutoRun(DialogResult.OK);

            Assert.Equal(new[] {
                "Installation: Install bad.cab? This could take a few minutes!",
                "Warning: Installation of bad.cab failed!" }, boxes);
        }
    }
}
