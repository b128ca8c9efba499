using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace SOLRELIN.Models
{
    public class DalmevoRestFull
    {
        // Asks DALMEVO's patient service for the patient a token was issued for: its UserName, Email and
        // GraphName, or null when DALMEVO does not know the token.
        public Patient validateToken(string token)
        {
            try
            {
                var client = new WebClient { Encoding = Encoding.UTF8 };
                string json = client.DownloadString(ConfigurationManager.AppSettings["DalmevoUrl"] + "patient?token=" + Uri.EscapeDataString(token));
                return new JavaScriptSerializer().Deserialize<Patient>(json);
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }
    }
}
