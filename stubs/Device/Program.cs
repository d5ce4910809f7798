// Stand-in for the phone: starts the site's stand-in server, points the app at it through
// http_proxy and https_proxy, starts the app and reads the user's gestures from standard input, one a line.
using System;
using Server;

namespace Device
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = SiteServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", server.TlsProxyUrl);
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var device = new Device();
            Console.Write(device.Screen());
            string line;
            while (!device.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.Write(device.Do(line));
            }
            server.Stop();
        }
    }
}
