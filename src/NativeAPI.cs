/*
 * Looks up processes by a file name with its extension stripped, as Process.GetProcessesByName
 * expects, and either returns the first match's id or kills every match and checks that none is
 * left.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ZaltaLio
{
    // Finds and ends the device's applications by their file name, such as "PrintEngine.exe".
    public static class NativeAPI
    {
        public static IntPtr FindProcessPID(string name)
        {
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name));
            if (processes.Length == 0)
            {
                return IntPtr.Zero;
            }
            // With several matches, only the first one's id is returned.
            return new IntPtr(processes[0].Id);
        }
        public static bool FindAndKill(string name)
        {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name)))
            {
                process.Kill();
                process.WaitForExit(1000);
            }
            // True only when no process of that name remains, so one that outlives its one-second
            // wait gives false.
            return FindProcessPID(name) == IntPtr.Zero;
        }
    }
}
