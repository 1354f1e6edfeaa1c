/*
 * Collects unrelated helpers: a parser that splits a coded join string one clause at a time, WPF
 * message boxes, a scanner that pulls control-character framed lines out of a buffer, and two
 * reversible text encoders. It also covers a rename within the same folder, e-mail over SMTP or
 * through Outlook automation, Firebase Cloud Messaging push notifications, and small stream and
 * image checks. The only shared state is the random generator used by sysEncrypt. Both e-mail
 * senders report errors by returning the exception message, while the push-notification call lets
 * exceptions propagate. fGetLine depends on the frame delimiters defined in cStrings, and
 * sysDecrypt depends on ScrambleWord undoing itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Net;
using System.Drawing;
using System.Net.Mail;
using System.Web;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
namespace FendaRex
{
    public static class cUtils
    {
        public static string sysGetJoin(ref string sCodedJoin)
        {
            Int32 iPos = 0;
            string sJoin = "";

            if (sCodedJoin == "")
                return "";
            if (sCodedJoin[0] != '@')
                return "";

            // If "@ON@" is present, search for the first join keyword after the first character
            if (sCodedJoin.IndexOf("@ON@") >= 0)
            {
                // Searching from index 1 skips the keyword that opens the current clause, which
                // lets iPos == 0 stand for "no later keyword found".
                if (sCodedJoin.IndexOf("@LEFT@", 1) >= 0)
                {
                    iPos = sCodedJoin.IndexOf("@LEFT@", 1);
                }
                if (sCodedJoin.IndexOf("@JOIN@", 1) >= 0 && (iPos == 0 || sCodedJoin.IndexOf("@JOIN@", 1) < iPos))
                {
                    iPos = sCodedJoin.IndexOf("@JOIN@", 1);
                }
                if (sCodedJoin.IndexOf("@RIGHT@", 1) >= 0 && (iPos == 0 || sCodedJoin.IndexOf("@RIGHT@", 1) < iPos))
                {
                    iPos = sCodedJoin.IndexOf("@RIGHT@", 1);
                }
            }
            else
            {
                return "";
            }

            // With no later keyword, the whole remainder is the last clause. For example,
            // "@JOIN@T1@ON@x@LEFT@T2@ON@y" first returns "@JOIN@T1@ON@x" and leaves
            // "@LEFT@T2@ON@y"; the next call returns that and leaves an empty string.
            if (iPos == 0)
            {
                sJoin = sCodedJoin;
                sCodedJoin = "";
            }
            else
            {
                sJoin = sCodedJoin.Substring(0, iPos);
                sCodedJoin = sCodedJoin.Substring(iPos);
            }

            return sJoin;
        }

#region forms functions
        /// <summary>
        /// WPF message boxes with a single OK button for errors, warnings and information.
        /// </summary>
        public static void sysShowError(string sMessage, string sCaption)
        {
            MessageBox.Show(sMessage, sCaption, MessageBoxButton.OK, MessageBoxImage.Error);

        }

        public static void ShowWarning(string sMessage, string sCaption)
        {
            MessageBox.Show(sMessage, sCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowInfo(string sMessage, string sCaption)
        {
            MessageBox.Show(sMessage, sCaption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        public static bool ShowYesNo(string sMessage, string sCaption)
        {

            MessageBoxResult messageBoxResult = MessageBox.Show(sMessage, sCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

            return messageBoxResult == MessageBoxResult.Yes;
        }
#endregion

        /// <summary>
        /// Scans sSourceStr from index iLastChar for one frame opened by STX (SOH when
        /// bLoadToSTDAfterERP is true) and closed by ETX. It returns the frame with both delimiters
        /// and sets iFirstChar and iLastChar to their positions. Passing the updated iLastChar back
        /// in continues after the previous frame. iLastChar must be a valid index into sSourceStr.
        /// </summary>
        public static string fGetLine(string sSourceStr, ref Int32 iFirstChar, ref Int32 iLastChar, bool bLoadToSTDAfterERP = false)
        {
            Int32 iPos = iLastChar;
            char sCar = sSourceStr[iPos];
            string sLine = "";
            bool FirstCharIsFound = false;
            bool LastCharIsFound = false;
            char sCarToSearch = cStrings.sMSSSTX;
            if (bLoadToSTDAfterERP)
                sCarToSearch = cStrings.sMSSSOH;

            // The scan also stops at a NUL character inside the string, because NUL is the same
            // value used to mark the end of the input.
            while (sCar != '\0')
            {
                // A second start marker before an end marker discards the partial frame and
                // restarts at the new marker, so STX a STX b ETX yields STX b ETX.
                if (sCar == sCarToSearch)
                {
                    FirstCharIsFound = true;
                    iFirstChar = iPos;
                    sLine = "";
                }

                if (FirstCharIsFound)
                {
                    sLine = sLine + sCar;
                    if (sCar == cStrings.sMSSETX)
                    {
                        LastCharIsFound = true;
                        iLastChar = iPos;
                        break;
                    }
                }

                iPos = iPos + 1;

                if (iPos < sSourceStr.Length)
                {
                    sCar = sSourceStr[iPos];
                }
                else
                {
                    sCar = '\0';
                }
            }

            // Without a complete frame an empty string is returned and iLastChar is unchanged,
            // though iFirstChar may already point at an unclosed start marker.
            if (FirstCharIsFound && LastCharIsFound)
            {
                return sLine;
            }
            else
            {
                return "";
            }
        }

        #region cryptpage
        /// <summary>
        /// A single generator is shared by all sysEncrypt calls.
        /// </summary>
        private static Random rdValue = new Random();
        /// <summary>
        /// Scrambles the text, then prefixes every character with three random filler characters: a
        /// digit, an uppercase letter and a lowercase letter. The upper bound of Next is exclusive,
        /// so they range over '0'-'8', 'A'-'Y' and 'a'-'y'. The output is four times as long as the
        /// input and usually differs between calls for the same text; sysDecrypt reverses it.
        /// </summary>
        public static string sysEncrypt(this string sTextToEncrypt)
        {
            if (sTextToEncrypt == "")
                return "";

            string sEncryptedString = "";
            string sScrambledString = ScrambleWord(sTextToEncrypt);
            char cCarNumber;
            char cCarMaj;
            char cCarMin;

            for (int i = 0; i < sScrambledString.Length; i++)
            {
                cCarNumber = (char)rdValue.Next(48, 57);
                cCarMaj = (char)rdValue.Next(65, 90);
                cCarMin = (char)rdValue.Next(97, 122);

                sEncryptedString = sEncryptedString + Convert.ToString(cCarNumber) + Convert.ToString(cCarMaj) + Convert.ToString(cCarMin) + sScrambledString[i];
            }

            return sEncryptedString;
        }

        /// <summary>
        /// Swaps the characters at positions 2k and n - 1 - 2k for every k with 2k &lt; n - 1 - 2k.
        /// Each round swaps the ends of what remains and then sets two characters from each end
        /// aside. Because it only swaps disjoint pairs, applying it twice restores the input; for
        /// example, "abcdef" becomes "fbdcea" and back.
        /// </summary>
        private static string ScrambleWord(string sWordToScramble)
        {
            string sFront = "";
            string sBack = "";
            string sRest = sWordToScramble;

            while (sRest.Length > 1)
            {
                sRest = SplitFirstLastLetter(sRest);
                // Fewer than four characters left after the swap means the middle is finished, so
                // it is appended as it stands.
                if (sRest.Length >= 4)
                {
                    sFront = sFront + sRest.sysLeft(2);
                    sBack = sRest.sysRight(2) + sBack;
                    sRest = sRest.Remove(0, 2);
                    sRest = sRest.Remove(sRest.Length - 2, 2);
                }
                else
                {
                    sFront = sFront + sRest;
                    sRest = "";
                }
            }
            return sFront + sRest + sBack;
        }

        /// <summary>
        /// Keeps the fourth character of every four-character group, dropping the random filler,
        /// and unscrambles it by applying ScrambleWord again. The input length must be a multiple
        /// of four, as sysEncrypt produces; otherwise Substring throws on the last group.
        /// </summary>
        public static string sysDecrypt(this string sTextToDecrypt)
        {
            if (sTextToDecrypt == "")
                return "";

            string sDecryptedString = "";

            while (sTextToDecrypt.Length > 0)
            {
                sDecryptedString = sDecryptedString + sTextToDecrypt.Substring(3, 1);
                sTextToDecrypt = sTextToDecrypt.Remove(0, 4);
            }

            return ScrambleWord(sDecryptedString);
        }

        /// <summary>
        /// Swaps the first and last characters; callers pass at least two characters, so "abc"
        /// becomes "cba".
        /// </summary>
        private static string SplitFirstLastLetter(string sWordToSplit)
        {
            string sTemp = "";
            string sLeftChar = sWordToSplit.sysLeft(1);
            string sRightChar = sWordToSplit.sysRight(1);

            sTemp = sWordToSplit.Remove(0, 1);
            sTemp = sTemp.Remove(sTemp.Length - 1, 1);

            return sRightChar + sTemp + sLeftChar;
        }
        #endregion


        /// <summary>
        /// Converts an integer to enum T. Enum.ToObject does not check that the value is a defined
        /// member, and it throws if T is not an enum type.
        /// </summary>
        public static T sysNumToEnum<T>(int iNumber)
        {
            return (T)Enum.ToObject(typeof(T), iNumber);
        }

        /// <summary>
        /// Encodes each character as its numeric code padded to three digits, so "AB" becomes
        /// "065066". The fixed width lets sysSimpleDecrypt read the codes back only while every
        /// code is below 1000.
        /// </summary>
        public static string sysSimpleCrypt(this string sStringToEncode)
        {
            string sTempStr = "";
            string sTempCrypted = "";

            sTempStr = sStringToEncode;

            while (sTempStr != "")
            {
                sTempCrypted += Convert.ToInt32(sTempStr[0]).ToString().PadLeft(3, '0');
                sTempStr = sTempStr.Substring(1);
            }

            return sTempCrypted;
        }

        /// <summary>
        /// Reads three digits at a time and turns each number back into a character. The input must
        /// consist of digits in groups of three, or int.Parse or Substring throws.
        /// </summary>
        public static string sysSimpleDecrypt(this string sStringToDecode)
        {
            string sTempStr = "";
            string sTempDecrypted = "";

            sTempStr = sStringToDecode;

            while (sTempStr != "")
            {
                sTempDecrypted += Convert.ToChar(int.Parse(sTempStr.sysLeft(3))).ToString();
                sTempStr = sTempStr.Substring(3);
            }

            return sTempDecrypted;
        }

        #region file functions

        /// <summary>
        /// Renames a file within its own directory; sNewFileName is a bare name that is combined
        /// with the old directory. Nothing happens when the name is unchanged, and an existing
        /// target throws unless only the letter case differs.
        /// </summary>
        public static void sysRenameFile(string sOldFileName, string sNewFileName)
        {
            if (String.IsNullOrEmpty(sOldFileName)) throw new ArgumentNullException("oldPath");
            if (String.IsNullOrEmpty(sNewFileName)) throw new ArgumentNullException("newName");

            string sFileName = Path.GetFileName(sOldFileName);
            if (!String.Equals(sFileName, sNewFileName, StringComparison.CurrentCulture))
            {
                string sFilePath = Path.GetDirectoryName(sOldFileName);
                string sNewPath = Path.Combine(sFilePath, sNewFileName);
                bool isRenaming = String.Equals(sFileName, sNewFileName, StringComparison.CurrentCultureIgnoreCase);
                // Check if the file exists
                if (File.Exists(sNewPath) && !isRenaming)
                {
                    throw new IOException(String.Format("File already exists:n{0}", sNewPath));
                }

                // workaround for renaming case on win -> move through a temporary name
                if (isRenaming)
                {
                    // rename
                    string tempPath = Path.Combine(sFilePath, Guid.NewGuid().ToString());
                    // The temporary name is a fresh GUID in the same directory, so the first move
                    // does not land on the target name.
                    Directory.Move(sOldFileName, tempPath);
                    Directory.Move(tempPath, sNewPath);
                }
                else
                {
                    Directory.Move(sOldFileName, sNewPath);
                }
            }
        }
        #endregion

        #region send email

        /// <summary>
        /// Sends one message over SMTP with the given credentials and returns an empty string on
        /// success or the exception message on any failure. A port of 0 falls back to 25, and SSL
        /// is enabled only when iSSL is 1.
        /// </summary>
        public static string sysSendEmailSMTP(string sSenderAuthName, string sSenderAuthPassword, string sServer, string sSenderEmail,
                                                string[] sRecipients, string sSubject, string sBody, string[] sAttachments,
                                                int iPort = 25, int iSSL = 0, bool bInlineImages = false)
        {
            try
            {
                if (iPort == 0)
                    iPort = 25;

                NetworkCredential credential = new NetworkCredential(sSenderAuthName, sSenderAuthPassword);
                SmtpClient smtpServer = new SmtpClient(sServer, iPort);
                System.Net.Mail.Attachment oneAttachment = null;
                AlternateView htmlView = null;
                MailMessage mail = new MailMessage();

                // Every attachment is marked inline. With bInlineImages, each one also gets a GUID
                // content ID that replaces the placeholder holding its index in the body, so
                // "cid:[0]" ends up pointing at the first file.
                if (sAttachments != null)
                {
                    for (int i = 0; i < sAttachments.Length; i++)
                    {
                        oneAttachment = new System.Net.Mail.Attachment(sAttachments[i]);
                        oneAttachment.ContentDisposition.Inline = true;
                        mail.Attachments.Add(oneAttachment);

                        if (bInlineImages)
                        {
                            oneAttachment.ContentId = Guid.NewGuid().ToString();
                            sBody = sBody.Replace("[" + i.ToString() + "]", oneAttachment.ContentId);
                        }
                    }
                }

                // An HTML view with linked resources is built only when the body contains "<html>"
                // and inline images are requested. Each linked resource reuses the content ID of
                // the attachment at the same index, so both loops must walk sAttachments in the
                // same order.
                if (sBody.Contains("<html>") & bInlineImages)
                {
                    htmlView = AlternateView.CreateAlternateViewFromString(sBody, null, "text/html");
                    if (sAttachments != null)
                    {
                        for (int i = 0; i < sAttachments.Length; i++)
                        {
                            LinkedResource linkedImage = new LinkedResource(sAttachments[i]);
                            linkedImage.ContentId = mail.Attachments[i].ContentId;
                            htmlView.LinkedResources.Add(linkedImage);
                        }
                    }
                    mail.AlternateViews.Add(htmlView);
                }
                else
                    mail.Body = sBody;

                smtpServer.EnableSsl = iSSL == 1;

                // Empty recipient strings are skipped, and the body is flagged as HTML on both
                // branches.
                foreach (string sRecipient in sRecipients)
                {
                    if (sRecipient != "")
                        mail.To.Add(sRecipient);
                }
                mail.From = new MailAddress(sSenderEmail);
                mail.IsBodyHtml = true;
                mail.Subject = sSubject;
                smtpServer.Credentials = credential;
                smtpServer.Send(mail);

                if (oneAttachment != null)
                    oneAttachment = null;
                mail.Dispose();
                smtpServer = null;
                credential = null;

                return "";
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
        }



        /// <summary>
        /// Creates and sends a mail through Outlook automation with an HTML body, returning an
        /// empty string on success or the exception message on failure.
        /// </summary>
        public static string sysSendEmailOutlook(string[] sRecipients, string sSubject, string sBody, string[] sAttachments)
        {

            try
            {
                Microsoft.Office.Interop.Outlook.Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                MailItem eMail = (MailItem)outlookApp.CreateItem(OlItemType.olMailItem);
                eMail.HTMLBody = sBody;
                System.Net.Mail.Attachment oneAttachment = null;

                int iPos = 1;
                if (sAttachments != null)
                {
                    foreach (string sAtt in sAttachments)
                    {
                        // Each path is first used to construct a System.Net.Mail.Attachment, which
                        // is disposed right away; Outlook itself receives the path, always with
                        // position 1.
                        using (oneAttachment = new System.Net.Mail.Attachment(sAtt))
                        {
                            eMail.Attachments.Add(sAtt, iPos);
                        }
                    }
                }

                eMail.Subject = sSubject;

                Recipients oRecips = eMail.Recipients;
                // The first non-empty recipient goes into BCC and the rest are added to the
                // recipient list; an empty string leaves BCC empty, so the next recipient takes
                // it.
                foreach (string sRecipient in sRecipients)
                {
                    if (eMail.BCC == null ||  eMail.BCC == "")
                        eMail.BCC = sRecipient;
                    else
                        oRecips.Add(sRecipient);

                }

                eMail.Send();

                oRecips = null;
                eMail = null;
                outlookApp = null;

                return "";
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }                
        }

        #endregion

        #region notification firebase
        /// <summary>
        /// Endpoint that receives the notification POST; the key is sent in the Authorization
        /// header as "key=" followed by its value.
        /// </summary>
        public static string sFireBaseServerURL = "https://fcm.googleapis.com/fcm/send";

        public static string sFireBaseServerKey = @"YOUR_FIREBASE_SERVER_KEY";

        /// <summary>
        /// Posts one FCM message to sTo and returns the raw response body. Unlike the mail helpers,
        /// it does not catch errors, so network failures and error status codes surface as
        /// exceptions from GetRequestStream or GetResponse.
        /// </summary>
        public static string sysSendPushNotificationFirebase(string sTitle, string sText, string sTo, string sDataInfo = "")
        {
            string sResponse="-1";

            var request = (HttpWebRequest)WebRequest.Create(sFireBaseServerURL);

            request.ContentType = "application/json";
            request.Headers.Add(HttpRequestHeader.Authorization, "key=" + sFireBaseServerKey);

            request.Method = "POST";
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                string json;
                // With sDataInfo, the payload carries only a data object and sDataInfo is inserted
                // raw, so it must already be valid JSON member text such as "key": "value".
                // Without it, a notification with title, text and the default sound is sent. The
                // doubled braces are literal braces for String.Format.
                if (sDataInfo != "")
                {
                    json = @"
                                {{
                                    ""to"": ""{0}"",
                                    ""priority"" : ""high"",
                                    ""data"": 
                                    {{
                                                {1}
                                    }}
                                }}";
                    json = String.Format(json, HttpUtility.JavaScriptStringEncode(sTo), sDataInfo);
                }
                else
                {
                    json = @"
                                {{
                                    ""to"": ""{0}"",
                                    ""priority"" : ""high"",
                                    ""notification"": 
                                    {{
                                                ""title"": ""{1}"",
                                                ""text"": ""{2}"",
                                                ""sound"":""default""
                                    }}
                                }}";
                    // The recipient, title and text are escaped with JavaScriptStringEncode before
                    // being placed inside the JSON string literals.
                    json = String.Format(json, HttpUtility.JavaScriptStringEncode(sTo), HttpUtility.JavaScriptStringEncode(sTitle), HttpUtility.JavaScriptStringEncode(sText));
                }
                streamWriter.Write(json);
                streamWriter.Flush();
            }

            var response = (HttpWebResponse)request.GetResponse();
            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                sResponse = streamReader.ReadToEnd();
            }
            return sResponse;
                                
        }

        #endregion
        #region MemoryStream

        /// <summary>
        /// Copies the whole stream from position 0 into a new or overwritten file, then closes the
        /// source stream, so callers must not use it afterwards. The length is cast to int, so the
        /// stream must hold under 2 GB.
        /// </summary>
        public static void WriteMemStreamToFile(this MemoryStream msSourceStream, string sDestinationFileName)
        {
            using (FileStream fsDest = new FileStream(sDestinationFileName, FileMode.Create, FileAccess.Write))
            {
                byte[] bytes = new byte[msSourceStream.Length];
                msSourceStream.Position = 0;
                msSourceStream.Read(bytes, 0, (int)msSourceStream.Length);
                fsDest.Write(bytes, 0, bytes.Length);
                msSourceStream.Close();
            }
        }

        /// <summary>
        /// Returns true when System.Drawing can load the file as a bitmap and false on any
        /// exception, including a missing file; the bitmap is disposed at once.
        /// </summary>
        public static Boolean sysFileIsBitmap(this string sFileName)
        {
            try
            {
                using (Bitmap b = new Bitmap(sFileName))
                {
                    return true;
                }
            }
            catch (System.Exception)
            { 
               return false;
            }
        }
        #endregion
    }
}
