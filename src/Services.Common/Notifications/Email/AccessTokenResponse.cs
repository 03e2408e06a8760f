/*
 * Deserialization target that holds only the access_token value of a JSON response.
 */
using Newtonsoft.Json;

namespace Services.Common.Notifications.Email
{
    class AccessTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
