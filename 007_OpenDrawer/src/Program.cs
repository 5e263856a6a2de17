/*
 * Drives one cash drawer through the UnifiedPOS device lifecycle from a console program, using the
 * POS for .NET library. The constructor does all the work. It looks up the device, hooks its
 * status events, then opens, claims and enables it. It reports the drawer state, opens the drawer,
 * and backs out in reverse order. Status events go to a handler that turns numeric codes into
 * readable labels. Any exception in the sequence is caught and printed, with the control error
 * codes when the library raised it.
 */
using System;
using Microsoft.PointOfService;

namespace OpenDrawer {
    class Program {
        /// <summary>
        /// The explorer and the device handle are kept as fields, and the status handler is
        /// attached to the device handle.
        /// </summary>
        private PosExplorer posExplorer;
        private PosCommon posCommonCD;

        [STAThread]
        static void Main(string[] args) {
            Console.WriteLine("Setting [STAThread]");

            // Constructing the object runs the whole drawer sequence, and the instance is not used
            // afterwards.
            Program p = new Program();

            // The exit code is 0 whether or not the constructor caught an exception.
            System.Environment.Exit(0);
        }

        public Program() {
            try {
                posExplorer = new PosExplorer();

                // Looks up the device by its type and by the logical name "CashDrawer1".
                DeviceInfo cdi = posExplorer.GetDevice("CashDrawer", "CashDrawer1");
                posCommonCD = posExplorer.CreateInstance(cdi);
                posCommonCD.StatusUpdateEvent += new StatusUpdateEventHandler(co_OnStatusUpdateEvent);

                // The cast throws if the created device is not a cash drawer, and that lands in
                // the general exception branch below.
                CashDrawer cd = (CashDrawer)posCommonCD;

                Console.WriteLine("Performing Open() method ");
                cd.Open();

                Console.WriteLine("Performing Claim() method ");
                // Claim takes a timeout in milliseconds, so this waits up to one second for
                // exclusive access. The device must be opened before it is claimed, and claimed
                // before it can be enabled.
                cd.Claim(1000);

                Console.WriteLine("Setting DeviceEnabled property ");
                cd.DeviceEnabled = true;

                // Reports the drawer state before the drawer is told to open.
                Console.WriteLine("DrawerOpened: " + cd.DrawerOpened);

                Console.WriteLine("Performing OpenDrawer() method ");
                cd.OpenDrawer();

                Console.WriteLine("Setting DeviceEnabled property ");
                // Teardown mirrors setup: disable the device, release the claim, then close.
                cd.DeviceEnabled = false;

                Console.WriteLine("Performing Release() method ");
                cd.Release();

                Console.WriteLine("Performing Close() method ");
                cd.Close();
            }
            catch (Exception e) {
                Console.WriteLine("----- EXCEPTION -----");

                // Library errors carry an error code and an extended code, which are printed on
                // their own. Any other exception is printed whole.
                if (e is PosControlException) {
                    PosControlException posControlException = ((PosControlException)e);

                    Console.WriteLine("ErrorCode: " + posControlException.ErrorCode);
                    Console.WriteLine("ErrorCodeExtended: " + posControlException.ErrorCodeExtended);
                    Console.WriteLine("Message: " + posControlException.Message);
                }
                else {
                    Console.WriteLine(e.ToString());
                }
            }
       }

        private void co_OnStatusUpdateEvent(object source, Microsoft.PointOfService.StatusUpdateEventArgs e)
        {
            try
            {
                Console.WriteLine(e.ToString());

                // Every case below overwrites this value. An unlisted code such as 2300 prints
                // "Unexpected status code: 2300".
                string eventStatus = "unknown";
                switch(e.Status)
                {
                    case 0 /* STATUS_CLOSED = 0 */:
                        eventStatus = "Status Closed";
                        break;
                    case 1 /* STATUS_OPEN = 1 */:
                        eventStatus = "Status Open";
                        break;
                    case 2002 /* POWER_STATUS_OFF = 2002 */:
                        eventStatus = "Power Off";
                        break;
                    case 2003 /* POWER_STATUS_OFFLINE = 2003 */:
                        eventStatus = "Power Offline";
                        break;
                    case 2004 /* POWER_STATUS_OFF_OFFLINE = 2004 */:
                        eventStatus = "Power Off Offline";
                        break;
                    case 2001 /* POWER_STATUS_ONLINE = 2001 */:
                        eventStatus = "Power Online";
                        break;
                    case 2200 /* STATUS_FIRMWARE_COMPLETE = 2200 */:
                        eventStatus = "Firmware Complete";
                        break;
                    case 2205 /* STATUS_FIRMWARE_COMPLETE_DEVICE_NOT_RESTORED = 2205 */:
                        eventStatus = "Firmware Complete Device Not Restored";
                        break;
                    case 2203 /* STATUS_FIRMWARE_FAILED_DEVICE_NEEDS_FIRMWARE = 2203 */:
                        eventStatus = "Firmware Failed Device Nedds Firmware";
                        break;
                    case 2201 /* STATUS_FIRMWARE_FAILED_DEVICE_OK = 2201 */:
                        eventStatus = "Firmware Failed Device Ok";
                        break;
                    case 2204 /* STATUS_FIRMWARE_FAILED_DEVICE_UNKNOWN = 2204 */:
                        eventStatus = "Firmware Failed Device Unknown";
                        break;
                    case 2202 /* STATUS_FIRMWARE_FAILED_DEVICE_UNRECOVERABLE = 2202 */:
                        eventStatus = "Firmware Failed Device Unrecoverable";
                        break;
                    case 2100 /* STATUS_FIRMWARE_PROGRESS = 2100 */:
                        eventStatus = "Firmware Progress";
                        break;
                    default:
                        eventStatus = "Unexpected status code: " + e.Status.ToString();
                        break;
                }
                Console.WriteLine("Status: " + eventStatus);
            }
            catch (System.Exception ex)
            {
                // Catching here keeps a failure while logging from propagating out of the event
                // handler into the library that raised the event.
                Console.WriteLine("Exception: " + ex);
            }
        }
    }
}
