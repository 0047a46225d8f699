/*
 * Exposes the debug service through the service manager, and Init requests the console service
 * before the debug service so that both are created.
 */
using System;
using SRDebugger.Services;
using SRF.Service;

namespace SRDebugger
{
    public static class SRDebug
    {
        public const string Version = "1.8.2";

        public static IDebugService Instance
        {
            get { return SRServiceManager.GetService<IDebugService>(); }
        }

        public static void Init()
        {
            SRServiceManager.GetService<IConsoleService>();
            SRServiceManager.GetService<IDebugService>();
        }
    }
}
