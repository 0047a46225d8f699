// Stand-in for SRDebugger's debug and console services: a visible flag and the log entries seen.
using System.Collections.Generic;
using UnityEngine;

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        void ShowDebugPanel();
    }

    public interface IConsoleService
    {
        IReadOnlyList<string> Entries { get; }
    }

    public class DebugService : IDebugService
    {
        public bool IsDebugPanelVisible { get; private set; }
        public void ShowDebugPanel() { IsDebugPanelVisible = true; }
    }

    // Keeps every message logged after it was created, as "Type: message".
    public class ConsoleService : IConsoleService
    {
        readonly List<string> entries = new List<string>();
        public IReadOnlyList<string> Entries { get { return entries; } }

        public ConsoleService()
        {
            Application.logMessageReceived += (condition, stackTrace, type) => entries.Add(type + ": " + condition);
        }
    }
}
