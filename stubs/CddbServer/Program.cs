// Stand-in for a CDDB server (the freedb protocol over HTTP), for trying DiscMounter's CD titles
// on this machine. It answers "cddb query" alone, from a folder laid out as freedb's data is:
// <category>/<disc ID> files in xmcd form.
//
// mono CddbServer.exe <port> <folder>
namespace CddbServer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("CDDB stand-in serving " + args[1] + " at " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply = Answer(args[1], context.Request.QueryString["cmd"] ?? "");
                Console.WriteLine(context.Request.Url + " -> " + reply.TrimEnd());
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// "cddb query <disc ID> ..." gets "200 <category> <disc ID> <title>" from the file of that
        /// ID, its title joined from the DTITLE lines, or 202 when no category holds one.
        /// </summary>
        private static string Answer(string folder, string command)
        {
            string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 3 || words[0] != "cddb" || words[1] != "query")
            {
                return "500 Unrecognized command.\r\n";
            }

            string id = words[2].ToLowerInvariant();
            foreach (string category in Directory.GetDirectories(folder))
            {
                string file = Path.Combine(category, id);
                if (File.Exists(file))
                {
                    string title = string.Concat(File.ReadAllLines(file).Where(line => line.StartsWith("DTITLE=")).Select(line => line.Substring("DTITLE=".Length)));
                    return "200 " + Path.GetFileName(category) + " " + id + " " + title + "\r\n";
                }
            }
            return "202 No match found.\r\n";
        }
    }
}
