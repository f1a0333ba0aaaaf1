using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Client REST lato server: invia l'input in JSON a {indirizzo}/{controller}/{metodo} e legge la risposta JSON.
    /// </summary>
    public class RestManager
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly string baseAddress;

        public RestManager(string baseAddress)
        {
            this.baseAddress = baseAddress.TrimEnd('/');
        }

        public TOut ExecuteRequest<TIn, TOut>(string controller, string method, TIn input, string httpMethod)
        {
            var request = new HttpRequestMessage(new HttpMethod(httpMethod), $"{baseAddress}/{controller}/{method}");
            if (!string.Equals(httpMethod, "GET", StringComparison.OrdinalIgnoreCase))
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");
            }
            using (HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult())
            {
                string content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {content}");
                }
                return JsonConvert.DeserializeObject<TOut>(content);
            }
        }
    }
}
