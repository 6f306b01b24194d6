// Stand-in for the GALDEVEL registration server, which is the vendor's and is not rebuilt here.
// It listens on 127.0.0.1 on the port given on its command line, prints the body of each request it
// receives, and answers that the registration is refused: it never accepts a registration.
// Usage: mono GALDEVELServer.exe PORT
using System;
using System.IO;
using System.Net;
using System.Text;

namespace GALDEVELServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("GALDEVEL server stand-in listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.ASCII))
                {
                    Console.WriteLine(reader.ReadToEnd());
                }
                byte[] answer = Encoding.ASCII.GetBytes("<dalritro><command>register</command><message>refused</message></dalritro>");
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
