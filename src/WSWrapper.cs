/*
 * Sends SOAP requests to a SharePoint site's Webs.asmx and Lists.asmx services and returns the XML
 * of each reply. Every public method ends in Call, which builds the envelope, posts it with the
 * given credentials and picks out the element named after the method plus "Result". GetCollumns
 * and GetContentTypes then pass that element through Rows, which recasts its child elements as
 * rowset rows. Nothing is kept between calls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace MOSSControls
{
    /// <summary>
    /// Reads a site through SharePoint's SOAP web services under url + "/_vti_bin/".
    /// </summary>
    public static class WSWrapper
    {
        const string SoapNamespace = "http://schemas.microsoft.com/sharepoint/soap/";
        const string RowsetNamespace = "urn:schemas-microsoft-com:rowset";

        public static XmlNode GetWeb(string url, ICredentials credentials)
        {
            // The URL is escaped because Call puts parameters into the envelope as raw text; an
            // "&" in the URL would otherwise make the XML invalid.
            return Call(url, "Webs.asmx", "GetWeb", string.Format("<webUrl>{0}</webUrl>", System.Security.SecurityElement.Escape(url)), credentials);
        }

        public static string GetTitle(string url, ICredentials credentials)
        {
            // If the reply has no result element, or that element has no Title attribute, this
            // line throws NullReferenceException.
            return GetWeb(url, credentials).Attributes["Title"].Value;
        }

        public static XmlNode GetLists(string url, ICredentials credentials)
        {
            return Call(url, "Lists.asmx", "GetListCollection", string.Empty, credentials);
        }

        public static XmlNode GetCollumns(string url, ICredentials credentials)
        {
            return Rows(Call(url, "Webs.asmx", "GetColumns", string.Empty, credentials));
        }

        public static XmlNode GetContentTypes(string url, ICredentials credentials)
        {
            return Rows(Call(url, "Webs.asmx", "GetContentTypes", string.Empty, credentials));
        }

        /// <summary>
        /// The reply's elements as rowset rows (z:row, each attribute as ows_ and its name), the
        /// form the explorer reads columns and content types in.
        /// </summary>
        static XmlNode Rows(XmlNode reply)
        {
            // The rows are built in a fresh document rather than in the reply's document, and the
            // returned rs:data element is that document's root; a reply with no child elements
            // gives an empty rs:data.
            XmlDocument doc = new XmlDocument();
            XmlElement data = doc.CreateElement("rs", "data", RowsetNamespace);
            doc.AppendChild(data);
            foreach (XmlNode node in reply.ChildNodes)
            {
                // Whitespace, text and comment children are skipped, so only elements become rows.
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                // The z prefix is bound here to the "#RowsetSchema" namespace.
                XmlElement row = doc.CreateElement("z", "row", "#RowsetSchema");
                foreach (XmlAttribute attribute in node.Attributes)
                    row.SetAttribute("ows_" + attribute.LocalName, attribute.Value);
                data.AppendChild(row);
            }
            return data;
        }

        /// <summary>
        /// Posts one SOAP call and returns the first element of its result.
        /// </summary>
        static XmlNode Call(string url, string service, string method, string parameters, ICredentials credentials)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.TrimEnd('/') + "/_vti_bin/" + service);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // SOAPAction must be the namespace plus the method, for example ".../soap/GetWeb",
            // matching the body element written below.
            request.Headers.Add("SOAPAction", SoapNamespace + method);
            request.Credentials = credentials;
            string envelope = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{0} xmlns=\"{1}\">{2}</{0}></soap:Body></soap:Envelope>",
                method, SoapNamespace, parameters);
            byte[] body = Encoding.UTF8.GetBytes(envelope);
            // The body has to be written and the stream closed before GetResponse is called.
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            XmlDocument reply = new XmlDocument();
            // GetResponse throws WebException on an error status, so a SOAP fault returned with
            // HTTP 500 surfaces as an exception rather than as XML.
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
                reply.Load(stream);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(reply.NameTable);
            namespaces.AddNamespace("s", SoapNamespace);
            // The result element is searched for anywhere in the reply; when it is missing, Call
            // returns null rather than throwing.
            XmlNode result = reply.SelectSingleNode("//s:" + method + "Result", namespaces);
            return result == null ? null : result.FirstChild;
        }
    }
}
