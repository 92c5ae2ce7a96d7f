using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FendaTia;

namespace Assets._CyriRen.Scripts
{
    public static class RemoteMemory
    {
        public static string WalletId;
    }
}

namespace Assets._CyriRen.Scripts.Helper
{
    public static class ApiHelper
    {
        public static UniTask<RespondJTokenData> GetCurrentProfile()
        {
            return NetworkManager.SendGetRequest<RespondJTokenData>("api/account/user/current-profile");
        }

        public static UniTask<RespondJTokenData> UpdateName(string name)
        {
            var param = new Dictionary<string, object>
            {
                { "username", name }
            };
            // This is sent with no retries, and a network failure comes back as status_code 0.
            return NetworkManager.SendPostRequest<RespondJTokenData>("api/account/user/change-name", param);
        }
    }
}
