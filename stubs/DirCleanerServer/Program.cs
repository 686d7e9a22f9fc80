// Stand-in for the servers DirCleaner calls on port 9090: the rule service (data.tidyhost.example),
// the update service (data.updates.example), the payment service (pay2.app-backend.example) and the
// account and licence service (data.app-backend.example). Those are a billing and sign-in backend
// that cannot be had here: this one answers that nothing is paid, refuses every key and knows no
// user, so the pro check stays in force. A hosts-file line points the four names at this machine.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DirCleanerServer
{
    /// <summary>
    /// Answers requests on port 9090 one at a time from a single loop, replying by URL path alone
    /// with fixed JSON or files from the run folder, and 404 for an unknown path or a missing file.
    /// The app version it reports is the first argument, 6 when none is given.
    /// </summary>
    public static class Program
    {
        private static readonly Random random = new Random();
        private static string baseDir = AppDomain.CurrentDomain.BaseDirectory;

        public static void Main(string[] args)
        {
            int appVersion = args.Length > 0 ? int.Parse(args[0]) : 6;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:9090/");
            listener.Start();
            Console.WriteLine("DirCleaner stand-in server on port 9090, app_version " + appVersion);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    answer(context, appVersion);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                context.Response.Close();
            }
        }

        private static void answer(HttpListenerContext context, int appVersion)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            Console.WriteLine(request.HttpMethod + " " + request.Url);
            if (path == "/pc/getTasks")
                sendFile(context, Path.Combine(baseDir, "tasks.json"), "application/json");
            else if (path == "/getPCVersion")
                sendJson(context, "{\"app_version\":" + appVersion + "}");
            else if (path == "/getPCUpdater")
                sendFile(context, Path.Combine(baseDir, "updates", "DirCleanerUpdater.exe"), "application/octet-stream");
            else if (path == "/getPCUpdateExeFile")
                sendFile(context, Path.Combine(baseDir, "updates", "temp.exe"), "application/octet-stream");
            else if (path == "/getNativeWechatOrderInfo")
            {
                var order = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + random.Next(100000, 1000000);
                sendJson(context, "{\"out_trade_no\":\"" + order + "\",\"code_url\":\"http://pay2.app-backend.example:9090/pay/" + order + "\"}");
            }
            else if (path == "/queryWechatTrade" && request.HttpMethod == "POST")
                sendJson(context, "{\"trade_state\":0,\"trade_state_desc\":\"unpaid\"}");
            else if (path.StartsWith("/queryTradeCodePC/"))
                sendJson(context, "{\"code\":404,\"message\":\"unknown key\"}");
            else if (path == "/checkUserPC")
                sendJson(context, "{\"code\":200,\"user\":false}");
            else if (path == "/sendVerifyNumberCode" && request.HttpMethod == "POST")
            {
                var form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                var verify = random.Next(100000, 1000000);
                // Unlike a real verification service, this sends no text message: the code is only
                // printed here and returned in the reply.
                Console.WriteLine("Text message to " + WebUtility.UrlDecode(form) + ": verify code " + verify);
                sendJson(context, "{\"code\":200,\"verify\":" + verify + "}");
            }
            else
                context.Response.StatusCode = 404;
        }

        private static void sendJson(HttpListenerContext context, string json)
        {
            send(context, Encoding.UTF8.GetBytes(json), "application/json; charset=utf-8");
        }

        private static void sendFile(HttpListenerContext context, string file, string contentType)
        {
            if (File.Exists(file))
                send(context, File.ReadAllBytes(file), contentType);
            else
                context.Response.StatusCode = 404;
        }

        private static void send(HttpListenerContext context, byte[] body, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
