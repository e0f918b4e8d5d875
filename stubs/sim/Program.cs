// Stand-in for SIM, the service that the certificate editor downloads a prepared document from
// (FrmSimConnection). A small HTTP service on 127.0.0.1 at the address of the SimUrl key in the
// program's app.config:
//   GET documents        the ids of the documents kept in documents/, one a line;
//   GET document/<id>    the document documents/<id>.xml, a certificate "row" element as the
//                        program exchanges certificates (404 for an unknown id).
// Run: mono Sim.exe <app.config of the program> <this folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Sim {
    static class Program {
        static void Main(string[] args) {
            string url = XDocument.Load(args[0]).Descendants("add")
                    .First(a => (string)a.Attribute("key") == "SimUrl").Attribute("value").Value;
            string documents = Path.Combine(args[1], "documents");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("SIM listening on " + url);
            while (true) {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.Trim('/');
                string[] ids = Directory.GetFiles(documents, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(id => id).ToArray();
                if (path == "documents") {
                    Reply(context, 200, String.Join("\n", ids));
                } else if (path.StartsWith("document/") && ids.Contains(path.Substring("document/".Length))) {
                    Reply(context, 200, File.ReadAllText(Path.Combine(documents, path.Substring("document/".Length) + ".xml"), Encoding.UTF8));
                } else {
                    Reply(context, 404, "unknown document " + path);
                }
            }
        }

        static void Reply(HttpListenerContext context, int status, string text) {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
