// Stand-in for the central office, the server that SynchronizationManager sends certificates to
// and receives the reference files from. A small HTTP service on 127.0.0.1 at the address of the
// CentralOfficeUrl key in the program's app.config:
//   POST certificates       a certificate package; a well-formed one is kept in received/ and
//                           answered with its change number, a malformed one is refused (400);
//   GET  reference/<name>   the newest reference file reference/<name>.<version>.xml (ecod =
//                           package types, fcod = criteria), its version in the X-Version header.
// Run: mono CentralOffice.exe <app.config of the program> <this folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CentralOffice {
    static class Program {
        static string folder;

        static void Main(string[] args) {
            string url = XDocument.Load(args[0]).Descendants("add")
                    .First(a => (string)a.Attribute("key") == "CentralOfficeUrl").Attribute("value").Value;
            folder = args[1];
            Directory.CreateDirectory(Path.Combine(folder, "received"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("central office listening on " + url);
            while (true) {
                HttpListenerContext context = listener.GetContext();
                try {
                    Handle(context);
                } catch (Exception ex) {
                    Reply(context, 500, ex.Message, null);
                }
            }
        }

        static void Handle(HttpListenerContext context) {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "POST" && path == "certificates") {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string error = CheckPackage(body);
                if (error != null) {
                    Reply(context, 400, "malformed package: " + error, null);
                    return;
                }
                // The change number counts the packages received so far.
                string received = Path.Combine(folder, "received");
                int changeId = Directory.GetFiles(received).Length + 1;
                File.WriteAllText(Path.Combine(received, changeId.ToString("000000") + ".xml"), body, Encoding.UTF8);
                Reply(context, 200, changeId.ToString(), null);
            } else if (context.Request.HttpMethod == "GET" && path.StartsWith("reference/")) {
                string name = path.Substring("reference/".Length);
                string version = Directory.GetFiles(Path.Combine(folder, "reference"), name + ".*.xml")
                        .Select(f => Path.GetFileNameWithoutExtension(f).Substring(name.Length + 1)).OrderBy(v => int.Parse(v)).LastOrDefault();
                if (version == null) {
                    Reply(context, 404, "no reference file " + name, null);
                    return;
                }
                Reply(context, 200, File.ReadAllText(Path.Combine(folder, "reference", name + "." + version + ".xml"), Encoding.UTF8), version);
            } else {
                Reply(context, 404, "unknown request " + path, null);
            }
        }

        /// <summary>
        /// A package is a "package" element naming its workstation, with the "arm" info and at
        /// least one certificate "row", each with a reference number. Returns what is wrong, or null.
        /// </summary>
        static string CheckPackage(string body) {
            XElement package;
            try {
                package = XDocument.Parse(body).Root;
            } catch (XmlException ex) {
                return ex.Message;
            }
            if (package.Name != "package" || package.Attribute("armNr") == null || package.Attribute("belmevelNr") == null) {
                return "no package header";
            }
            if (package.Element("arm") == null) {
                return "no arm info";
            }
            if (!package.Elements("row").Any()) {
                return "no certificates";
            }
            if (package.Elements("row").Any(r => String.IsNullOrEmpty((string)r.Attribute("referenceNo")))) {
                return "a certificate without a reference number";
            }
            return null;
        }

        static void Reply(HttpListenerContext context, int status, string text, string version) {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            if (version != null) {
                context.Response.AddHeader("X-Version", version);
            }
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
