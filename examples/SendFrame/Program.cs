using System;
using DORDETEC.Common;

namespace SendFrame
{
    /// <summary>
    /// Sends a frame with its CRC-8 on a serial port and prints the reply.
    /// Usage: SendFrame PORT HEX, e.g. SendFrame COM1 "01 03 00 10"
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            byte[] data = args.Length == 2 ? ByteTools.HexString2Bytes(args[1]) : null;
            if (data == null || data.Length == 0)
            {
                Console.Error.WriteLine("Usage: SendFrame PORT HEX, e.g. SendFrame COM1 \"01 03 00 10\"");
                return 2;
            }
            byte[] frame = new byte[data.Length + 1];
            ByteTools.CopyToArray(data, frame, 0);
            frame[data.Length] = CRC8Util.Crc8CheckSum(data);

            CommPort port = new CommPort { PortNum = args[0] };
            try
            {
                port.Open();
            }
            catch (ApplicationException ex)
            {
                Console.Error.WriteLine(args[0] + ": " + ex.Message);
                port.Close();
                return 1;
            }
            port.Write(frame);
            Console.WriteLine("Sent:     " + ByteTools.ByteArrayToHexString(frame));
            // Whatever arrives within ReadTimeout is the reply.
            byte[] reply = port.Read(256);
            port.Close();
            Console.WriteLine("Received: " + ByteTools.ByteArrayToHexString(reply));

            if (reply.Length == 0)
            {
                Console.WriteLine("CRC-8:    no reply");
                return 0;
            }
            byte[] body = new byte[reply.Length - 1];
            ByteTools.CopyToArray(reply, body, 0);
            bool crcOk = reply[reply.Length - 1] == CRC8Util.Crc8CheckSum(body);
            Console.WriteLine("CRC-8:    " + (crcOk ? "correct" : "wrong"));
            return 0;
        }
    }
}
