/*
 * xUnit tests that get a cash drawer service object through PosExplorer and check it by its
 * properties, its PosControlException codes and messages, and the StatusUpdate and DirectIO events
 * it raises. Each test works inside its own Workspace, disposed by the using block, and closes the
 * drawer before leaving. Handlers add every raw status to a list, so a test can assert both which
 * events fired and their order, including the case where events are held back while frozen.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.PointOfService;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>The cash drawer's service object, and through it what all four service objects share.</summary>
    public class CashDrawerTests
    {
        [Fact]
        public void OpenDrawerReportsTheDrawerOpenAndWaitForDrawerCloseReportsItClosed()
        {
            using (Workspace workspace = new Workspace())
            {
                CashDrawer drawer = workspace.Enabled<CashDrawer>("CashDrawer", "CashDrawer1");
                List<int> statuses = new List<int>();
                drawer.StatusUpdateEvent += (sender, e) => statuses.Add(e.Status);
                Assert.True(drawer.CapStatus);
                drawer.OpenDrawer();
                Assert.True(drawer.DrawerOpened);
                // In UPOS these four arguments are the beep timeout, frequency, duration and
                // delay. The test relies only on the call returning with the drawer reported
                // closed.
                drawer.WaitForDrawerClose(1000, 440, 100, 100);
                Assert.False(drawer.DrawerOpened);
                // Statuses are the raw UPOS codes, 1 for drawer open and 0 for drawer closed, in
                // the order they were raised: one for OpenDrawer, then one for the close.
                Assert.Equal(new[] { 1, 0 }, statuses);
                drawer.Close();
            }
        }

        [Fact]
        public void CallsInTheWrongStateFailWithTheirCodes()
        {
            using (Workspace workspace = new Workspace())
            {
                PosExplorer explorer = new PosExplorer();
                // The instance is created but not opened, so this test can step through every
                // state by hand.
                CashDrawer drawer = (CashDrawer)explorer.CreateInstance(explorer.GetDevice("CashDrawer", "CashDrawer1"));
                // Each failing call below is made in a state that must reject it: Claim while
                // closed, a second Open, enabling while unclaimed, OpenDrawer while disabled, and
                // a second Release.
                Assert.Equal(ErrorCode.Closed, Assert.Throws<PosControlException>(() => drawer.Claim(0)).ErrorCode);
                drawer.Open();
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => drawer.Open()).ErrorCode);
                // The device refuses: its code and message come back in the exception.
                PosControlException notClaimed = Assert.Throws<PosControlException>(() => drawer.DeviceEnabled = true);
                Assert.Equal(ErrorCode.NotClaimed, notClaimed.ErrorCode);
                Assert.Equal("The device is not claimed", notClaimed.Message);
                drawer.Claim(0);
                PosControlException disabled = Assert.Throws<PosControlException>(() => drawer.OpenDrawer());
                Assert.Equal(ErrorCode.Disabled, disabled.ErrorCode);
                Assert.Equal("The device is not enabled", disabled.Message);
                // A property read while disabled fails as well, but its message is the short "not
                // enabled" rather than the method's full sentence.
                Assert.Equal("not enabled", Assert.Throws<PosControlException>(() => drawer.DrawerOpened).Message);
                drawer.Release();
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => drawer.Release()).ErrorCode);
                drawer.Close();
                // State can still be read after Close and reports Closed.
                Assert.Equal(ControlState.Closed, drawer.State);
            }
        }

        [Fact]
        public void StatisticsAreRetrievedUpdatedAndResetByNameAndCategory()
        {
            using (Workspace workspace = new Workspace())
            {
                CashDrawer drawer = workspace.Enabled<CashDrawer>("CashDrawer", "CashDrawer1");
                drawer.OpenDrawer();
                // A single OpenDrawer gives DrawerGoodOpenCount=1, and one statistic comes back as
                // a single name=value pair.
                Assert.Equal("DrawerGoodOpenCount=1", drawer.RetrieveStatistic("DrawerGoodOpenCount"));
                drawer.UpdateStatistics(new[] { new Statistic("HoursPoweredCount", 5), new Statistic("CommunicationErrorCount", 2) });
                // The Upos category lists the two updated counts and DrawerGoodOpenCount in this
                // fixed order. ClaimCount is absent, and the later Manufacturer query shows it
                // belongs to that category.
                Assert.Equal("HoursPoweredCount=5,CommunicationErrorCount=2,DrawerGoodOpenCount=1", drawer.RetrieveStatistics(StatisticCategories.Upos));
                drawer.ResetStatistics(StatisticCategories.Upos);
                // Resetting the Upos category zeroes those three counts but leaves ClaimCount at
                // 1, which sits between CommunicationErrorCount and DrawerGoodOpenCount in the
                // full list.
                Assert.Equal("HoursPoweredCount=0,CommunicationErrorCount=0,ClaimCount=1,DrawerGoodOpenCount=0", drawer.RetrieveStatistics());
                drawer.UpdateStatistics(StatisticCategories.Manufacturer, 7);
                drawer.ResetStatistic("ClaimCount");
                // ClaimCount is the only Manufacturer statistic in this list. It is set to 7 by
                // category and then reset by name, so only 0 is expected here.
                Assert.Equal("ClaimCount=0", drawer.RetrieveStatistics(StatisticCategories.Manufacturer));
                PosControlException unknown = Assert.Throws<PosControlException>(() => drawer.RetrieveStatistics(new[] { "NoSuchCount" }));
                Assert.Equal(ErrorCode.Extended, unknown.ErrorCode);
                // An unknown name fails with Extended, and the test also pins the extended code to
                // 280.
                Assert.Equal(280, unknown.ErrorCodeExtended);
                drawer.Close();
            }
        }

        [Fact]
        public void FirmwareIsComparedAndUpdatedWithProgressEvents()
        {
            using (Workspace workspace = new Workspace())
            {
                CashDrawer drawer = workspace.Enabled<CashDrawer>("CashDrawer", "CashDrawer1");
                List<int> statuses = new List<int>();
                drawer.StatusUpdateEvent += (sender, e) => statuses.Add(e.Status);
                string newer = Path.Combine(workspace.Folder, "newer.fw"), older = Path.Combine(workspace.Folder, "older.fw");
                File.WriteAllText(newer, "112.31.0\n");
                // Each file holds just a version line. The drawer's own version must lie between
                // 99.99.99 and 112.31.0, because the first file compares Newer and the second
                // Older.
                File.WriteAllText(older, "99.99.99\n");
                Assert.Equal(CompareFirmwareResult.Newer, drawer.CompareFirmwareVersion(newer));
                Assert.Equal(CompareFirmwareResult.Older, drawer.CompareFirmwareVersion(older));
                drawer.UpdateFirmware(newer);
                // 2100 and 2200 are the values Types.cs names FirmwareProgress and
                // FirmwareComplete: one progress report, then completion.
                Assert.Equal(new[] { 2100, 2200 }, statuses);
                // After the update the drawer holds the newer file's version, so comparing that
                // file again gives Same.
                Assert.Equal(CompareFirmwareResult.Same, drawer.CompareFirmwareVersion(newer));
                // A firmware file that does not exist fails with NoExist.
                Assert.Equal(ErrorCode.NoExist, Assert.Throws<PosControlException>(() => drawer.UpdateFirmware("missing.fw")).ErrorCode);
                drawer.Close();
            }
        }

        [Fact]
        public void FrozenEventsWaitAndPowerNotifyReportsTheDeviceOnline()
        {
            using (Workspace workspace = new Workspace())
            {
                CashDrawer drawer = workspace.Enabled<CashDrawer>("CashDrawer", "CashDrawer1");
                List<int> statuses = new List<int>();
                drawer.StatusUpdateEvent += (sender, e) => statuses.Add(e.Status);
                drawer.FreezeEvents = true;
                drawer.OpenDrawer();
                // While events are frozen, the open status is held back and no handler runs.
                Assert.Empty(statuses);
                drawer.FreezeEvents = false;
                // Unfreezing delivers the held status 1 at once, before any further call.
                Assert.Equal(new[] { 1 }, statuses);
                // UPOS lets PowerNotify change only while the device is disabled, so the test
                // disables first and re-enables afterwards.
                drawer.DeviceEnabled = false;
                drawer.PowerNotify = PowerNotification.Enabled;
                drawer.DeviceEnabled = true;
                // Re-enabling with power notification on adds 2001, the value PowerState.Online
                // also has, after the earlier open status.
                Assert.Equal(new[] { 1, 2001 }, statuses);
                Assert.Equal(PowerState.Online, drawer.PowerState);
                drawer.Close();
            }
        }

        [Fact]
        public void DirectIOIsAnsweredWithADirectIOEvent()
        {
            using (Workspace workspace = new Workspace())
            {
                CashDrawer drawer = workspace.Enabled<CashDrawer>("CashDrawer", "CashDrawer1");
                DirectIOEventArgs received = null;
                drawer.DirectIOEvent += (sender, e) => received = e;
                DirectIOData result = drawer.DirectIO(5, 7, "hello");
                // The returned data is the data passed in, 7.
                Assert.Equal(7, result.Data);
                Assert.Equal(5, received.EventNumber);
                Assert.Equal(7, received.Data);
                // The event echoes the command as its event number, along with the same data and
                // object.
                Assert.Equal("hello", received.Object);
                // This call differs from the one above only in its object, an int instead of a
                // string, and that alone makes it fail with Failure.
                Assert.Equal(ErrorCode.Failure, Assert.Throws<PosControlException>(() => drawer.DirectIO(5, 7, 3)).ErrorCode);
                drawer.Close();
            }
        }
    }
}
