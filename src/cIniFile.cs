/*
 * Reads and writes single key values in Windows INI files through the kernel32 profile-string
 * functions, taking the file path first and then the section and key.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace FendaRex
{
    public static class cIniFile
    {

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public static void sysIniWriteValue(string sIniFileName,string sSection, string sKey,string sValue)
        {
            WritePrivateProfileString(sSection, sKey, sValue, sIniFileName);
        }

        public static String sysIniReadValue(string sIniFileName, string sSection, string sKey)
        {
            // At most 20000 characters are read; a missing section, key or file yields the empty
            // default string.
            StringBuilder temp = new StringBuilder(20000);
            GetPrivateProfileString(sSection, sKey, "", temp, 20000, sIniFileName);
            return temp.ToString();
        }
    }
}
