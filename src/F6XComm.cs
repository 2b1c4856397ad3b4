using Obsaro.FPGAProgrammer.LocalizedStrings;
using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Obsaro.FPGAProgrammer
{
    /// <summary>
    /// Requests to the F6 instrument, each one opcode and its payload over an F6XCommIface link.
    /// </summary>
    public class F6XComm
    {
        public enum F6XCommMethod { UDP, Serial }

        public enum RegWriteType { WRITE, OR, AND }

        /// <summary>
        /// Request opcodes, shared with the instrument stand-in.
        /// </summary>
        internal enum Opcode : ushort
        {
            GetHardwareMask = 1, GetCpuType, GetFWVer, RegRead, RegWrite, ResetCPU, EEPROMRead,
            GetSVFPGARev, GetSVFPGA2Rev, WriteCPUProgPort, ProgModeEnable, InitCPUProg, WriteSV, ReadSV
        }

        /// <summary>
        /// UDP port of the instrument
        /// </summary>
        internal const int UDPPort = 5150;

        F6XCommIface iface;

        /// <param name="method">Link to use</param>
        /// <param name="dst">IP address for UDP, port name for Serial</param>
        /// <param name="ignoreSystemErrors">True to return replies whose error flag is set</param>
        public F6XComm(F6XCommMethod method, string dst, bool ignoreSystemErrors)
        {
            if (method == F6XCommMethod.UDP)
                iface = new F6XUdpLink();
            else
                iface = new F6XSerialLink();
            iface.SetIgnoreSystemErrors(ignoreSystemErrors);
            iface.Connect(dst);
        }

        byte[] Request(Opcode op, params byte[][] payload)
        {
            return iface.SendReceive((ushort)op, payload.SelectMany(a => a).ToArray());
        }

        static byte[] U16(int val) { return BitConverter.GetBytes((ushort)val); }
        static byte[] U32(uint val) { return BitConverter.GetBytes(val); }

        public void SetIgnoreSystemError(bool ignore)
        {
            iface.SetIgnoreSystemErrors(ignore);
        }

        /// <summary>
        /// Board presence bits of the chassis
        /// </summary>
        /// <param name="level">Hardware mask level of the firmware</param>
        public uint GetHardwareMask(out uint level)
        {
            byte[] r = Request(Opcode.GetHardwareMask);
            level = BitConverter.ToUInt32(r, 4);
            return BitConverter.ToUInt32(r, 0);
        }

        public ushort GetCpuType()
        {
            return BitConverter.ToUInt16(Request(Opcode.GetCpuType), 0);
        }

        /// <summary>
        /// Firmware version: major, minor, build
        /// </summary>
        public ushort[] GetFWVer()
        {
            byte[] r = Request(Opcode.GetFWVer);
            return new ushort[] { BitConverter.ToUInt16(r, 0), BitConverter.ToUInt16(r, 2), BitConverter.ToUInt16(r, 4) };
        }

        public uint RegRead(uint addr, int size)
        {
            return BitConverter.ToUInt32(Request(Opcode.RegRead, U32(addr), new byte[] { (byte)size }), 0);
        }

        public void RegWrite(uint addr, uint value, int size, RegWriteType type)
        {
            Request(Opcode.RegWrite, U32(addr), U32(value), new byte[] { (byte)size, (byte)type });
        }

        public void ResetCPU()
        {
            iface.ResetCPU();
        }

        public void Close()
        {
            iface.Close();
        }

        /// <summary>
        /// Reads text from a board's SEEPROM
        /// </summary>
        /// <param name="addr">Board address</param>
        /// <param name="offset">Offset in 16-bit words</param>
        /// <param name="length">Length in bytes</param>
        public string EEPROMReadString(uint addr, int offset, int length)
        {
            byte[] r = Request(Opcode.EEPROMRead, U32(addr), U16(offset), U16(length));
            return Encoding.ASCII.GetString(r).TrimEnd('\0', ' ');
        }

        public ushort GetSVFPGARev()
        {
            return BitConverter.ToUInt16(Request(Opcode.GetSVFPGARev), 0);
        }

        public ushort GetSVFPGA2Rev()
        {
            return BitConverter.ToUInt16(Request(Opcode.GetSVFPGA2Rev), 0);
        }

        /// <summary>
        /// Sets the CPU FPGA programming port lines
        /// </summary>
        /// <returns>Serial out, when rd is set</returns>
        public bool WriteCPUProgPort(bool cs, bool sclk, bool si, bool rd)
        {
            byte lines = (byte)((cs ? 1 : 0) | (sclk ? 2 : 0) | (si ? 4 : 0) | (rd ? 8 : 0));
            return Request(Opcode.WriteCPUProgPort, new byte[] { lines })[0] != 0;
        }

        public void ProgModeEnable()
        {
            Request(Opcode.ProgModeEnable);
        }

        public void InitCPUProg()
        {
            Request(Opcode.InitCPUProg);
        }

        /// <summary>
        /// Writes bytes to the Sampled Value board, little-endian within its 32-bit words
        /// </summary>
        public void WriteSV(uint addr, byte[] data)
        {
            Request(Opcode.WriteSV, U32(addr), data);
        }

        public void WriteSV(uint addr, uint[] data)
        {
            WriteSV(addr, data.SelectMany(a => BitConverter.GetBytes(a)).ToArray());
        }

        public uint ReadSV(uint addr)
        {
            return ReadSV(addr, 1)[0];
        }

        public uint[] ReadSV(uint addr, int count)
        {
            byte[] r = Request(Opcode.ReadSV, U32(addr), U16(count));
            return Enumerable.Range(0, count).Select(a => BitConverter.ToUInt32(r, a * 4)).ToArray();
        }
    }

    /// <summary>
    /// Framing shared by both links and the instrument: opcode, flags, payload length, payload and
    /// a checksum that makes all bytes of the frame sum to zero.
    /// </summary>
    abstract class F6XLink : F6XCommIface
    {
        /// <summary>
        /// Reply flags
        /// </summary>
        internal const byte ErrorFlag = 1, InvalidOpcodeFlag = 2;

        protected const int Timeout = 1500;

        bool ignoreerrors;

        public abstract void Connect(String val);
        public abstract void Close();
        protected abstract void Write(byte[] frame);
        /// <summary>
        /// Reads count bytes of the reply; throws TimeoutException or SocketException when none come
        /// </summary>
        protected abstract byte[] Read(int count);

        internal static byte[] Frame(ushort opcode, byte flags, byte[] payload)
        {
            byte[] frame = BitConverter.GetBytes(opcode).Concat(new byte[] { flags })
                .Concat(BitConverter.GetBytes((ushort)payload.Length)).Concat(payload).Concat(new byte[] { 0 }).ToArray();
            frame[frame.Length - 1] = (byte)-frame.Sum(a => a);
            return frame;
        }

        /// <summary>
        /// Reads one frame: opcode, flags and payload
        /// </summary>
        internal static Tuple<ushort, byte, byte[]> ReadFrame(Func<int, byte[]> read)
        {
            byte[] head = read(5);
            byte[] rest = read(BitConverter.ToUInt16(head, 3) + 1);
            if ((byte)(head.Sum(a => a) + rest.Sum(a => a)) != 0)
                throw new Exception(SR.FPGAProg_ChecksumMismatch);
            return Tuple.Create(BitConverter.ToUInt16(head, 0), head[2], rest.Take(rest.Length - 1).ToArray());
        }

        public byte[] SendReceive(UInt16 opcode, byte[] data)
        {
            Tuple<ushort, byte, byte[]> reply;
            Write(Frame(opcode, 0, data));
            try
            {
                reply = ReadFrame(Read);
            }
            catch (Exception e) when (e is TimeoutException || e is SocketException)
            {
                throw new Exception(SR.FPGAProg_CommTimeout);
            }
            if (reply.Item1 != opcode || (reply.Item2 & InvalidOpcodeFlag) != 0)
                throw new Exception(SR.FPGAProg_InvalidOpcode);
            if ((reply.Item2 & ErrorFlag) != 0 && !ignoreerrors)
                throw new Exception(SR.FPGAProg_ErrorFlagSet);
            return reply.Item3;
        }

        public void ResetCPU()
        {
            SendReceive((ushort)F6XComm.Opcode.ResetCPU, new byte[0]);
        }

        public void SetIgnoreSystemErrors(Boolean Ignore)
        {
            ignoreerrors = Ignore;
        }
    }

    /// <summary>
    /// Ethernet link: one UDP datagram each way per request
    /// </summary>
    class F6XUdpLink : F6XLink
    {
        UdpClient udp;
        IPEndPoint dst;
        byte[] rcvd = new byte[0];

        public override void Connect(String val)
        {
            IPAddress addr;
            if (!IPAddress.TryParse(val ?? "", out addr))
                throw new Exception(SR.FPGAProg_ConnectInstFail);
            dst = new IPEndPoint(addr, F6XComm.UDPPort);
            udp = new UdpClient(addr.AddressFamily);
            udp.Client.ReceiveTimeout = Timeout;
        }

        public override void Close()
        {
            udp.Close();
        }

        protected override void Write(byte[] frame)
        {
            rcvd = new byte[0];
            udp.Send(frame, frame.Length, dst);
        }

        protected override byte[] Read(int count)
        {
            IPEndPoint from = null;
            if (rcvd.Length == 0)
                rcvd = udp.Receive(ref from);
            if (rcvd.Length < count)
                throw new TimeoutException();
            byte[] ret = rcvd.Take(count).ToArray();
            rcvd = rcvd.Skip(count).ToArray();
            return ret;
        }
    }

    /// <summary>
    /// Serial link
    /// </summary>
    class F6XSerialLink : F6XLink
    {
        SerialPort port;

        public override void Connect(String val)
        {
            try
            {
                port = new SerialPort(val, 115200);
                port.ReadTimeout = Timeout;
                port.Open();
            }
            catch
            {
                throw new Exception(SR.FPGAProg_ConnectInstFail);
            }
        }

        public override void Close()
        {
            port.Close();
        }

        protected override void Write(byte[] frame)
        {
            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);
        }

        protected override byte[] Read(int count)
        {
            byte[] ret = new byte[count];
            for (int got = 0; got < count; )
                got += port.Read(ret, got, count - got);
            return ret;
        }
    }
}
