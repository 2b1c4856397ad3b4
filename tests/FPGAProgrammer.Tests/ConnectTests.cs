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
                rig.Prog.ScanBoards();
                Assert.Equal(new[] { "CPU:5", "Power Supply:4", "Logic I/O:7", "I Amp (Slot 5):5", "Sampled Value V2:2.3" },
                    rig.Prog.BoardsPresent.Select(a => a.BPI.Name + ":" + a.FPGARev));
            }
        }

        [Fact]
        public void ConnectOverSerialScansThroughAPty()
        {
            string dir = Path.GetDirectoryName(Files.Temp("x")), prog = Path.Combine(dir, "prog"), inst = Path.Combine(dir, "inst");
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + prog + " pty,raw,echo=0,link=" + inst) { UseShellExecute = false });
            try
            {
                for (int i = 0; i < 50 && !(File.Exists(prog) && File.Exists(inst)); i++) Thread.Sleep(100);
                Obsaro.FPGAProgrammer.Stubs.Instrument stand = new Obsaro.FPGAProgrammer.Stubs.Instrument();
                new Thread(() => { try { stand.ServeSerial(inst); } catch (IOException) { } }) { IsBackground = true }.Start();
                F6FPGAProgrammer f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, prog);
                f6prog.ScanBoards();
                f6prog.Close();
                Assert.Equal(5, f6prog.BoardsPresent.Count);
                Assert.Equal("Sampled Value V2", f6prog.BoardsPresent.Last().BPI.Name);
            }
            finally
            {
                socat.Kill();
            }
        }

        [Fact]
        public void ConnectFailsWhereNothingAnswersOrTheAddressIsEmpty()
        {
            // Bound but silent, so the request is neither answered nor refused
            using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), F6XComm.UDPPort)))
            {
                Exception e = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP, "127.0.0.2"));
                Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_CommTimeout, e.Message);
            }
            Exception empty = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP, ""));
            Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ConnectInstFail, empty.Message);
            Exception noport = Assert.ThrowsAny<Exception>(() => new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, null));
            Assert.Equal(Obsaro.FPGAProgrammer.LocalizedStrings.SR.FPGAProg_ConnectInstFail, noport.Message);
        }
    }
}
