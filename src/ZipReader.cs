using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Obsaro
{
    /// <summary>
    /// Reads the entries of a zip file, such as an FPGA update package.
    /// </summary>
    public class ZipReader
    {
        ZipArchive zip;

        public ZipReader(string Filename)
        {
            zip = new ZipArchive(File.OpenRead(Filename), ZipArchiveMode.Read);
        }

        /// <summary>
        /// Names of the entries in the archive
        /// </summary>
        public IEnumerable<string> Directory()
        {
            return zip.Entries.Select(a => a.FullName).ToList();
        }

        /// <summary>
        /// Contents of one entry
        /// </summary>
        public byte[] GetFile(string Name)
        {
            MemoryStream ms = new MemoryStream();
            using (Stream s = zip.GetEntry(Name).Open())
                s.CopyTo(ms);
            return ms.ToArray();
        }

        public void Close()
        {
            zip.Dispose();
        }
    }
}
