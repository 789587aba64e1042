/*
 * Turns an image URI into a JPEG file of at most 5 MB in a per-session cache folder. Process
 * hashes the URI path into a file name and returns the cached file when it exists. Otherwise it
 * reads the whole image into memory and compresses it to JPEG, halving the decode size on each
 * retry while the result is too big, then writes the bytes. Process returns null when decoding or
 * any other step fails. ClearCache deletes the folder and its files.
 */
using Android.Content;
using Android.Graphics;
using Java.IO;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Net;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace ZalneNex.Droid.Source.Utils
{
    public class BitmapCachingDownsampler
    {
        private Context _context;
        private File _tmpFolder;
        /// <summary>
        /// 5242880 is 5 × 1024 × 1024 bytes, the upper bound on the size of the JPEG.
        /// </summary>
        private readonly int MaxSize = 5242880; //5MB

        private MD5 _md5 = MD5.Create();

        /// <summary>
        /// Keeps the application context rather than the one passed in. Each session id gets its
        /// own subfolder under the cache directory.
        /// </summary>
        public BitmapCachingDownsampler(Context context, string sessionId)
        {
            _context = context.ApplicationContext;

            _tmpFolder = new File(_context.CacheDir, sessionId);
            if (!_tmpFolder.Exists())
            {
                _tmpFolder.Mkdir();
            }
        }

        #region Public API

        public async Task<File> Process(Uri uri)
        {
            // The decode, compress and write run on a thread-pool thread, so awaiting this keeps
            // the caller's thread free.
            return await Task.Run(() =>
            {
                try
                {
                    File tmpFile = new File(_tmpFolder, GetTmpFileName(uri));
                    // A file with this name means the same path was processed before, so it is
                    // returned without reading the URI.
                    if (tmpFile.Exists())
                    {
                        return tmpFile;
                    }

                    using (Stream stream = _context.ContentResolver.OpenInputStream(uri))
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        memoryStream.Position = 0;

                        byte[] byteJpeg = ConvertBitmapToJpeg(memoryStream);
                        if (byteJpeg == null)
                        {
                            return null;
                        }

                        WriteJpegBytesToFile(tmpFile.AbsolutePath, byteJpeg);

                        return tmpFile;
                    }

                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    return null;
                }

            });
        }
        #endregion

        #region private helper functions

        private void WriteJpegBytesToFile(string path, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// InSampleSize 1 decodes at full size, and each retry doubles it. Example: if a 4000 ×
        /// 3000 image compresses to 6 MB at factor 1, it is decoded again at 2000 × 1500, and at
        /// 1000 × 750 if still above MaxSize.
        /// </summary>
        private byte[] ConvertBitmapToJpeg(Stream bitmapStream, int downscaleFactor = 1) //downscaleFactor 2s = half of each dimension (1/4 area)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InSampleSize = downscaleFactor;

            Bitmap bitmap = BitmapFactory.DecodeStream(bitmapStream, null, options);
            if (bitmap == null)
            {
                return null;
            }

            byte[] temporaryArrayByteJpeg = null;

            using (MemoryStream byteStreamJpeg = new MemoryStream())
            {
                // Quality 80 is fixed; only the decode size shrinks between attempts.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, byteStreamJpeg);
                temporaryArrayByteJpeg = byteStreamJpeg.ToArray();
            }
            // The pixels are no longer needed once compressed, also not by a retry, which decodes
            // anew.
            bitmap.Dispose();

            if (temporaryArrayByteJpeg != null)
            {
                if (temporaryArrayByteJpeg.Length > MaxSize)
                {
                    // Rewinds so the next decode starts at the first byte. Process always passes a
                    // MemoryStream, which can seek.
                    if (bitmapStream.CanSeek)
                    {
                        bitmapStream.Position = 0;
                    }
                    return ConvertBitmapToJpeg(bitmapStream, downscaleFactor * 2);
                }

                return temporaryArrayByteJpeg;
            }

            return null;
        }

        private string GetTmpFileName(Uri uri)
        {
            // Only the path is hashed, so the name does not depend on the URI's scheme or
            // authority.
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(uri.Path);
            byte[] hash;
            // Process runs on pool threads, and one MD5 instance must not hash on two at once.
            lock (_md5)
            {
                hash = _md5.ComputeHash(inputBytes);
            }

            StringBuilder sb = new StringBuilder();
            // Each hash byte becomes two upper-case hex digits, so MD5's 16 bytes give a
            // 32-character name before .jpg.
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb + ".jpg";
        }

        #endregion

        /// <summary>
        /// The files are deleted first because a folder must be empty before File.Delete removes
        /// it.
        /// </summary>
        public void ClearCache()
        {
            foreach (File f in _tmpFolder.ListFiles())
            {
                f.Delete();
            }
            _tmpFolder.Delete();
        }
    }
}
