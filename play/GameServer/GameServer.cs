// Plain stand-in for the game's server (gift codes only), on 127.0.0.1: not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Play
{
	/// <summary>
	/// A small stand-in for the game's server, on 127.0.0.1: it answers gift codes
	/// (GET gift/?GiftId=CODE) from gifts.json beside it. Starting it points the game at it
	/// through the GAME_SERVER_HOST setting that OnlineManager.GetHost reads.
	/// </summary>
	public sealed class GameServer : IDisposable
	{
		readonly HttpListener mListener = new HttpListener();
		readonly JObject mGifts;

		public string Host { get; private set; }

		GameServer(int port)
		{
			Host = "http://127.0.0.1:" + port + "/";
			mGifts = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "gifts.json")));
			mListener.Prefixes.Add(Host);
			mListener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static GameServer Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			GameServer server = new GameServer(port);
			Environment.SetEnvironmentVariable("GAME_SERVER_HOST", server.Host);
			return server;
		}

		void Serve()
		{
			while (mListener.IsListening)
			{
				HttpListenerContext context;
				try { context = mListener.GetContext(); }
				catch (Exception) { return; }
				string body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString["GiftId"]);
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		/// <summary>error 0 with the gift's rewards, or error 1 for a code it does not know.</summary>
		string Answer(string path, string giftId)
		{
			if (path.TrimEnd('/') == "/gift" && giftId != null && mGifts[giftId] is JObject gift)
				return new JObject { ["error"] = 0, ["data"] = gift }.ToString();
			return new JObject { ["error"] = 1 }.ToString();
		}

		public void Dispose()
		{
			mListener.Close();
		}
	}
}
