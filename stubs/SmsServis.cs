// Stand-in for the SMS web service, not the vendor's: answers the SOAP request for smsGonder1NV2 that
// Service_NetGsm.smsnnClient sends, records each message (printed, and listed as text for a GET) and
// answers with a new message id. It delivers nothing.
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace StandIns
{
    class SmsServis
    {
        readonly List<string> gonderilenler = new();

        public void Start(string adres)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(adres);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                    Cevapla(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        void Cevapla(HttpListenerContext context)
        {
            string cevap;
            if (context.Request.HttpMethod == "GET")
                cevap = string.Join("\n", gonderilenler);
            else
            {
                var istek = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "smsGonder1NV2");
                XElement Alan(string ad) => istek.Elements().First(e => e.Name.LocalName == ad);
                string id = (1000 + gonderilenler.Count).ToString();
                foreach (var gsm in Alan("gsm").Elements())
                {
                    string kayit = $"{id}\t{Alan("username").Value}\t{gsm.Value}\t{Alan("header").Value}\t{Alan("msg").Value}";
                    gonderilenler.Add(kayit);
                    Console.WriteLine("SMS " + kayit);
                }
                cevap = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><smsGonder1NV2Response xmlns=\"http://tempuri.org/\">"
                    + $"<smsGonder1NV2Result>{id}</smsGonder1NV2Result></smsGonder1NV2Response></s:Body></s:Envelope>";
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(cevap));
            context.Response.Close();
        }
    }
}
