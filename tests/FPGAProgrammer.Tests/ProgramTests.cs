/*
 * Programs boards of the Stubs Instrument through Rig.Program and checks what the instrument
 * received: configuration pages, the feature row and FEA bits, JTAG instructions, PROM bytes and
 * the Events log. Images come from Files as JEDEC, SVF or Intel hex, either alone or inside a
 * package. The tests cover an older CPU FPGA revision, the Sampled Value V1 and V2 boards,
 * cancellation, and the message for each kind of bad file.
 */
using System;
using System.IO;
using System.Linq;
using Obsaro.FPGAProgrammer;
using Obsaro.FPGAProgrammer.LocalizedStrings;
using Xunit;

namespace FPGAProgrammer.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Shared by every JEDEC file these tests build.
        /// </summary>
        static readonly byte[] FeatureRow = { 0, 0, 0, 0, 0, 0, 0x04, 0x60 }, FEABits = { 0x02, 0x00 };

        static void AssertPages(Obsaro.FPGAProgrammer.Stubs.ConfigPort port, byte[][] rows)
        {
            // Pages are keyed by start byte offset, 16 per row, so three rows must land at 0, 16
            // and 32 in order, with their bytes unchanged.
            Assert.Equal(Enumerable.Range(0, rows.Length).Select(i => i * 16), port.Pages.Keys);
            Assert.Equal(rows, port.Pages.Values);
        }

        [Fact]
        public void ReadPackageGivesEachImageWithItsRevision()
        {
            // A revision is read into an integer: "9" stays 9, while "2.3" becomes 2 × 256 + 3 =
            // 515.
            string pkg = Files.Package(Tuple.Create("06X-0013-01.mcs", "2.3", ""), Tuple.Create("06A-0229-01.jed", "9", ""));
            using (Rig rig = new Rig())
                Assert.Equal(new[] { Tuple.Create("06X-0013-01.mcs", 515), Tuple.Create("06A-0229-01.jed", 9) }, rig.Prog.ReadPackage(pkg));
        }

        [Fact]
        public void ProgramsASlotBoardAndTheCpuFromAPackageByFastLoad()
        {
            // Different seeds give different data, so a page written to the wrong board would show
            // up in the checks.
            byte[][] slot = Files.Rows(3, 1), cpu = Files.Rows(2, 2);
            string pkg = Files.Package(
                Tuple.Create("06A-0229-01.jed", "9", Files.Jedec(slot, FeatureRow, FEABits)),
                Tuple.Create("06A-0177-01.jed", "6", Files.Jedec(cpu, FeatureRow, FEABits)));
            using (Rig rig = new Rig())
            {
                // Both boards take the same package, and each must pick its own image from it.
                Assert.Null(rig.Program(rig.Scanned("Logic I/O"), pkg));
                Assert.Null(rig.Program(rig.Scanned("CPU"), pkg));
                AssertPages(rig.Inst.Boards[1].Port, slot);
                AssertPages(rig.Inst.CPU.Port, cpu);
                // The feature row goes out unchanged.
                Assert.Equal(FeatureRow, rig.Inst.CPU.Port.FeatureRow);
                // The FEA bits go out bit-reversed, as the device reports pages used
                Assert.Equal(new byte[] { 0x00, 0x40 }, rig.Inst.CPU.Port.FEABits);
                // The slot board is refreshed; the CPU, whose EEPROM shares the address, is bypassed
                Assert.Contains("Logic I/O: FPGA refreshed", rig.Inst.Events);
                Assert.Contains("CPU: FPGA bypassed", rig.Inst.Events);
            }
        }

        [Fact]
        public void ProgramsBitBangedWithAnOlderCpuFpga()
        {
            byte[][] slot = Files.Rows(2, 3), cpu = Files.Rows(1, 4);
            string jed = Files.Write("slot.jed", Files.Jedec(slot, FeatureRow, FEABits));
            string cpujed = Files.Write("cpu.jed", Files.Jedec(cpu, FeatureRow, FEABits));
            // With the CPU FPGA at revision 2, the same pages must still arrive, this time from
            // bare .jed files rather than a package.
            using (Rig rig = new Rig(a => a.CpuFpgaRev = 2))
            {
                Assert.Null(rig.Program(rig.Scanned("Power Supply"), jed));
                Assert.Null(rig.Program(rig.Scanned("CPU"), cpujed));
                AssertPages(rig.Inst.Boards[2].Port, slot);
                AssertPages(rig.Inst.CPU.Port, cpu);
            }
        }

        [Fact]
        public void ProgramsASampledValueV1FromSvf()
        {
            // Reads both IDs of the chain after a reset (the FPGA's first), then writes through bypass
            string svf = Files.Write("sv1.svf",
                "// read the chain's IDs\nSTATE RESET;\nSTATE IDLE;\n" +
                "SDR 64 TDI (0000000000000000) TDO (0505709345059093) MASK (0FFFFFFF0FFFFFFF);\n" +
                "! both in bypass\nSIR 26 TDI (03FFFFFF);\nSDR 2 TDI (03);\n");
            // sv1 gives the older board, which the scan names Sampled Value.
            using (Rig rig = new Rig(sv1: true))
            {
                Assert.Null(rig.Program(rig.Scanned("Sampled Value"), svf));
                // Only the text after "instructions " is compared; the 26 ones of the SIR appear
                // as FFFF and 3FF, 16 and 10 bits.
                Assert.Equal(new[] { "ID ID", "FFFF 3FF" }, rig.Inst.Events.Select(a => a.Substring(a.IndexOf("instructions ") + 13)));
            }
        }

        [Fact]
        public void ProgramsASampledValueV2PromWithItsBootstrap()
        {
            // 300 bytes of a × 7 fill two full 128-byte PROM pages and a 44-byte one: 128 + 128 +
            // 44 = 300.
            byte[] image = Enumerable.Range(0, 300).Select(a => (byte)(a * 7)).ToArray();
            string pkg = Files.Package(
                Tuple.Create("bootstrap.svf", "1", "STATE RESET;\nSIR 6 TDI (3F);\nSDR 1 TDI (00);\n"),
                Tuple.Create("06X-0013-01.mcs", "2.4", Files.Mcs(image)));
            // At SVFPGA2Rev 1 the board is loaded through its bootstrap, so the bootstrap's SIR 3F
            // is the first event.
            using (Rig rig = new Rig(a => a.SVFPGA2Rev = 1))
            {
                Assert.Null(rig.Program(rig.Scanned("Sampled Value V2"), pkg));
                Assert.Equal(image, rig.Inst.PROM.Take(300));
                // The byte after the image reads 0xFF, left as erased.
                Assert.Equal(0xFF, rig.Inst.PROM[300]);
                Assert.Equal(new[] { "Sampled Value: data register updated, instructions 3F", "Sampled Value: PROM erased",
                    "Sampled Value: PROM page 0x000000 written (128 bytes)", "Sampled Value: PROM page 0x000080 written (128 bytes)",
                    "Sampled Value: PROM page 0x000100 written (44 bytes)" }, rig.Inst.Events);
            }
        }

        [Fact]
        public void CancellingStopsProgrammingAsInterrupted()
        {
            // Four rows, so fewer than four pages written shows the run stopped early.
            string jed = Files.Write("slot.jed", Files.Jedec(Files.Rows(4, 5), FeatureRow, FEABits));
            using (Rig rig = new Rig())
            {
                // cancelAtProgress 0 asks to cancel at the first progress report.
                Exception e = rig.Program(rig.Scanned("I Amp (Slot 5)"), jed, cancelAtProgress: 0);
                Assert.Equal(SR.FPGAProg_OperationInterrupted, e.Message);
                Assert.True(rig.Inst.Boards[3].Port.Pages.Count < 4);
            }
        }

        [Fact]
        public void BadFilesFailWithTheirMessages()
        {
            // A package with no image for the Logic I/O board.
            string emptypkg = Files.Package(Tuple.Create("06A-0000-01.jed", "1", ""));
            // JEDEC text without the STX, QF or E fields.
            string badjed = Files.Write("bad.jed", "L000000\n0101*\n");
            string badsvf = Files.Write("bad.svf", "STATE NOWHERE;\n");
            // Two 4-byte records at 0x0000 and 0x0008 leave bytes 4 to 7 unfilled.
            string gapmcs = Files.Write("gap.mcs", ":0400000001020304F2\n:04000800050607089A\n");
            string mcs = Files.Write("ok.mcs", Files.Mcs(new byte[] { 1, 2, 3, 4 }));
            using (Rig rig = new Rig())
            {
                F6FPGAProgrammer.SlotInfo sv2 = rig.Scanned("Sampled Value V2");
                Assert.Equal(SR.FPGAProg_DoesNotContainFPGAConfigFile, rig.Program(rig.Scanned("Logic I/O"), emptypkg).Message);
                Assert.Equal(SR.FPGAProg_JEDECFileError, rig.Program(rig.Scanned("Logic I/O"), badjed).Message);
                Assert.Equal(SR.FPGAProg_ErrParsingSVF, rig.Program(sv2, badsvf).Message);
                Assert.Equal(SR.FPGAProg_MCSFileHasNonContiguousData, rig.Program(sv2, gapmcs).Message);
                // At revision 1 a plain MCS file fails, because this board must be loaded together
                // with its bootstrap.
                sv2.FPGARevVal = 1;
                Assert.Equal(SR.FPGAProg_BootStrappedToLoadPROM, rig.Program(sv2, mcs).Message);
                // None of these failures reached the instrument.
                Assert.Empty(rig.Inst.Events);
            }
        }
    }
}
