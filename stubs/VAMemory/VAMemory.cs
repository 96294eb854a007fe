// Stand-in for the VAMemory library (not served by the package registry here): attaches to a
// running process by name and reads four bytes of its memory with ReadProcessMemory (Windows).
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

public class VAMemory
{
    const int PROCESS_VM_READ = 0x0010;

    IntPtr processHandle;

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern IntPtr OpenProcess(int access, bool inheritHandle, int processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool ReadProcessMemory(IntPtr process, IntPtr address, byte[] buffer, int size, out int read);

    // Attaches to the first running process with that name (without ".exe").
    public VAMemory(string processName)
    {
        Process[] found = Process.GetProcessesByName(processName);
        if (found.Length == 0)
        {
            throw new ArgumentException("No running process named " + processName);
        }
        processHandle = OpenProcess(PROCESS_VM_READ, false, found[0].Id);
    }

    public int ReadInt32(IntPtr address)
    {
        return BitConverter.ToInt32(Read(address), 0);
    }

    public float ReadFloat(IntPtr address)
    {
        return BitConverter.ToSingle(Read(address), 0);
    }

    byte[] Read(IntPtr address)
    {
        byte[] buffer = new byte[4];
        int read;
        if (!ReadProcessMemory(processHandle, address, buffer, 4, out read) || read != 4)
        {
            throw new InvalidOperationException("Cannot read 4 bytes at 0x" + address.ToString("X"));
        }
        return buffer;
    }
}
