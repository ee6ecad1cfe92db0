/*
 * Wraps one named RFID reader of the e-passport library's Framework singleton. Connect initialises
 * the framework and then turns on that reader's antenna. Disconnect undoes both steps in reverse
 * order, and Dispose calls it only while connected. SendApdu turns the library's hex reply into
 * bytes and rejects any reply whose status word is not 90 00. The factory maps two scanner VID/PID
 * pairs to their reader names and returns null for every other pair, so callers must check for
 * null.
 */
using System;
using System.Linq;
using Calrefen.EPass;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// The RFID reader inside a scanner, reached by its reader name through the e-passport library.
    /// </summary>
    public class RfidReader : IDisposable
    {
        private readonly string readerName;
        /// <summary>
        /// Set only after both Connect calls have returned, so a failed ActivateAntenna leaves it
        /// false and Dispose does not call Disconnect. Disconnect clears it before it tears
        /// anything down, so a Disconnect that throws is not retried by Dispose.
        /// </summary>
        private bool connected;

        public RfidReader(string readerName)
        {
            this.readerName = readerName;
        }

        public string ReaderName
        {
            get { return readerName; }
        }

        public void Connect()
        {
            Framework.Instance.InitializeFramework();
            Framework.Instance.ActivateAntenna(readerName);
            connected = true;
        }

        public void Disconnect()
        {
            connected = false;
            Framework.Instance.DeactivateAntenna(readerName);
            Framework.Instance.FinalizeFramework();
        }

        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>Sends the APDU; throws unless the reader answers with status word 90 00.</summary>
        public byte[] SendApdu(byte[] apdu)
        {
            // The reply arrives as spaced hex text; for example, "6F 00 90 00" becomes "6F009000".
            string answer = Framework.Instance.SendAPDU(readerName, apdu).Replace(" ", "");
            // Reads two hex digits per byte: "6F009000" gives {0x6F, 0x00, 0x90, 0x00}. Length / 2
            // truncates, so an odd trailing digit is dropped, and a non-hex pair makes
            // Convert.ToByte throw.
            byte[] response = Enumerable.Range(0, answer.Length / 2).Select(i => Convert.ToByte(answer.Substring(i * 2, 2), 16)).ToArray();
            // A reply shorter than two bytes has no status word and is refused as well. A reply
            // ending in 6A 82, for example, throws. The bytes returned on success still include
            // the 90 00 status word.
            if (response.Length < 2 || response[response.Length - 2] != 0x90 || response[response.Length - 1] != 0x00)
            {
                throw new InvalidOperationException("RFID reader " + readerName + " refused the APDU: " + answer);
            }
            return response;
        }

        public void Dispose()
        {
            if (connected)
            {
                Disconnect();
            }
        }
    }

    /// <summary>Gives the RFID reader of the scanners that have one.</summary>
    public static class RfidReaderFactory
    {
        public static RfidReader CreateRfidReader(int vid, int pid)
        {
            if (vid == 0x1AC2 && pid == 0x000F)
            {
                return new RfidReader(Calrefen.EPass.Types.Device.PentaScanner);
            }
            if (vid == 0x1AC2 && pid == 0x0200)
            {
                return new RfidReader(Calrefen.EPass.Types.Device.IconScanner);
            }
            return null;
        }
    }
}
