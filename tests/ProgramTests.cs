/*
 * Starts each sample program as a separate process in the workspace and checks its exit code,
 * standard output and, where the program writes one, the journal or output file. Programs that
 * open windows run under xvfb-run so they have a display; a message box is found by its exact
 * title with xdotool and dismissed with Return. Expected text such as item lines, barcodes and
 * session markers comes from what the programs print and from the copied journal's two sessions.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>Each program started as its README line says, on the device stand-ins.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// One case per device category, with the category and logical name passed as the program's
        /// two arguments.
        /// </summary>
        [Theory]
        [InlineData("CashDrawer CashDrawer1")]
        [InlineData("ElectronicJournal ElectronicJournal1")]
        [InlineData("LineDisplay LineDisplay1")]
        [InlineData("FiscalPrinter FiscalPrinter1")]
        public void CheckHealthRunsTheInteractiveCheck(string arguments)
        {
            using (Workspace workspace = new Workspace())
            {
                // -a lets xvfb-run pick a free display number rather than one already in use.
                var result = workspace.Run("xvfb-run", "-a mono " + Path.Combine(Workspace.Bin, "CheckHealth.exe") + " " + arguments);
                Assert.Equal(0, result.Item1);
                Assert.Contains("Interactive HCheck: Successful", result.Item2);
                // The output must report that the interactive check succeeded and that the device
                // was closed afterwards.
                Assert.Contains("] closed", result.Item2);
            }
        }

        /// <summary>The box that CheckHealth shows is found by its title and dismissed with Return.</summary>
        static int CheckHealthWithBox(Workspace workspace, string program, string arguments, string title)
        {
            // The program starts in the background, xdotool waits for a visible window titled
            // exactly title, focuses it and presses Return, then the shell waits on the program so
            // its exit code is returned; timeout ends the chain after 120 seconds.
            string script = "mono " + program + " " + arguments + " & pid=$!; xdotool search --sync --onlyvisible --name '^" + title
                + "$' windowfocus --sync key Return; wait $pid";
            return workspace.Run("timeout", "120 xvfb-run -a sh -c \"" + script + "\"").Item1;
        }

        [Fact]
        public void CheckHealthShowsABoxAndFailsOnWrongArgumentsOrAnUnknownDevice()
        {
            using (Workspace workspace = new Workspace())
            {
                string program = Path.Combine(Workspace.Bin, "CheckHealth.exe");
                // A single argument, and then an unknown logical name, each end with a box titled
                // CheckHealth and exit code 1.
                Assert.Equal(1, CheckHealthWithBox(workspace, program, "CashDrawer", "CheckHealth"));
                Assert.Equal(1, CheckHealthWithBox(workspace, program, "CashDrawer CashDrawer9", "CheckHealth"));
            }
        }

        [Fact]
        public void CheckHealthShowsTheOpenErrorWhenTheDeviceCannotBeReached()
        {
            using (Workspace workspace = new Workspace())
            {
                // The program and the driver without the device's access library beside them.
                foreach (string file in new[] { "CheckHealth.exe", "Microsoft.PointOfService.dll", "jpcomivolixFiscalDriver.dll" })
                {
                    // Only these three files are copied into the working folder, and the program
                    // is started from there, so Open fails and a box titled Open Error appears.
                    File.Copy(Path.Combine(Workspace.Bin, file), Path.Combine(workspace.Folder, file));
                }
                Assert.Equal(1, CheckHealthWithBox(workspace, "CheckHealth.exe", "CashDrawer CashDrawer1", "Open Error"));
            }
        }

        [Fact]
        public void FiscalReceiptPrintsTheReceiptOfAPrinterThatIsNotRt()
        {
            using (Workspace workspace = new Workspace())
            {
                // Without the RT variable the program takes its non-RT path; twenty item lines are
                // printed and the not-paid line reaches the journal.
                string output = workspace.RunProgram("FiscalReceipt.exe").Item2;
                Assert.DoesNotContain("EXCEPTION", output);
                Assert.Contains("Printer is NOT RT model", output);
                Assert.Contains("Status: Receipt Paper OK", output);
                Assert.Equal(20, Regex.Matches(output, @"ITEM       TEST ITEM\s+10000\.00").Count);
                Assert.Contains("BARCODE 0803111200002801234567890", output);
                Assert.Contains("Performing Close() method", output);
                Assert.Contains("NOT PAID   NOT PAID", workspace.Journal);
            }
        }

        [Fact]
        public void FiscalReceiptReturnsAndVoidsDocumentsOnAnRtPrinter()
        {
            using (Workspace workspace = new Workspace())
            {
                // The variable is passed only to the child process and makes its printer RT, so
                // the return and void document flow runs and prints its replies as iObj lines.
                string output = workspace.RunProgram("FiscalReceipt.exe", "", "FISCALPRINTER_RT_MODEL=1").Item2;
                Assert.DoesNotContain("EXCEPTION", output);
                Assert.Contains("RT type: 1", output);
                Assert.Contains("Document returnable", output);
                Assert.Contains("RETURN DOCUMENT", output);
                Assert.Contains("Document voidable", output);
                Assert.Contains("VOID DOCUMENT", output);
                Assert.Contains("iObj = 36000100000000", output);
                Assert.Contains("iObj = 39000100000000", output);
                Assert.Contains("Performing Close() method", output);
            }
        }

        [Fact]
        public void NonFiscalReceiptPrintsTwentyLines()
        {
            using (Workspace workspace = new Workspace())
            {
                string output = workspace.RunProgram("NonFiscalReceipt.exe").Item2;
                Assert.DoesNotContain("EXCEPTION", output);
                // Each printed line carries the logical name in brackets, and exactly twenty are
                // expected.
                Assert.Equal(20, Regex.Matches(output, @"\[FiscalPrinter1\] TEST NON FISCAL").Count);
                Assert.Contains("END OF NON FISCAL DOCUMENT", output);
            }
        }

        [Fact]
        public void OpenDrawerOpensTheDrawerAndItsHandlerPrintsTheStatus()
        {
            using (Workspace workspace = new Workspace())
            {
                string output = workspace.RunProgram("OpenDrawer.exe").Item2;
                Assert.DoesNotContain("EXCEPTION", output);
                // The drawer is reported closed before it opens, and the status line comes from
                // the program's status event handler.
                Assert.Contains("DrawerOpened: False", output);
                Assert.Contains("[CashDrawer1] drawer opened", output);
                Assert.Contains("Status: Status Open", output);
            }
        }

        [Fact]
        public void QueryContentPrintsAndWritesTheFirstSession()
        {
            using (Workspace workspace = new Workspace())
            {
                // The program queries the first session, from SESSION_BEGIN:1 up to
                // SESSION_BEGIN:2, echoing content lines and writing fileName.txt in the working
                // folder; the second session's NEWSPAPER must not be in that file.
                string output = workspace.RunProgram("QueryContent.exe").Item2;
                Assert.DoesNotContain("EXCEPTION", output);
                Assert.Contains("From: SESSION_BEGIN:1", output);
                Assert.Contains("To: SESSION_BEGIN:2", output);
                Assert.Contains("[ElectronicJournal1] ITEM       SANDWICH", output);
                Assert.Contains("Status: Medium Inserted", output);
                string written = File.ReadAllText(Path.Combine(workspace.Folder, "fileName.txt"));
                Assert.Contains("COFFEE", written);
                Assert.Contains("SANDWICH", written);
                Assert.DoesNotContain("NEWSPAPER", written);
            }
        }
    }
}
