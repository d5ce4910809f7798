// Stand-in for the film site's web service: www.douban.com (OAuth sign-in), api.douban.com (Atom
// XML) and movie.douban.com (HTML pages), served on 127.0.0.1 as the HTTP proxy the app is pointed
// at, so requests keep their host names; https requests come through a CONNECT tunnel to the same
// site on TLS. Answers are computed from site.txt and the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Server
{
    /// <summary>One request as the handlers see it; User is the member its access token maps to.</summary>
    class Req
    {
        public string Method, Path, Body, User;
        public bool Https;
        public IQueryCollection Query;

        /// <summary>The first value of a query parameter, or null.</summary>
        public string Q(string name)
        {
            return Query[name].FirstOrDefault();
        }
    }

    record Answer(int Status, string Type, string Text);

    public partial class SiteServer
    {
        WebApplication app;
        TcpListener tunnel;
        Site site;
        readonly object gate = new object();
        // request token -> the member who approved it (null until the authorize page is loaded)
        readonly Dictionary<string, string> requestTokens = new Dictionary<string, string>();
        // access token -> member
        readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();

        public string ProxyUrl { get; private set; }

        /// <summary>The proxy for https (https_proxy): it answers CONNECT and relays to the site's TLS port.</summary>
        public string TlsProxyUrl { get; private set; }

        /// <summary>The site's certificate for www.douban.com, made once a run; the phone's stand-in trusts it.</summary>
        public static X509Certificate2 Certificate { get; } = MakeCertificate();

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free port.</summary>
        public static SiteServer Start(int port = 0)
        {
            var server = new SiteServer();
            server.Reset();
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            // The process that holds the server keeps its own Ctrl+C and SIGTERM handling.
            builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
            builder.WebHost.UseKestrelCore().ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(Certificate));
                // Proxied requests name the site in their target; that name wins over Host.
                o.AllowHostHeaderOverride = true;
            });
            server.app = builder.Build();
            server.app.Run(server.Handle);
            server.app.StartAsync().GetAwaiter().GetResult();
            var addresses = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            server.ProxyUrl = addresses.First(a => a.StartsWith("http:")).TrimEnd('/') + "/";
            server.tunnel = new TcpListener(IPAddress.Loopback, 0);
            server.tunnel.Start();
            server.TlsProxyUrl = "http://127.0.0.1:" + ((IPEndPoint)server.tunnel.LocalEndpoint).Port + "/";
            _ = Tunnel(server.tunnel, new Uri(addresses.First(a => a.StartsWith("https:"))).Port);
            return server;
        }

        /// <summary>Answers each CONNECT with 200, then relays the connection's bytes to the TLS port both ways.</summary>
        static async Task Tunnel(TcpListener listener, int tlsPort)
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; } // stopped
                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var site = new TcpClient())
                    {
                        var stream = client.GetStream();
                        // the CONNECT request is a head alone, ended by an empty line
                        var head = new StringBuilder();
                        while (!head.ToString().EndsWith("\r\n\r\n"))
                        {
                            int b = stream.ReadByte();
                            if (b < 0) return;
                            head.Append((char)b);
                        }
                        await site.ConnectAsync(IPAddress.Loopback, tlsPort);
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        await Task.WhenAny(stream.CopyToAsync(site.GetStream()), site.GetStream().CopyToAsync(stream));
                    }
                });
            }
        }

        static X509Certificate2 MakeCertificate()
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=www.douban.com", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("www.douban.com");
                request.CertificateExtensions.Add(names.Build());
                using (var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            }
        }

        /// <summary>Reloads the data file: the writes and the tokens of the run are forgotten.</summary>
        public void Reset()
        {
            lock (gate)
            {
                site = Site.Load();
                requestTokens.Clear();
                accessTokens.Clear();
            }
        }

        public void Stop()
        {
            tunnel.Stop();
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        async Task Handle(HttpContext context)
        {
            var request = context.Request;
            var r = new Req { Method = request.Method, Path = request.Path.Value ?? "/", Query = request.Query, Https = request.IsHttps };
            r.Body = await new StreamReader(request.Body).ReadToEndAsync();
            Answer answer;
            lock (gate)
            {
                string token = Regex.Match(request.Headers.Authorization.ToString(), "oauth_token=\"([^\"]*)\"").Groups[1].Value;
                r.User = accessTokens.GetValueOrDefault(token);
                answer = request.Host.Host.ToLowerInvariant() switch
                {
                    "www.douban.com" => SignIn(r),
                    "api.douban.com" => Api(r),
                    "movie.douban.com" => Page(r),
                    _ => null
                } ?? Text(404, "not found");
            }
            context.Response.StatusCode = answer.Status;
            context.Response.ContentType = answer.Type;
            await context.Response.WriteAsync(answer.Text);
        }

        /// <summary>
        /// OAuth 1.0 sign-in without a password; signatures are not checked. Loading the
        /// authorize page approves the request token for the data's signed-in member.
        /// </summary>
        Answer SignIn(Req r)
        {
            string token = r.Q("oauth_token"), user;
            switch (r.Path)
            {
                case "/service/auth/request_token":
                    token = NewToken();
                    requestTokens[token] = null;
                    return Text(200, "oauth_token=" + token + "&oauth_token_secret=" + NewToken());
                case "/service/auth/authorize":
                    if (token == null || !requestTokens.ContainsKey(token))
                        return Html(404, "<html><head><meta charset=\"utf-8\"><title>授权失败</title></head><body><p>oauth_token 无效</p></body></html>");
                    requestTokens[token] = site.Me;
                    var me = site.Member(site.Me);
                    return Html(200, $"<html><head><meta charset=\"utf-8\"><title>授权成功</title></head><body><p>{me.Name}（{me.Uid}）已授权，请回到应用点完成。</p></body></html>");
                case "/service/auth/access_token":
                    // the site hands out access tokens over https alone
                    if (!r.Https) return Text(403, "oauth_problem=https_required");
                    if (token == null || !requestTokens.TryGetValue(token, out user) || user == null)
                        return Text(401, "oauth_problem=permission_denied");
                    requestTokens.Remove(token);
                    token = NewToken();
                    accessTokens[token] = user;
                    return Text(200, "oauth_token=" + token + "&oauth_token_secret=" + NewToken());
            }
            return null;
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        static Answer Text(int status, string text)
        {
            return new Answer(status, "text/plain; charset=utf-8", text);
        }

        static Answer Html(int status, string html)
        {
            return new Answer(status, "text/html; charset=utf-8", html);
        }

        static int Int(string s, int otherwise)
        {
            int n;
            return int.TryParse(s, out n) ? n : otherwise;
        }
    }

    class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }

        public Task StopAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
    }

    static class Program
    {
        /// <summary>dotnet run --project stubs/Server -- [port]: prints the proxy URLs (http, then https) and serves until killed.</summary>
        static void Main(string[] args)
        {
            var server = SiteServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine(server.ProxyUrl);
            Console.WriteLine(server.TlsProxyUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
