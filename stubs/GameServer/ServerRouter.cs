// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;

/// <summary>
/// Method + path → handler. Paths are matched whole, without the query and without a
/// trailing slash ("/news/" is "/news"). A route registered with needsPlayer answers 401
/// unless the request's bearer token belongs to a player; the handler then finds it in
/// request.Player.
/// </summary>
public class ServerRouter
{
	private class Route
	{
		public Func<ServerRequest, ServerResponse> handler;
		public bool needsPlayer;
	}

	private readonly Dictionary<string, Dictionary<string, Route>> routes = new Dictionary<string, Dictionary<string, Route>>();

	public void Get(string path, bool needsPlayer, Func<ServerRequest, ServerResponse> handler)
	{
		Add("GET", path, needsPlayer, handler);
	}

	public void Post(string path, bool needsPlayer, Func<ServerRequest, ServerResponse> handler)
	{
		Add("POST", path, needsPlayer, handler);
	}

	private void Add(string method, string path, bool needsPlayer, Func<ServerRequest, ServerResponse> handler)
	{
		string key = Normalize(path);
		Dictionary<string, Route> byMethod;
		if (!routes.TryGetValue(key, out byMethod))
		{
			byMethod = new Dictionary<string, Route>();
			routes[key] = byMethod;
		}

		if (byMethod.ContainsKey(method))
		{
			throw new InvalidOperationException("Route registered twice: " + method + " " + key);
		}

		Route route = new Route();
		route.handler = handler;
		route.needsPlayer = needsPlayer;
		byMethod[method] = route;
	}

	public ServerResponse Dispatch(ServerRequest request, ServerState state)
	{
		Dictionary<string, Route> byMethod;
		if (!routes.TryGetValue(Normalize(request.Path), out byMethod))
		{
			return ServerResponse.Error(404, "not found");
		}

		Route route;
		if (!byMethod.TryGetValue(request.Method, out route))
		{
			return ServerResponse.Error(405, "method not allowed");
		}

		request.Player = state.FindByToken(request.Token);
		if (route.needsPlayer && request.Player == null)
		{
			return ServerResponse.Error(401, "unauthorized");
		}

		return route.handler(request);
	}

	private static string Normalize(string path)
	{
		string trimmed = path.TrimEnd('/');
		return trimmed.Length == 0 ? "/" : trimmed;
	}
}
