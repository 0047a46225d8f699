/*
 * Provides two helpers: a recursive directory delete that retries once after an IOException, and a
 * formatter that turns a signed byte count into a short string with a binary unit suffix.
 */
using System;
using System.IO;
using System.Threading;

namespace SRDebugger
{
    public static class SRFileUtil
    {
        /// <summary>
        /// Deletes a directory and ignores a failure from a temporary lock.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            // Delete and ignore temporary locks.
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                // One retry after yielding.
                Thread.Sleep(0);
                // The retry is not inside the try block, so a second IOException reaches the
                // caller.
                Directory.Delete(path, true);
            }
        }

        public static string GetBytesReadable(Int64 i)
        {
            string sign = (i < 0 ? "-" : "");
            double readable = (i < 0 ? -i : i);
            i = (i < 0 ? -i : i);
            string suffix;
            // Each branch shifts by ten bits fewer than its unit so the later division by 1024
            // keeps a fraction; for 1,572,864 the MB branch gives 1536, then 1.5, printed as "1.5
            // MB".
            if (i >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = (double)(i >> 50);
            }
            else if (i >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (double)(i >> 40);
            }
            else if (i >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (double)(i >> 30);
            }
            else if (i >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (double)(i >> 20);
            }
            else if (i >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (double)(i >> 10);
            }
            else if (i >= 0x400) // Kilobyte
            {
                suffix = "KB";
                readable = (double)i;
            }
            else
            {
                // Counts under 1024 skip the division and print as whole bytes, with the sign
                // placed inside the format string, so -512 gives "-512 B".
                return i.ToString(sign + "0 B"); // Byte
            }
            readable = (readable / 1024);

            return sign + readable.ToString("0.### ") + suffix;
        }
    }
}
