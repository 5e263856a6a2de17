/*
 * Drives the fiscal printer service object through receipt sequences, fiscal data queries and
 * DirectIO commands, then checks the replies and the text written to the workspace's journal file.
 * The device keeps a printer state, and a call not allowed in the current state fails with
 * extended code 207 and a message naming the command and the state; WrongState checks for that.
 * Counters such as the Z report and receipt numbers are read from the copied journal, so each
 * receipt a test ends raises them for the rest of that test only.
 */
using System;
using Microsoft.PointOfService;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>The fiscal printer's service object and the order of calls that its device keeps.</summary>
    public class FiscalPrinterTests
    {
        /// <summary>
        /// Asserts the out-of-order refusal, ErrorCode.Extended with extended code 207, and returns
        /// the exception so its message can be checked too.
        /// </summary>
        static PosControlException WrongState(Action call)
        {
            PosControlException e = Assert.Throws<PosControlException>(call);
            Assert.Equal(ErrorCode.Extended, e.ErrorCode);
            Assert.Equal(207, e.ErrorCodeExtended);
            return e;
        }

        /// <summary>
        /// Sends a one-element string array through DirectIO and expects Data to echo the command
        /// number and Object to be a string array whose first element is the answer; any other
        /// Object type makes the cast throw InvalidCastException.
        /// </summary>
        static string Reply(FiscalPrinter printer, int command, string input)
        {
            DirectIOData result = printer.DirectIO(0, command, new[] { input });
            Assert.Equal(command, result.Data);
            return ((string[])result.Object)[0];
        }

        [Fact]
        public void ReceiptCallsOutOfOrderAreRefusedByTheDevice()
        {
            using (Workspace workspace = new Workspace())
            {
                FiscalPrinter printer = workspace.Enabled<FiscalPrinter>("FiscalPrinter", "FiscalPrinter1");
                // Before any receipt begins the printer is in state 1, and an item is refused with
                // exactly this message.
                Assert.Equal("ITEM is not allowed in printer state 1", WrongState(() => printer.PrintRecItem("ITEM", 10, 1000, 0, 10, "")).Message);
                printer.BeginFiscalReceipt(true);
                WrongState(() => printer.BeginFiscalReceipt(true));
                WrongState(() => printer.BeginNonFiscal());
                printer.PrintRecItem("ITEM", 10, 1000, 0, 10, "");
                // Ending straight after an item is refused, as is a not-paid line before the
                // total; after PrintRecTotal, items are refused and not-paid is allowed.
                WrongState(() => printer.EndFiscalReceipt(false));
                WrongState(() => printer.PrintRecNotPaid("NOT PAID", 5));
                printer.PrintRecTotal(10, 4, "CASH");
                WrongState(() => printer.PrintRecItem("ITEM", 10, 1000, 0, 10, ""));
                // A total of 10 paid with 4 leaves 6 unpaid, which this line records and the
                // journal later shows as 6.00.
                printer.PrintRecNotPaid("NOT PAID", 6);
                printer.EndFiscalReceipt(false);
                WrongState(() => printer.PrintNormal(FiscalPrinterStations.Receipt, "TEXT"));
                printer.BeginNonFiscal();
                // ResetPrinter leaves the non-fiscal document so a fiscal receipt can begin again;
                // the journal afterwards holds a DOCUMENT CANCELLED line.
                printer.ResetPrinter();
                printer.BeginFiscalReceipt(true);
                printer.Close();
                Assert.Matches(@"NOT PAID +NOT PAID +6\.00", workspace.Journal);
                Assert.Contains("*** DOCUMENT CANCELLED ***", workspace.Journal);
            }
        }

        [Fact]
        public void ReceiptsAndZReportsAreCountedFromTheJournal()
        {
            using (Workspace workspace = new Workspace())
            {
                FiscalPrinter printer = workspace.Enabled<FiscalPrinter>("FiscalPrinter", "FiscalPrinter1");
                // The copied journal already holds two Z reports and no receipt since the last
                // one, so the counters start at 0002 and 0000 as four-digit zero-padded strings.
                Assert.Equal("0002", printer.GetData(FiscalData.ZReport, 0).Data);
                Assert.Equal("0000", printer.GetData(FiscalData.FiscalReceipt, 0).Data);
                // The printer id is expected to be eleven characters long.
                Assert.Equal(11, printer.GetData(FiscalData.PrinterId, 0).Data.Length);
                Assert.True((DateTime.Now - printer.GetDate()).TotalMinutes < 2);
                printer.BeginFiscalReceipt(true);
                printer.PrintRecItem("ITEM", 10, 1000, 0, 10, "");
                printer.PrintRecTotal(10, 10, "CASH");
                printer.EndFiscalReceipt(false);
                Assert.Equal("0001", printer.GetData(FiscalData.FiscalReceipt, 0).Data);
                // Ending the receipt writes a #S line and a #D line, each with a fourteen-digit
                // timestamp, followed by the receipt text with the new number 0001.
                Assert.Matches(@"#S 3 \d{14}\n#D 3 1 \d{14}\nFISCAL RECEIPT 0001", workspace.Journal);
                printer.Close();
            }
        }

        [Fact]
        public void DirectIORepliesReachTheCallerAndFollowTheReceipts()
        {
            using (Workspace workspace = new Workspace())
            {
                FiscalPrinter printer = workspace.Enabled<FiscalPrinter>("FiscalPrinter", "FiscalPrinter1");
                // Command 1138 with 01 answers 010 on a printer not set up as RT; the last test
                // expects the third character to become 1 when it is.
                Assert.Equal("010", Reply(printer, 1138, "01"));
                Assert.Equal("01", printer.DirectIO(0, 1074, "01").Object.ToString().Substring(0, 2));
                printer.BeginFiscalReceipt(true);
                printer.PrintRecItem("ITEM", 25, 1000, 0, 25, "");
                printer.PrintRecTotal(25, 25, "CASH");
                printer.EndFiscalReceipt(false);
                string today = DateTime.Now.ToString("ddMMyyyy"), printerId = "ME199X01234";
                // The 9205 query is built from a leading digit, the printer id, today's date as
                // ddMMyyyy and two four-digit numbers; the query naming 0001 answers 0 before the
                // 1078 command and 2 after it, while the one naming 0002 answers 1.
                Assert.Equal("0", Reply(printer, 9205, "1" + printerId + today + "0001" + "0003"));
                Assert.Equal("1", Reply(printer, 9205, "1" + printerId + today + "0002" + "0003"));
                Assert.Equal("01", Reply(printer, 1078, "0140001REFUND 0003 0001 " + today + " " + printerId));
                Assert.Equal("2", Reply(printer, 9205, "1" + printerId + today + "0001" + "0003"));
                Assert.Equal("0", Reply(printer, 9205, "2" + printerId + today + "0001" + "0003"));
                printer.BeginFiscalReceipt(true);
                printer.PrintRecRefund("REFUND", 25, 0);
                printer.PrintRecTotal(25, 25, "CASH");
                printer.EndFiscalReceipt(false);
                // Each 2050 reply starts with the four digits sent; the two calls check it after
                // the refund receipt and again after the 1078 void request.
                Assert.Equal("36000000250000", Reply(printer, 2050, "3600"));
                Assert.Equal("01", Reply(printer, 1078, "0140001VOID 0003 0001 " + today + " " + printerId));
                Assert.Equal("39000000250000", Reply(printer, 2050, "3900"));
                // An unknown DirectIO command is Illegal, and a 1078 request with other numbers
                // and an id of x is refused with extended code 207.
                Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(() => printer.DirectIO(0, 4242, new[] { "01" })).ErrorCode);
                Assert.Equal(207, Assert.Throws<PosControlException>(() => Reply(printer, 1078, "0140001VOID 0009 0001 " + today + " x")).ErrorCodeExtended);
                printer.Close();
            }
        }

        [Fact]
        public void AnRtPrinterReportsItsTypeInTheStatusReply()
        {
            using (Workspace workspace = new Workspace())
            {
                // The RT setting takes effect through a process environment variable, so finally
                // clears it and later tests in the same process get the non-RT printer again.
                Environment.SetEnvironmentVariable("FISCALPRINTER_RT_MODEL", "1");
                try
                {
                    FiscalPrinter printer = workspace.Enabled<FiscalPrinter>("FiscalPrinter", "FiscalPrinter1");
                    string reply = Reply(printer, 1138, "01");
                    Assert.True(reply.Length >= 30);
                    // An RT reply is at least 30 characters long and has 1 as its third character,
                    // where the non-RT reply 010 has 0.
                    Assert.Equal('1', reply[2]);
                    printer.Close();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("FISCALPRINTER_RT_MODEL", null);
                }
            }
        }
    }
}
