/*
 * Contract for services that need a parameterless Initialize call.
 */
namespace ZalneNex.Shared.Services
{
    public interface IServiceBase
    {
        void Initialize();
    }
}
