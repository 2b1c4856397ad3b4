/*
 * Test fixtures. Rig serves a Stubs Instrument over UDP on a loopback address unique to that Rig
 * and connects an F6FPGAProgrammer to it. Files writes packages, JEDEC files, Intel hex images and
 * plain text into fresh temp directories for the tests to load. No two Rigs share an address, so
 * their sockets never collide. Dispose closes the programmer before the socket.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Obsaro.FPGAProgrammer;
using Obsaro.FPGAProgrammer.Stubs;

namespace FPGAProgrammer.Tests
{
    /// <summary>
    /// An instrument stand-in served on a loopback address of its own, with the programmer
    /// connected to it as the form connects.
    /// </summary>
    sealed class Rig : IDisposable
    {
        static int next = 10;
        public readonly Instrument Inst;
        public readonly string Address;
        public F6FPGAProgrammer Prog;
        readonly UdpClient udp;

        public Rig(Action<Instrument> setup = null, bool sv1 = false)
        {
            Inst = new Instrument(sv1);
            // setup runs before ServeUdp, so settings such as CpuFpgaRev are in place before the
            // programmer connects.
            setup?.Invoke(Inst);
            Address = "127.0.0." + Interlocked.Increment(ref next);
            udp = Inst.ServeUdp(IPAddress.Parse(Address));
            // The programmer connects in the constructor, so the instrument must already be
            // serving by this point.
            Prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP, Address);
        }

        public F6FPGAProgrammer.SlotInfo Scanned(string name)
        {
            // Scans only on first use and then clears the instrument's Events, so tests that check
            // Events see only what programming logged.
            if (Prog.BoardsPresent.Count == 0)
            {
                Prog.ScanBoards();
                Inst.Events.Clear();
            }
            // Single throws when no board, or more than one, has this name.
            return Prog.BoardsPresent.Single(a => a.BPI.Name == name);
        }

        /// <summary>
        /// Runs ProgramAsync on a BackgroundWorker as the form's ProgramFile does
        /// </summary>
        /// <returns>The worker's error, or null</returns>
        public Exception Program(F6FPGAProgrammer.SlotInfo slot, string file, int cancelAtProgress = -2)
        {
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            Exception err = null;
            ManualResetEvent done = new ManualResetEvent(false);
            bw.DoWork += Prog.ProgramAsync;
            // A cancelAtProgress of -2 turns this hook off. Any larger value cancels at the first
            // report at or above it, so 0 cancels on the first report.
            bw.ProgressChanged += (s, e) => { if (e.ProgressPercentage >= cancelAtProgress && cancelAtProgress > -2) bw.CancelAsync(); };
            bw.RunWorkerCompleted += (s, e) => { err = e.Error; done.Set(); };
            // The slot and file are passed as a Tuple, as the form's ProgramFile does.
            bw.RunWorkerAsync(Tuple.Create(slot, file));
            // Blocks until RunWorkerCompleted has stored the error.
            done.WaitOne();
            // Holds what DoWork threw, including the interruption raised on cancel; it is null on
            // success.
            return err;
        }

        public void Dispose()
        {
            Prog.Close();
            udp.Close();
        }
    }

    static class Files
    {
        public static string Temp(string name)
        {
            // Every call gets a fresh GUID directory, so equal file names never collide between
            // tests.
            string dir = Path.Combine(Path.GetTempPath(), "f6tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        public static string Write(string name, string text)
        {
            string fn = Temp(name);
            File.WriteAllText(fn, text);
            return fn;
        }

        /// <summary>
        /// A package: manifest.xml listing each image with its revision, and the images
        /// </summary>
        public static string Package(params Tuple<string, string, string>[] images)
        {
            // Named with the package extension, so Load Package accepts it.
            string fn = Temp("update" + FPGAConstants.FPGAFileExtension);
            using (ZipArchive zip = ZipFile.Open(fn, ZipArchiveMode.Create))
            {
                // Each tuple is filename, revision and contents. The manifest lists filename and
                // revision, e.g. <File Filename="a.jed" Revision="9"/>.
                string manifest = "<Files>" + string.Concat(images.Select(a => "<File Filename=\"" + a.Item1 + "\" Revision=\"" + a.Item2 + "\"/>")) + "</Files>";
                // manifest.xml is written as the last entry, after the images.
                foreach (var entry in images.Select(a => Tuple.Create(a.Item1, a.Item3)).Concat(new[] { Tuple.Create("manifest.xml", manifest) }))
                    using (StreamWriter sw = new StreamWriter(zip.CreateEntry(entry.Item1).Open()))
                        sw.Write(entry.Item2);
            }
            return fn;
        }

        static string Bits(byte[] data)
        {
            // Each byte becomes eight characters, most significant bit first, e.g. 0x05 gives
            // 00000101.
            return string.Concat(data.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
        }

        /// <summary>
        /// A JEDEC file of 16-byte rows from bit 0, its feature row and FEA bits
        /// </summary>
        public static string Jedec(byte[][] rows, byte[] featurerow, byte[] feabits)
        {
            // Starts with STX, the fuse count QF as rows times 128 bits (3 rows give QF384), and
            // the start address L000000.
            StringBuilder sb = new StringBuilder("\x02QF" + rows.Length * 128 + "*\nL000000\n");
            foreach (byte[] row in rows) sb.Append(Bits(row) + "\n");
            // The E field holds the feature row bits, then the FEA bits on the next line.
            sb.Append("*\nNOTE END CONFIG DATA*\nE" + Bits(featurerow) + "\n" + Bits(feabits) + "*\n");
            return sb.ToString();
        }

        public static byte[][] Rows(int count, int seed)
        {
            // A seeded Random, so the same count and seed always give the same rows.
            Random r = new Random(seed);
            return Enumerable.Range(0, count).Select(i => { byte[] b = new byte[16]; r.NextBytes(b); return b; }).ToArray();
        }

        /// <summary>
        /// An Intel hex (MCS) image of 16-byte records from address 0
        /// </summary>
        public static string Mcs(byte[] data)
        {
            // Starts with an extended linear address record of 0, so data addresses run from 0.
            StringBuilder sb = new StringBuilder(":020000040000FA\n");
            for (int a = 0; a < data.Length; a += 16)
            {
                // Each record is the byte count (16, or whatever is left), the 16-bit address high
                // byte then low byte, type 0, and then the data. For example, 40 bytes give counts
                // 16, 16 and 8 at 0x00, 0x10 and 0x20.
                byte[] rec = new byte[] { (byte)Math.Min(16, data.Length - a), (byte)(a >> 8), (byte)a, 0 }.Concat(data.Skip(a).Take(16)).ToArray();
                // The checksum is the two's complement of the byte sum, kept to its low byte.
                sb.Append(":" + string.Concat(rec.Select(b => b.ToString("X2"))) + ((byte)-rec.Sum(b => b)).ToString("X2") + "\n");
            }
            // Ends with the end-of-file record.
            return sb.Append(":00000001FF\n").ToString();
        }
    }
}
