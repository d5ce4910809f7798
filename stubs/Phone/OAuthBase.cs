// Stand-in for the OAuth 1.0 signing library (namespace OAuth, class OAuthBase) that the OAuth
// page calls: nonce, timestamp and the HMAC-SHA1 signature of the RFC 5849 signature base string.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OAuth
{
    public class OAuthBase
    {
        /// <summary>
        /// Only HMACSHA1 is declared here, whereas the library's enum also has PLAINTEXT and
        /// RSASHA1; GenerateSignature never reads signatureType and always signs with HMAC-SHA1.
        /// </summary>
        public enum SignatureTypes { HMACSHA1 }

        static readonly Random random = new Random();

        public virtual string GenerateNonce()
        {
            lock (random) return random.Next(123400, 9999999).ToString();
        }

        public virtual string GenerateTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        /// <summary>
        /// Signs the request: the URL's own query parameters and the oauth_ ones, percent-encoded and
        /// sorted, make the base string "METHOD&amp;url&amp;params", keyed by "consumerSecret&amp;tokenSecret".
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce, SignatureTypes signatureType, out string normalizedUrl, out string normalizedRequestParameters)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            foreach (string piece in url.Query.TrimStart('?').Split('&'))
            {
                if (piece.Length == 0 || piece.StartsWith("oauth_")) continue;
                int eq = piece.IndexOf('=');
                parameters.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(eq < 0 ? piece : piece.Substring(0, eq)), eq < 0 ? "" : Uri.UnescapeDataString(piece.Substring(eq + 1))));
            }
            parameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            parameters.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            parameters.Add(new KeyValuePair<string, string>("oauth_timestamp", timeStamp));
            parameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            parameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            if (!string.IsNullOrEmpty(token)) parameters.Add(new KeyValuePair<string, string>("oauth_token", token));

            normalizedUrl = url.Scheme + "://" + url.Host + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            normalizedRequestParameters = string.Join("&", parameters
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            string signatureBase = httpMethod.ToUpperInvariant() + "&" + Encode(normalizedUrl) + "&" + Encode(normalizedRequestParameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret ?? ""))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }

        /// <summary>RFC 3986 percent-encoding: all but unreserved characters, in upper-case hex.</summary>
        static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~') sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
