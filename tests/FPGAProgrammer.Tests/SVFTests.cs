/*
 * Checks SVFPGA and SVFCommand. An MCS image is dumped to SVF and loaded back, the JTAG chain IDs
 * are read through register delegates on a Rig, and each SVF directive the parser knows
 * round-trips through ToString. SVFPGA takes three delegates, used here as a write, a read, and a
 * write-then-read. The first test passes do-nothing delegates, since loading and dumping need no
 * hardware.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Obsaro.FPGAProgrammer;
using Obsaro.FPGAProgrammer.LocalizedStrings;
using Xunit;

namespace FPGAProgrammer.Tests
{
    public class SVFTests
    {
        [Fact]
        public void McsDumpsToSvfThatLoadsBackTheSame()
        {
            string mcs = Files.Write("sv1.mcs", Files.Mcs(Enumerable.Range(0, 40).Select(a => (byte)a).ToArray()));
            string dump = Files.Temp("dump.svf"), again = Files.Temp("again.svf");
            SVFPGA sv = new SVFPGA(v => { }, () => 0, v => 0);
            sv.LoadMCS(mcs);
            sv.DumpToSVF(dump);
            string[] lines = File.ReadAllLines(dump);
            // 40 bytes make one full page of 16 words and one padded page, each byte-swapped and reversed
            Assert.Equal(2, lines.Count(a => a.StartsWith("SDR 256 TDI (")));
            // The full page holds bytes 0 to 31 last-first, from 1f down to 00, 32 bytes in 256
            // bits.
            Assert.Contains("SDR 256 TDI (" + string.Concat(Enumerable.Range(0, 32).Reverse().Select(a => a.ToString("x2"))) + ");", lines);
            // The second page holds 24 bytes of ff padding, then bytes 32 to 39 (0x20 to 0x27)
            // last-first.
            Assert.Contains("SDR 256 TDI (" + string.Concat(Enumerable.Repeat("ff", 24)) + "2726252423222120);", lines);
            sv.LoadSVF(dump);
            sv.DumpToSVF(again);
            // Loading the dump and dumping it again repeats it, with a STATUS EraseDone line added
            // first.
            Assert.Equal(new[] { "STATUS EraseDone;" }.Concat(lines), File.ReadAllLines(again));
            // An SVF loaded after an MCS plays without the MCS stream's IR status check
            sv.LoadMCS(mcs);
            sv.LoadSVF(Files.Write("plain.svf", "SIR 8 TDI (e8);\n"));
            sv.Play();
        }

        [Fact]
        public void InitializeChainReadsEachIdThroughCallerDelegates()
        {
            using (Rig rig = new Rig(sv1: true))
            {
                F6XComm f6 = new F6XComm(F6XComm.F6XCommMethod.UDP, rig.Address, false);
                // The first delegate writes one register, the second reads it back, and the third
                // writes the other register and returns its read-back.
                SVFPGA sv = new SVFPGA(v => f6.RegWrite(0xC000_00F4, v, 2, F6XComm.RegWriteType.WRITE), () => (ushort)f6.RegRead(0xC000_00F4, 2),
                    v => { f6.RegWrite(0xC000_00F8, v, 2, F6XComm.RegWriteType.WRITE); return (ushort)f6.RegRead(0xC000_00F8, 2); });
                // One 32-bit ID per device, in chain order.
                Assert.Equal(new uint[] { 0x0505_7093, 0x4505_9093 }, sv.InitializeChain());
                f6.Close();
            }
        }

        [Fact]
        public void ParsesEachSvfDirective()
        {
            string[] lines = { "STATE IDLE", "ENDIR IRPAUSE", "ENDDR IDLE", "RUNTEST 120 TCK", "TIR 0", "HIR 10 TDI (03ff) SMASK (03ff)",
                "TDR 0", "HDR 1 TDI (00) SMASK (01)", "SIR 8 TDI (e8)", "SDR 16 TDI (0000) TDO (1234) MASK (ffff)", "TRST OFF", "FREQUENCY 1000000 HZ", "STATUS EraseDone" };
            // ToString gives back each line exactly as parsed, so no field is lost.
            Assert.Equal(lines, SVFCommand.ParseLines(lines).Select(a => a.ToString()));
            // Keywords are case-insensitive, and the trailing semicolon is dropped.
            Assert.Equal("TRST ON", SVFCommand.ParseLine("TRST on;").ToString());
            // An unknown directive fails with a message that names it.
            Assert.Equal(SR.FPGAProg_UnhandledSVFDirective("42"), Assert.ThrowsAny<Exception>(() => SVFCommand.ParseLine("42 0")).Message);
            // PIO is not handled and raises an ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => SVFCommand.ParseLine("PIO (HLZ)"));
            // Leading zeros may be left out of a hex value
            Assert.Equal("SIR 10 TDI (03ff)", SVFCommand.ParseLine("SIR 10 TDI (3ff)").ToString());
            // Numbers use a decimal point whatever the culture
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, so culture-dependent parsing would misread 0.5 and
            // 1.5E6.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 1.5E6 comes back as 1500000.
                Assert.Equal(new[] { "RUNTEST 0.5 SEC", "FREQUENCY 1500000 HZ" }, SVFCommand.ParseLines("RUNTEST 0.5 SEC", "FREQUENCY 1.5E6 HZ").Select(a => a.ToString()));
            }
            finally
            {
                // Restored so later tests on this thread keep their original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
