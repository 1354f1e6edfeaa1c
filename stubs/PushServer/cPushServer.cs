// Stand-in for the push notification service that cUtils.sysSendPushNotificationFirebase posts to.
// Started as: mono PushServer.exe http://127.0.0.1:PORT/ SERVERKEY
// Answers each POST with the key "key=SERVERKEY": success with a new message id when "to" is a non-empty string,
// else failure with an error; any other key gets 401. It prints each notification it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace PushServer
{
    public static class cPushServer
    {
        public static void Main(string[] sArgs)
        {
            HttpListener oListener = new HttpListener();
            JavaScriptSerializer oSerializer = new JavaScriptSerializer();
            Int32 iMessageId = 0;

            oListener.Prefixes.Add(sArgs[0]);
            oListener.Start();
            Console.WriteLine("Listening on " + sArgs[0]);

            while (true)
            {
                HttpListenerContext oContext = oListener.GetContext();
                string sAnswer;

                if (oContext.Request.HttpMethod != "POST" || oContext.Request.Headers["Authorization"] != "key=" + sArgs[1])
                {
                    oContext.Response.StatusCode = 401;
                    sAnswer = "Unauthorized";
                }
                else
                {
                    string sBody = new StreamReader(oContext.Request.InputStream).ReadToEnd();
                    Dictionary<string, object> dNotification = oSerializer.Deserialize<Dictionary<string, object>>(sBody);
                    object oTo;
                    bool bSuccess = dNotification.TryGetValue("to", out oTo) && oTo is string && (string)oTo != "";
                    Dictionary<string, object> dResult = new Dictionary<string, object>();

                    Console.WriteLine("Notification: " + oSerializer.Serialize(dNotification));
                    if (bSuccess)
                        dResult["message_id"] = "m" + (++iMessageId).ToString();
                    else
                        dResult["error"] = "MissingRegistration";
                    sAnswer = oSerializer.Serialize(new Dictionary<string, object> { { "success", bSuccess ? 1 : 0 }, { "failure", bSuccess ? 0 : 1 }, { "results", new[] { dResult } } });
                    oContext.Response.ContentType = "application/json";
                }

                byte[] bAnswer = Encoding.UTF8.GetBytes(sAnswer);
                oContext.Response.OutputStream.Write(bAnswer, 0, bAnswer.Length);
                oContext.Response.Close();
            }
        }
    }
}
