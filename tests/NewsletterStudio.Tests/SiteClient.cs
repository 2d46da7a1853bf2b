using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// The tests share one running site and its settings (a settings save swaps the SMTP servers a starting send-out
// reads): one test class at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NewsletterStudio.Tests
{
    /// <summary>
    /// Talks to the example site that the README's start command runs (NS_SITE_URL, default
    /// http://127.0.0.1:8080/), as the back office does, and reads the site's database.
    /// </summary>
    public class SiteClient
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("NS_SITE_URL") ?? "http://127.0.0.1:8080/";
        public static readonly string Database = Environment.GetEnvironmentVariable("NS_SITE_DB") ?? "server=127.0.0.1;port=3306;database=newsletterstudio;user id=ns;password=ns";

        public readonly HttpClient Http;

        public SiteClient(string login = "admin", string password = "admin")
        {
            Http = new HttpClient { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(3) };
            if (login != null)
                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(login + ":" + password)));
        }

        /// <summary>GET or POST (when body is given, as JSON) a back-office action of the plug-in; returns the JSON answer.</summary>
        public JToken Api(string controllerAndAction, object body = null)
        {
            var response = Send("umbraco/backoffice/NewsletterStudio/" + controllerAndAction, body);
            var text = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// Saves the general settings. The save rewrites web.config, which may make Mono restart the site; a request
        /// that reaches the site while the old application unloads goes unanswered. So this waits a moment for the
        /// change to be seen, then until the site answers again, sending each try anew after a short timeout.
        /// </summary>
        public JToken SaveGeneralSettings(JToken settings)
        {
            var answer = Api("Settings/SaveGeneralSettings", settings);
            for (var start = DateTime.Now; DateTime.Now - start < Http.Timeout; )
            {
                Thread.Sleep(2000);
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                {
                    try
                    {
                        if (Http.GetAsync("umbraco/backoffice/NewsletterStudio/Settings/GetGeneralSettings", timeout.Token).Result.IsSuccessStatusCode) return answer;
                    }
                    catch (AggregateException) { }
                }
            }
            throw new TimeoutException("The site did not answer again after the settings save");
        }

        public HttpResponseMessage Send(string path, object body = null)
        {
            return body == null
                ? Http.GetAsync(path).Result
                : Http.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var connection = new MySqlConnection(Database))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@" + i, args[i]);
                return command.ExecuteScalar();
            }
        }
    }
}
