/*
 * Extension helpers for DotNetZip: copy whole entries to and from byte arrays or text, read and
 * save archives from memory, copy entries between archives, and replace or look up entries by
 * name. Every extraction buffers the full entry in memory.
 */
using System.Linq;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;

namespace ELNERA.XRProjBase
{
    public static class ZipUtils
    {
        private const char BYTE_ORDER_MASK = '\uFEFF';

        /// <summary>
        /// Re-adds every entry from its own unpacked bytes so the new level applies to data already
        /// in the archive; names are copied to an array first because UpdateEntry changes the entry
        /// collection while it is looped over.
        /// </summary>
        public static void SetCompressionLevel(this ZipFile file, CompressionLevel level)
        {
            file.CompressionLevel = level;
            foreach (string entryName in file.EntryFileNames.ToArray())
            {
                file.UpdateEntry(entryName, ExtractToMemory(file[entryName]));
            }
        }

        public static byte[] ExtractToMemory(this ZipEntry entry)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                entry.Extract(ms);
                return ms.ToArray();
            }
        }

        public static ZipFile FromByteArray(byte[] bytes)
        {
            // The MemoryStream is handed to the ZipFile and not disposed here.
            return ZipFile.Read(new MemoryStream(bytes));
        }

        public static byte[] SaveToMemory(this ZipFile file)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                file.Save(ms);
                return ms.ToArray();
            }
        }

        public static void CloneEntry(this ZipFile to, ZipFile from, string entry)
        {
            ZipEntry originalEntry = from[entry];
            // Only the bytes and the three timestamps are carried over; other entry settings come
            // from the target archive.
            to.AddEntry(entry, ExtractToMemory(originalEntry))
              .SetEntryTimes(originalEntry.CreationTime, originalEntry.AccessedTime, originalEntry.ModifiedTime);
        }

        public static string ExtractToText(this ZipEntry entry)
        {
            string text = System.Text.Encoding.UTF8.GetString(ExtractToMemory(entry));

            //BOM (Byte order mask) causes problems in to-json conversions
            if (text.Length > 0 && text[0] == BYTE_ORDER_MASK)
            {
                //Remove it
                return text.Remove(0, 1);
            }

            return text;
        }

        public static void RemoveEntryIfExists(this ZipFile zip, string entryName)
        {
            if (zip.ContainsEntry(entryName))
                zip.RemoveEntry(entryName);
        }

        public static void SetEntryContent(this ZipFile zip, string entryName, string content)
        {
            // The old entry is removed first, so AddEntry never meets a name that is already
            // there.
            zip.RemoveEntryIfExists(entryName);
            zip.AddEntry(entryName, content);
        }

        public static void SetEntryContent(this ZipFile zip, string entryName, byte[] content)
        {
            zip.RemoveEntryIfExists(entryName);
            zip.AddEntry(entryName, content);
        }

        public static bool TryGetEntry(this ZipFile zip, string entryName, out ZipEntry entry)
        {
            // The lookup and the indexer both use entryName, so entry is set only after
            // ContainsEntry has found it.
            if (zip.ContainsEntry(entryName))
            {
                entry = zip[entryName];
                return true;
            }

            entry = null;
            return false;
        }
    }
}
