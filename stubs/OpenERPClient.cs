// Stand-in for OpenERP's OpenERPClient library: an XML-RPC client with only the members GartaZo calls.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace OpenERPClient
{
    public class XMLRPCClient
    {
        private readonly string url;

        public XMLRPCClient(string url)
        {
            this.url = url;
        }

        public object Call(string service, string method, params object[] args)
        {
            // Any argument that is not an int goes out as an XML-RPC string, so arrays, booleans
            // and doubles lose their type, whereas a full XML-RPC client encodes each type.
            var call = new XElement("methodCall", new XElement("methodName", method),
                new XElement("params", args.Select(arg => new XElement("param", new XElement("value", new XElement(arg is int ? "int" : "string", arg))))));
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "text/xml";
                var answer = XElement.Parse(web.UploadString(url + "/xmlrpc/" + service, call.ToString()));
                var fault = answer.Element("fault");
                if (fault != null)
                    throw new Exception((string)fault.Descendants("member").First(member => (string)member.Element("name") == "faultString").Element("value"));
                return ReadValue(answer.Element("params").Element("param").Element("value"));
            }
        }

        private static object ReadValue(XElement value)
        {
            var typed = value.Elements().FirstOrDefault();
            switch (typed == null ? "string" : typed.Name.LocalName)
            {
                case "boolean":
                    return typed.Value == "1";
                case "int":
                    return int.Parse(typed.Value);
                case "array":
                    return typed.Element("data").Elements("value").Select(ReadValue).ToArray();
                default:
                    return value.Value;
            }
        }
    }

    public class OpenERPConnect
    {
        private readonly XMLRPCClient client;
        private string database;
        private string password;
        private int uid;

        public OpenERPConnect(string url)
        {
            client = new XMLRPCClient(url);
        }

        public void Login(string user, string database, string password)
        {
            object answer = client.Call("common", "login", database, user, password);
            if (!(answer is int))
                throw new Exception(string.Format("Accesso negato all'utente {0}", user));
            uid = (int)answer;
            this.database = database;
            this.password = password;
        }

        public object Execute(string model, string method, object[] args)
        {
            return client.Call("object", "execute", new object[] { database, uid, password, model, method }.Concat(args).ToArray());
        }
    }
}
