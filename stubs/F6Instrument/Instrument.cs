// Stand-in for the F6 test instrument (a device, which is not rebuilt here). It answers F6XComm's
// requests over UDP or over a serial pty from a chassis of simulated boards: EEPROMs, registers,
// each board's FPGA configuration port, the Sampled Value JTAG chain and its SPI PROM. Each change
// to a board is printed as one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Op = Obsaro.FPGAProgrammer.F6XComm.Opcode;

namespace Obsaro.FPGAProgrammer.Stubs
{
    /// <summary>
    /// An FPGA's SPI configuration port: bytes of one selected transaction, the flash pages, the
    /// feature row and the pages-used bits.
    /// </summary>
    public class ConfigPort
    {
        public string Name;
        public uint DeviceID;
        public byte[] FeatureRow = new byte[8], FEABits = new byte[2];
        public SortedDictionary<int, byte[]> Pages = new SortedDictionary<int, byte[]>();
        public Action<string> Print;
        List<byte> mosi;
        int pageaddr, edges;
        byte shiftin;

        public void Select(bool selected)
        {
            if (selected && mosi == null)
            {
                mosi = new List<byte>();
                edges = 0;
            }
            else if (!selected && mosi != null)
            {
                if (mosi.Count > 0) Execute(mosi.ToArray());
                mosi = null;
            }
        }

        /// <summary>
        /// The byte answered at a position of the transaction, from its command byte
        /// </summary>
        byte Reply(int pos)
        {
            if (mosi == null || mosi.Count == 0 || pos < 4) return 0;
            int i = pos - 4;
            switch (mosi[0])
            {
                case 0xE0: return i < 4 ? (byte)(DeviceID >> (24 - 8 * i)) : (byte)0;
                case 0xFB: return i < 2 ? FEABits[i] : (byte)0;
                case 0xE7: return i < 8 ? FeatureRow[i] : (byte)0;
                default: return 0;
            }
        }

        public byte Exchange(byte b)
        {
            if (mosi == null) return 0;
            byte r = Reply(mosi.Count);
            mosi.Add(b);
            return r;
        }

        /// <summary>
        /// Serial out of the bit-level port; lag is how many clocks it trails the edges
        /// </summary>
        public bool SO(int lag)
        {
            int k = edges - lag;
            return mosi != null && k >= 0 && ((Reply(k / 8) >> (7 - k % 8)) & 1) != 0;
        }

        /// <summary>
        /// A rising clock edge that samples serial in
        /// </summary>
        public void Clock(bool si)
        {
            if (mosi == null) return;
            shiftin = (byte)(shiftin << 1 | (si ? 1 : 0));
            if (++edges % 8 == 0) mosi.Add(shiftin);
        }

        void Execute(byte[] cmd)
        {
            switch (cmd[0])
            {
                case 0x0E:
                    if ((cmd[1] & 0x04) != 0) Pages.Clear();
                    if ((cmd[1] & 0x02) != 0) { FeatureRow = new byte[8]; FEABits = new byte[2]; }
                    Print(Name + ": FPGA erased (0x" + cmd[1].ToString("X2") + ")");
                    break;
                case 0xF8: FEABits = cmd.Skip(4).Take(2).ToArray(); break;
                case 0xE4: FeatureRow = cmd.Skip(4).Take(8).ToArray(); break;
                case 0x46: pageaddr = 0; break;
                case 0xB4: pageaddr = cmd[6] << 8 | cmd[7]; break;
                case 0x70:
                    Pages[pageaddr] = cmd.Skip(4).ToArray();
                    Print(Name + ": page 0x" + pageaddr.ToString("X4") + " written");
                    pageaddr += 16;
                    break;
                case 0x79: Print(Name + ": FPGA refreshed"); break;
                case 0x26: Print(Name + ": FPGA bypassed"); break;
            }
        }
    }

    public class Board
    {
        public uint Address, EEPROMAddress, HardwareBit;
        public byte SlotAddress;
        public ushort FPGARev;
        public byte[] EEPROM = new byte[32];
        public ConfigPort Port = new ConfigPort();

        public Board(string name, uint addr, uint eeaddr, byte slotaddr, uint hwbit, string pn, string rev, ushort fpgarev, uint devid)
        {
            Port.Name = name;
            Port.DeviceID = devid;
            Address = addr;
            EEPROMAddress = eeaddr;
            SlotAddress = slotaddr;
            HardwareBit = hwbit;
            FPGARev = fpgarev;
            // Part number at word 3 and revision at word 9
            Encoding.ASCII.GetBytes(pn).CopyTo(EEPROM, 6);
            Encoding.ASCII.GetBytes(rev).CopyTo(EEPROM, 18);
        }
    }

    /// <summary>
    /// A device of the Sampled Value JTAG chain
    /// </summary>
    public class JTAGDevice
    {
        public uint ID;
        public int IRLength;
        /// <summary>
        /// Latched instruction; null after a reset, when the ID register is selected
        /// </summary>
        public ulong? Instruction;
        public bool Bypass { get { return Instruction == (1UL << IRLength) - 1; } }
    }

    public class Instrument
    {
        const uint CPUBase = 0xC000_0000, SPIController = 0x3823_0000;

        public ushort CpuType = 4, CpuFpgaRev = 5, SVFPGARev = 3, SVFPGA2Rev = 0x0203;
        public uint HardwareMaskLevel = 1079;
        public ushort[] FWVer = { 6, 1, 0 };
        public List<string> Events = new List<string>();
        public Board CPU;
        public List<Board> Boards = new List<Board>();
        public List<JTAGDevice> Chain = new List<JTAGDevice>();
        public byte[] PROM = Enumerable.Repeat((byte)0xFF, 1 << 24).ToArray();

        Dictionary<uint, uint> mem = new Dictionary<uint, uint>();
        ConfigPort slotport;
        bool cpucs = true, cpusclk, promwel;
        SVFCommand.JTAGState tap = SVFCommand.JTAGState.RESET;
        List<bool> chainreg = new List<bool>();
        byte[] spibuf = new byte[0x1000];

        /// <param name="sv1">True for a Sampled Value V1 chain, else a V2</param>
        public Instrument(bool sv1 = false)
        {
            CPU = new Board("CPU", CPUBase, 0xF001_0D70, 2, 0, "04X-1204-01", "1", 0, 0x012B_A043);
            Boards.Add(CPU);
            Boards.Add(new Board("Logic I/O", 0x3800_8400, 0x3800_8400, 0, 0x2, "04S-0820-01", "F", 7, 0x0129_9043));
            Boards.Add(new Board("Power Supply", 0x3800_8C00, 0x3800_8C00, 10, 0x1, "04S-0794-01", "T", 4, 0x0129_9043));
            Boards.Add(new Board("I Amp (Slot 5)", 0x3800_9000, 0x3800_9000, 4, 0x8, "04X-1008-01", "C", 5, 0x0129_9043));
            foreach (Board b in Boards) b.Port.Print = Print;
            // Listed from the TDI end: a V1 holds its PROM ahead of its FPGA
            if (sv1)
            {
                Chain.Add(new JTAGDevice { ID = 0x0505_7093, IRLength = 16 });
                Chain.Add(new JTAGDevice { ID = 0x4505_9093, IRLength = 10 });
            }
            else
                Chain.Add(new JTAGDevice { ID = 0x1362_D093, IRLength = 6 });
        }

        void Print(string s)
        {
            Console.WriteLine(s);
            lock (Events) Events.Add(s);
        }

        /// <summary>
        /// Answers one request
        /// </summary>
        /// <returns>Reply flags and payload</returns>
        public Tuple<byte, byte[]> Handle(ushort opcode, byte[] p)
        {
            lock (this)
            {
                switch ((Op)opcode)
                {
                    case Op.GetHardwareMask:
                        uint mask = (uint)Boards.Aggregate(0U, (a, b) => a | b.HardwareBit);
                        return Ok(BitConverter.GetBytes(mask).Concat(BitConverter.GetBytes(HardwareMaskLevel)));
                    case Op.GetCpuType: return Ok(BitConverter.GetBytes(CpuType));
                    case Op.GetFWVer: return Ok(FWVer.SelectMany(a => BitConverter.GetBytes(a)));
                    case Op.GetSVFPGARev: return Ok(BitConverter.GetBytes(SVFPGARev));
                    case Op.GetSVFPGA2Rev: return Ok(BitConverter.GetBytes(SVFPGA2Rev));
                    case Op.ResetCPU: case Op.ProgModeEnable: case Op.InitCPUProg: return Ok(new byte[0]);
                    case Op.RegRead:
                        uint v = RegRead(BitConverter.ToUInt32(p, 0));
                        return Ok(BitConverter.GetBytes(p[4] == 2 ? v & 0xFFFF : v));
                    case Op.RegWrite:
                        RegWrite(BitConverter.ToUInt32(p, 0), BitConverter.ToUInt32(p, 4), p[8], (F6XComm.RegWriteType)p[9]);
                        return Ok(new byte[0]);
                    case Op.EEPROMRead:
                        Board eb = Boards.FirstOrDefault(a => a.EEPROMAddress == BitConverter.ToUInt32(p, 0));
                        if (eb == null) return Tuple.Create(F6XLink.ErrorFlag, new byte[0]);
                        return Ok(eb.EEPROM.Skip(BitConverter.ToUInt16(p, 4) * 2).Take(BitConverter.ToUInt16(p, 6)));
                    case Op.WriteCPUProgPort:
                        return Ok(new byte[] { (byte)(CPUProgPort(p[0]) ? 1 : 0) });
                    case Op.WriteSV:
                        WriteSV(BitConverter.ToUInt32(p, 0), p.Skip(4).ToArray());
                        return Ok(new byte[0]);
                    case Op.ReadSV:
                        uint a0 = BitConverter.ToUInt32(p, 0);
                        return Ok(Enumerable.Range(0, BitConverter.ToUInt16(p, 4)).SelectMany(i => BitConverter.GetBytes(ReadSV(a0 + (uint)i * 4))));
                    default:
                        return Tuple.Create(F6XLink.InvalidOpcodeFlag, new byte[0]);
                }
            }
        }

        static Tuple<byte, byte[]> Ok(IEnumerable<byte> payload)
        {
            return Tuple.Create((byte)0, payload.ToArray());
        }

        uint Mem(uint addr)
        {
            uint v;
            mem.TryGetValue(addr, out v);
            return v;
        }

        uint RegRead(uint addr)
        {
            Board b = Boards.FirstOrDefault(a => a != CPU && a.Address + 0x100 == addr);
            if (addr == CPUBase + 0xB0) return CpuFpgaRev;
            if (b != null) return (uint)(b.FPGARev & 0x7F);
            // Slot port: bit 8 is the serial out, one clock behind; the fast-load engine is never busy
            if (addr == CPUBase + 0xEC) return Mem(addr) & ~0x100U | (slotport != null && slotport.SO(1) ? 0x100U : 0);
            return Mem(addr);
        }

        void RegWrite(uint addr, uint value, int size, F6XComm.RegWriteType type)
        {
            uint old = Mem(addr);
            if (type == F6XComm.RegWriteType.OR) value |= old;
            else if (type == F6XComm.RegWriteType.AND) value &= old;
            mem[addr] = value;

            switch (addr)
            {
                case CPUBase + 0xEC:
                    // Enable bit 7 with chip select bit 6 low selects the board at the slot address in bits 0-3
                    bool sel = (value & 0xC0) == 0x80;
                    if (sel && slotport == null)
                    {
                        slotport = Boards.FirstOrDefault(a => a != CPU && a.SlotAddress == (value & 0xF))?.Port;
                        slotport?.Select(true);
                    }
                    else if (!sel && slotport != null)
                    {
                        slotport.Select(false);
                        slotport = null;
                    }
                    if (slotport != null && (value & 0x10) != 0 && (old & 0x10) == 0)
                        slotport.Clock((value & 0x20) != 0);
                    break;
                case CPUBase + 0xF0:
                    if (slotport == null) break;
                    // Bit 5 of the slot port sends the high byte alone
                    if ((Mem(CPUBase + 0xEC) & 0x20) != 0)
                        mem[addr] = slotport.Exchange((byte)(value >> 8));
                    else
                        mem[addr] = (uint)(slotport.Exchange((byte)(value >> 8)) << 8 | slotport.Exchange((byte)value));
                    break;
                case CPUBase + 0xFC:
                    if (value == 0xF080) CPU.Port.Select(true);
                    else if (value == 0xF000) CPU.Port.Select(false);
                    else if ((value & 0xFF00) == 0xF100) CPU.Port.Exchange((byte)value);
                    else if (value == 0x7300) mem[addr] = CPU.Port.Exchange(0);
                    break;
                case CPUBase + 0xF4:
                    // TCK rising edge while the JTAG lines are enabled: TMS bit 1, TDI bit 3
                    if ((value & 0x10) != 0 && (value & 0x4) != 0 && (old & 0x4) == 0)
                        Tck((value & 0x2) != 0, (value & 0x8) != 0);
                    break;
                case CPUBase + 0xF8:
                    uint ctrl = Mem(CPUBase + 0xF4), result = 0;
                    if ((ctrl & 0x90) != 0x90) break;
                    int count = (int)(ctrl >> 8) & 0xFF;
                    // LSB first; TMS rises on the last bit when final-shift (bit 5) is set; TDO fills from the top
                    for (int i = 0; i < count; i++)
                        result = result >> 1 | (Tck((ctrl & 0x20) != 0 && i == count - 1, ((value >> i) & 1) != 0) ? 0x8000U : 0);
                    mem[addr] = result;
                    break;
            }
        }

        /// <summary>
        /// The CPU FPGA's bit-level programming port: bit 0 CS, 1 SCLK, 2 SI, 3 read
        /// </summary>
        bool CPUProgPort(byte lines)
        {
            bool cs = (lines & 1) != 0, sclk = (lines & 2) != 0;
            if (cs != cpucs) CPU.Port.Select(!cs);
            if (sclk && !cpusclk) CPU.Port.Clock((lines & 4) != 0);
            cpucs = cs;
            cpusclk = sclk;
            return (lines & 8) != 0 && CPU.Port.SO(0);
        }

        /// <summary>
        /// One TCK rising edge of the Sampled Value chain
        /// </summary>
        /// <returns>TDO</returns>
        bool Tck(bool tms, bool tdi)
        {
            bool tdo = false;
            if (tap == SVFCommand.JTAGState.SHIFT_DR || tap == SVFCommand.JTAGState.SHIFT_IR)
            {
                tdo = chainreg.Last();
                chainreg.RemoveAt(chainreg.Count - 1);
                chainreg.Insert(0, tdi);
            }
            tap = SVFCommand.NextState(tap, tms);
            switch (tap)
            {
                case SVFCommand.JTAGState.RESET:
                    Chain.ForEach(a => a.Instruction = null);
                    break;
                case SVFCommand.JTAGState.CAPTURE_IR:
                    // Each IR captures 0x11: the fixed 01 and the ready bit
                    chainreg = Chain.SelectMany(a => Bits(0x11, a.IRLength)).ToList();
                    break;
                case SVFCommand.JTAGState.CAPTURE_DR:
                    chainreg = Chain.SelectMany(a => a.Instruction == null ? Bits(a.ID, 32) : Bits(0, 1)).ToList();
                    break;
                case SVFCommand.JTAGState.UPDATE_IR:
                    int pos = 0;
                    foreach (JTAGDevice d in Chain)
                    {
                        d.Instruction = chainreg.Skip(pos).Take(d.IRLength).Aggregate(0UL, (a, b) => a << 1 | (b ? 1UL : 0));
                        pos += d.IRLength;
                    }
                    break;
                case SVFCommand.JTAGState.UPDATE_DR:
                    Print("Sampled Value: data register updated, instructions " + string.Join(" ", Chain.Select(a => a.Instruction?.ToString("X") ?? "ID")));
                    break;
            }
            return tdo;
        }

        /// <summary>
        /// A register's bits from the TDI end, so its least significant bit is shifted out first
        /// </summary>
        static IEnumerable<bool> Bits(ulong val, int len)
        {
            return Enumerable.Range(0, len).Select(i => ((val >> (len - 1 - i)) & 1) != 0);
        }

        void WriteSV(uint addr, byte[] data)
        {
            if (addr >= SPIController + 0x1000 && addr < SPIController + 0x2000)
                Array.Copy(data, 0, spibuf, addr - SPIController - 0x1000, data.Length);
            else
                for (int i = 0; i + 3 < data.Length; i += 4)
                    mem[addr + (uint)i] = BitConverter.ToUInt32(data, i);
            // A control write with bit 0 starts a transfer of (value >> 8) bytes of the buffer
            if (addr == SPIController && (data[0] & 1) != 0)
                PROMTransfer((int)(BitConverter.ToUInt32(data, 0) >> 8));
        }

        uint ReadSV(uint addr)
        {
            if (addr >= SPIController + 0x1000 && addr < SPIController + 0x2000)
                return BitConverter.ToUInt32(spibuf, (int)(addr - SPIController - 0x1000));
            // The status register reads 0: every transfer is done when its request is answered
            return addr == SPIController + 4 ? 0 : Mem(addr);
        }

        /// <summary>
        /// One chip-select cycle of the SPI flash; its answer overwrites the buffer's bytes
        /// </summary>
        void PROMTransfer(int n)
        {
            int addr = spibuf[1] << 16 | spibuf[2] << 8 | spibuf[3];
            switch (spibuf[0])
            {
                case 0x06: promwel = true; break;
                case 0x05: for (int i = 1; i < n; i++) spibuf[i] = (byte)(promwel ? 2 : 0); break;
                case 0x9F: for (int i = 1; i < n; i++) spibuf[i] = new byte[] { 0x20, 0xBA, 0x18 }[(i - 1) % 3]; break;
                case 0x60: case 0xC7:
                    if (!promwel) break;
                    for (int i = 0; i < PROM.Length; i++) PROM[i] = 0xFF;
                    promwel = false;
                    Print("Sampled Value: PROM erased");
                    break;
                case 0x02:
                    if (!promwel) break;
                    // Programming only clears bits, and wraps within the 256-byte page
                    for (int i = 4; i < n; i++) PROM[(addr & ~0xFF) | ((addr + i - 4) & 0xFF)] &= spibuf[i];
                    promwel = false;
                    Print("Sampled Value: PROM page 0x" + addr.ToString("X6") + " written (" + (n - 4) + " bytes)");
                    break;
            }
        }

        /// <summary>
        /// Answers requests on UDP at the address, on F6XComm's port, until the socket is closed
        /// </summary>
        public UdpClient ServeUdp(IPAddress addr)
        {
            UdpClient udp = new UdpClient(new IPEndPoint(addr, F6XComm.UDPPort));
            new System.Threading.Thread(() =>
            {
                try
                {
                    for (;;)
                    {
                        IPEndPoint from = null;
                        byte[] rcvd = udp.Receive(ref from);
                        int pos = 0;
                        byte[] reply = Answer(n => { byte[] r = rcvd.Skip(pos).Take(n).ToArray(); pos += n; return r; });
                        if (reply != null) udp.Send(reply, reply.Length, from);
                    }
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return udp;
        }

        /// <summary>
        /// Answers requests on a serial device, such as one end of a pty pair, until it closes
        /// </summary>
        public void ServeSerial(string path)
        {
            // Separate streams, so that a buffered reply never carries request bytes read before it
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (FileStream fw = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                for (;;)
                {
                    byte[] reply = Answer(n =>
                    {
                        byte[] r = new byte[n];
                        for (int got = 0; got < n; )
                        {
                            int c = fs.Read(r, got, n - got);
                            if (c == 0) throw new EndOfStreamException();
                            got += c;
                        }
                        return r;
                    });
                    if (reply == null) continue;
                    fw.Write(reply, 0, reply.Length);
                    fw.Flush();
                }
            }
        }

        /// <summary>
        /// Reads one request frame and builds the reply frame, or null for a frame that fails its checksum
        /// </summary>
        byte[] Answer(Func<int, byte[]> read)
        {
            Tuple<ushort, byte, byte[]> req;
            try
            {
                req = F6XLink.ReadFrame(read);
            }
            catch (EndOfStreamException) { throw; }
            catch (Exception) { return null; }
            Tuple<byte, byte[]> reply = Handle(req.Item1, req.Item3);
            return F6XLink.Frame(req.Item1, reply.Item1, reply.Item2);
        }

        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("F6Instrument <ip-address | serial-device> [--cpu-fpga-rev N] [--cpu-type N] [--sv1]");
                return;
            }
            Instrument inst = new Instrument(args.Contains("--sv1"));
            int i = Array.IndexOf(args, "--cpu-fpga-rev");
            if (i >= 0) inst.CpuFpgaRev = ushort.Parse(args[i + 1]);
            i = Array.IndexOf(args, "--cpu-type");
            if (i >= 0) inst.CpuType = ushort.Parse(args[i + 1]);
            IPAddress addr;
            if (IPAddress.TryParse(args[0], out addr))
            {
                inst.ServeUdp(addr);
                Console.WriteLine("F6 instrument stand-in on " + addr + ":" + F6XComm.UDPPort);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            Console.WriteLine("F6 instrument stand-in on " + args[0]);
            inst.ServeSerial(args[0]);
        }
    }
}
