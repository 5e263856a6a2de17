/*
 * Runs one fiscal printer through a complete POS for .NET session. It looks the device up by name,
 * then opens, claims and enables it, resets it, prints a twenty-line non-fiscal receipt, and
 * finally disables, releases and closes it. All of this happens inside the Program constructor;
 * Main only triggers it and then exits with the exit code the constructor left. While the session
 * runs, the device raises status events, and the handler translates each code into text and prints
 * it. If any exception occurs, the sequence stops, the error details are printed, the exit code
 * becomes 1, and the finally block closes the device if it is still open.
 */
using System;
using Microsoft.PointOfService;

namespace NonFiscalReceipt
{
    class Program
    {
        // Status codes reported by the fiscal printer
        private const int StatusCoverOpen = 11;
        private const int StatusCoverOk = 12;
        private const int StatusJournalEmpty = 21;
        private const int StatusJournalNearEmpty = 22;
        private const int StatusJournalPaperOk = 23;
        private const int StatusReceiptEmpty = 24;
        private const int StatusReceiptNearEmpty = 25;
        private const int StatusReceiptPaperOk = 26;
        private const int StatusSlipEmpty = 27;
        private const int StatusSlipNearEmpty = 28;
        private const int StatusSlipPaperOk = 29;
        private const int StatusJournalCoverOpen = 60;
        private const int StatusJournalCoverOk = 61;
        private const int StatusReceiptCoverOpen = 62;
        private const int StatusReceiptCoverOk = 63;
        private const int StatusSlipCoverOpen = 64;
        private const int StatusSlipCoverOk = 65;
        private const int StatusIdle = 1001;
        private const int StatusPowerOnline = 2001;
        private const int StatusPowerOff = 2002;
        private const int StatusPowerOffline = 2003;
        private const int StatusPowerOffOffline = 2004;
        private const int StatusFirmwareProgress = 2100;
        private const int StatusFirmwareComplete = 2200;
        private const int StatusFirmwareFailedDeviceOk = 2201;
        private const int StatusFirmwareFailedDeviceUnrecoverable = 2202;
        private const int StatusFirmwareFailedDeviceNeedsFirmware = 2203;
        private const int StatusFirmwareFailedDeviceUnknown = 2204;
        private const int StatusFirmwareCompleteDeviceNotRestored = 2205;

        /// <summary>
        /// Created first in the constructor and used there only to find the named device and create
        /// its control object.
        /// </summary>
        private PosExplorer posExplorer;
        /// <summary>
        /// Stays null if creating the explorer, finding the device or creating the instance throws,
        /// so the finally block skips Close in those cases.
        /// </summary>
        PosCommon posCommonFP;

        [STAThread]
        private static void Main(string[] args)
        {
            Console.WriteLine("Setting [STAThread] ");
            // The constructor performs the whole session, and the instance is not used afterwards.
            Program program = new Program();
            // ExitCode is 0 unless the constructor's catch block set it to 1, so the process
            // reports failure only when an exception reached that block.
            Environment.Exit(Environment.ExitCode);
        }

        public Program()
        {
            try
            {
                posExplorer = new PosExplorer();

                // Get device and create instance
                DeviceInfo device = posExplorer.GetDevice("FiscalPrinter", "FiscalPrinter1");
                // Status events can only be delivered once the handler below is attached to this
                // instance.
                posCommonFP = posExplorer.CreateInstance(device);

                // Register for status updates
                posCommonFP.StatusUpdateEvent += new StatusUpdateEventHandler(co_OnStatusUpdateEvent);

                // Use FiscalPrinter interface
                FiscalPrinter printer = (FiscalPrinter)posCommonFP;

                ///////////////////////////////////////////////////////////
                // Call POSCommon methods

                Console.WriteLine("Performing Open() method ");
                // Open has to come before Claim and enabling, and shutdown undoes these three
                // steps in reverse order.
                printer.Open();

                Console.WriteLine("Performing Claim() method ");
                // The argument is a timeout in milliseconds; if the device cannot be claimed
                // within that time, Claim throws and the catch block reports the error.
                printer.Claim(1000);

                Console.WriteLine("Setting DeviceEnabled property ");
                // Output methods such as ResetPrinter and PrintNormal require the device to be
                // enabled, so this must happen before them.
                printer.DeviceEnabled = true;

                ///////////////////////////////////////////////////////////
                // Call FiscalPrinter methods

                Console.WriteLine("Performing ResetPrinter() method ");
                // Puts the printer into a known state before the non-fiscal document begins.
                printer.ResetPrinter();

                Console.WriteLine("Performing BeginNonFiscal() method ");
                // The PrintNormal calls between this call and EndNonFiscal form a single
                // non-fiscal document.
                printer.BeginNonFiscal();

                // Print 20 lines.
                for (int i = 1; i < 21; i++)
                {
                    // The loop index runs from 1 through 20, so exactly twenty identical lines go
                    // to the receipt station; the index itself is not printed.
                    printer.PrintNormal(FiscalPrinterStations.Receipt, "TEST NON FISCAL");
                }

                Console.WriteLine("Performing EndNonFiscal() method ");
                printer.EndNonFiscal();

                ///////////////////////////////////////////////////////////
                // POSCommon shutdown methods

                Console.WriteLine("Setting DeviceEnabled property ");
                // Disabling, releasing the claim and then closing mirrors the startup order in
                // reverse.
                printer.DeviceEnabled = false;

                Console.WriteLine("Performing Release() method ");
                printer.Release();

                Console.WriteLine("Performing Close() method ");
                // After this the state is Closed, so the finally block does nothing on a
                // successful run.
                printer.Close();
            }
            catch (Exception exe)
            {
                Console.WriteLine("----- EXCEPTION -----");
                // A PosControlException carries the device's error code and extended code. Any
                // other exception is printed in full, for example an invalid cast if the named
                // device is not a fiscal printer.
                if (exe is PosControlException)
                {
                    PosControlException poe = (PosControlException)exe;
                    Console.WriteLine("ErrorCode: " + poe.ErrorCode);
                    Console.WriteLine("ErrorCodeExtended: " + poe.ErrorCodeExtended);
                    Console.WriteLine("Message: " + poe.Message);
                }
                else
                {
                    Console.WriteLine(exe.ToString());
                }
                // Main reads this when it exits.
                Environment.ExitCode = 1;
            }
            finally
            {
                // Close also disables and releases the printer, so a failed run leaves no claim held.
                if (posCommonFP != null && posCommonFP.State != ControlState.Closed)
                    posCommonFP.Close();
            }
        }

        /// <summary>
        /// Runs whenever the device reports a status change. It first prints the raw event
        /// arguments, then a readable name for the code.
        /// </summary>
        private void co_OnStatusUpdateEvent(object source, StatusUpdateEventArgs d)
        {
            try
            {
                Console.WriteLine(d.ToString());
                // This initial value is always overwritten, because the default branch assigns a
                // message too.
                string message = "unknown";

                // Each case matches one of the constants at the top of the class. Any other value
                // is printed with its number, so codes without a case still show up.
                switch (d.Status)
                {
                    case StatusCoverOk:
                        message = "Cover OK"; break;
                    case StatusCoverOpen:
                        message = "Cover Open"; break;
                    case StatusIdle:
                        message = "Idle"; break;
                    case StatusJournalCoverOk:
                        message = "Journal Cover OK"; break;
                    case StatusJournalCoverOpen:
                        message = "Journal Cover Open"; break;
                    case StatusJournalEmpty:
                        message = "Journal Empty"; break;
                    case StatusJournalNearEmpty:
                        message = "Journal Near Empty"; break;
                    case StatusJournalPaperOk:
                        message = "Journal Paper OK"; break;
                    case StatusPowerOff:
                        message = "Power Off"; break;
                    case StatusPowerOffline:
                        message = "Power Offline"; break;
                    case StatusPowerOffOffline:
                        message = "Power Off Offline"; break;
                    case StatusPowerOnline:
                        message = "Power Online"; break;
                    case StatusReceiptCoverOk:
                        message = "Receipt Cover OK"; break;
                    case StatusReceiptCoverOpen:
                        message = "Receipt Cover Open"; break;
                    case StatusReceiptEmpty:
                        message = "Receipt Empty"; break;
                    case StatusReceiptNearEmpty:
                        message = "Receipt Near Empty"; break;
                    case StatusReceiptPaperOk:
                        message = "Receipt Paper OK"; break;
                    case StatusSlipCoverOk:
                        message = "Slip Cover OK"; break;
                    case StatusSlipCoverOpen:
                        message = "Slip Cover Open"; break;
                    case StatusSlipEmpty:
                        message = "Slip Empty"; break;
                    case StatusSlipNearEmpty:
                        message = "Slip Near Empty"; break;
                    case StatusSlipPaperOk:
                        message = "Slip Paper OK"; break;
                    case StatusFirmwareComplete:
                        message = "Firmware Complete"; break;
                    case StatusFirmwareCompleteDeviceNotRestored:
                        message = "Firmware Complete Device Not Restored"; break;
                    case StatusFirmwareFailedDeviceNeedsFirmware:
                        message = "Firmware Failed Device Needs Firmware"; break;
                    case StatusFirmwareFailedDeviceOk:
                        message = "Firmware Failed Device Ok"; break;
                    case StatusFirmwareFailedDeviceUnknown:
                        message = "Firmware Failed Device Unknown"; break;
                    case StatusFirmwareFailedDeviceUnrecoverable:
                        message = "Firmware Failed Device Unrecoverable"; break;
                    case StatusFirmwareProgress:
                        message = "Firmware Progress"; break;
                    default:
                        message = "Unexpected status code: " + d.Status;
                        break;
                }

                // The text printed here comes from a case label, or from the default branch for an
                // unlisted code.
                Console.WriteLine("Status: " + message);
            }
            catch (Exception e)
            {
                // Catching here keeps a failure inside this handler from propagating back into the
                // code that raised the status event.
                Console.WriteLine("Exception: " + e);
            }
        }
    }
}
