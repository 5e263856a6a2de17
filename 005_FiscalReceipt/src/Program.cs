/*
 * Drives a fiscal printer from the console through the Microsoft.PointOfService library, in one
 * pass. The constructor opens, claims and enables the device named FiscalPrinter1, prints and
 * queries, and then disables, releases and closes it. A first DirectIO reply chooses one of two
 * paths. The longer path prints a sale and collects the printer ID, date, Z report and receipt
 * numbers into strings for the returnable and voidable DirectIO checks, then prints refund and
 * void documents and reads their totals. The other path prints one receipt that exercises many
 * line types. posCommonFP serves both the DirectIO calls and its FiscalPrinter cast, the status
 * handler logs events throughout, and any exception ends the run with exit code 1.
 */
using System;
using System.Globalization;
using Microsoft.PointOfService;

namespace FiscalReceipt
{
    /// <summary>
    /// Holds the device objects for the single run that the constructor performs; nothing else
    /// creates or uses an instance.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Device discovery object; it lives only to look up and instantiate the printer in the
        /// constructor.
        /// </summary>
        private PosExplorer posExplorer;
        /// <summary>
        /// The one control instance; DirectIO is called on it as PosCommon, while fiscal methods go
        /// through its FiscalPrinter cast.
        /// </summary>
        private PosCommon posCommonFP;

        /// <summary>
        /// Everything happens inside the constructor, so creating the object runs the whole
        /// sequence before the process exits.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("Setting [STAThread] ");
            new Program();
            // Exits with whatever the constructor left in Environment.ExitCode: 1 if the catch
            // block ran, otherwise the default 0.
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// Setup must run in the order Open, Claim, enable and reset before any receipt call, and
        /// teardown mirrors it in reverse at the end. Every failing call lands in the single catch
        /// below, so nothing after a throw runs, teardown included.
        /// </summary>
        public Program()
        {
            try
            {
                posExplorer = new PosExplorer();

                //Get the device ("FiscalPrinter1")
                DeviceInfo deviceInfo = posExplorer.GetDevice("FiscalPrinter", "FiscalPrinter1");
                // The status handler is attached right after the instance is created, before Open,
                // so it is already in place for every later device call.
                posCommonFP = posExplorer.CreateInstance(deviceInfo);
                posCommonFP.StatusUpdateEvent += new StatusUpdateEventHandler(co_OnStatusUpdateEvent);

                // Throws InvalidCastException, handled by the catch below, if the configured
                // device is not a FiscalPrinter.
                FiscalPrinter fiscalPrinterFP = (FiscalPrinter)posCommonFP;

                Console.WriteLine("Performing Open() method ");
                fiscalPrinterFP.Open();

                Console.WriteLine("Performing Claim() method ");
                // Claim waits up to 1000 milliseconds for exclusive access before it fails with a
                // PosControlException.
                fiscalPrinterFP.Claim(1000);

                Console.WriteLine("Setting DeviceEnabled property ");
                fiscalPrinterFP.DeviceEnabled = true;

                Console.WriteLine("Performing ResetPrinter() method ");
                fiscalPrinterFP.ResetPrinter();

                // Test DirectIO()
                string[] pInData = new string[1];
                // pInData has one element that is overwritten before each DirectIO call. pOutData
                // is replaced each time by the reply's Object, cast to string[], and only element
                // 0 is read.
                string[] pOutData = new string[1];

                bool isRTModel = false;
                string strRTType = "";
                string strPrinterId = "";
                string strNumRT = "";
                string strDate;
                string strZRep = "";
                string strRecNum = "";

                int varReturnable;
                int varVoidable;

                //
                // (RT status)
                //
                Console.WriteLine("DirectIO (RT status)");
                pInData[0] = "01";
                DirectIOData result = posCommonFP.DirectIO(0, 1138, pInData);
                int iData = result.Data;
                Console.WriteLine("DirectIO(): iData = " + iData);            
                pOutData = (string[])result.Object;
                Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                // The reply length alone picks the path: 30 or more characters means RT model, and
                // the character at index 2 is kept as the RT type for the printer ID built below.
                if (pOutData[0].Length >= 30)
                {
                    Console.WriteLine("Printer is RT model");
                    isRTModel = true;
                    strRTType = pOutData[0].Substring(2, 1);
                    Console.WriteLine("RT type: " + strRTType);
                }
                else
                {
                    Console.WriteLine("Printer is NOT RT model");
                }

                if (isRTModel)
                {
                    Console.WriteLine("Performing BeginFiscalReceipt() method ");
                    // First sale receipt of the RT path; its receipt number, read further down, is
                    // the one the returnable check refers to.
                    fiscalPrinterFP.BeginFiscalReceipt(true);

                    Console.WriteLine("Performing PrintRecItem() method ");
                    fiscalPrinterFP.PrintRecItem("ITEM", 10000, 1000, 3, 10000, "");

                    Console.WriteLine("Performing PrintRecTotal() method ");
                    fiscalPrinterFP.PrintRecTotal(10000, 10000, "0CASH");

                    Console.WriteLine("Performing EndFiscalReceipt() method ");
                    fiscalPrinterFP.EndFiscalReceipt(false);

                    //
                    // GetData() (Get printer ID)
                    //
                    Console.WriteLine("Get Data (Printer ID)");
                    FiscalDataItem fiscalDataItemFP = fiscalPrinterFP.GetData(FiscalData.PrinterId, 0);
                    strPrinterId = fiscalDataItemFP.Data;
                    Console.WriteLine("Returned printerId: " + strPrinterId);
                    // Rearranges the returned ID. For example "AB12345678" with RT type t gives L2
                    // "12", ForA "AB", N6 "345678", so strNumRT = "12tAB345678". The ID needs at
                    // least 10 characters or Substring throws.
                    string strForA = strPrinterId.Substring(0,2);
                    string strN6 = strPrinterId.Substring(4, 6);
                    string strL2 = strPrinterId.Substring(2, 2);
                    strNumRT = strL2 + strRTType + strForA + strN6;
                    Console.WriteLine("Printer Id: " + strNumRT);

                    //
                    // GetDate() (Get date)
                    //
                    Console.WriteLine("Performing GetDate() method ");
                    DateTime dt = fiscalPrinterFP.GetDate();
                    // strPrinterId is reused here to hold the formatted date. strNumRT has already
                    // been built, so the ID value is no longer needed.
                    strPrinterId = dt.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    Console.WriteLine("Date: " + strPrinterId);
                    // The invariant culture keeps "/" and ":" at fixed positions, so characters
                    // 0-1, 3-4 and 6-9 give day, month and year, turning "dd/MM/yyyy HH:mm:ss"
                    // into "ddMMyyyy".
                    strDate = strPrinterId.Substring(0,2) + strPrinterId.Substring(3, 2) + strPrinterId.Substring(6, 4);
                    Console.WriteLine("Date: " + strDate);

                    //
                    // GetData() (Get ZRep number)
                    //
                    Console.WriteLine("Get Data (Z Report)");
                    FiscalDataItem fiscalDataItemFP2 = fiscalPrinterFP.GetData(FiscalData.ZReport, 0);
                    strZRep = fiscalDataItemFP2.Data;
                    // The stored value is one past the printer's reported Z report number. For
                    // example "41" becomes 42, formatted "0042"; a value of 9999 or more yields
                    // five or more digits. Non-numeric data makes int.Parse throw.
                    int iValue = int.Parse(strZRep) + 1;
                    strZRep = iValue.ToString("0000");
                    Console.WriteLine("Z Report: " + strZRep);

                    //
                    // GetData() (Get receipt number)
                    //
                    Console.WriteLine("Get Data (Fiscal Rec)");
                    FiscalDataItem fiscalDataItemFP3 = fiscalPrinterFP.GetData(FiscalData.FiscalReceipt, 0);
                    strRecNum = fiscalDataItemFP3.Data;
                    // Read after the first sale receipt ends, so it numbers that receipt. It is
                    // re-read only after the second sale, before the voidable check.
                    Console.WriteLine("Rec Num: " + strRecNum);

                    //
                    // (Document returnable)
                    //
                    Console.WriteLine("DirectIO (Check document is returnable)");
                    // The fields are joined without separators in the order ID, date, receipt, Z
                    // report, behind a leading "1". The voidable query below uses the same layout
                    // with "2", so that digit is the only difference between the two checks.
                    pInData[0] = "1" + strNumRT + strDate + strRecNum + strZRep;
                    result = posCommonFP.DirectIO(0, 9205, pInData);
                    iData = result.Data; 
                    Console.WriteLine("DirectIO(): iData = " + iData);
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);
                    // Reply 0 is reported as returnable and anything else as not. The outcome is
                    // only printed, and the refund steps below run either way; non-numeric replies
                    // make int.Parse throw.
                    varReturnable = int.Parse(pOutData[0]);
                    if (varReturnable == 0)
                    {
                        Console.WriteLine("Document returnable");
                    }
                    else
                    {
                        Console.WriteLine("Document NOT returnable");
                    }

                    //
                    // (Return document print)
                    //
                    Console.WriteLine("DirectIO (Return document print)");
                    // Unlike the check above, this text separates its fields with single spaces
                    // and orders them Z report, receipt, date, ID after the fixed prefix.
                    pInData[0] = "0140001REFUND " + strZRep + " " + strRecNum + " " + strDate + " " + strNumRT;
                    result = posCommonFP.DirectIO(0, 1078, pInData);
                    iData = result.Data;
                   Console.WriteLine("DirectIO(): iData = " + iData);
                   pOutData = (string[])result.Object;
                   Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    fiscalPrinterFP.BeginFiscalReceipt(true);
                    // The refund receipt is opened only after the DirectIO call above and repeats
                    // the sold item's amount 10000 and VAT index 3.
                    fiscalPrinterFP.PrintRecRefund("ITEM REFUND", 10000, 3);
                    fiscalPrinterFP.PrintRecTotal(10000, 10000, "0CASH");
                    fiscalPrinterFP.EndFiscalReceipt(false);

                    Console.WriteLine("Performing BeginFiscalReceipt() method ");
                    // A second identical sale, whose new receipt number becomes the target of the
                    // voidable check.
                    fiscalPrinterFP.BeginFiscalReceipt(true);

                    Console.WriteLine("Performing PrintRecItem() method ");
                    fiscalPrinterFP.PrintRecItem("ITEM", 10000, 1000, 3, 10000, "");

                    Console.WriteLine("Performing PrintRecTotal() method ");
                    fiscalPrinterFP.PrintRecTotal(10000, 10000, "0CASH");

                    Console.WriteLine("Performing EndFiscalReceipt() method ");
                    fiscalPrinterFP.EndFiscalReceipt(false);

                    //
                    // GetData() (Get receipt number)
                    //
                    Console.WriteLine("Get Data (Fiscal Rec)");
                    FiscalDataItem fiscalDataItemFP4 = fiscalPrinterFP.GetData(FiscalData.FiscalReceipt, 0);
                    strRecNum = fiscalDataItemFP4.Data;
                    Console.WriteLine("Rec Num: " + strRecNum);

                    //
                    // (Document voidable)
                    //
                    Console.WriteLine("DirectIO (Check document is voidable)");
                    // strZRep is not re-read, so this query carries the same Z report value as the
                    // returnable check, with the receipt number just updated.
                    pInData[0] = "2" + strNumRT + strDate + strRecNum + strZRep;
                    result = posCommonFP.DirectIO(0, 9205, pInData);
                    iData = result.Data;
                    Console.WriteLine("DirectIO(): iData = " + iData);
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);
                    // As with the returnable check, 0 means voidable and the void print below runs
                    // regardless of the answer.
                    varVoidable = int.Parse(pOutData[0]);
                    if (varVoidable == 0)
                    {
                        Console.WriteLine("Document voidable");
                    }
                    else
                    {
                        Console.WriteLine("Document NOT voidable");
                    }

                    //
                    // (Void document print)
                    //
                    Console.WriteLine("DirectIO (Void document print)");
                    // Same field layout as the refund text, with VOID in place of REFUND; no
                    // fiscal receipt follows this call.
                    pInData[0] = "0140001VOID " + strZRep + " " + strRecNum + " " + strDate + " " + strNumRT;
                    result = posCommonFP.DirectIO(0, 1078, pInData);
                    iData = result.Data; 
                   Console.WriteLine("DirectIO(): iData = " + iData);
                   pOutData = (string[])result.Object;
                   Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    //
                    // (Return docuement totals)
                    //
                    Console.WriteLine("DirectIO (Return documents totals)");
                    // Daily
                    Console.WriteLine("Daily");
                    // Four DirectIO 2050 queries follow, differing only in this input value; the
                    // console labels pair 3600 and 3800 with return documents and 3700 and 3900
                    // with void documents, daily and grand total.
                    pInData[0] = "3600";
                    result = posCommonFP.DirectIO(0, 2050, pInData);
                    iData = result.Data; 
                    Console.WriteLine("DirectIO(): iData = " + iData);
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    // total
                    Console.WriteLine("Grand total");
                    pInData[0] = "3800";
                    result = posCommonFP.DirectIO(0, 2050, pInData);
                    iData = result.Data; 
                    Console.WriteLine("DirectIO(): iData = " + iData);
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    //
                    // (Void docuement totals)
                    //
                    Console.WriteLine("DirectIO (Void documents totals)");
                    // Daily
                    Console.WriteLine("Daily");
                    pInData[0] = "3700";
                    result = posCommonFP.DirectIO(0, 2050, pInData);
                    iData = result.Data;
                    Console.WriteLine("DirectIO(): iData = " + iData);
              
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    // total
                    Console.WriteLine("Grand total");
                    pInData[0] = "3900";
                    result = posCommonFP.DirectIO(0, 2050, pInData);
                    iData = result.Data; 
                    Console.WriteLine("DirectIO(): iData = " + iData);
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);
                }
                else
                {
                    Console.WriteLine("Performing BeginFiscalReceipt() method ");
                    // Non-RT path: a single receipt that mixes items, adjustments, refunds and
                    // their voids, subtotal adjustments and partial payment, all before
                    // EndFiscalReceipt.
                    fiscalPrinterFP.BeginFiscalReceipt(true);
                    fiscalPrinterFP.PrintRecMessage("RecMessage");
                    for (int i = 0; i < 20; i++)
                    {
                        fiscalPrinterFP.PrintRecItem("TEST ITEM", 10000, 1000, 0, 10000, "");
                    }
                    fiscalPrinterFP.PrintRecItemAdjustment(FiscalAdjustment.AmountSurcharge, "SURC.", 10000, 0);
                    fiscalPrinterFP.PrintRecItemAdjustmentVoid(FiscalAdjustment.AmountSurcharge, "VOID SURC.", 10000, 0);
                    fiscalPrinterFP.PrintRecItemAdjustment(FiscalAdjustment.AmountDiscount, "DISCOUNT", 10000, 0);
                    fiscalPrinterFP.PrintRecItemAdjustmentVoid(FiscalAdjustment.AmountDiscount, "VOID DISCOUNT", 10000, 0);
                    fiscalPrinterFP.PrintRecItemRefund("Item REFUND", 10000, 1000, 0, 10000, "");
                    fiscalPrinterFP.PrintRecItemRefundVoid("Item REFUND VOID", 10000, 1000, 0, 10000, "");
                    fiscalPrinterFP.PrintRecItem("ITEM", 10000, 1000, 2, 10000, "");
                    fiscalPrinterFP.PrintRecItemVoid("ITEM VOID", 10000, 1000, 2, 10000, "");
                    fiscalPrinterFP.PrintRecRefund("REFUND", 10000, 0);
                    fiscalPrinterFP.PrintRecRefundVoid("REFUND VOID", 10000, 0);
                    fiscalPrinterFP.PrintRecItem("ITEM", 10000, 1000, 3, 10000, "");
                    fiscalPrinterFP.PrintRecMessage("RecMessage");
                    fiscalPrinterFP.PrintRecSubtotal(200000);
                    fiscalPrinterFP.PrintRecSubtotalAdjustment(FiscalAdjustment.AmountDiscount, "SUBT DISC", 10000);
                    fiscalPrinterFP.PrintRecSubtotalAdjustVoid(FiscalAdjustment.AmountDiscount, 10000);
                    fiscalPrinterFP.PrintRecSubtotalAdjustment(FiscalAdjustment.AmountSurcharge, "SUBT SURC", 10000);
                    fiscalPrinterFP.PrintRecSubtotalAdjustVoid(FiscalAdjustment.AmountSurcharge, 10000);
                    // 130000 is paid against a total of 230000, and the 100000 not-paid line
                    // equals the remaining difference.
                    fiscalPrinterFP.PrintRecTotal(230000, 130000, "CASH");
                    fiscalPrinterFP.PrintRecNotPaid("NOT PAID", 100000);
                    fiscalPrinterFP.PrintRecMessage("RecMessage");

                    Console.WriteLine("Printing barcode ");
                    // The barcode DirectIO is issued while the receipt is still open, before
                    // EndFiscalReceipt closes it.
                    pInData = new string[1];
                    pInData[0] = "010803111200002801234567890";
                    result = posCommonFP.DirectIO(0, 1075, pInData);
                    iData = result.Data;
                    Console.WriteLine("DirectIO(): iData = " + iData);                
                    pOutData = (string[])result.Object;
                    Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                    Console.WriteLine("Performing EndFiscalReceipt() method ");
                    fiscalPrinterFP.EndFiscalReceipt(false);
                }

                Console.WriteLine("Performing DirectIO() method ");
                pInData = new string[1];
                pInData[0] = "01";
                // Runs on both paths once the branch is done and before teardown; this is the last
                // DirectIO of the sequence.
                DirectIOData result2 = posCommonFP.DirectIO(0, 1074, pInData);
                iData = result2.Data;
                Console.WriteLine("DirectIO(): iData = " + iData);

                pOutData = (string[])result2.Object;
                Console.WriteLine("DirectIO() : iObj = " + pOutData[0]);

                Console.WriteLine("Setting DeviceEnabled property ");
                // Teardown reverses setup: disable, then Release, then Close.
                fiscalPrinterFP.DeviceEnabled = false;

                Console.WriteLine("Performing Release() method ");
                fiscalPrinterFP.Release();

                Console.WriteLine("Performing Close() method ");
                fiscalPrinterFP.Close();
                
            }
            catch (Exception e)
            {
                Console.WriteLine("----- EXCEPTION -----");

                // A PosControlException adds the device's error code and extended code to the
                // output; any other exception prints in full through ToString.
                if (e is PosControlException)
                {
                    PosControlException pe = (PosControlException)e;
                    Console.WriteLine("ErrorCode: " + pe.ErrorCode.ToString());
                    Console.WriteLine("ErrorCodeExtended: " + pe.ErrorCodeExtended.ToString());
                    Console.WriteLine("Message: " + pe.Message);
                }
                else
                {
                    Console.WriteLine(e.ToString());
                }
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// Translates the numeric status of each StatusUpdateEvent into a readable label and prints
        /// it. The local catch keeps a formatting failure from escaping back into the control that
        /// raised the event.
        /// </summary>
        private void co_OnStatusUpdateEvent(object source, StatusUpdateEventArgs d)
        {
            try
            {
                Console.WriteLine(d.ToString());
                string s = "unknown";
                switch (d.Status)
                {

                    // The cases are the code's own mapping of status numbers to names and come in
                    // pairs or groups per subject, such as cover, paper, power and firmware; any
                    // number not listed falls to the default label.
                    case 12:
                        s = "Cover OK";
                        break;

                    case 11:
                        s = "Cover Open";
                        break;

                    case 1001:
                        s = "Idle";
                        break;

                    case 61:
                        s = "Journal Cover OK";
                        break;

                    case 60:
                        s = "Journal Cover Open";
                        break;

                    case 21:
                        s = "Journal Empty";
                        break;

                    case 22:
                        s = "Journal Near Empty";
                        break;

                    case 23:
                        s = "Journal Paper OK";
                        break;

                    case 2002:
                        s = "Power Off";
                        break;

                    case 2003:
                        s = "Power Offline";
                        break;

                    case 2004:
                        s = "Power Off Offline";
                        break;

                    case 2001:
                        s = "Power Online";
                        break;

                    case 63:
                        s = "Receipt Cover OK";
                        break;

                    case 62:
                        s = "Receipt Cover Open";
                        break;

                    case 24:
                        s = "Receipt Empty";
                        break;

                    case 25:
                        s = "Receipt Near Empty";
                        break;

                    case 26:
                        s = "Receipt Paper OK";
                        break;

                    case 65:
                        s = "Slip Cover OK";
                        break;

                    case 64:
                        s = "Slip Cover Open";
                        break;

                    case 27:
                        s = "Slip Empty";
                        break;

                    case 28:
                        s = "Slip Near Empty";
                        break;

                    case 29:
                        s = "Slip Paper OK";
                        break;

                    case 2200:
                        s = "Firmware Complete";
                        break;

                    case 2205:
                        s = "Firmware Complete Device Not Restored";
                        break;

                    case 2203:
                        s = "Firmware Failed Device Needs Firmware";
                        break;

                    case 2201:
                        s = "Firmware Failed Device Ok";
                        break;

                    case 2204:
                        s = "Firmware Failed Device Unknown";
                        break;

                    case 2202:
                        s = "Firmware Failed Device Unrecoverable";
                        break;

                    case 2100:
                        s = "Firmware Progress";
                        break;

                    default:
                        // The raw number is kept in the text, so a code without a case is still
                        // visible in the log.
                        s = "Unexpected status code: " + d.Status.ToString();
                        break;
                }
                Console.WriteLine("Status: " + s);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex);
            }
        }

        
    }
}
