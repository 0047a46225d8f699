// Stand-in for SRDebugger's debug and console services: SRDebug only has them created and handed out.
namespace SRDebugger.Services
{
    public interface IDebugService
    {
    }

    public interface IConsoleService
    {
    }

    public class DebugService : IDebugService
    {
    }

    public class ConsoleService : IConsoleService
    {
    }
}
