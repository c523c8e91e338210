// Stand-in for SharePoint's SOAP web services (Webs.asmx GetWeb, GetColumns, GetContentTypes;
// Lists.asmx GetListCollection), answered from the stand-in farm (SPFARM_FILE or farm.xml). It
// listens on the prefix given as its argument and maps the path of each request onto the farm's
// site collection whose path it starts with.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SharePointServices
{
    public static class SoapServer
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace S = "http://schemas.microsoft.com/sharepoint/soap/";

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8731/";
            using (HttpListener listener = Start(prefix))
            {
                Console.WriteLine("Serving the SharePoint web services of the stand-in farm on {0}; Enter stops.", prefix);
                Console.ReadLine();
            }
        }

        /// <summary>Starts answering requests on prefix in the background.</summary>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(Next, listener);
            return listener;
        }

        static void Next(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Next, listener);
            }
            catch (Exception) { return; } // stopped
            byte[] reply;
            try
            {
                context.Response.ContentType = "text/xml; charset=utf-8";
                reply = Encoding.UTF8.GetBytes(Answer(context.Request).ToString());
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message)))).ToString());
            }
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        static XDocument Answer(HttpListenerRequest request)
        {
            XElement call;
            using (StreamReader reader = new StreamReader(request.InputStream))
                call = XDocument.Load(reader).Root.Element(Soap + "Body").Elements().First();
            string path = request.Url.AbsolutePath;
            path = path.Substring(0, path.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase)).TrimEnd('/');
            using (SPSite site = new SPSite(FarmUrl(path)))
            {
                SPWeb web = site.OpenWeb();
                string method = call.Name.LocalName;
                return new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(S + (method + "Response"), new XElement(S + (method + "Result"), Result(method, web))))));
            }
        }

        /// <summary>The farm URL of the site collection whose path the request path starts with.</summary>
        static string FarmUrl(string path)
        {
            Uri best = null;
            foreach (SPWebApplication application in SPWebService.ContentService.WebApplications)
                foreach (SPSite site in application.Sites)
                {
                    Uri url = new Uri(site.Url);
                    string sitePath = url.AbsolutePath.TrimEnd('/');
                    bool under = path.Equals(sitePath, StringComparison.OrdinalIgnoreCase) || path.StartsWith(sitePath + "/", StringComparison.OrdinalIgnoreCase);
                    if (under && (best == null || sitePath.Length > best.AbsolutePath.TrimEnd('/').Length))
                        best = url;
                }
            if (best == null)
                throw new FileNotFoundException("No site collection at " + path);
            return best.GetLeftPart(UriPartial.Authority) + path;
        }

        static XElement Result(string method, SPWeb web)
        {
            switch (method)
            {
                case "GetWeb":
                    // Only Title, Url and Description are returned; SharePoint's GetWeb also
                    // returns attributes such as Language and Theme.
                    return new XElement(S + "Web", new XAttribute("Title", web.Title), new XAttribute("Url", web.Url), new XAttribute("Description", web.Description ?? string.Empty));
                case "GetListCollection":
                    // Each List carries five attributes, far fewer than SharePoint's
                    // GetListCollection returns.
                    return new XElement(S + "Lists", web.Lists.Cast<SPList>().Select(list => new XElement(S + "List",
                        new XAttribute("ID", list.ID.ToString("B")), new XAttribute("Title", list.Title), new XAttribute("ItemCount", list.ItemCount),
                        new XAttribute("Hidden", list.Hidden ? "True" : "False"), new XAttribute("BaseType", (int)list.BaseType))));
                case "GetColumns":
                    return new XElement(S + "Fields", web.Fields.Cast<SPField>().Select(field => XElement.Parse(field.SchemaXml)));
                case "GetContentTypes":
                    return new XElement(S + "ContentTypes", web.AvailableContentTypes.Cast<SPContentType>().Select(type => new XElement(S + "ContentType",
                        new XAttribute("ID", type.Id.ToString()), new XAttribute("Name", type.Name), new XAttribute("Group", type.Group ?? string.Empty))));
                default:
                    throw new NotSupportedException("The stand-in does not serve " + method);
            }
        }
    }
}
