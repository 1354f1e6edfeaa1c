/*
 * Tests the mail and push helpers of cUtils against real servers started as child processes.
 * cServer picks a free loopback port and puts it into the server's arguments. It waits until the
 * port accepts connections and gathers the server's standard output, so a test can check what the
 * server received. Dispose kills the process. The SMTP test uses Python's aiosmtpd and relies on
 * it printing each message it receives. The push test runs the PushServer stub under mono.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using FendaRex;

namespace Tests
{
    // A server process on a free loopback port, and what it printed
    public sealed class cServer : IDisposable
    {
        /// <summary>
        /// This port replaces the {0} placeholder in the arguments, and the tests pass it to the
        /// helper under test.
        /// </summary>
        public Int32 iPort;
        private Process pServer;
        /// <summary>
        /// OutputDataReceived fills this builder on another thread, so every read or write of it
        /// takes the lock.
        /// </summary>
        private StringBuilder sbOutput = new StringBuilder();

        public static Int32 sysFreePort()
        {
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            Int32 iPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            return iPort;
        }

        public cServer(string sFileName, string sArguments)
        {
            iPort = sysFreePort();
            pServer = new Process();
            // UseShellExecute has to be false for RedirectStandardOutput to work.
            pServer.StartInfo = new ProcessStartInfo(sFileName, String.Format(sArguments, iPort)) { UseShellExecute = false, RedirectStandardOutput = true };
            pServer.OutputDataReceived += (oSender, oLine) => { lock (sbOutput) sbOutput.AppendLine(oLine.Data); };
            pServer.Start();
            // Without BeginOutputReadLine the OutputDataReceived handler never runs.
            pServer.BeginOutputReadLine();
            // Polls at most 100 times, 100 ms apart, which is about ten seconds. If the server
            // never answers, the constructor still returns and the test fails later.
            for (int i = 0; i < 100 && !sysAnswers(); i++)
                Thread.Sleep(100);
        }

        private bool sysAnswers()
        {
            try
            {
                // A connection succeeds only once the server listens on the port.
                new TcpClient("127.0.0.1", iPort).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        // Waits up to ten seconds for the server to print sText
        public bool sysPrinted(string sText)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (sbOutput)
                    if (sbOutput.ToString().Contains(sText))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            pServer.Kill();
        }
    }

    public class cServersTests
    {
        [Fact]
        public void SendEmailSMTP()
        {
            string sAttachment = Path.Combine(Path.GetTempPath(), "report.txt");
            File.WriteAllText(sAttachment, "attached");

            // -u turns off Python's output buffering, so printed lines reach the redirected pipe
            // while the test is still waiting.
            using (cServer oServer = new cServer("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:{0}"))
            {
                // An empty string means that the send succeeded.
                Assert.Equal("", cUtils.sysSendEmailSMTP("user", "password", "127.0.0.1", "from@example.com", new[] { "a@example.com", "b@example.com" },
                                                          "Monthly report", "<p>Hi</p>", new[] { sAttachment }, oServer.iPort));
                Assert.True(oServer.sysPrinted("Monthly report"));
                Assert.True(oServer.sysPrinted("a@example.com"));
                Assert.True(oServer.sysPrinted("b@example.com"));
                // The attachment's file name has to show up in the message the server printed.
                Assert.True(oServer.sysPrinted("report.txt"));
            }
            // This runs after Dispose and on a fresh free port, so no server answers; the helper
            // must return an error text instead of throwing.
            Assert.NotEqual("", cUtils.sysSendEmailSMTP("user", "password", "127.0.0.1", "from@example.com", new[] { "a@example.com" },
                                                         "Lost", "", null, cServer.sysFreePort()));
        }

        [Fact]
        public void SendPushNotification()
        {
            string sPushServer = Path.Combine(Path.GetDirectoryName(typeof(cServersTests).Assembly.Location), "PushServer.exe");

            // The stub takes the listener prefix and the expected key as its two arguments.
            using (cServer oServer = new cServer("mono", sPushServer + " http://127.0.0.1:{0}/ test-key"))
            {
                cUtils.sFireBaseServerURL = "http://127.0.0.1:" + oServer.iPort + "/";
                cUtils.sFireBaseServerKey = "test-key";
                Assert.Contains("\"success\":1", cUtils.sysSendPushNotificationFirebase("Say \"Hello\"", "A text", "device-1"));
                Assert.Contains("\"success\":1", cUtils.sysSendPushNotificationFirebase("", "", "device-2", "\"score\": \"5\""));
                Assert.True(oServer.sysPrinted("\"title\":\"Say \\\"Hello\\\"\""));
                Assert.True(oServer.sysPrinted("\"score\":\"5\""));
                cUtils.sFireBaseServerKey = "wrong-key";
                // The stub answers 401 to a wrong key, and the helper lets the WebException
                // through instead of returning text.
                Assert.Throws<WebException>(() => cUtils.sysSendPushNotificationFirebase("Hello", "A text", "device-1"));
            }
        }
    }
}
