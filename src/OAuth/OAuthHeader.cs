using System;
using System.IO.IsolatedStorage;
using System.Net;
using OAuth;

namespace WinDou.OAuth
{
    /// <summary>
    /// The OAuth 1.0 Authorization header for one request, signed HMAC-SHA1 with the app's
    /// consumer key and the access token stored by the OAuth page; without a stored token the
    /// header carries an empty one.
    /// </summary>
    public class OAuthHeader
    {
        string apiKey = "YOUR_API_KEY";
        string apiKeySecret = "YOUR_API_KEY_SECRET";
        OAuthBase oAuth = new OAuthBase();
        string url;
        string method;

        public OAuthHeader(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string getHeader()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            string accessToken = settings.Contains("accessToken") ? settings["accessToken"] as string : "";
            string accessTokenSecret = settings.Contains("accessTokenSecret") ? settings["accessTokenSecret"] as string : "";
            string nonce = oAuth.GenerateNonce();
            string timeStamp = oAuth.GenerateTimeStamp();
            string normalizedUrl, normalizedParameters;
            string signature = oAuth.GenerateSignature(new Uri(url), apiKey, apiKeySecret, accessToken, accessTokenSecret, method, timeStamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedParameters);
            return "OAuth realm=\"\", oauth_consumer_key=\"" + apiKey + "\", oauth_nonce=\"" + nonce + "\", oauth_timestamp=\"" + timeStamp
                + "\", oauth_signature_method=\"HMAC-SHA1\", oauth_version=\"1.0\", oauth_token=\"" + accessToken
                + "\", oauth_signature=\"" + HttpUtility.UrlEncode(signature) + "\"";
        }
    }
}
