// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The game's backend on 127.0.0.1: an HttpListener answering on one background thread from
/// in-memory state. Every area (login, guilds, news...) is a class implementing IServerArea,
/// found in this assembly and registered on the router when the server is made.
/// </summary>
public class GameServer
{
	public readonly int Port;
	public readonly ServerState State = new ServerState();
	public readonly ServerRouter Router = new ServerRouter();

	private HttpListener listener;
	private Thread thread;

	public string Url
	{
		get { return "http://127.0.0.1:" + Port; }
	}

	public GameServer(int port)
	{
		Port = port;
		foreach (Type type in typeof(GameServer).Assembly.GetTypes())
		{
			if (!type.IsAbstract && typeof(IServerArea).IsAssignableFrom(type))
			{
				((IServerArea)Activator.CreateInstance(type)).Register(Router, State);
			}
		}
	}

	/// <summary>
	/// A port on 127.0.0.1 that nothing listens on right now.
	/// </summary>
	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public void Start()
	{
		listener = new HttpListener();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Name = "GameServer";
		thread.Start();
	}

	public void Stop()
	{
		if (listener == null)
		{
			return;
		}

		listener.Close();
		thread.Join();
		listener = null;
		thread = null;
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}

			try
			{
				Answer(context);
			}
			catch (Exception e)
			{
				// The client went away mid-answer: nothing to tell it.
				Console.Error.WriteLine("[GameServer] " + e.Message);
			}
		}
	}

	private void Answer(HttpListenerContext context)
	{
		HttpListenerRequest http = context.Request;
		string body;
		using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}

		ServerRequest request = new ServerRequest();
		request.Method = http.HttpMethod;
		request.Path = http.Url.AbsolutePath;
		request.Query = ServerRequest.ParseFields(http.Url.Query.TrimStart('?'));
		request.Form = ServerRequest.ParseFields(body);
		request.Token = BearerToken(http.Headers["Authorization"]);

		ServerResponse response;
		lock (State)
		{
			try
			{
				response = Router.Dispatch(request, State);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[GameServer] " + request.Method + " " + request.Path + ": " + e);
				response = ServerResponse.Error(500, e.Message);
			}
		}

		byte[] bytes = Encoding.UTF8.GetBytes(response.Body);
		context.Response.StatusCode = response.Status;
		context.Response.ContentType = "application/json; charset=utf-8";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	private static string BearerToken(string header)
	{
		const string prefix = "Bearer ";
		if (header == null || !header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
		{
			return null;
		}

		return header.Substring(prefix.Length).Trim();
	}
}
