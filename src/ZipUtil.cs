/*
 * Persistent singleton for BZip2 data stored as a 4-byte Int32 length followed by the compressed
 * bytes, plus loading text from a URL or a local path. Compression writes that layout to a file,
 * and decompression reads the length first and sizes its output buffer from it. Coroutine variants
 * split the work into fixed chunks and yield a frame between chunks, and the asynchronous methods
 * hand results to callbacks rather than returning them.
 */
using ICSharpCode.SharpZipLib.BZip2;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class ZipUtil : Singleton<ZipUtil> {
    /// <summary>
    /// Keeps this instance alive across scene loads so coroutines started on it keep running.
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(Singleton<ZipUtil>.Instance);
    }

    #region compressBZip2
    /// <summary>
    /// blockSize is the BZip2 block size in 100,000-byte units, so the default 1 is the smallest;
    /// the output is the length header written through BinaryWriter, then the compressed stream.
    /// </summary>
    public static void CompressBytesToFile(byte[] data, string fileName, int blockSize = 1)
    {
        using (MemoryStream msBZip2 = new MemoryStream())
        {
            int size = data.Length;

            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);

                // Disposing this stream finishes the BZip2 data before the buffer is copied to the
                // file.
                using (BZip2OutputStream BZip2OutStream = new BZip2OutputStream(msBZip2, blockSize))
                {
                    BZip2OutStream.Write(data, 0, size);
                }

                File.WriteAllBytes(fileName, msBZip2.ToArray());
            }
        }
    }

    /// <summary>
    /// Same file layout as CompressBytesToFile with the default block size, but writes 1024 bytes
    /// per frame; for 2500 bytes it writes chunks at 0 and 1024 over two frames, then the last 452
    /// bytes from offset 2048.
    /// </summary>
    IEnumerator CoCompressFile(byte[] data, string fileName)
    {
        using (MemoryStream msBZip2 = new MemoryStream(data.Length))
        {
            int size = data.Length;

            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);

                using (BZip2OutputStream BZip2OutStream = new BZip2OutputStream(msBZip2))
                {
                    for (int i = 0; i < size / 1024; i++)
                    {
                        BZip2OutStream.Write(data, i * 1024, 1024);
                        yield return null;
                    }
                    int lastCount = size % 1024;
                    BZip2OutStream.Write(data, size - lastCount, lastCount);
                }

                File.WriteAllBytes(fileName, msBZip2.ToArray());
            }
        }

    }
    #endregion compressBZip2

    #region decompressBZip2
    /// <summary>
    /// Reads the whole file into memory and decodes it with DecompressBytes.
    /// </summary>
    public static byte[] DecompressBytesFromFile(string zipFileName)
    {
        return DecompressBytes(File.ReadAllBytes(zipFileName));
    }

    public static byte[] DecompressBytes(byte[] data)
    {
        using (MemoryStream msBZip2 = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(msBZip2))
            {
                // The length prefix has to come first, matching what the compress methods write,
                // and it sets the size of the result array.
                int size = reader.ReadInt32();

                using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                {
                    byte[] bytesUncompressed = new byte[size];
                    isBZip2.Read(bytesUncompressed, 0, size);
                    return bytesUncompressed;
                }
            }
        }
    }

    /// <summary>
    /// Decodes on this object's coroutine and passes the result to onComplete as UTF-8 text.
    /// </summary>
    public void AsyncLoadFileData(byte[] data, System.Action<string> onComplete)
    {
        StartCoroutine(CoDecompressBytes(data, onComplete));
    }


    public IEnumerator CoDecompressBytes(byte[] data, System.Action<string> onComplete)
    {
        Debug.LogFormat("DecompressBytesFromFile start : {0}", Time.realtimeSinceStartup);

        using (MemoryStream msBZip2 = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(msBZip2))
            {
                int size = reader.ReadInt32();
                using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                {
                    byte[] bytesUncompressed = new byte[size];
                    // Reads 65536 bytes per frame; for 150000 bytes that is two full chunks, then
                    // 18928 bytes at offset 131072 in the same frame as the callback.
                    int nLoopCount = size / 65536;

                    for (int i = 0; i < nLoopCount; i++)
                    {
                        isBZip2.Read(bytesUncompressed, i * 65536, 65536);
                        yield return null;
                    }

                    int lastCount = size % 65536;
                    isBZip2.Read(bytesUncompressed, size - lastCount, lastCount);

                    onComplete(Encoding.UTF8.GetString(bytesUncompressed));
                    Debug.LogFormat("DecompressBytesFromFile end : {0}", Time.realtimeSinceStartup);
                }
            }
        }
    }
    #endregion decompressBZip2

    public void DownloadDataFromPath(string filePath, System.Action<string> callback)
    {
        StartCoroutine(LoadStreamingAsset(filePath, callback));
    }

    /// <summary>
    /// Any path containing :// goes through UnityWebRequest, and other paths are read from disk;
    /// each branch calls the callback once, passing an empty string on a request error or a missing
    /// file.
    /// </summary>
    private IEnumerator LoadStreamingAsset(string filePath, System.Action<string> callback)
    {
        string result = "";
        if (filePath.Contains("://") || filePath.Contains(":///"))
        {
            UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                result = "";
            }
            else
            {
                result = www.downloadHandler.text;
            }
            // The request is disposed before the callback runs, so only the text already read is
            // passed on.
            www.Dispose();

            callback(result);
        }
        else
        {
            if (File.Exists(filePath))
            {
                result = File.ReadAllText(filePath, Encoding.UTF8);
            }
            else
            {
                Debug.LogError("File not found : " + filePath);
            }
            callback(result);
        }
    }

}
