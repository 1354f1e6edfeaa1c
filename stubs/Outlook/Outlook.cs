// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook), which needs Outlook itself.
// Only what cUtils.sysSendEmailOutlook calls: Send() prints the mail to standard output instead of sending it.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public class Application
    {
        public object CreateItem(OlItemType oItemType)
        {
            return new MailItem();
        }
    }

    public class Recipients
    {
        public List<string> lNames = new List<string>();

        public void Add(string sName)
        {
            lNames.Add(sName);
        }
    }

    public class Attachments
    {
        public List<string> lFiles = new List<string>();

        /// <summary>
        /// This stub ignores oPosition. Outlook's Attachments.Add uses the position to place the
        /// attachment in the body, and it returns the new Attachment.
        /// </summary>
        public void Add(object oSource, object oPosition)
        {
            lFiles.Add(oSource.ToString());
        }
    }

    public class MailItem
    {
        public string HTMLBody;
        public string Subject;
        public string BCC;
        public Recipients Recipients = new Recipients();
        public Attachments Attachments = new Attachments();

        public void Send()
        {
            Console.WriteLine("BCC: " + BCC);
            Console.WriteLine("To: " + String.Join("; ", Recipients.lNames));
            Console.WriteLine("Subject: " + Subject);
            Console.WriteLine("Attachments: " + String.Join("; ", Attachments.lFiles));
            Console.WriteLine(HTMLBody);
        }
    }
}
