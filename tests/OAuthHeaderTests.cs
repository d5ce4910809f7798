/*
 * Tests that OAuthHeader builds an "OAuth " header carrying the access token read from isolated
 * storage settings, with a signature bound to the URL and HTTP method. Sign recomputes the
 * expected signature with OAuthBase, reusing the header's own timestamp and nonce so that only
 * URL, method, keys and token can make it differ. Settings are cleared before and after so no
 * token leaks into other tests.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text.RegularExpressions;
using OAuth;
using WinDou.OAuth;
using Xunit;

namespace WinDou.Tests
{
    public class OAuthHeaderTests
    {
        static string Part(string header, string name)
        {
            // Returns the quoted value of a header parameter, or an empty string when the name is
            // absent, since a failed match's group value is empty.
            return Regex.Match(header, name + "=\"([^\"]*)\"").Groups[1].Value;
        }

        static string Sign(string url, string method, string header)
        {
            string normalizedUrl, normalizedParameters;
            // The signature is URL-encoded before comparison because the test expects the header
            // to carry it in encoded form.
            return HttpUtility.UrlEncode(new OAuthBase().GenerateSignature(new Uri(url), "YOUR_API_KEY", "YOUR_API_KEY_SECRET", "tok123", "sec456", method,
                Part(header, "oauth_timestamp"), Part(header, "oauth_nonce"), OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedParameters));
        }

        [Fact]
        public void HeaderCarriesTheStoredTokenAndSignsTheUrlAndMethod()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings.Clear();
            // Even with no stored token the header still carries an oauth_token parameter, just
            // with an empty value.
            Assert.Contains("oauth_token=\"\"", new OAuthHeader("http://api.douban.com/people/1", "GET").getHeader());

            settings.Add("accessToken", "tok123");
            settings.Add("accessTokenSecret", "sec456");
            string url = "http://api.douban.com/people/1/notes?start-index=13&max-results=12";
            string header = new OAuthHeader(url, "GET").getHeader();
            settings.Clear();

            Assert.StartsWith("OAuth ", header);
            Assert.Equal("tok123", Part(header, "oauth_token"));
            Assert.Equal(Sign(url, "GET", header), Part(header, "oauth_signature"));
            // Changing start-index from 13 to 25 must change the signature, showing that query
            // parameters are part of what is signed.
            Assert.NotEqual(Sign(url.Replace("13", "25"), "GET", header), Part(header, "oauth_signature"));
            Assert.NotEqual(Sign(url, "DELETE", header), Part(header, "oauth_signature"));
        }
    }
}
