/*
 * Connection tests for F6FPGAProgrammer and F6XComm against the Stubs Instrument. They connect
 * over UDP through a Rig on its own loopback address, over serial through two ptys linked by
 * socat, and to hand-made UDP responders. Scans are checked by the names and FPGA revisions in
 * BoardsPresent. Faults are checked by comparing each exception message to the matching SR string,
 * so changing a string resource changes these expectations too.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obsaro.FPGAProgrammer;
using Xunit;

namespace FPGAProgrammer.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectOverUdpScansTheStandInsBoards()
        {
            using (Rig rig = new Rig())
            {
                // ScanBoards fills BoardsPresent in the instrument's board order, with the Sampled
                // Value V2 entry last and its revision shown as 2.3.
                rig.Prog.ScanBoards();
                Assert.Equal(new[] { "CPU:5", "Power Supply:4", "Logic I/O:7", "I Amp (Slot 5):5", "Sampled Value V2:2.3" },
                    rig.Prog.BoardsPresent.Select(a => a.BPI.Name + ":" + a.FPGARev));
            }
        }

        [Fact]
        public void DebugScanListsEverySlotAsNotDetected()
        {
            using (Rig rig = new Rig())
            {
                // With true, the scan lists the two Sampled Value entries and then Slot 1 to Slot
                // 11, thirteen entries in all, and marks none of them as Detected.
                rig.Prog.ScanBoards(true);
                Assert.Equal(new[] { "Sampled Value", "Sampled Value V2" }.Concat(Enumerable.Range(1, 11).Select(a => "Slot " + a)),
                    rig.Prog.BoardsPresent.Select(a => a.BPI.Name));
                Assert.DoesNotContain(rig.Prog.BoardsPresent, a => a.Detected);
            }
        }

        [Fact]
        public void ConnectOverSerialScansThroughAPty()
        {
            // Files.Temp creates a fresh directory, so the two pty links get names no other run
            // shares; the file named x is never created.
            string dir = Path.GetDirectoryName(Files.Temp("x")), prog = Path.Combine(dir, "prog"), inst = Path.Combine(dir, "inst");
            // socat links two raw ptys with echo off: the programmer opens one link and the
            // instrument serves the other.
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + prog + " pty,raw,echo=0,link=" + inst) { UseShellExecute = false });
            try
            {
                // Waits up to 50 times 100 ms, five seconds in all, until socat has created both
                // links, before either side opens them.
                for (int i = 0; i < 50 && !(File.Exists(prog) && File.Exists(inst)); i++) Thread.Sleep(100);
                Obsaro.FPGAProgrammer.Stubs.Instrument stand = new Obsaro.FPGAProgrammer.Stubs.Instrument();
                // The serving thread is a background thread, so it never keeps the test process
                // alive, and an IOException it throws while serving is swallowed.
                new Thread(() => { try { stand.ServeSerial(inst); } catch (IOException) { } }) { IsBackground = true }.Start();
                F6FPGAProgrammer f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, prog);
                f6prog.ScanBoards();
                f6prog.Close();
                Assert.Equal(5, f6prog.BoardsPresent.Count);
                Assert.Equal("Sampled Value V2", f6prog.BoardsPresent.Last().BPI.Name);
            }
            finally
            {
                // Runs whether or not the asserts pass, so no socat process outlives the test.
                socat.Kill();
            }
        }

        [Fact]
        public void ProtocolFaultsThrowTheirMessages()
        {
            using (Rig rig = new Rig())
            {
                F6XComm f6 = new F6XComm(F6XComm.F6XCommMethod.UDP, rig.Address, false);
                // No board's EEPROM sits at this address, so the instrument sets its error flag
                Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ErrorFlagSet, Assert.ThrowsAny<Exception>(() => f6.EEPROMReadString(0x1234_5678, 3, 12)).Message);
                // Once system errors are ignored, the same read that threw above returns an empty
                // string.
                f6.SetIgnoreSystemError(true);
                Assert.Equal("", f6.EEPROMReadString(0x1234_5678, 3, 12));
                f6.Close();
            }
            // A responder whose first reply fails its checksum and whose second answers another opcode
            using (UdpClient bad = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.3"), F6XComm.UDPPort)))
            {
                // Answers exactly two requests. With n = 0 it echoes the request's first 16-bit
                // value but adds 1 to the reply's last byte, which breaks the checksum. With n = 1
                // it adds 1 to that value instead and leaves the checksum intact.
                new Thread(() =>
                {
                    for (int n = 0; n < 2; n++)
                    {
                        IPEndPoint from = null;
                        byte[] req = bad.Receive(ref from);
                        byte[] reply = F6XLink.Frame((ushort)(BitConverter.ToUInt16(req, 0) + n), 0, new byte[4]);
                        reply[reply.Length - 1] += (byte)(1 - n);
                        bad.Send(reply, reply.Length, from);
                    }
                }) { IsBackground = true }.Start();
                F6XComm f6 = new F6XComm(F6XComm.F6XCommMethod.UDP, "127.0.0.3", false);
                // The two reads must run in this order, because the responder's first reply is the
                // bad checksum and its second is the wrong opcode.
                Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ChecksumMismatch, Assert.ThrowsAny<Exception>(() => f6.RegRead(0xC000_00B0, 2)).Message);
                Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_InvalidOpcode, Assert.ThrowsAny<Exception>(() => f6.RegRead(0xC000_00B0, 2)).Message);
                f6.Close();
            }
        }

        [Fact]
        public void ConnectFailsWhereNothingAnswersOrTheAddressIsEmpty()
        {
            // Bound but silent, so the request is neither answered nor refused
            using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), F6XComm.UDPPort)))
            {
                // The constructor already talks to the instrument, so the silent socket makes
                // construction itself fail with the timeout message.
                Exception e = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP, "127.0.0.2"));
                Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_CommTimeout, e.Message);
            }
            // An empty UDP address and a null serial port both fail at connect with the same
            // connect-failure message.
            Exception empty = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP, ""));
            Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ConnectInstFail, empty.Message);
            Exception noport = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, null));
            Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ConnectInstFail, noport.Message);
        }
    }
}
