/*
 * Runs an interactive health check on one POS for .NET device, taking a device type and a logical
 * device name as its two arguments. PosExplorer looks the device up and creates it, then the
 * device is opened, claimed (except for Keylock, MotionSensor and PosPower), enabled and asked for
 * a health check. Failures exit with code 1, most after a warning box naming the failed step, and
 * the device is closed first once it has been opened. Success exits with code 0.
 */
using System;
using System.Windows.Forms;
using Microsoft.PointOfService;

namespace CheckHealth {
	static class CheckHealth {
		[STAThread]
		static void Main(string[] args) {
			// args[0] is the device type and args[1] the logical name, both passed to GetDevice.
			if (args.Length != 2) {
				MessageBox.Show(GetArgumentError(), "CheckHealth", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Environment.Exit(1);
				}

			PosExplorer posExplorer = new PosExplorer();
			PosCommon posCommon = null;
			try {
				DeviceInfo deviceInfo = posExplorer.GetDevice(args[0], args[1]);
				posCommon = posExplorer.CreateInstance(deviceInfo);
				}
			catch {
				MessageBox.Show(GetClassError(), "CheckHealth", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Environment.Exit(1);
				}

			try {
				posCommon.Open();
				}
			catch(PosControlException e) {
				String msg = "ErrorCode : ";
				msg += (int)e.ErrorCode + "\n";
				msg += "ErrorCodeExtended : ";
				msg += e.ErrorCodeExtended + "\n";
				msg += "Message : ";
				msg += e.Message;
				MessageBox.Show(msg, GetOpenError(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Environment.Exit(1);
				}

			// Every other device type is claimed, waiting up to 1000 ms, before it is enabled.
			if (	   !args[0].Equals("Keylock") 
				&& !args[0].Equals("MotionSensor") 
				&& !args[0].Equals("PosPower")
				)
			{
				try {
					posCommon.Claim(1000);
					}
				catch(PosControlException e) {
					String msg = "ErrorCode : ";
					msg += (int)e.ErrorCode + "\n";
					msg += "ErrorCodeExtended : ";
					msg += e.ErrorCodeExtended + "\n";
					msg += "Message : ";
					msg += e.Message;
					MessageBox.Show(msg, GetClaimError(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					posCommon.Close();
					Environment.Exit(1);
					}
				}
			try {
				posCommon.DeviceEnabled = true;
				}
			catch(PosControlException e) {
				String msg = "ErrorCode : ";
				msg += (int)e.ErrorCode + "\n";
				msg += "ErrorCodeExtended : ";
				msg += e.ErrorCodeExtended + "\n";
				msg += "Message : ";
				msg += e.Message;
				MessageBox.Show(msg, GetEnableError(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				posCommon.Close();
				Environment.Exit(1);
				}
			// Any exception from the interactive check exits with code 1 without showing a
			// message.
			try {
				posCommon.CheckHealth(HealthCheckLevel.Interactive);
				}
			catch {
				posCommon.Close();
				Environment.Exit(1);
				}

			posCommon.Close();
			Environment.Exit(0);
			}

		/// <summary>
		/// These helpers supply the texts used as warning box captions or messages.
		/// </summary>
		static String GetArgumentError() {
			return "Argument Error";
			}

		static String GetClassError() {
			return "Class Error";
			}

		static String GetOpenError() {
			return "Open Error";
			}

		static String GetClaimError() {
			return "Claim Error";
			}

		static String GetEnableError() {
			return "Enable Error";
			}

		}
	
	}
