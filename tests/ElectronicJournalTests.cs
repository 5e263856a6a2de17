/*
 * Exercises the electronic journal service object against a fresh copy of the shipped journal in
 * its own Workspace: marker lookup and adding, content queries and prints, erasing and
 * initializing the medium, and asynchronous output with its events. Each test gets the device
 * opened, claimed and enabled from Workspace.Enabled and closes it before the using block ends.
 * Dispose then deletes the folder, so markers added or a medium erased in one test never reach
 * another. The expected markers, timestamps and item names depend on what the shipped journal
 * holds, so editing that file changes what these tests accept.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.PointOfService;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>The electronic journal's service object on a copy of the shipped journal.</summary>
    public class ElectronicJournalTests
    {
        /// <summary>
        /// Returns the thrown exception so callers can check ErrorCode or ErrorCodeExtended;
        /// xUnit's Assert.Throws fails the test if the call returns normally or throws any other
        /// type, a subclass included.
        /// </summary>
        static PosControlException Refused(Action call)
        {
            return Assert.Throws<PosControlException>(call);
        }

        [Fact]
        public void MarkersAreFoundCurrentByNumberAndByDate()
        {
            using (Workspace workspace = new Workspace())
            {
                ElectronicJournal journal = workspace.Enabled<ElectronicJournal>("ElectronicJournal", "ElectronicJournal1");
                // The journal holds two sessions, and the current marker of a type is expected to
                // be the later one, session 2.
                Assert.Equal("SESSION_BEGIN:2", journal.RetrieveCurrentMarker(MarkerType.SessionBegin));
                Assert.Equal("DOCUMENT:1:2", journal.RetrieveMarker(MarkerType.Document, 1, 2));
                // The date argument is yyyyMMdd; an empty fourth argument is accepted and matches
                // by date alone, while a number, as in the next line, narrows the match to that
                // document.
                Assert.Equal("SESSION_END:2", journal.RetrieveMarkerByDateTime(MarkerType.SessionEnd, "20160430", ""));
                Assert.Equal("DOCUMENT:1:2", journal.RetrieveMarkerByDateTime(MarkerType.Document, "20160429", "2"));
                // Marker timestamps come back as fourteen digits, yyyyMMddHHmmss.
                Assert.Equal("20160429120304", journal.RetrieveMarkersDateTime("DOCUMENT:1:2"));
                // A lookup that matches nothing fails with NoExist instead of returning an empty
                // marker.
                Assert.Equal(ErrorCode.NoExist, Refused(() => journal.RetrieveMarker(MarkerType.Document, 9, 9)).ErrorCode);
                Assert.Equal(ErrorCode.NoExist, Refused(() => journal.RetrieveMarkerByDateTime(MarkerType.SessionBegin, "20170101", "")).ErrorCode);

                journal.AddMarker("SHIFT1");
                // A new marker is stamped with the current time, so only the yyyyMMdd prefix is
                // compared, not the seconds.
                Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), journal.RetrieveMarkersDateTime("SHIFT1"));
                // Adding a name that already exists is refused with ErrorCode.Extended and
                // extended code 201, not with a standard code.
                PosControlException existing = Refused(() => journal.AddMarker("SHIFT1"));
                Assert.Equal(ErrorCode.Extended, existing.ErrorCode);
                Assert.Equal(201, existing.ErrorCodeExtended);
                // Closing inside the using block releases the device before Dispose deletes the
                // folder holding its journal.
                journal.Close();
            }
        }

        [Fact]
        public void ContentIsQueriedIntoAFileAndPrintedBack()
        {
            using (Workspace workspace = new Workspace())
            {
                ElectronicJournal journal = workspace.Enabled<ElectronicJournal>("ElectronicJournal", "ElectronicJournal1");
                string file = Path.Combine(workspace.Folder, "second.txt");
                // Content from the second session's begin marker to the journal's end goes to the
                // file: the second session's items appear, the first session's do not, and no '#'
                // character survives, so the journal's # record lines are left out.
                journal.QueryContent(file, "SESSION_BEGIN:2", "TAIL");
                string content = File.ReadAllText(file);
                Assert.Contains("NEWSPAPER", content);
                Assert.DoesNotContain("COFFEE", content);
                Assert.DoesNotContain("#", content);
                // The written file can be printed back, and HEAD and TAIL serve as markers for the
                // journal's start and end.
                journal.PrintContentFile(file);
                journal.PrintContent("HEAD", "DOCUMENT:1:2");
                // A missing file gives NoExist, while a range whose from marker comes after its to
                // marker, or a marker that does not exist, gives Illegal.
                Assert.Equal(ErrorCode.NoExist, Refused(() => journal.PrintContentFile(Path.Combine(workspace.Folder, "none.txt"))).ErrorCode);
                Assert.Equal(ErrorCode.Illegal, Refused(() => journal.PrintContent("SESSION_BEGIN:2", "SESSION_BEGIN:1")).ErrorCode);
                Assert.Equal(ErrorCode.Illegal, Refused(() => journal.QueryContent(file, "NOMARKER", "TAIL")).ErrorCode);
                journal.DeviceEnabled = false;
                // Once DeviceEnabled is false, output methods are refused with Disabled.
                Assert.Equal(ErrorCode.Disabled, Refused(() => journal.PrintContent("HEAD", "TAIL")).ErrorCode);
                journal.Close();
            }
        }

        [Fact]
        public void TheMediumIsErasedInitializedAndMeasured()
        {
            using (Workspace workspace = new Workspace())
            {
                ElectronicJournal journal = workspace.Enabled<ElectronicJournal>("ElectronicJournal", "ElectronicJournal1");
                // The shipped journal's medium is expected to report this id, and its free space
                // is MediumSize minus the journal file's length in bytes.
                Assert.Equal("EJ-000001", journal.MediumId);
                Assert.True(journal.MediumIsAvailable);
                long used = new FileInfo(Path.Combine(workspace.Folder, "journal.txt")).Length;
                Assert.Equal(journal.MediumSize - used, journal.MediumFreeSpace);
                // Initializing a medium that already has an id is Illegal; it only succeeds after
                // EraseMedium.
                Assert.Equal(ErrorCode.Illegal, Refused(() => journal.InitializeMedium("EJ-2")).ErrorCode);

                journal.EraseMedium();
                // After erasing, the id is empty and all of MediumSize is free, and marker calls
                // fail with extended code 204 until the medium is initialized.
                Assert.Equal("", journal.MediumId);
                Assert.Equal(journal.MediumSize, journal.MediumFreeSpace);
                Assert.Equal(204, Refused(() => journal.AddMarker("M1")).ErrorCodeExtended);
                Assert.Equal(204, Refused(() => journal.RetrieveCurrentMarker(MarkerType.Head)).ErrorCodeExtended);

                journal.InitializeMedium("EJ-2");
                Assert.Equal("EJ-2", journal.MediumId);
                // A newly initialized medium still answers HEAD as its current head marker.
                Assert.Equal("HEAD", journal.RetrieveCurrentMarker(MarkerType.Head));
                journal.Close();
            }
        }

        /// <summary>
        /// Polls every 10 ms up to 500 times, about five seconds, and returns quietly on timeout;
        /// the assertion after the call is what fails if the condition never came true.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void AsyncContentCanBeSuspendedResumedAndCancelledAndEndsWithItsEvent()
        {
            using (Workspace workspace = new Workspace())
            {
                ElectronicJournal journal = workspace.Enabled<ElectronicJournal>("ElectronicJournal", "ElectronicJournal1");
                int completed = 0, data = 0, status = 0;
                DeviceErrorEventArgs error = null;
                // Handlers only record into these locals; the test reads them after a fixed sleep
                // or through WaitFor.
                journal.OutputCompleteEvent += (sender, e) => completed = e.OutputId;
                journal.DataEvent += (sender, e) => data++;
                journal.ErrorEvent += (sender, e) => error = e;
                journal.StatusUpdateEvent += (sender, e) => status = e.Status;
                // With AsyncMode on, PrintContent and QueryContent return before the output is
                // done; suspending while nothing is printing is Illegal.
                journal.AsyncMode = true;
                Assert.Equal(ErrorCode.Illegal, Refused(() => journal.SuspendPrintContent()).ErrorCode);

                journal.PrintContent("HEAD", "TAIL");
                // Suspending sets Suspended and raises a MediumSuspended status update; the 400 ms
                // sleep checks that no OutputCompleteEvent arrives meanwhile.
                journal.SuspendPrintContent();
                Assert.True(journal.Suspended);
                Assert.Equal((int)ElectronicJournalStatusUpdate.MediumSuspended, status);
                Thread.Sleep(400);
                Assert.Equal(0, completed);
                journal.ResumePrintContent();
                WaitFor(() => completed != 0);
                // OutputCompleteEvent carries the same OutputId that the control reports for the
                // last asynchronous request.
                Assert.Equal(journal.OutputId, completed);

                string file = Path.Combine(workspace.Folder, "async.txt");
                journal.QueryContent(file, "HEAD", "TAIL");
                // A cancelled query must leave no file behind 400 ms later; the second,
                // uncancelled query signals its end with a DataEvent, not with
                // OutputCompleteEvent.
                journal.CancelQueryContent();
                Thread.Sleep(400);
                Assert.False(File.Exists(file));
                journal.QueryContent(file, "HEAD", "TAIL");
                WaitFor(() => data != 0);
                Assert.True(File.Exists(file));

                // Reversed markers do not throw at the call in async mode; the failure comes back
                // as an ErrorEvent with Illegal at the Output locus.
                journal.PrintContent("TAIL", "HEAD");
                WaitFor(() => error != null);
                Assert.Equal(ErrorCode.Illegal, error.ErrorCode);
                Assert.Equal(ErrorLocus.Output, error.ErrorLocus);
                journal.Close();
            }
        }
    }
}
