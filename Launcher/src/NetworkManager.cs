using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaTia
{
    public class NetworkManager
    {
        public static readonly NetworkManager instance = new NetworkManager();

        // The back end's address; the start sets it from --api.
        public static string apiUrl = "http://127.0.0.1:5080/";

        private static readonly HttpClient client = new HttpClient();

        private string token;

        /// <summary>
        /// An empty token counts as signed out, and no Authorization header is sent.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(token);

        public void SetToken(string token)
        {
            this.token = token;
        }

        public static UniTask<T> SendGetRequest<T>(string path)
        {
            return Send<T>(HttpMethod.Get, path, null, 0);
        }

        public static UniTask<T> SendPostRequest<T>(string path, Dictionary<string, object> param, int retries = 0)
        {
            return Send<T>(HttpMethod.Post, path, param, retries);
        }

        // A network failure is answered as a failed respond carrying its message, after the retries.
        private static async UniTask<T> Send<T>(HttpMethod method, string path, Dictionary<string, object> param, int retries)
        {
            // There are retries + 1 tries in all with no pause between them: retries 2 gives 3
            // tries.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    var request = new HttpRequestMessage(method, new Uri(new Uri(apiUrl), path));
                    if (instance.IsAuthenticated)
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", instance.token);
                    }
                    if (param != null)
                    {
                        request.Content = new StringContent(JsonConvert.SerializeObject(param), Encoding.UTF8, "application/json");
                    }
                    // HTTP error statuses do not throw, and the body is read as is. A body that is
                    // not JSON throws and counts as a failed try.
                    var response = await client.SendAsync(request);
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                catch (Exception e) when (attempt >= retries)
                {
                    // status_code 0 never equals 200, so IsSuccess is false.
                    return new JObject { ["status_code"] = 0, ["message"] = e.Message }.ToObject<T>();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public class RespondData<T>
    {
        public int status_code;
        public string message;
        public T data;

        /// <summary>
        /// Only exactly 200 counts as success, so 201 does not.
        /// </summary>
        public bool IsSuccess => status_code == 200;
    }

    public class RespondJTokenData : RespondData<JToken>
    {
    }

    public class RefreshTokenData
    {
        public string token;
        public string refreshToken;
    }

    public static class WBNetworkErrorCode
    {
        public const int WB_NO_VALID_GAS = 1001;
    }
}
