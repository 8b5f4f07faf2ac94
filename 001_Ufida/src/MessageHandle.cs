/*
 * Exposes the Win32 GetLastError function from kernel32 to managed code.
 */
using System.Runtime.InteropServices;

public class MessageHandle
{
    [DllImport("kernel32", EntryPoint = "GetLastError")]
    public static extern int GetLastError();
}
