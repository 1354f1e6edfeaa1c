using System;
using System.Text;
using System.Runtime.InteropServices;

namespace FendaRex
{
    public static class cConversions
    {
        [DllImport("kernel32")]
        public static extern IntPtr GetProcessHeap();
        [DllImport("kernel32")]
        private static extern IntPtr HeapAlloc(IntPtr hHeap, uint dwFlags, UIntPtr dwBytes);
        [DllImport("kernel32")]
        public static extern bool HeapFree(IntPtr hHeap, uint dwFlags, IntPtr lpMem);

        // ANSI text: one byte a char, as the callers count it
        private static Encoding eAnsi = Encoding.GetEncoding(1252);

        public static string sysPointerToString(IntPtr iPointer, Int32 iLength)
        {
            // Returns iLength ANSI bytes from iPointer
            byte[] bText = new byte[iLength];
            Marshal.Copy(iPointer, bText, 0, iLength);
            return eAnsi.GetString(bText);
        }

        public static string sysPointerToStringFromWCHAR(IntPtr iPointer, Int32 iLength)
        {
            // Returns iLength UTF-16 chars from iPointer
            return Marshal.PtrToStringUni(iPointer, iLength);
        }

        public static IntPtr sysStringToPointer(string sText)
        {
            // Returns a NUL-ended ANSI copy of sText on the process heap, freed with HeapFree
            byte[] bText = eAnsi.GetBytes(sText + "\0");
            IntPtr iPointer = HeapAlloc(GetProcessHeap(), 0, new UIntPtr((uint)bText.Length));
            Marshal.Copy(bText, 0, iPointer, bText.Length);
            return iPointer;
        }
    }
}
