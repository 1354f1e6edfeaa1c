/*
 * Writes three values to a new temp INI file, writing the same key twice, and reads them back. A
 * later write replaces the earlier value without touching other sections, and a missing key reads
 * as "".
 */
using System;
using System.IO;
using Xunit;
using FendaRex;

namespace Tests
{
    public class cIniFileTests
    {
        [Fact]
        public void WriteAndReadValues()
        {
            string sIniFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".ini");

            cIniFile.sysIniWriteValue(sIniFile, "One", "Name", "first");
            cIniFile.sysIniWriteValue(sIniFile, "Two", "Name", "second");
            cIniFile.sysIniWriteValue(sIniFile, "One", "Name", "changed");
            Assert.Equal("changed", cIniFile.sysIniReadValue(sIniFile, "One", "Name"));
            Assert.Equal("second", cIniFile.sysIniReadValue(sIniFile, "Two", "Name"));
            Assert.Equal("", cIniFile.sysIniReadValue(sIniFile, "Two", "Missing"));
        }
    }
}
