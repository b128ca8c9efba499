using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace SOLRELIN.Tests
{
    /// <summary>A browser session on the running site, with its own cookies.</summary>
    public class Site
    {
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        {
            BaseAddress = new Uri("http://127.0.0.1:8080/")
        };

        /// <summary>
        /// The login's answer is not checked, so a wrong password leaves an anonymous session.
        /// </summary>
        public static Site LogIn(string userName, string password = "123456")
        {
            var site = new Site();
            site.Post("Account/Login", "userName", userName, "password", password);
            return site;
        }

        public string Link(string token)
        {
            return Post("Patients/Create", "Token", token);
        }

        public HttpStatusCode Status(string url)
        {
            // The handler follows redirects, so this is the status of the page the redirects end
            // at.
            return client.GetAsync(url).Result.StatusCode;
        }

        public string Page(string url)
        {
            return client.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
        }

        // Submits the form of the page at url with its antiforgery token, and returns the page it leads to.
        public string Post(string url, params string[] fields)
        {
            var form = new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = Regex.Match(Page(url), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value
            };
            // fields alternate name and value; an odd count throws IndexOutOfRangeException on the
            // last name.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            return client.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }
    }
}
