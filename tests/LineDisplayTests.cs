/*
 * Checks the line display service object's text buffer, windows, descriptors, glyphs, bitmaps and
 * capability lists by writing through the public API and reading characters back at the cursor.
 * Each test gets the device enabled through the workspace and reads screen content only via At,
 * which moves the cursor as it reads. Window 0 is the 2 by 20 screen; a created window has its own
 * buffer and viewport and may be wider, and CurrentWindow decides which buffer cursor and text
 * calls act on.
 */
using System;
using System.IO;
using Microsoft.PointOfService;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>The line display's service object: a 2 x 20 display with four windows.</summary>
    public class LineDisplayTests
    {
        /// <summary>
        /// Leaves the cursor at row, column of the current window, so a later DisplayText continues
        /// from there.
        /// </summary>
        static char At(LineDisplay display, int row, int column)
        {
            display.CursorRow = row;
            display.CursorColumn = column;
            return (char)display.ReadCharacterAtCursor();
        }

        [Fact]
        public void DisplayedTextIsShownAndReadBack()
        {
            using (Workspace workspace = new Workspace())
            {
                LineDisplay display = workspace.Enabled<LineDisplay>("LineDisplay", "LineDisplay1");
                display.DisplayText("HELLO");
                // Five characters leave the cursor at column 5, just after the text.
                Assert.Equal(5, display.CursorColumn);
                display.DisplayTextAt(1, 15, "WORLD", DisplayTextMode.Reverse);
                Assert.Equal('H', At(display, 0, 0));
                Assert.Equal('W', At(display, 1, 15));
                // Scrolling left by one moves row 0 so the E of HELLO sits at column 0 and WORLD
                // now starts at column 14 of row 1; scrolling up then brings that row to row 0.
                display.ScrollText(DisplayScrollText.Left, 1);
                Assert.Equal('E', At(display, 0, 0));
                display.ScrollText(DisplayScrollText.Up, 1);
                Assert.Equal('W', At(display, 0, 14));
                display.ClearText();
                Assert.Equal(' ', At(display, 0, 14));
                // Row 2 is past the last row of a two-row display, so it is refused as Illegal
                // rather than clipped.
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.DisplayTextAt(2, 0, "X")).ErrorCode);
                display.DeviceEnabled = false;
                Assert.Equal(ErrorCode.Disabled, Assert.Throws<PosControlException>(() => display.DisplayText("X")).ErrorCode);
                display.Close();
            }
        }

        [Fact]
        public void WindowsAreCreatedRefreshedAndDestroyed()
        {
            using (Workspace workspace = new Workspace())
            {
                LineDisplay display = workspace.Enabled<LineDisplay>("LineDisplay", "LineDisplay1");
                Assert.Equal(4, display.DeviceWindows);
                // The arguments are viewport row, column, height and width, then window height and
                // width: a 1 by 10 viewport at row 1, column 10 onto a 1 by 30 window, which
                // becomes current, so Columns reports 30.
                display.CreateWindow(1, 10, 1, 10, 1, 30);
                Assert.Equal(1, display.CurrentWindow);
                Assert.Equal(30, display.Columns);
                display.DisplayText("IN WINDOW");
                // RefreshWindow(0) makes window 0 current again with 20 columns, and the text
                // written in window 1 is not in window 0's buffer at row 1, column 10.
                display.RefreshWindow(0);
                Assert.Equal(20, display.Columns);
                Assert.Equal(' ', At(display, 1, 10));
                // Switching back shows the text kept at the origin of window 1's own buffer.
                display.CurrentWindow = 1;
                Assert.Equal('I', At(display, 0, 0));
                // Destroying makes window 0 current; a second destroy then targets window 0 and is
                // Illegal, and selecting the destroyed window is Illegal too.
                display.DestroyWindow();
                Assert.Equal(0, display.CurrentWindow);
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.DestroyWindow()).ErrorCode);
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.CurrentWindow = 1).ErrorCode);
                // A viewport at column 15 that is 10 wide would end at column 25, past the
                // 20-column screen, so creation is Illegal.
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.CreateWindow(1, 15, 1, 10, 1, 10)).ErrorCode);
                display.Close();
            }
        }

        [Fact]
        public void DescriptorsGlyphsAndBitmapsCheckWhatTheyAreGiven()
        {
            using (Workspace workspace = new Workspace())
            {
                LineDisplay display = workspace.Enabled<LineDisplay>("LineDisplay", "LineDisplay1");
                // Descriptor 7 is accepted and descriptor 8 is Illegal.
                display.SetDescriptor(7, DisplaySetDescriptor.Blink);
                display.ClearDescriptors();
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.SetDescriptor(8, DisplaySetDescriptor.On)).ErrorCode);
                RangeOfCharacters glyphs = Assert.Single(display.CustomGlyphList);
                // There is exactly one glyph range; a code inside it is defined from raw bytes,
                // while High + 1 is Illegal.
                display.DefineGlyph(glyphs.Low + 1, new byte[] { 0x1F, 0x11 });
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.DefineGlyph(glyphs.High + 1, new byte[1])).ErrorCode);
                string bitmap = Path.Combine(workspace.Folder, "logo.bmp");
                // A two-byte file is enough for both bitmap calls to succeed; a missing path is
                // NoExist and bitmap number 21 is Illegal.
                File.WriteAllBytes(bitmap, new byte[] { 0x42, 0x4D });
                display.DisplayBitmap(bitmap, 0, 0);
                display.SetBitmap(1, bitmap, 0, 0);
                Assert.Equal(ErrorCode.NoExist, Assert.Throws<PosControlException>(() => display.DisplayBitmap(bitmap + ".none", 0, 0)).ErrorCode);
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => display.SetBitmap(21, bitmap, 0, 0)).ErrorCode);
                // Capabilities as the service object reports them: two character sets, a fixed
                // block cursor and a single 2 by 20 screen mode.
                Assert.Equal(new[] { 997, 998 }, display.CharacterSetList);
                Assert.Equal(DisplayCursors.Fixed | DisplayCursors.Block, display.CapCursorType);
                DisplayScreenMode mode = Assert.Single(display.ScreenModeList);
                Assert.Equal(2, mode.Rows);
                Assert.Equal(20, mode.Columns);
                display.Close();
            }
        }

        [Fact]
        public void StatusAndDirectIOEventsNeedNoHandler()
        {
            using (Workspace workspace = new Workspace())
            {
                LineDisplay display = workspace.Enabled<LineDisplay>("LineDisplay", "LineDisplay1");
                // PowerNotify is set while the device is disabled, and enabling again with no
                // StatusUpdateEvent handler attached must not throw.
                display.DeviceEnabled = false;
                display.PowerNotify = PowerNotification.Enabled;
                display.DeviceEnabled = true;
                // With no DirectIOEvent handler attached, DirectIO's Data still echoes the command
                // number 7.
                Assert.Equal(7, display.DirectIO(5, 7, "hello").Data);
                display.Close();
            }
        }

        [Fact]
        public void FirmwareOfTheSameVersionComparesAsSame()
        {
            using (Workspace workspace = new Workspace())
            {
                LineDisplay display = workspace.Enabled<LineDisplay>("LineDisplay", "LineDisplay1");
                string same = Path.Combine(workspace.Folder, "same.fw"), later = Path.Combine(workspace.Folder, "later.fw");
                File.WriteAllText(same, "112.30.1");
                File.WriteAllText(later, "113.0.0");
                // The file's text is taken as the version: text equal to the device's compares
                // Same, and 113.0.0 against 112.30.1 compares Later.
                Assert.Equal(CompareFirmwareResult.Same, display.CompareFirmwareVersion(same));
                Assert.Equal(CompareFirmwareResult.Later, display.CompareFirmwareVersion(later));
                display.Close();
            }
        }
    }
}
