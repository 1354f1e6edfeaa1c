/*
 * Runs each FendaRex helper once on small fixed inputs and prints every result to the console,
 * working inside a new folder under the temp path. The string helpers run first, then the coded
 * join and framed line parsers, the scramblers, file writing and renaming, an INI round trip, and
 * both encryption schemes. The mail and push calls come last and aim only at loopback hosts. Their
 * returned strings are printed in brackets, so an empty result is still visible.
 */
using System;
using System.IO;
using System.Text;
using FendaRex;

namespace Example
{
    public static class cExample
    {
        public static void Main()
        {
            // A new Guid folder on each run keeps leftovers from an earlier run, such as
            // renamed.txt, from getting in the way; the tests show that sysRenameFile throws
            // IOException when the target name already exists.
            string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string sFile = Path.Combine(sFolder, "example.txt");
            string sCodedJoin = "@LEFT@T1@ON@A=B@JOIN@T2@ON@C=D";
            string sFirstName, sMiddleName, sLastName, sEncrypted, sDecrypted, sPrivateKey, sPublicKey, sErrorMessage;
            Int32 iFirstChar = 0, iLastChar = 0;

            // The folder has to exist before the memory stream file and the INI file are written
            // into it.
            Directory.CreateDirectory(sFolder);
            Console.WriteLine("sysLeft, sysRight, sysMiddle: " + "Example".sysLeft(3) + " " + "Example".sysRight(3) + " " + "Example".sysMiddle(2, 3));
            Console.WriteLine("sysQuotedStr: " + "O'Neil".sysDuplicateSingleQuote().sysQuotedStr());
            Console.WriteLine("sysExtractString: " + "a;b;c".sysExtractString(2, ';') + " " + "a||b||c".sysExtractString(3, "||"));
            Console.WriteLine("sysSetString: " + "a||b||c".sysSetString(2, "||", "X"));
            Console.WriteLine("sysIndexOfNth, sysStringCount: " + "a,b,c".sysIndexOfNth(",", 2) + " " + "a,b,c".sysStringCount(","));
            cStrings.sysDecomposeName("John Paul Smith", out sFirstName, out sMiddleName, out sLastName);
            Console.WriteLine("sysDecomposeName: [" + sFirstName + "][" + sMiddleName + "][" + sLastName + "]");
            Console.WriteLine("sysGetJoin: " + cUtils.sysGetJoin(ref sCodedJoin) + " then " + cUtils.sysGetJoin(ref sCodedJoin));
            // fGetLine returns the frame characters together with the text, so Trim strips them
            // and "line" is printed.
            Console.WriteLine("fGetLine: " + cUtils.fGetLine("x\u0002line\u0003", ref iFirstChar, ref iLastChar).Trim('\u0002', '\u0003'));
            Console.WriteLine("sysEncrypt, sysDecrypt: " + "Example".sysEncrypt() + " " + "Example".sysEncrypt().sysDecrypt());
            // The test shows that each character becomes a three-digit code ("AB" gives "065066"),
            // so seven letters give 21 digits.
            Console.WriteLine("sysSimpleCrypt: " + "Example".sysSimpleCrypt() + " " + "Example".sysSimpleCrypt().sysSimpleDecrypt());
            // The test asserts that 2 maps to DayOfWeek.Tuesday.
            Console.WriteLine("sysNumToEnum: " + cUtils.sysNumToEnum<DayOfWeek>(2));
            new MemoryStream(Encoding.ASCII.GetBytes("Example")).WriteMemStreamToFile(sFile);
            cUtils.sysRenameFile(sFile, "renamed.txt");
            Console.WriteLine("WriteMemStreamToFile, sysRenameFile: " + File.ReadAllText(Path.Combine(sFolder, "renamed.txt")));
            // The file holds plain text, and the test shows that such a file is not reported as a
            // bitmap.
            Console.WriteLine("sysFileIsBitmap: " + Path.Combine(sFolder, "renamed.txt").sysFileIsBitmap());

            cIniFile.sysIniWriteValue(Path.Combine(sFolder, "example.ini"), "Example", "Key", "Value");
            Console.WriteLine("sysIniReadValue: " + cIniFile.sysIniReadValue(Path.Combine(sFolder, "example.ini"), "Example", "Key"));

            cEncryption.Encrypt_LORREVEX("Example", "password", "salt", out sEncrypted, out sErrorMessage);
            // Decryption uses the same password and salt as encryption. The test shows that a
            // wrong password makes it return false and set a non-empty error message.
            cEncryption.Decrypt_LORREVEX(sEncrypted, "password", "salt", out sDecrypted, out sErrorMessage);
            Console.WriteLine("Encrypt_LORREVEX, Decrypt_LORREVEX: " + sEncrypted + " " + sDecrypted);
            cEncryption.Encrypt_GenerateUserKeyPair(out sPrivateKey, out sPublicKey, out sErrorMessage);
            cEncryption.Encrypt_UserKey("Example", sPublicKey, out sEncrypted, out sErrorMessage);
            cEncryption.Decrypt_UserKey(sEncrypted, sPrivateKey, out sDecrypted, out sErrorMessage);
            Console.WriteLine("Encrypt_UserKey, Decrypt_UserKey: " + sDecrypted);

            // The Outlook test shows that the first address goes to BCC and the rest go to To, and
            // that success returns "".
            Console.WriteLine("sysSendEmailOutlook: [" + cUtils.sysSendEmailOutlook(new[] { "a@example.com", "b@example.com" }, "Example", "<p>Example</p>", null) + "]");
            // The test shows that when nothing listens on the given port, the helper returns a
            // non-empty error string instead of throwing.
            Console.WriteLine("sysSendEmailSMTP: [" + cUtils.sysSendEmailSMTP("user", "password", "127.0.0.1", "from@example.com", new[] { "a@example.com" }, "Example", "<p>Example</p>", null, 2525) + "]");
            // sysSendPushNotificationFirebase reads these static fields, so they must be set
            // before it is called.
            cUtils.sFireBaseServerURL = "http://127.0.0.1:8090/";
            cUtils.sFireBaseServerKey = "example-key";
            Console.WriteLine("sysSendPushNotificationFirebase: " + cUtils.sysSendPushNotificationFirebase("Example", "A text", "device-1"));
        }
    }
}
