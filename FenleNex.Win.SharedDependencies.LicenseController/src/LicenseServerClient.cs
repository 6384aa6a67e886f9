using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using log4net;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace FenleNex.Win.SharedDependencies.LicenseController
{
    /// <summary>
    /// Talks to the licence server over plain HTTP: one POST of a JSON object to {address}{action} for each
    /// action, one JSON object back: { "granted", "error", "license", "signature" }. A grant counts only when
    /// "signature" is the licensing authority's signature of the request's nonce followed by "license";
    /// every other answer is a refusal.
    /// </summary>
    public static class LicenseServerClient
    {
        /// <summary>
        /// The licensing address, used unless setting License/Type is SelfHostedLicenseServer.
        /// </summary>
        public const string LICENSE_SERVER_ADDRESS = "https://licensing.ixveno.example/";

        /// <summary>
        /// The licensing authority's public key (ECDSA P-256, SubjectPublicKeyInfo). Its private key is not part of this program.
        /// </summary>
        private const string LICENSING_PUBLIC_KEY = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAETDdQs6XseEaoqtvLroaE/rfCqzFM2nHLUTBadiUSdJblxv9YZ0GaTGcNFKMGuHGHTYuixmRL9iJCoEyX1D/JUg==";

        private static readonly ILog _logger = LogManager.GetLogger(typeof(LicenseServerClient));
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        private class Answer
        {
            public bool Granted { get; set; }
            public string Error { get; set; }
            public string License { get; set; }
            public string Signature { get; set; }
        }

        /// <summary>
        /// Sends one request. Gives whether it was granted, the error of a refusal, and the granted licence
        /// (null when the grant carries none).
        /// </summary>
        public static async Task<(bool granted, LicenseError error, LicenseInformation license)> SendAsync(string address, string action, Dictionary<string, object> request)
        {
            string nonce = Guid.NewGuid().ToString("N");
            request["nonce"] = nonce;
            request["machine"] = Environment.MachineName;
            try
            {
                using var response = await _httpClient.PostAsJsonAsync(new Uri(new Uri(address), action), request, JsonOptions);
                var answer = JsonSerializer.Deserialize<Answer>(await response.Content.ReadAsStringAsync(), JsonOptions) ?? throw new JsonException("Empty answer");
                if (!answer.Granted)
                {
                    _logger.Info($"Licence server refused {action}: {answer.Error}");
                    return (false, Enum.TryParse(answer.Error, out LicenseError error) ? error : LicenseError.General, null);
                }
                if (!IsSigned(nonce + answer.License, answer.Signature))
                {
                    _logger.Warn($"Licence server granted {action} without a valid signature");
                    return (false, LicenseError.LicenseServerError, null);
                }
                return (true, LicenseError.None, string.IsNullOrEmpty(answer.License) ? null : JsonSerializer.Deserialize<LicenseInformation>(answer.License, JsonOptions));
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                _logger.Warn($"Licence server {address} not reached for {action}", e);
                return (false, LicenseError.NoInternet, null);
            }
            catch (JsonException e)
            {
                _logger.Warn($"Licence server {address} gave no answer to {action}", e);
                return (false, LicenseError.LicenseServerError, null);
            }
        }

        private static bool IsSigned(string signedText, string signature)
        {
            using var key = ECDsa.Create();
            key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(LICENSING_PUBLIC_KEY), out _);
            try
            {
                return key.VerifyData(Encoding.UTF8.GetBytes(signedText), Convert.FromBase64String(signature ?? string.Empty), HashAlgorithmName.SHA256);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
