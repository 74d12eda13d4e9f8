using System.Net.Http;
using System.Threading.Tasks;

namespace ValteLio.Util
{
    public class HttpCall
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The task completes once the whole body has been read, so reading it afterwards
        /// completes at once.
        /// </summary>
        public static Task<HttpResponseMessage> Get(string url)
        {
            return client.GetAsync(url);
        }
    }
}
