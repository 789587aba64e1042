/*
 * Contract for file access by name: asynchronous write and read of string content, plus a
 * synchronous existence check.
 */
using System.Threading.Tasks;

namespace ZalneNex.Shared.Services
{
    public interface IFileService
    {
        Task<bool> WriteFile(string filename, string content);
        Task<string> ReadFile(string filename);
        bool FileExists(string filename);
    }
}
