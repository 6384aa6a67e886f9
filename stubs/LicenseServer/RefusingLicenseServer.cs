// Stand-in for the licence server (the real one is not available here). It holds no licence, lease or
// trial, so it refuses every request, always: it never answers "granted": true. See the README, stand-ins.
using System.Net;
using System.Text;

namespace LicenseServer
{
    public static class RefusingLicenseServer
    {
        /// <summary>
        /// Starts answering on http://127.0.0.1:{port}/ and gives the listener; Stop() ends it.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    Refuse(context);
                }
            });
            return listener;
        }

        private static void Refuse(HttpListenerContext context)
        {
            context.Request.InputStream.CopyTo(Stream.Null);
            byte[] body = Encoding.UTF8.GetBytes($"{{\"granted\":false,\"error\":\"{ErrorFor(context.Request.Url.AbsolutePath.Trim('/'))}\"}}");
            context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        /// <summary>
        /// Why a server without licences, leases or trials refuses each action.
        /// </summary>
        private static string ErrorFor(string action)
        {
            return action switch
            {
                "check" => "None",
                "activate" => "ActivateProjectLicenseFailed",
                "lease" => "NoLeasesLeft",
                "deactivate" => "MissingLicenseInfo",
                _ => "General"
            };
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Start(port);
            Console.WriteLine($"Licence server stand-in refusing every request on http://127.0.0.1:{port}/ (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
