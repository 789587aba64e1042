/*
 * Reads and writes text files by name in the user's personal folder, serving as the file store
 * behind DataService's caches. Read and write errors are caught: ReadFile returns an empty string
 * and WriteFile returns false, so callers treat failure like a missing file.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ZalneNex.Shared.Services
{
    public class FileService : IFileService, IServiceBase
    {
        public void Initialize()
        {

        }

        public bool FileExists(string filename) {
            string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            return File.Exists(fullPath);
        }

        public async Task<string> ReadFile(string filename) {
            try
            {
                string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
                // fullPath is already rooted, and Path.Combine returns a rooted second argument
                // unchanged, so FileExists checks the same file.
                if (FileExists(fullPath))
                {
                    return File.ReadAllText(fullPath);
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public async Task<bool> WriteFile(string filename, string content) {
            try
            {
                string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
                File.WriteAllText(fullPath, content);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
