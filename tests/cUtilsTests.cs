/*
 * Checks cUtils helpers by their outputs: coded join splitting, scanning of framed lines, the two
 * text scramblers, enum conversion, file renaming, writing a stream to a file, bitmap detection,
 * and Outlook mail through the Outlook stub that prints to the console. File tests work on new
 * temp files or a new Guid folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;
using FendaRex;

namespace Tests
{
    public class cUtilsTests
    {
        [Fact]
        public void CodedJoins()
        {
            // Each sysGetJoin call returns the next clause beginning at @LEFT or @JOIN and cuts it
            // off the ref string. After the third clause the string is "".
            string sCodedJoin = "@LEFT@T1@ON@A=B@JOIN@T2@ON@C=D@LEFT@T3@ON@E=F";

            Assert.Equal("@LEFT@T1@ON@A=B", cUtils.sysGetJoin(ref sCodedJoin));
            Assert.Equal("@JOIN@T2@ON@C=D", cUtils.sysGetJoin(ref sCodedJoin));
            Assert.Equal("@LEFT@T3@ON@E=F", cUtils.sysGetJoin(ref sCodedJoin));
            Assert.Equal("", sCodedJoin);
            sCodedJoin = "@LEFT@T1";
            // A clause without @ON gives "".
            Assert.Equal("", cUtils.sysGetJoin(ref sCodedJoin));
        }

        [Fact]
        public void FramedLines()
        {
            string sSource = "x\u0002one\u0003y\u0002two\u0003\u0001three\u0003";
            Int32 iFirstChar = 0, iLastChar = 0;

            Assert.Equal("\u0002one\u0003", cUtils.fGetLine(sSource, ref iFirstChar, ref iLastChar));
            Assert.Equal(new[] { 1, 5 }, new[] { iFirstChar, iLastChar });
            Assert.Equal("\u0002two\u0003", cUtils.fGetLine(sSource, ref iFirstChar, ref iLastChar));
            Assert.Equal("", cUtils.fGetLine(sSource, ref iFirstChar, ref iLastChar));
            iLastChar = 0;
            Assert.Equal("\u0001three\u0003", cUtils.fGetLine(sSource, ref iFirstChar, ref iLastChar, true));
        }

        [Fact]
        public void ScrambledAndNumericText()
        {
            string sEncrypted = "Hello World!".sysEncrypt();

            // Twelve characters give 48, four output characters for each input character, and
            // empty input stays empty.
            Assert.Equal(48, sEncrypted.Length);
            Assert.Equal("", "".sysEncrypt());
            Assert.Equal("Hello World!", sEncrypted.sysDecrypt());
            // Each character becomes a zero-padded three-digit code: A is 065 and B is 066.
            Assert.Equal("065066", "AB".sysSimpleCrypt());
            Assert.Equal("AB", "065066".sysSimpleDecrypt());
            Assert.Equal(DayOfWeek.Tuesday, cUtils.sysNumToEnum<DayOfWeek>(2));
        }

        [Fact]
        public void RenameFile()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(sFolder);
            File.WriteAllText(Path.Combine(sFolder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(sFolder, "c.txt"), "c");

            cUtils.sysRenameFile(Path.Combine(sFolder, "a.txt"), "b.txt");
            // A rename that changes only the letter case succeeds, and the listing then shows
            // B.txt.
            cUtils.sysRenameFile(Path.Combine(sFolder, "b.txt"), "B.txt");
            Assert.Equal(new[] { "B.txt", "c.txt" }, Array.ConvertAll(Directory.GetFiles(sFolder), Path.GetFileName));
            Assert.Throws<IOException>(() => cUtils.sysRenameFile(Path.Combine(sFolder, "B.txt"), "c.txt"));
            Assert.Equal("a", File.ReadAllText(Path.Combine(sFolder, "B.txt")));
        }

        [Fact]
        public void MemoryStreamToFileAndBitmap()
        {
            string sFile = Path.GetTempFileName();
            string sBitmap = Path.GetTempFileName();
            MemoryStream msStream = new MemoryStream();
            // After Write the stream position is 3, at the end. The file still receives "ABC", so
            // the helper does not start writing at the current position.
            msStream.Write(Encoding.ASCII.GetBytes("ABC"), 0, 3);

            msStream.WriteMemStreamToFile(sFile);
            Assert.Equal("ABC", File.ReadAllText(sFile));
            // A PNG saved through System.Drawing is reported as a bitmap, while the plain text
            // file is not.
            new Bitmap(2, 2).Save(sBitmap, ImageFormat.Png);
            Assert.True(sBitmap.sysFileIsBitmap());
            Assert.False(sFile.sysFileIsBitmap());
        }

        [Fact]
        public void SendEmailOutlook()
        {
            string sAttachment = Path.GetTempFileName();
            StringWriter swOutput = new StringWriter();
            TextWriter twConsole = Console.Out;

            // The Outlook stub's Send prints the mail, so the console is captured here and
            // restored in finally even when the assertion fails.
            Console.SetOut(swOutput);
            try
            {
                Assert.Equal("", cUtils.sysSendEmailOutlook(new[] { "a@example.com", "b@example.com", "c@example.com" }, "Report", "<p>Hi</p>", new[] { sAttachment }));
            }
            finally
            {
                Console.SetOut(twConsole);
            }
            // The stub shows that the first address was set as BCC and the other two were added as
            // recipients, joined by "; ".
            Assert.Contains("BCC: a@example.com", swOutput.ToString());
            Assert.Contains("To: b@example.com; c@example.com", swOutput.ToString());
            Assert.Contains("Subject: Report", swOutput.ToString());
            Assert.Contains("Attachments: " + sAttachment, swOutput.ToString());
            Assert.Contains("<p>Hi</p>", swOutput.ToString());
        }
    }
}
