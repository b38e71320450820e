// Stand-in for the licence server that COnlineActivation asks over HTTP (Activate.aspx). It
// cannot grant a licence: every request is answered with an "Error: ..." line, as the client
// parses it, built from the request it got. It never answers with an activation code.
// Usage: mono LicenseServer.exe PORT   (listens on 127.0.0.1; the app reaches it through http_proxy)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace LicenseServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.Error.WriteLine("[licence server] listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				using (var client = listener.AcceptTcpClient())
				using (var stream = client.GetStream())
				{
					var reader = new StreamReader(stream, Encoding.ASCII);
					string requestLine = reader.ReadLine() ?? string.Empty;
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					Console.Error.WriteLine("[licence server] " + requestLine);

					var body = Encoding.UTF8.GetBytes(Refusal(requestLine) + "\r\n");
					var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			}
		}

		/// <summary>The refusal for a request: the licence key it names is not valid.</summary>
		static string Refusal(string requestLine)
		{
			var key = Regex.Match(requestLine, @"[?&]LK=([^&\s]*)");
			string sKey = key.Success ? WebUtility.UrlDecode(key.Groups[1].Value) : string.Empty;
			return "Error: License key '" + sKey + "' is not valid or has been revoked.";
		}
	}
}
