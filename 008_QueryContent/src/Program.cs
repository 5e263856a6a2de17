/*
 * Runs one session against an electronic journal through the POS for .NET library, with all device
 * work done in the Program constructor. The constructor finds the device by logical name, creates
 * its service object and hooks the status event before opening it. It then claims and enables the
 * device and fetches two session-begin markers. It prints and queries the journal content between
 * those markers, then disables, releases and closes the device. An exception at any step skips the
 * steps after it and is written to the console; status events are turned into readable text by the
 * handler.
 */
using System;
using Microsoft.PointOfService;

namespace QueryContent
{
    class Program
    {
        /// <summary>
        /// Finds installed POS devices and creates their service objects; only the constructor uses
        /// it.
        /// </summary>
        PosExplorer posExplorer;
        /// <summary>
        /// Holds the same object that is later cast to ElectronicJournal, kept as PosCommon so the
        /// status event can be attached first.
        /// </summary>
        PosCommon posCommonEJ;

        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("Setting [STAThread] ");

            // The constructor catches and prints its own exceptions, so control returns here and
            // the process exits with code 0 even when the device session failed.
            new Program();

            // set Exit code to 0 explicitly
            Environment.Exit(0);
        }

        /// <summary>
        /// Opens, claims and enables the electronic journal, prints and queries
        /// the content of a date range, then disables, releases and closes it.
        /// </summary>
        public Program()
        {
            try
            {
                //################
                //# Claim/Enable #
                //################
                posExplorer = new PosExplorer();
                // The logical name must match a configured device; the DeviceInfo it returns is
                // what CreateInstance turns into a live service object.
                DeviceInfo devInfo = posExplorer.GetDevice(DeviceType.ElectronicJournal, "ElectronicJournal1");

                posCommonEJ = posExplorer.CreateInstance(devInfo);
                // Subscribing before Open lets the handler see status changes raised while the
                // device opens and is enabled.
                posCommonEJ.StatusUpdateEvent += new StatusUpdateEventHandler(co_OnStatusUpdateEvent);
                // If the service object is not an electronic journal, this cast throws and the
                // catch block below reports it.
                ElectronicJournal ej = (ElectronicJournal)posCommonEJ;

                Console.WriteLine("Performing Open() method ");
                ej.Open();

                Console.WriteLine("Performing Claim() method ");
                // Waits up to 1000 milliseconds for exclusive access; Claim must come after Open
                // and before enabling the device.
                ej.Claim(1000);

                Console.WriteLine("Setting DeviceEnabled property ");
                ej.DeviceEnabled = true;

                //retrieve markers representing a time range.
                Console.WriteLine("Performing RetrieveMarkerByDateTime() method ");
                // The timestamps use the fourteen-digit year, month, day, hour, minute and second
                // form. Both lookups ask for SessionBegin markers, so the range runs from one
                // session start to a later one.
                String startMarker = ej.RetrieveMarkerByDateTime(MarkerType.SessionBegin,
                    "20160429000000", "");
                Console.WriteLine("From: " + startMarker);
                String endMarker = ej.RetrieveMarkerByDateTime(MarkerType.SessionBegin,
                    "20160430000000", "");
                Console.WriteLine("To: " + endMarker);

                Console.WriteLine("Performing PrintContent() method ");
                // Sends the journal entries between the two markers to the printer.
                ej.PrintContent(startMarker, endMarker);

                Console.WriteLine("Performing QueryContent() method ");
                // Reads the same marker range as PrintContent, but writes the content to the named
                // file instead of printing it.
                ej.QueryContent("fileName.txt", startMarker, endMarker);

                /* All that's left is to do the standard cleanup tasks.
                 * Disable and release the device, then close the connection
                 * to the device. You don't need to dispose of the reference -
                 * the garbage collector will take care of that for you. 
                 */
                Console.WriteLine("Setting DeviceEnabled property ");
                // Cleanup runs in the reverse order of setup: disable, then release the claim,
                // then close.
                ej.DeviceEnabled = false;

                Console.WriteLine("Performing Release() method ");
                ej.Release();

                Console.WriteLine("Performing Close() method ");
                ej.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("----- EXCEPTION -----");
                // POS control errors are reported by their error codes and message. Any other
                // exception is printed in full through ToString, which includes its stack trace.
                if (e is Microsoft.PointOfService.PosControlException)
                {
                    Microsoft.PointOfService.PosControlException poe = (Microsoft.PointOfService.PosControlException)e;
                    Console.WriteLine("ErrorCode: " + poe.ErrorCode.ToString());
                    Console.WriteLine("ErrorCodeExtended: " + poe.ErrorCodeExtended.ToString());
                    Console.WriteLine("Message: " + poe.Message);
                }
                else
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Event listener for StatusUpdateEvents.
        /// </summary>
        void co_OnStatusUpdateEvent(object source, StatusUpdateEventArgs d)
        {
            // An exception thrown while handling a status event is caught here and printed, so it
            // does not pass back to the code that raised the event.
            try
            {
                Console.WriteLine(d.ToString());
                String statusDesc = "unknown";
                // Status is an int, so each enum member is cast to int to serve as a case label.
                switch (d.Status)
                {
                    case (int)ElectronicJournalStatusUpdate.Idle:
                        statusDesc = "Idle";
                        break;
                    case (int)ElectronicJournalStatusUpdate.MediumFull:
                        statusDesc = "Medium Full";
                        break;
                    case (int)ElectronicJournalStatusUpdate.MediumInserted:
                        statusDesc = "Medium Inserted";
                        break;
                    case (int)ElectronicJournalStatusUpdate.MediumNearFull:
                        statusDesc = "Medium Near Full";
                        break;
                    case (int)ElectronicJournalStatusUpdate.MediumRemoved:
                        statusDesc = "Medium Removed";
                        break;
                    case (int)ElectronicJournalStatusUpdate.MediumSuspended:
                        statusDesc = "Medium Suspended";
                        break;
                    case (int)ElectronicJournalStatusUpdate.PowerOff:
                        statusDesc = "Power Off";
                        break;
                    case (int)ElectronicJournalStatusUpdate.PowerOffline:
                        statusDesc = "Power Offline";
                        break;
                    case (int)ElectronicJournalStatusUpdate.PowerOffOffline:
                        statusDesc = "Power Off Offline";
                        break;
                    case (int)ElectronicJournalStatusUpdate.PowerOnline:
                        statusDesc = "Power Online";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareComplete:
                        statusDesc = "Firmware Complete";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareCompleteDeviceNotRestored:
                        statusDesc = "Firmware Complete Device Not Restored";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareFailedDeviceNeedsFirmware:
                        statusDesc = "Firmware Failed Device Nedds Firmware";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareFailedDeviceOk:
                        statusDesc = "Firmware Failed Device Ok";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareFailedDeviceUnknown:
                        statusDesc = "Firmware Failed Device Unknown";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareFailedDeviceUnrecoverable:
                        statusDesc = "Firmware Failed Device Unrecoverable";
                        break;
                    case (int)ElectronicJournalStatusUpdate.FirmwareProgress:
                        statusDesc = "Firmware Progress";
                        break;
                    // Any code not listed above is shown as its number, so an unmapped status is
                    // still visible in the output.
                    default:
                        statusDesc = "Unexpected status code: " + d.Status.ToString();
                        break;
                }
                Console.WriteLine("Status: " + statusDesc);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
            }
        }
    }
}
