using Obsaro;
using Obsaro.FPGAProgrammer.LocalizedStrings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Obsaro.FPGAProgrammer
{
    /// <summary>
    /// Class for FPGA field programming
    /// </summary>
    public class F6FPGAProgrammer
    {
        const uint cpubase = 0xC000_0000;

        /// <summary>
        /// SPI Protocol Interface
        /// </summary>
        /// <param name="cs">Set CS High</param>
        /// <param name="sclk">Set CLK High</param>
        /// <param name="si">Set Serial In</param>
        /// <param name="rd">Read Serial Out</param>
        /// <returns>Returns bit read</returns>
        delegate bool SPIIface(bool cs = false, bool sclk = false, bool si = false, bool rd = false);

        const string cpu4pn = "04X-1204-01";

        /// <summary>
        /// F6 Comm Instance
        /// </summary>
        F6XComm f6;

        /// <summary>
        /// SPI Programming Interface
        /// </summary>
        SPIIface spiiface;

        // Implements difference between SV1Core and IntelAlteraWrapper for the I/O Card
        bool bitshift = false;

        //Created when performing a operation on a card
        byte slotaddr;

        //Bit shifting environment variables
        bool fastload;
        bool cpufastload;

        F6XComm.F6XCommMethod commmeth;
        string dsthost;

        /// <summary>
        /// Boards which are detected in the system
        /// </summary>
        public List<SlotInfo> BoardsPresent = new List<SlotInfo>();
        
        /// <summary>
        /// Programmer method
        /// </summary>
        ProgMethod progmeth;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Method">Communication method (Serial, UDP, or TCP)</param>
        /// <param name="Dst">If Serial, com port; else IP address</param>
        public F6FPGAProgrammer(F6XComm.F6XCommMethod Method, string Dst)
        {
            const uint MIN_HWMASK_SUPPORT = 1079;  //Legacy to determine if the firmware allows the F6500 to perform FPGA Field Updates
            const uint MIN_SUPPORTED_CPU_TYPE = 4;
            uint hwmask;
            ushort cpumj = 2;

            f6 = new F6XComm(Method, Dst, false);
            f6.SetIgnoreSystemError(true);
            f6.GetHardwareMask(out hwmask);
            if (hwmask >= MIN_HWMASK_SUPPORT)
            { cpumj = f6.GetCpuType(); }  //Only available in newer versions

            if (cpumj < MIN_SUPPORTED_CPU_TYPE)
            {
                MessageBox.Show(
                    LocalizedStrings.SR.FPGAProg_NoUpdates,
                    LocalizedStrings.SR.FPGAProg_Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );

                // Exit only posts a shutdown to the message loop; the constructor still finishes
                // and stores the connection settings.
                Application.Exit();

            }

            commmeth = Method;
            dsthost = Dst;

        }

        /// <summary>
        /// Reconnect
        /// </summary>
        public void Reconnect()
        {
            //Reconnect to F6500
            f6 = new F6XComm(commmeth, dsthost, false);
            f6.SetIgnoreSystemError(true);
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            // Close may be called more than once; the null check makes later calls no-ops.
            if (f6 != null) f6.Close();
            f6 = null;
        }

        /// <summary>
        /// Scans boards asynchronously
        /// </summary>
        /// <param name="sender">BackgroundWorker sender</param>
        /// <param name="e">BackgroundWorker event arguments</param>
        public void ScanBoardsAsync(object sender, DoWorkEventArgs e)
        {
            ScanBoards(false, (BackgroundWorker)sender);
        }

        /// <summary>
        /// Scans the backpanel for supported programming boards
        /// </summary>
        /// <param name="Debug">True if faking cards for testing purposes</param>
        /// <param name="bw">Provided if being used async, to report progress and allow cancellations</param>
        public void ScanBoards(bool Debug = false, BackgroundWorker bw = null)
        {
            Dictionary<uint, EEPROMInfo> HWEEPROM = new Dictionary<uint, EEPROMInfo>();

            int cnt = 0;
            uint Chassis, hwmask;
            int syscnt;
            EEPROMInfo eeprom;

            BoardsPresent.Clear();

            if (Debug)
            {
                foreach (BoardProgInfo bpi in BoardAddress)
                {
                    EEPROMInfo eepr;
                    eepr = new EEPROMInfo();
                    // Duplicate slots are added once for ordinary boards, but every SV entry is
                    // added even when another shares its slot.
                    if (!BoardsPresent.Any(a => bpi.SlotNo == a.BPI.SlotNo) || bpi.SVBoard != SVBoardType.NA)
                    {
                        eepr.PartNo = null;
                        eepr.Rev = null;
                        if (bpi.SVBoard != SVBoardType.NA)
                            BoardsPresent.Add(new SlotInfo(new BoardProgInfo(bpi.Name, bpi.Address, bpi.SlotAddress, null, null, null, bpi.SlotNo, 0, bpi.SVBoard), eepr, false, 0, 0));
                        //We found one, so add it to our list.
                        else
                            BoardsPresent.Add(new SlotInfo(new BoardProgInfo("Slot " + bpi.SlotNo, bpi.Address, bpi.SlotAddress, null, null, null, bpi.SlotNo, 0, SVBoardType.NA), eepr, false, 0, 0));

                    }
                }

                BoardsPresent = BoardsPresent.OrderBy(a => a.BPI.SlotNo).ToList();
                return;
            }

            Chassis = f6.GetHardwareMask(out hwmask);
            // Forces the Sampled Value hardware bit on, since that board is not reported in the
            // mask but is still probed.
            Chassis |= 0x20000;  //F6500 can't report CPU, but it's there...  Sim Shim...

            ushort[] CPUVer = f6.GetFWVer();
            // Rejects firmware older than 5.5.1, so 5.5.0 and 4.9.9 are rejected while 5.5.1, 5.6.0
            // or 6.0.0 pass.
            if (new Version(CPUVer[0], CPUVer[1], CPUVer[2]) < new Version(5, 5, 1))
                throw new Exception(LocalizedStrings.SR.FPGAProg_NoFPGAFieldUpdatingFirmware);

            eeprom.PartNo = GetBoardPN(0xF001_0D70);
            eeprom.Rev = GetBoardRev(0xF001_0D70);
            CheckCPUFPGA();

            HWEEPROM.Add(cpubase, eeprom);

            //Verify CPU Card is supported (Prevent TCP/UDP usage if unsupported)
            bool match = false;
            foreach (BoardProgInfo bpi in BoardAddress.Where(a => a.Address == cpubase))
            {
                if (PNComp(bpi.ReqPartNumber, HWEEPROM[bpi.Address].PartNo) && RevComp(HWEEPROM[bpi.Address].Rev, bpi.ReqRev) >= 0)
                {
                    match = true;
                    break;
                }
            }

            if (!match) throw new Exception(LocalizedStrings.SR.FPGAProg_NoFPGAFieldUpdatingFirmware);

            if (bw != null) bw.ReportProgress(0);

            BoardsPresent = new List<SlotInfo>();

            // Used as the divisor for progress percentage; a table with only one distinct hardware
            // bit would divide by zero.
            syscnt = BoardAddress.Select(a => a.HardwareBit).Distinct().Count();
            foreach (IGrouping<uint, BoardProgInfo> bgroup in BoardAddress.GroupBy(a => a.HardwareBit).OrderBy(a => a.Key))
            {
                EEPROMInfo info;
                if (bw != null)
                {
                    if (bw.CancellationPending)
                        throw new Exception(LocalizedStrings.SR.FPGAProg_OperationInterrupted);
                    bw.ReportProgress((int)(((double)cnt++) / (syscnt - 1) * 100));
                }

                // Key 0 groups have no presence bit and are always probed.
                if ((Chassis & bgroup.Key) != 0 || bgroup.Key == 0)
                {
                    uint destination;

                    //Is this is a SV card?
                    if (bgroup.All(a => a.SVBoard != SVBoardType.NA))
                    {
                        SVFPGA sv = GetSVInterface();

                        // With an older CPU FPGA revision (below 5) the chain is not scanned; the
                        // SV version is chosen from the CPU part number instead.
                        if (BoardsPresent.Any(a => a.BPI.Name == "CPU"))
                        {
                            if (BoardsPresent.Single(a => a.BPI.Name == "CPU").FPGARevVal < 5)
                            {
                                if (PNComp(eeprom.PartNo, cpu4pn))
                                    BoardsPresent.Add(new SlotInfo(bgroup.Single(a => a.SVBoard == SVBoardType.V2), new EEPROMInfo(), true, 0, f6.GetSVFPGA2Rev()));
                                else
                                    BoardsPresent.Add(new SlotInfo(bgroup.Single(a => a.SVBoard == SVBoardType.V1), new EEPROMInfo(), true, 0, f6.GetSVFPGARev()));

                                continue;
                            }
                        }

                        // Only the low 28 bits are compared, so the top revision nibble of each
                        // chain ID is ignored.
                        uint[] ChainIDs = sv.InitializeChain().Select(a => a & 0xFFFFFFF).ToArray();
                        if (ChainIDs.Any(a => a == 0x5059093))  //SV1
                            BoardsPresent.Add(new SlotInfo(bgroup.Single(a => a.SVBoard ==SVBoardType.V1), new EEPROMInfo(), true, 0, f6.GetSVFPGARev()));
                        else if (ChainIDs.Any(a => a == 0x362D093))  //SV2
                            BoardsPresent.Add(new SlotInfo(bgroup.Single(a => a.SVBoard == SVBoardType.V2), new EEPROMInfo(), true, 0, f6.GetSVFPGA2Rev()));

                    }
                    else
                    {
                        // Hardware bit 0 means the CPU board, whose EEPROM sits at the same
                        // address read at the start of the scan.
                        if (bgroup.Key == 0)
                            destination = 0xF001_0D70;
                        else
                            destination = bgroup.ElementAt(0).Address;

                        try
                        {
                            info.PartNo = GetBoardPN(destination);
                        }
                        catch { info.PartNo = null; }

                        try
                        {
                            info.Rev = GetBoardRev(destination);
                        }
                        catch { info.Rev = null; }
                        Console.WriteLine("P/N: " + info.PartNo + " Rev: " + info.Rev);

                        // Single throws if more than one table entry matches the same part and
                        // revision, so table entries per hardware bit must not overlap.
                        if (bgroup.Any(a => PNComp(a.ReqPartNumber, info.PartNo) && RevComp(info.Rev, a.ReqRev) >= 0))
                        {
                            BoardProgInfo bpi = bgroup.Single(a => PNComp(a.ReqPartNumber, info.PartNo) && RevComp(info.Rev, a.ReqRev) >= 0);
                            uint DevID = GetDeviceID(bpi, true);
                            if (DevID != 0)
                            {
                                BoardsPresent.Add(new SlotInfo(bpi, info, true, DevID, GetFPGARev(bpi)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if CPU has proper FPGA programming support and firmware
        /// </summary>
        public void CheckCPUFPGA()
        {
            // Slot boards get fast loading above revision 2; the CPU gets its own fast path only
            // from revision 5.
            ushort cpufpgarev = (ushort)f6.RegRead(0xC000_00B0, 2);
            if (cpufpgarev > 2)
                fastload = true;
            else
                fastload = false;

            if (cpufpgarev >= 5)
                cpufastload = true;
            else
                cpufastload = false;
        }

        /// <summary>
        /// Resets the CPU
        /// </summary>
        public void ResetCPU()
        {
            f6.ResetCPU();
        }

        /// <summary>
        /// Finds boards that fit within the given slot
        /// </summary>
        /// <param name="slot">Slot to search</param> 
        /// <returns>Board Programming Information</returns>
        public static BoardProgInfo[] FindBoardsBySlot(uint slot)
        {
            return BoardAddress.Where(a => a.SlotNo == slot).ToArray();
        }

        /// <summary>
        /// Reads a package
        /// </summary>
        /// <param name="Filename">Package Filename</param>
        /// <returns>Package information</returns>
        public List<Tuple<string, int>> ReadPackage(string Filename)
        {
            XmlDocument xml = new XmlDocument();
            ZipReader zip = new ZipReader(Filename);
            MemoryStream ms;
            List<Tuple<string, int>> temp = new List<Tuple<string, int>>();

            ms = new MemoryStream(zip.GetFile("manifest.xml"));
            // The manifest is held in memory, so the archive is closed before it is read.
            zip.Close();
            xml.Load(ms);

            foreach (XmlNode node in xml["Files"].ChildNodes)
            {
                string[] rev = node.Attributes["Revision"].Value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                int revisionnum;

                if (rev.Length == 1)
                    revisionnum = int.Parse(rev[0]);
                else if (rev.Length == 2)
                    revisionnum = (int.Parse(rev[0]) * 256) + int.Parse(rev[1]);
                else
                    throw new Exception("Invalid revision in manifest");

                temp.Add(new Tuple<string, int>(
                    node.Attributes["Filename"].Value,
                    revisionnum
                ));
            }

            ms.Close();

            return temp;
        }

        /// <summary>
        /// Gets slot data structure from F6 CPU
        /// </summary>
        /// <param name="Slot">Slot</param>
        /// <returns>FPGA Revision</returns>
        public ushort GetFPGARev(SlotInfo Slot)
        {
            if (!Slot.Detected) return 0xffff;
            if (Slot.BPI.Name == "CPU")
                return (ushort)f6.RegRead(Slot.BPI.Address + 0xb0, 2);
            else
                return (ushort)(f6.RegRead(Slot.BPI.Address + 0x100, 2) & 0x7F);

        }

        /// <summary>
        /// Gets slot data structure from F6 CPU
        /// </summary>
        /// <param name="BPI">Board Info</param>
        /// <returns>FPGA Revision</returns>
        public ushort GetFPGARev(BoardProgInfo BPI)
        {
            if (BPI.Name == "CPU")
                return (ushort)f6.RegRead(BPI.Address + 0xb0, 2);
            else
                return (ushort)(f6.RegRead(BPI.Address + 0x100, 2) & 0x7F);

        }

        #region Programming Support Functions
        /// <summary>
        /// Part Number Comparison
        /// </summary>
        /// <param name="pn1">Actual PN</param>
        /// <param name="pn2">Compared PN</param>
        /// <returns>bool if the match</returns>
        bool PNComp(string pn1, string pn2)
        {
            if (pn1 == null || pn2 == null || pn2.Length < 3) return false;
            // Only the prefix up to the last two characters is compared, so a trailing "-01" style
            // suffix may differ. Example: "04X-1204-02" matches required "04X-1204-01".
            return pn1.StartsWith(pn2.Substring(0, pn2.Length - 2));
        }

        /// <summary>
        /// Revision Number Comparison
        /// </summary>
        /// <param name="rev1">Actual Rev</param>
        /// <param name="rev2">Compared Rev</param>
        /// <returns>-1 if rev1 < rev2, 0 if equal, 1 if rev1>rev2</returns>
        int RevComp(string rev1, string rev2)
        {
            //OCM sometimes generates PCBs without revs
            if (rev1 == null && rev2 != null) return -1;
            if (rev1 != null && rev2 == null) return 1;
            if (rev1 == null && rev2 == null) return 0;

            uint r1, r2;
            int cnt;
            //Compare number
            if (rev1.Contains(".") || rev2.Contains("."))
            {
                if (!rev1.Contains('.')) rev1 += ".0";
                if (!rev2.Contains('.')) rev2 += ".0";
                string[] rev1t = rev1.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] rev2t = rev2.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // After padding with ".0", a revision with more dot-separated parts is treated as
                // higher regardless of values.
                if (rev1t.Length > rev2t.Length) return 1;
                else if (rev1t.Length < rev2t.Length) return -1;
                else
                {
                    int ret = RevComp(rev1t[0], rev2t[0]);
                    if (ret == 0)
                        return RevComp(rev1t[1], rev2t[1]);
                    else
                        return ret;
                }
            }
            else
            {
                if (rev1.Length == 0 && rev2.Length > 0) return -1;
                if (rev1.Length > 0 && rev2.Length == 0) return 1;
                if (rev1.Length == rev2.Length && rev1.Length == 0) return 0;

                //Compare char
                if (Char.IsDigit(rev1[0]) && Char.IsLetter(rev2[0])) return -1;
                // Letter revisions rank above numeric ones.
                if (Char.IsLetter(rev1[0]) && Char.IsDigit(rev2[0])) return 1;
                if (Char.IsDigit(rev1[0]) && Char.IsDigit(rev2[0]))
                {
                    // A digit-leading string that is not a whole number ranks lower than the other
                    // side.
                    if (!uint.TryParse(rev1, out r1)) return -1;
                    if (!uint.TryParse(rev2, out r2)) return 1;
                }
                else
                {
                    r1 = 0;
                    for (cnt = rev1.Length - 1; cnt >= 0; cnt--)
                        r1 += (uint)((char.ToUpper(rev1[cnt]) - 'A' + 1) * Math.Pow(26, rev1.Length - 1 - cnt));

                    r2 = 0;
                    for (cnt = rev2.Length - 1; cnt >= 0; cnt--)
                        r2 += (uint)((char.ToUpper(rev2[cnt]) - 'A' + 1) * Math.Pow(26, rev2.Length - 1 - cnt));
                }
            }
            if (r1 > r2) return 1;
            else if (r1 < r2) return -1;
            return 0;
        }

        /// <summary>
        /// Gets a SV interface instance
        /// </summary>
        /// <returns>SV interface instance</returns>
        SVFPGA GetSVInterface(BackgroundWorker bw = null)
        {
            return new SVFPGA(f6, bw);
        }
        #endregion

        #region F6 FPGA Programming Functions
        /// <summary>
        /// Gets the part number from a board's SEEPROM
        /// </summary>
        /// <param name="Address">I2C address of board</param>
        /// <returns>Part number</returns>
        public string GetBoardPN(uint Address)
        {
            return f6.EEPROMReadString(Address, 3, 12);
        }

        /// <summary>
        /// Gets the revision from a board's SEEPROM
        /// </summary>
        /// <param name="Address">I2C address of board</param>
        /// <returns>Revision</returns>
        public string GetBoardRev(uint Address)
        {
            return f6.EEPROMReadString(Address, 9, 4);
        }

        /// <summary>
        /// Gets a device ID from the card
        /// </summary>
        /// <param name="Board">Board information</param>
        /// <returns>Device id</returns>
        public uint GetDeviceID(BoardProgInfo Board, bool ClearProgBit = true)
        {
            // The CPU board is reached through the CPU programming port without bit realignment;
            // other boards use the slot port with realignment.
            if (Board.Address == cpubase)
            {
                spiiface = new SPIIface(f6.WriteCPUProgPort);
                bitshift = false;
                // Fast CPU loading needs no program-mode setup because XAct routes it through
                // XferCPUFL.
                if (!cpufastload)
                {
                    progmeth = ProgMethod.NormalCPU;
                    f6.ProgModeEnable();
                    f6.InitCPUProg();
                }
                else
                    progmeth = ProgMethod.FastCPU;
            }
            else
            {
                spiiface = new SPIIface(SlaveBoardSPIIface);
                bitshift = true;
                if (fastload)
                    progmeth = ProgMethod.Fast;
                else
                    progmeth = ProgMethod.Normal;

                f6.ProgModeEnable();

                //Added clearing of card for probing - debug.
                if (ClearProgBit)
                    f6.RegWrite(Board.Address + 0x100, 0, 2, F6XComm.RegWriteType.WRITE);

                InitProgMode(Board.SlotAddress);
            }


            //ID CODE should be 0xE0 00 00 00
            byte[] ID;
            try
            {
                ID = XAct(new byte[] { 0xE0, 0, 0, 0 }, 4);
            }
            catch
            {
                //Exception thrown during timeout. This should be before the thread is signalled it had errored out.
                f6.ResetCPU();
                // A timed-out ID read resets the CPU and waits 25 seconds for it to come back;
                // zero then marks the board as not found, so ScanBoards skips it.
                Thread.Sleep(25000);
                return 0;
            }
            
            if (Board.Address != cpubase)
            {
                EndProgMode();
                if (ClearProgBit)
                    f6.RegWrite(Board.Address + 0x100, 0xFF, 2, F6XComm.RegWriteType.WRITE);
            }

            if (ID.Length < 4) return 0;

            // The ID bytes arrive most significant first; reversing suits little-endian
            // BitConverter.
            Array.Reverse(ID);
            return BitConverter.ToUInt32(ID, 0);
        }

        /// <summary>
        /// Programs Sampled Value v1 cards
        /// </summary>
        /// <param name="Slot">Slot information</param>
        /// <param name="ProgFile">Programming file</param>
        void ProgramSV1(SlotInfo Slot, string ProgFile, BackgroundWorker bw)
        {
            SVFPGA sv = GetSVInterface(bw);
            if (ProgFile.EndsWith(FPGAConstants.FPGAFileExtension, StringComparison.CurrentCultureIgnoreCase))
                sv.LoadMCS(ParsePackage(Slot.BPI.ProgPN + ".mcs", ProgFile));
            else if (ProgFile.EndsWith(".svf", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    sv.LoadSVF(ProgFile);
                }
                catch
                {
                    throw new Exception(LocalizedStrings.SR.FPGAProg_ErrParsingSVF);
                }
            }
            else
            {
                try
                {
                    sv.LoadMCS(ProgFile);
                }
                catch
                {
                    throw new Exception(LocalizedStrings.SR.FPGAProg_MCSFileError);
                }
            }

            sv.Play();
        }

        /// <summary>
        /// Programs Sampled Value v2 cards - double programing
        /// </summary>
        /// <param name="Slot">Slot information</param>
        /// <param name="ProgFile">Programming file</param>
        void ProgramSV2(SlotInfo Slot, string ProgFile, BackgroundWorker bw)
        {
            SVFPGA sv = GetSVInterface(bw);
            bool bootstrapped;

            //Bootstrap to PROM: need FPGA revision/firmware version support
            if (Slot.FPGARevVal < 2)
                bootstrapped = false;
            else
                bootstrapped = true;

            if (!bootstrapped && ProgFile.EndsWith(FPGAConstants.FPGAFileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                //Put FPGA into bootstrap mode.
                sv.SetPercentageCeilFloor(0.5, 0);
                sv.LoadSVF(ParsePackage("bootstrap.svf", ProgFile));
                sv.Play();
                bootstrapped = true;
                sv.SetPercentageCeilFloor(1, 0.5);
            }

            if (ProgFile.EndsWith(FPGAConstants.FPGAFileExtension, StringComparison.CurrentCultureIgnoreCase))
                sv.WriteMCS_SV2(ParsePackage(Slot.BPI.ProgPN + ".mcs", ProgFile));
            else if (ProgFile.EndsWith(".svf", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    sv.LoadSVF(ProgFile);
                }
                catch
                {
                    throw new Exception(LocalizedStrings.SR.FPGAProg_ErrParsingSVF);
                }
                sv.Play();
            }
            else
            {
                // A raw MCS file cannot carry the bootstrap, so it is refused when the board is
                // not already bootstrapped.
                if (!bootstrapped)
                    throw new Exception(LocalizedStrings.SR.FPGAProg_BootStrappedToLoadPROM);

            sv.WriteMCS_SV2(ProgFile);
            }
        }

        /// <summary>
        /// Programs SV, ADB and I/O cards using async bgworker tasks
        /// </summary>
        /// <param name="sender">bgworker</param>
        /// <param name="e">Arguments</param>
        public void ProgramAsync(object sender, DoWorkEventArgs e)
        {
            BoardProgInfo bpi;
            string progfile;
            BackgroundWorker bw = (BackgroundWorker)sender;
            JEDECFile jedec = new JEDECFile();
            bool progbit = true;

            Tuple<SlotInfo, string> argument;
            argument = (Tuple<SlotInfo, string>)e.Argument;

            bpi = argument.Item1.BPI;
            progfile = argument.Item2;

            //SV wounldn't normally use this v1 interface.  We would call ProgramSV from UpdateFPGA instead.  This is
            //just a backup.
            if (bpi.SVBoard == SVBoardType.V1)
            {
                ProgramSV1(argument.Item1, progfile, bw);
                return;
            }

            if (bpi.SVBoard == SVBoardType.V2)
            {
                ProgramSV2(argument.Item1, progfile, bw);
                return;
            }

            if (progfile.EndsWith(FPGAConstants.FPGAFileExtension, StringComparison.CurrentCultureIgnoreCase))
                jedec = ParseJEDECPackage(bpi, progfile);
            else
            {
                try
                {
                    jedec = ParseJEDEC(progfile);
                }
                catch
                {
                    throw new Exception(LocalizedStrings.SR.FPGAProg_JEDECFileError);
                }
            }

            if (bpi.Address == cpubase)
            {
                spiiface = new SPIIface(f6.WriteCPUProgPort);
                bitshift = false;
                if (!cpufastload)
                {
                    progmeth = ProgMethod.NormalCPU;
                    f6.ProgModeEnable();
                    f6.InitCPUProg();
                }
                else
                    progmeth = ProgMethod.FastCPU;
                // Skipped for the CPU board because the refresh would collide with the SEEPROM
                // device address.
                progbit = false;  //Since the SEEPROM dev address will collide, don't issue this.
            }
            else
            {
                spiiface = new SPIIface(SlaveBoardSPIIface);
                bitshift = true;
                CheckCPUFPGA();
                if (fastload)
                    progmeth = ProgMethod.Fast;
                else
                    progmeth = ProgMethod.Normal;

                f6.ProgModeEnable();
                f6.RegWrite(bpi.Address + 0x100, 0, 2, F6XComm.RegWriteType.WRITE);

                InitProgMode(bpi.SlotAddress);
            }


            //ID CODE should be 0xE0 00 00 00
            XAct(new byte[] { 0xE0, 0, 0, 0 }, 4);

            ProgramFPGA(bpi.SlotAddress, jedec, true, progbit, bw);


            if (bpi.Address != cpubase)
            {
                EndProgMode();
                f6.RegWrite(bpi.Address + 0x100, 0xFF, 2, F6XComm.RegWriteType.WRITE);
            }
        }

        /// <summary>
        /// SPI Interface on Slave boards
        /// </summary>
        /// <param name="cs">Set CS High</param>
        /// <param name="sclk">Set CLK High</param>
        /// <param name="si">Set Serial In</param>
        /// <param name="rd">Read Serial Out</param>
        bool SlaveBoardSPIIface(bool cs, bool sclk, bool si, bool rd = false)
        {
            // Bit 7 enables the port; bits 6, 5 and 4 carry CS, SI and SCLK next to the slot
            // address. Bit 8 on readback is the serial output.
            uint val = (uint)(slotaddr | (1 << 7));
            if (cs) val |= 1 << 6;
            if (sclk) val |= 1 << 4;
            if (si) val |= 1 << 5;
            f6.RegWrite(0xC000_00EC, val, 2, F6XComm.RegWriteType.WRITE);
            return (rd && (f6.RegRead(0xC000_00EC, 2) & 0x100) != 0);
        }

        /// <summary>
        /// Writes JEDEC data to the FPGA
        /// </summary>
        /// <param name="addr">Slot address</param>
        /// <param name="jedec">JEDEC Data</param>
        /// <param name="refresh">True if refreshing FPGA</param>
        void ProgramFPGA(byte addr, JEDECFile jedec, bool transparentmode, bool refresh, BackgroundWorker bw = null)
        {
            byte[] status;
            byte[] pageread, featurerow, writefeat;
            byte refreshcmd;
            ushort lastpage = 0;

            //FPGA Setup
            if (transparentmode)
                refreshcmd = 0x74;
            else
                refreshcmd = 0xC6;

            XAct(new byte[] { 0x74, 8, 0, 0 });

            //Report on init procedure...
            if (bw != null)
                bw.ReportProgress(-1);

            XAct(new byte[] { 0x0E, 4, 0, 0 });

            //Read Status
            status = XAct(new byte[] { 0x3C, 0, 0, 0 }, 4); //Note, don't want to break out loop as it might actually still be busy.
            if ((status[2] & 0x10) != 0)
                throw new Exception(LocalizedStrings.SR.FPGAProg_BusyFlagSet);

            if ((status[2] & 0x20) != 0)
                throw new Exception(LocalizedStrings.SR.FPGAProg_EraseFailed);

            //Check to see if required to erase and erase
            pageread = XAct(new byte[] { 0xFB, 0, 0, 0 }, 2);  //Read pages used
            featurerow = XAct(new byte[] { 0xE7, 0, 0, 0 }, 8);  //Read Feature Row
            // Erase and rewrite the feature row only when pages-used or the feature row differ
            // from the file; otherwise programming goes straight to the page writes.
            if (BitConverter.ToUInt16(pageread, 0) != BitConverter.ToUInt16(jedec.FEABits, 0) ||
                BitConverter.ToUInt64(featurerow, 0) != BitConverter.ToUInt64(jedec.FeatureRow, 0))
            {
                //Erase Flash Memory
                XAct(new byte[] { 0x0E, 2, 0, 0 });

                XAct(new byte[] { refreshcmd, 8, 0, 0 });

                //Set pages used with previously captured value.
                //This is for bsdl with 4 memory blocks.
                //Assumes that 5777 will never be programmed (locked off)
                XAct(new byte[] { 0xF8, 0, 0, 0, jedec.FEABits[0], jedec.FEABits[1] });

                //Write Feature Row
                writefeat = new byte[12];
                writefeat[0] = 0xe4;
                writefeat[1] = 0;
                writefeat[2] = 0;
                writefeat[3] = 0;

                Array.Copy(jedec.FeatureRow, 0, writefeat, 4, jedec.FeatureRow.Length);
                XAct(writefeat);
            }

            XAct(new byte[] { 0x46, 0, 0, 0 });

            byte[] programdata = new byte[20];

            programdata[0] = 0x70;  //Setup Sector
            programdata[1] = 0;
            programdata[2] = 0;
            // The fourth byte selects one page per command, so the 16 data bytes copied at offset
            // 4 fill the rest of the 20-byte buffer.
            programdata[3] = 1; //One page per run


            if (bw != null)
                bw.ReportProgress(0);
            ushort tempcnt = 0;
            foreach (KeyValuePair<ushort, byte[]> pair in jedec.JEDECData)
            {
                Array.Copy(pair.Value, 0, programdata, 4, pair.Value.Length);
                Console.WriteLine("Writing page " + ++tempcnt + " of " + jedec.JEDECData.Count);

                //Write the page
                if (lastpage != (pair.Key))
                    XAct(new byte[] { 0xB4, 0, 0, 0, 0, 0, (byte)((pair.Key >> 8) & 0xFF), (byte)(pair.Key & 0xFF) });

                XAct(programdata);

                //Verify no error and idle.
                status = XAct(new byte[] { 0x3C, 0, 0, 0 }, 4);  //Note, don't want to break out loop as it might actually still be busy.
                if ((status[2] & 0x10) != 0)
                    throw new Exception(LocalizedStrings.SR.FPGAProg_BusyFlagSet);

                if ((status[2] & 0x20) != 0)
                    throw new Exception(LocalizedStrings.SR.FPGAProg_WriteFailed);

                if (bw != null)
                {
                    if (bw.CancellationPending)
                        throw new Exception(LocalizedStrings.SR.FPGAProg_OperationInterrupted);
                    else
                        bw.ReportProgress((int)((((double)tempcnt) / jedec.JEDECData.Count) * 100));
                }


                // Advances in step with the 16-per-page keys so a contiguous run of pages skips
                // the explicit address command; a gap in keys forces a new address write.
                lastpage += 0x10;
            }

            XAct(new byte[] { 0x5E, 0, 0, 0 }); //ISC disable

            // Refresh reloads the device from flash after programming; otherwise the bypass
            // command leaves the running configuration untouched.
            if (refresh)
                XAct(new byte[] { 0x79, 0, 0 });
            else
                XAct(new byte[] { 0x26, 0, 0 }); //bypass
        }

        /// <summary>
        /// Bit reverses a byte array
        /// </summary>
        /// <param name="input">Input byte array</param>
        /// <returns>Output bit reversed byte array</returns>
        byte[] BitReverse(byte[] input)
        {
            byte[] output = new byte[input.Length];
            for (int cnt = 0; cnt < input.Length; cnt++)
            {
                output[cnt] = 0;
                for (int cnt2 = 0; cnt2 < 8; cnt2++)
                    output[cnt] |= (byte)(((input[cnt] >> cnt2) & 1) << (7 - cnt2));
            }

            // Bytes are also reversed after the per-byte bit reversal, so the whole array is
            // mirrored bitwise.
            Array.Reverse(output);
            return output;
        }

        /// <summary>
        /// Parses a package
        /// </summary>
        /// <param name="fn">Filename</param>
        /// <param name="pkg">Package object</param>
        /// <returns>Stream reader for the file</returns>
        StreamReader ParsePackage(string fn, string pkg)
        {
            ZipReader zr = new ZipReader(pkg);
            string filename = zr.Directory().SingleOrDefault(a => string.Compare(a, fn, true) == 0);
            if (filename == null)
            {
                zr.Close();
                throw new Exception(LocalizedStrings.SR.FPGAProg_DoesNotContainFPGAConfigFile);
            }
            StreamReader sr;

            try
            {
                // The returned reader owns a memory copy, so it stays usable after the archive is
                // closed.
                sr = new StreamReader(new MemoryStream(zr.GetFile(filename)));
            }
            catch
            {
                zr.Close();
                throw new Exception(LocalizedStrings.SR.FPGAProg_ConfigFileError);
            }

            zr.Close();
            return sr;
        }

        /// <summary>
        /// Gets a JEDEC file from a package object
        /// </summary>
        /// <param name="bpi">Board Programming Information</param>
        /// <param name="pkg">Package object</param>
        /// <returns>JEDEC file</returns>
        JEDECFile ParseJEDECPackage(BoardProgInfo bpi, string pkg)
        {
            ZipReader zr = new ZipReader(pkg);
            string filename = zr.Directory().SingleOrDefault(a => string.Compare(a, bpi.ProgPN + ".jed", true) == 0);
            if (filename == null)
            {
                zr.Close();
                throw new Exception(LocalizedStrings.SR.FPGAProg_DoesNotContainFPGAConfigFile);
            }

            JEDECFile fpgafile;
            try
            {
                fpgafile = ParseJEDECStream(new StreamReader(new MemoryStream(zr.GetFile(filename))));
            }
            catch
            {
                zr.Close();
                throw new Exception(LocalizedStrings.SR.FPGAProg_JEDECFileError);
            }

            zr.Close();
            return fpgafile;
        }

        /// <summary>
        /// Gets a JEDEC file
        /// </summary>
        /// <param name="fn">File name</param>
        /// <returns>JEDEC file</returns>
        JEDECFile ParseJEDEC(string fn)
        {
            using (StreamReader sr = new StreamReader(fn))
                return ParseJEDECStream(sr);
        }

        /// <summary>
        /// Parses a JEDEC file
        /// </summary>
        /// <param name="sr">Stream reader instance</param>
        /// <returns>JEDEC file instance</returns>
        JEDECFile ParseJEDECStream(StreamReader sr)
        {
            JEDECFile jedec;
            jedec = new JEDECFile();

            bool dataavail = false, done = false;
            string line;
            ushort addptr = 0;

            jedec.JEDECData = new Dictionary<ushort, byte[]>();
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine();

                // After the end-of-config note, later L records no longer start data capture, but
                // the E record is still read.
                if (line == "NOTE END CONFIG DATA*")
                    done = true;
                else if (line[0] == 'L' && !done)
                {
                    // The L field is a bit offset; dividing by 8 turns it into a byte address used
                    // as the page key. Example: "L000128" gives key 16.
                    addptr = (ushort)(int.Parse(line.Substring(1)) / 8);
                    dataavail = true;
                }
                else if (line[0] == 'E')
                {
                    // The E line holds the feature row bits and the next line holds the FEA bits;
                    // parsing stops here, so anything after the E record is ignored.
                    jedec.FeatureRow = ParseLine(line.Substring(1));
                    line = sr.ReadLine();
                    // The FEA bits are bit-reversed and byte-reversed before use, so they compare
                    // directly with the 2-byte pages-used read back from the device.
                    jedec.FEABits = BitReverse(ParseLine(line.Replace("*", "")));
                    break;
                }
                else if (dataavail)
                {
                    if (line[0] == '*')
                        dataavail = false;
                    else if (dataavail)
                    {
                        jedec.JEDECData.Add(addptr, ParseLine(line));
                        // Each data row is stored under its own key, 16 apart, so keys follow the
                        // byte offset of consecutive 16-byte pages.
                        addptr += 16;
                    }
                }
            }

            sr.Close();
            return jedec;
        }

        /// <summary>
        /// Parses a line
        /// </summary>
        /// <param name="line">Line to parse</param>
        /// <returns></returns>
        byte[] ParseLine(string line)
        {
            // Each character is one bit, MSB first, packed eight per byte; trailing characters
            // beyond a multiple of 8 would index past the array, so lines are expected to hold
            // whole bytes. Example: "10000001" gives 0x81.
            byte[] ln = new byte[line.Length / 8];

            for (int cnt = 0; cnt < line.Length; cnt++)
                if (line[cnt] == '1') ln[cnt / 8] |= (byte)(1 << (7 - (cnt % 8)));

            return ln;
        }

        /// <summary>
        /// Initializes programming mode for the target board
        /// </summary>
        /// <param name="addr">Slot address</param>
        void InitProgMode(byte addr)
        {
            Console.WriteLine("Setting up programming mode");
            // The first write raises CS for the slot; the second also sets the enable bit 7,
            // matching the layout SlaveBoardSPIIface uses. The slot address is kept for later
            // bit-banged writes.
            f6.RegWrite(0xC000_00EC, (uint)(0x40 | ((addr & 0x0F))), 2, F6XComm.RegWriteType.WRITE);   //CS to high
            f6.RegWrite(0xC000_00EC, (uint)(0xC0 | ((addr & 0x0F))), 2, F6XComm.RegWriteType.WRITE);   //CS to high
            slotaddr = addr;
        }

        /// <summary>
        /// Ends programming mode
        /// </summary>
        void EndProgMode()
        {
            f6.RegWrite(0xC000_00EC, 0, 2, F6XComm.RegWriteType.WRITE);
            // Clearing the port drops CS and enable; the pause lets the board settle before the
            // register at offset 0x100 is restored.
            Thread.Sleep(500);
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface. Will loop back if busy
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <param name="rlen">Required length to receive - any data past the actual MOSI length will be ignored</param>
        /// <returns>Received data from the slave</returns>
        byte[] XAct(byte[] data, int rlen = 0)
        {
            if (progmeth == ProgMethod.FastCPU)
                return XferCPUFL(data, rlen);

            // Zero padding after the command supplies the clocks needed to shift in rlen reply
            // bytes.
            byte[] d = new byte[data.Length + rlen];
            byte[] rcvd;
            byte[] rcvdata;

            Array.Clear(d, 0, d.Length);
            Array.Copy(data, d, data.Length);

            rcvd = Xfer(d);

            rcvdata = new byte[rlen];
            // The reply is taken from the tail of the full-duplex exchange, since bytes clocked in
            // while the command is sent are not wanted.
            Array.Copy(rcvd, rcvd.Length - rlen, rcvdata, 0, rlen);

            return rcvdata;
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface using CPU Transparent processing.
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <param name="rlen">Required length to receive - any data past the actual MOSI length will be ignored</param>
        /// <returns>Received data from the slave</returns>
        byte[] XferCPUFL(byte[] data, int rlen)
        {
            byte[] status;
            byte[] rcvd = XferCmdCPUFL(data, rlen);
            DateTime startwait = DateTime.Now;

            do
            {
                if ((DateTime.Now - startwait).TotalSeconds > 30)
                    throw new Exception(LocalizedStrings.SR.FPGAProg_TimedOut);

                //ADC_Ready will be high if no operations are pending
                status = XferCmdCPUFL(new byte[] { 0xF0, 0, 0, 0 }, 1);
            } while ((status[0] & 0b10000000) != 0);

            if (rcvd.Length != 0)
            {
                Console.Write("Received: ");
                foreach (byte b in rcvd)
                    Console.Write(b.ToString("X2") + " ");
                Console.WriteLine();
            }

            return rcvd;
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface using CPU Transparent Processing
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <returns>Data received from FPGA</returns>
        byte[] XferCmdCPUFL(byte[] data, int rlen)
        {
            List<byte> retval = new List<byte>();

            f6.RegWrite(0xC000_00FC, 0xF080, 2, F6XComm.RegWriteType.WRITE);   //CS Low
            foreach (byte b in data)
                f6.RegWrite(0xC000_00FC, (uint)(0xF100 | b), 2, F6XComm.RegWriteType.WRITE);

            while (rlen-- > 0)
            {
                f6.RegWrite(0xC000_00FC, 0x7300, 2, F6XComm.RegWriteType.WRITE);
                retval.Add((byte)f6.RegRead(0xC000_00FC, 2));
            }

            f6.RegWrite(0xC000_00FC, 0xF000, 2, F6XComm.RegWriteType.WRITE);   //CS High

            return retval.ToArray();
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface. Will loop back if busy
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <returns>Received data from the slave</returns>
        byte[] Xfer(byte[] data)
        {
            byte[] status;
            byte[] rcvd = _Xfer(data);
            DateTime startwait = DateTime.Now;

            do
            {
                if ((DateTime.Now - startwait).TotalSeconds > 30)
                    throw new Exception("Timed out");

                //ADC_Ready will be high if no operations are pending
                status = _Xfer(new byte[] { 0xF0, 0, 0, 0, 0 });
            } while ((status[4] & 0b10000000) != 0);

            Console.Write("Received: ");
            foreach (byte b in rcvd)
                Console.Write(b.ToString("X2") + " ");
            Console.WriteLine();

            return rcvd;
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface using fast loading
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <returns>Data received from FPGA</returns>
        byte[] _XferFL(byte[] data)
        {
            byte[] rtndata = new byte[data.Length];

            //Set CS High and CLK low
            spiiface(true, false, false);

            //Preceed the command issue with a reset and enable the extended interface.
            spiiface(false, false, false);

            // Data is pushed two bytes per register write; an odd final byte is sent alone with
            // the single-byte control flag set and cleared again.
            for (int cnt = 0; cnt < data.Length; cnt += 2)
            {
                if (cnt == data.Length - 1)
                {
                    //Only one byte left
                    f6.RegWrite(0xC000_00EC, 0x20, 2, F6XComm.RegWriteType.OR);  //Set CTRLACT high
                    f6.RegWrite(0xC000_00F0, (uint)data[cnt] << 8, 2, F6XComm.RegWriteType.WRITE);
                    // Spins until the transfer-active bit clears; there is no timeout here, so a
                    // stuck bit hangs the caller.
                    do { } while ((f6.RegRead(0xC000_00EC, 2) & 0x100) != 0);
                    rtndata[cnt] = (byte)f6.RegRead(0xC000_00F0, 2);
                    f6.RegWrite(0xC000_00EC, 0xFFDF, 2, F6XComm.RegWriteType.AND);  //Set CTRLACT low
                    break;
                }

                f6.RegWrite(0xC000_00F0, (uint)(data[cnt] << 8) | data[cnt + 1], 2, F6XComm.RegWriteType.WRITE);
                do { } while ((f6.RegRead(0xC000_00EC, 2) & 0x100) != 0);
                ushort x = (ushort)f6.RegRead(0xC000_00F0, 2);
                rtndata[cnt] = (byte)((x & 0xFF00) >> 8);
                rtndata[cnt + 1] = (byte)(x & 0xFF);

            }

            //Set CS High
            spiiface(true, false, false);

            return rtndata;
        }

        /// <summary>
        /// Exchanges data with the FPGA SPI interface
        /// </summary>
        /// <param name="data">Data to exchange</param>
        /// <returns>Data received from FPGA</returns>
        byte[] _Xfer(byte[] data)
        {
            byte[] rcvd = new byte[data.Length];
            if (progmeth == ProgMethod.Fast)
                return _XferFL(data);

            //Set CS High and CLK low
            spiiface(true);

            //Preceed the command issue with a reset.  The LFXP2 has a pipeline on the chip select
            //to allow shifting it during a command that could cause problems otherwise
            spiiface(false);
            int outcntr = 0;
            int incntr = 0;
            for (; outcntr < data.Length * 8; outcntr++)
            {
                int currbyte = data[outcntr / 8];
                int cmd = (currbyte >> (7 - (outcntr % 8))) & 1;

                //Output command and advance clock
                spiiface(si: cmd != 0);

                // With bitshift, the first bit read is dropped and one extra bit is read after the
                // loop, so the reply is realigned by one clock for boards that need it.
                if (!bitshift || outcntr > 0)
                {
                    if (spiiface(si: cmd != 0, rd: true))
                        rcvd[incntr / 8] |= (byte)(1 << 7 - (incntr % 8));
                    incntr++;
                }

                spiiface(sclk: true, si: cmd != 0);
            }

            //Read Last Bit
            if (bitshift && spiiface(rd: true))
                rcvd[incntr / 8] |= (byte)(1 << 7 - (incntr % 8));

            //Set CS High
            spiiface(true);

            return rcvd;
        }

        enum ProgMethod { Normal, NormalCPU, Fast, FastCPU };

        struct JEDECFile
        {
            public Dictionary<ushort, byte[]> JEDECData;
            public byte[] FeatureRow;
            public byte[] FEABits;
        }
        #endregion

        #region Data Structures
        /// <summary>
        /// Supported boards and their programming information
        /// </summary>
        public static BoardProgInfo[] BoardAddress = new BoardProgInfo[]
        {
            new BoardProgInfo("CPU", cpubase, 2, "04X-0955-01", "1", "06A-0177-01", 3, 0, SVBoardType.NA),
            new BoardProgInfo("CPU", cpubase, 2, "04X-1204-01", "1", "06A-0177-01", 3, 0, SVBoardType.NA),
            new BoardProgInfo("Logic I/O", 0x3800_8400, 0, "04S-0820-01", "F", "06A-0229-01", 1, 0x2, SVBoardType.NA),
            new BoardProgInfo("Power Supply", 0x3800_8C00, 10, "04S-0794-01", "T", "06A-0228-01", 11, 0x1, SVBoardType.NA),
            new BoardProgInfo("Analog I/O", 0x3800_8800, 3, "04X-1035-01", "B", "06A-0227-01", 4, 0x4, SVBoardType.NA),
            new BoardProgInfo("Analog I/O", 0x3800_8400, 3, "04X-1035-01", "B", "06A-0227-01", 4, 0x2, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 5)", 0x3800_9000, 4, "04X-1008-01", "C", "06A-0226-01", 5, 0x8, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 6)", 0x3800_9400, 5, "04X-1008-01", "C", "06A-0226-01", 6, 0x10, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 7)", 0x3800_9800, 6, "04X-1008-01", "C", "06A-0226-01", 7, 0x20, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 5)", 0x3800_9000, 4, "04S-0678-01", "V", "06A-0226-01", 5, 0x8, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 6)", 0x3800_9400, 5, "04S-0678-01", "V", "06A-0226-01", 6, 0x10, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 7)", 0x3800_9800, 6, "04S-0678-01", "V", "06A-0226-01", 7, 0x20, SVBoardType.NA),
            new BoardProgInfo("VI Amp (Slot 8)", 0x3800_9C00, 7, "04S-0679-01", "R", "06A-0225-01", 8, 0x40, SVBoardType.NA),
            new BoardProgInfo("VI Amp (Slot 9)", 0x3800_A000, 8, "04S-0679-01", "R", "06A-0225-01", 9, 0x80, SVBoardType.NA),
            new BoardProgInfo("VI Amp (Slot 10)", 0x3800_A400, 9, "04S-0679-01", "R", "06A-0225-01", 10, 0x100, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 8)", 0x3800_9C00, 7, "04X-1008-01", "C", "06A-0226-01", 8, 0x200, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 9)", 0x3800_A000, 8, "04X-1008-01", "C", "06A-0226-01", 9, 0x400, SVBoardType.NA),
            new BoardProgInfo("I Amp (Slot 10)", 0x3800_A400, 9, "04X-1008-01", "C", "06A-0226-01", 10, 0x800, SVBoardType.NA),
            new BoardProgInfo("AIM", 0x3800_C000, 1, "04S-0797-01", "D", "06A-0168-01", 2, 0x2000, SVBoardType.NA),
            new BoardProgInfo("Sampled Value", 0, 0, null, null, "06A-0172-01", 0, 0x20000, SVBoardType.V1),
            new BoardProgInfo("Sampled Value V2", 0, 0, null, null, "06X-0013-01", 0, 0x20000, SVBoardType.V2)
        };

        /// <summary>
        /// Board Programming Information
        /// </summary>
        public struct BoardProgInfo
        {
            /// <summary>
            /// Board name
            /// </summary>
            public string Name;
            /// <summary>
            /// Register base address of board
            /// </summary>
            public uint Address;
            /// <summary>
            /// Communication address with programming port
            /// </summary>
            public byte SlotAddress;  //Address for comm with I2C / SPI
            /// <summary>
            /// Required part number of board to be identified
            /// </summary>
            public string ReqPartNumber;
            /// <summary>
            /// Required revision of board to be identified
            /// </summary>
            public string ReqRev;
            /// <summary>
            /// Program PN for matching file
            /// </summary>
            public string ProgPN;
            /// <summary>
            /// Slot number
            /// </summary>
            public uint SlotNo;
            /// <summary>
            /// Bit to determine whether or not board is present
            /// </summary>
            public uint HardwareBit;
            /// <summary>
            /// If this board type is a Sampled Value type, and which version
            /// </summary>
            public SVBoardType SVBoard;

            /// <summary>
            /// Board Programming Info structure
            /// </summary>
            /// <param name="nm">Name</param>
            /// <param name="addr">Address</param>
            /// <param name="slotaddr">Slot Address</param>
            /// <param name="reqpn">Required PN</param>
            /// <param name="reqrev">Required revision</param>
            /// <param name="progpn">Programming PN</param>
            /// <param name="slotno">Slot number</param>
            /// <param name="hwbit">HW software bit pertaining to card</param>
            /// <param name="svboard">Whether this is a SV type board</param>
            public BoardProgInfo(string nm, uint addr, byte slotaddr, string reqpn, string reqrev, string progpn, uint slotno, uint hwbit, SVBoardType svboard = SVBoardType.NA)
            {
                Name = nm;
                Address = addr;
                SlotAddress = slotaddr;
                ReqPartNumber = reqpn;
                ReqRev = reqrev;
                ProgPN = progpn;
                SlotNo = slotno;
                HardwareBit = hwbit;
                SVBoard = svboard;
            }
        }

        /// <summary>
        /// Board type for SV board
        /// </summary>
        public enum SVBoardType { NA, V1, V2 };

        /// <summary>
        /// EEPROM Info structure
        /// </summary>
        public struct EEPROMInfo
        {
            /// <summary>
            /// Part number of board read
            /// </summary>
            public string PartNo;
            /// <summary>
            /// Revision of board read
            /// </summary>
            public string Rev;
        }

        /// <summary>
        /// Slot Info structure
        /// </summary>
        public struct SlotInfo
        {
            /// <summary>
            /// Board Prog Info structure
            /// </summary>
            public BoardProgInfo BPI;
            /// <summary>
            /// EEPROM data structure
            /// </summary>
            public EEPROMInfo EEPROM;
            /// <summary>
            /// If card is detected
            /// </summary>
            public bool Detected;
            /// <summary>
            /// Device ID of FPGA
            /// </summary>
            public uint DeviceID;
            /// <summary>
            /// FPGA revision
            /// </summary>
            public ushort FPGARevVal;
            public string FPGARev
            {
                get
                {
                    if (BPI.SVBoard == SVBoardType.V2)
                    {
                        byte[] bytes = BitConverter.GetBytes(FPGARevVal);
                        // V2 revisions are shown as high byte.low byte, e.g. 0x0203 shows as
                        // "2.3".
                        return bytes[1] + "." + bytes[0];
                    }
                    else
                        return FPGARevVal.ToString();
                }
            }

            /// <summary>
            /// Constructor for slot info
            /// </summary>
            /// <param name="bpi">Board Prog Info structure</param>
            /// <param name="eeprom">EEPROM Data structure</param>
            /// <param name="detected">If detected</param>
            /// <param name="deviceid">Device ID</param>
            public SlotInfo(BoardProgInfo bpi, EEPROMInfo eeprom, bool detected, uint deviceid, ushort fpgarev)
            {
                BPI = bpi;
                EEPROM = eeprom;
                Detected = detected;
                DeviceID = deviceid;
                FPGARevVal = fpgarev;
            }
        }
        #endregion
    }
}
