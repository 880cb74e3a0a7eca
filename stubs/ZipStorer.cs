// Stand-in for ZipStorer, which no registry here serves: the members that the app calls, handing
// the work on to System.IO.Compression.ZipArchive.
using System.Collections.Generic;
using System.Linq;

namespace System.IO.Compression
{
    public class ZipStorer
    {
        readonly ZipArchive archive;

        ZipStorer(ZipArchive archive)
        {
            this.archive = archive;
        }

        public static ZipStorer Open(Stream stream, FileAccess access)
        {
            return new ZipStorer(new ZipArchive(stream, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update, true));
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            return archive.Entries.Select(entry => new ZipFileEntry(entry)).ToList();
        }

        public bool ExtractFile(ZipFileEntry entry, Stream stream)
        {
            using (var data = entry.Entry.Open())
                data.CopyTo(stream);
            return true;
        }

        /// <summary>Writes the entry to the file, making its folder first.</summary>
        public bool ExtractFile(ZipFileEntry entry, string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            using (var file = File.Create(filename))
                return ExtractFile(entry, file);
        }
    }

    public struct ZipFileEntry
    {
        internal ZipFileEntry(ZipArchiveEntry entry)
        {
            Entry = entry;
        }

        internal ZipArchiveEntry Entry { get; }

        public string FilenameInZip => Entry.FullName;

        public long FileSize => Entry.Length;
    }
}
