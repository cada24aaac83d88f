// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

/// <summary>
/// Arena tournaments and league events, from the scores the players post.
/// Tournaments follow each other, TournamentLength long; a tournament's scores are taken until
/// ScoreGrace after its end ("waiting-for-scores"), then it is "closed".
///   GET /arena/tournament[?tournament_id=] - that tournament, else the current one:
///       {tournamentInfo: {startTime, endTime ("yyyy_MM_dd_HH_mm_ss" UTC), tournamentID, status, model},
///        leaderboard: [{userName, userID, score}] (best first, 100 at most)}.
///   POST /arena/score (tournament_id, score, lte_id) - the caller's score (the last one posted
///       counts), counted for the league event lte_id while that event runs; answers as above.
///   POST /arena/end (model optional) - the stand-in's own, for a try: the current tournament ends
///       now; the next one (of that model) starts now.
/// League events follow each other, EventLength long. The current event is the newest one; the
/// previous one, the one before. A player's event score is the sum of their tournament scores
/// counted for it.
///   GET /events/current?user_id= - {current: event, previous: event or null}, an event being
///       {id, prefix, status: "created" | "active" | "closed", startTime, endTime, tiers: [{maxRank,
///        badge, rewards: [{type, number, item}]}], exclusive: {threshold, rewards}, player: {rank,
///        score}, leaderboard: {state: "available" | "final", top: [{rank, userName, score}]} or null}.
///   GET /events/top?event_id=&user_id= - {total_players, top: [{rank, userName, score}]}.
///   POST /events/end (closed, wait: seconds) - the stand-in's own, for a try: the current event
///       ends now; it stays the current one, closed, for `closed` seconds, then the next one is
///       announced and starts `wait` seconds later.
/// </summary>
public class ArenaEndpoints : IServerArea
{
	private ServerState state;

	public void Register(ServerRouter router, ServerState state)
	{
		this.state = state;
		router.Get("/arena/tournament", true, GetTournament);
		router.Post("/arena/score", true, PostScore);
		router.Post("/arena/end", false, EndTournament);
		router.Get("/events/current", false, CurrentEvent);
		router.Get("/events/top", false, Top);
		router.Post("/events/end", false, EndEvent);
	}

	private ServerResponse GetTournament(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		string id = request.QueryField("tournament_id");
		ServerTournament tournament = id == null ? arena.CurrentTournament(state.UtcNow) : arena.Tournaments.Find(x => x.ID == id);
		if (tournament == null)
		{
			return ServerResponse.Error(404, "no such tournament");
		}
		return ServerResponse.Json(TournamentJson(tournament));
	}

	private ServerResponse PostScore(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		DateTime now = state.UtcNow;
		ServerTournament tournament = arena.Tournaments.Find(x => x.ID == request.FormField("tournament_id"));
		int score;
		if (tournament == null || !int.TryParse(request.FormField("score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out score) || score < 0)
		{
			return ServerResponse.Error(400, "bad tournament or score");
		}

		if (now >= tournament.Start && now < tournament.End + arena.ScoreGrace)
		{
			ServerEntry entry;
			if (!tournament.Entries.TryGetValue(request.Player.UserID, out entry))
			{
				entry = new ServerEntry();
				tournament.Entries[request.Player.UserID] = entry;
			}
			entry.Score = score;
			int lteId;
			ServerEvent lte = int.TryParse(request.FormField("lte_id"), out lteId) ? arena.Events.Find(x => x.ID == lteId) : null;
			if (lte != null && lte.Status(now) == "active")
			{
				entry.EventID = lteId;
			}
		}
		return ServerResponse.Json(TournamentJson(tournament));
	}

	private ServerResponse EndTournament(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		DateTime now = state.UtcNow;
		ServerTournament ended = arena.CurrentTournament(now);
		ended.End = now;
		int model;
		ServerTournament next = arena.AddTournament(now, int.TryParse(request.FormField("model"), out model) ? model : 0);
		JsonData data = new JsonData();
		data["ended"] = ended.ID;
		data["next"] = next.ID;
		return ServerResponse.Json(data);
	}

	private JsonData TournamentJson(ServerTournament tournament)
	{
		ArenaState arena = state.Area<ArenaState>();
		DateTime now = state.UtcNow;
		JsonData info = new JsonData();
		info["startTime"] = ServerState.FormatTime(tournament.Start);
		info["endTime"] = ServerState.FormatTime(tournament.End);
		info["tournamentID"] = tournament.ID;
		info["status"] = now < tournament.Start ? "created" : now < tournament.End ? "active" : now < tournament.End + arena.ScoreGrace ? "waiting-for-scores" : "closed";
		info["model"] = tournament.Model;

		List<KeyValuePair<string, ServerEntry>> entries = new List<KeyValuePair<string, ServerEntry>>(tournament.Entries);
		entries.Sort((a, b) => b.Value.Score.CompareTo(a.Value.Score));
		JsonData leaderboard = new JsonData();
		leaderboard.SetJsonType(JsonType.Array);
		for (int i = 0; i < entries.Count && i < 100; i++)
		{
			JsonData row = new JsonData();
			row["userName"] = NameOf(entries[i].Key);
			row["userID"] = entries[i].Key;
			row["score"] = entries[i].Value.Score;
			leaderboard.Add(row);
		}

		JsonData data = new JsonData();
		data["tournamentInfo"] = info;
		data["leaderboard"] = leaderboard;
		return data;
	}

	private ServerResponse CurrentEvent(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		DateTime now = state.UtcNow;
		ServerEvent current = arena.CurrentEvent(now);
		int index = arena.Events.IndexOf(current);
		string userID = request.QueryField("user_id");
		JsonData data = new JsonData();
		data["current"] = EventJson(current, userID);
		data["previous"] = index > 0 ? EventJson(arena.Events[index - 1], userID) : null;
		return ServerResponse.Json(data);
	}

	private ServerResponse Top(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		int id;
		ServerEvent gameEvent = int.TryParse(request.QueryField("event_id"), out id) ? arena.Events.Find(x => x.ID == id) : null;
		if (gameEvent == null)
		{
			return ServerResponse.Error(404, "no such event");
		}
		List<KeyValuePair<string, int>> ranking = arena.EventRanking(gameEvent);
		JsonData data = new JsonData();
		data["total_players"] = ranking.Count;
		data["top"] = TopJson(ranking);
		return ServerResponse.Json(data);
	}

	private ServerResponse EndEvent(ServerRequest request)
	{
		ArenaState arena = state.Area<ArenaState>();
		DateTime now = state.UtcNow;
		ServerEvent current = arena.CurrentEvent(now);
		current.End = now;
		current.NextAnnounced = now + TimeSpan.FromSeconds(Seconds(request.FormField("closed")));
		current.NextStart = current.NextAnnounced + TimeSpan.FromSeconds(Seconds(request.FormField("wait")));
		JsonData data = new JsonData();
		data["ended"] = current.ID;
		return ServerResponse.Json(data);
	}

	private static double Seconds(string field)
	{
		double seconds;
		return double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 0;
	}

	private JsonData EventJson(ServerEvent gameEvent, string userID)
	{
		DateTime now = state.UtcNow;
		string status = gameEvent.Status(now);
		JsonData data = new JsonData();
		data["id"] = gameEvent.ID;
		data["prefix"] = gameEvent.Prefix;
		data["status"] = status;
		data["startTime"] = ServerState.FormatTime(gameEvent.Start);
		data["endTime"] = ServerState.FormatTime(gameEvent.End);
		data["tiers"] = JsonMapper.ToObject(ArenaState.EventTiers);
		data["exclusive"] = JsonMapper.ToObject(ArenaState.EventExclusive);

		List<KeyValuePair<string, int>> ranking = state.Area<ArenaState>().EventRanking(gameEvent);
		int rank = ranking.FindIndex(x => x.Key == userID);
		JsonData player = new JsonData();
		player["rank"] = rank < 0 ? -1 : rank + 1;
		player["score"] = rank < 0 ? 0 : ranking[rank].Value;
		data["player"] = player;
		if (status == "created")
		{
			data["leaderboard"] = null;
		}
		else
		{
			JsonData leaderboard = new JsonData();
			leaderboard["state"] = status == "active" ? "available" : "final";
			leaderboard["top"] = TopJson(ranking);
			data["leaderboard"] = leaderboard;
		}
		return data;
	}

	/// <summary>
	/// The first ten of a ranking, ranked 1, 2, 3...
	/// </summary>
	private JsonData TopJson(List<KeyValuePair<string, int>> ranking)
	{
		JsonData top = new JsonData();
		top.SetJsonType(JsonType.Array);
		for (int i = 0; i < ranking.Count && i < 10; i++)
		{
			JsonData row = new JsonData();
			row["rank"] = i + 1;
			row["userName"] = NameOf(ranking[i].Key);
			row["score"] = ranking[i].Value;
			top.Add(row);
		}
		return top;
	}

	private string NameOf(string userID)
	{
		ServerPlayer player = state.Players.Find(x => x.UserID == userID);
		return player != null ? player.Nickname : userID;
	}
}

/// <summary>
/// The arena's tournaments and the league events, oldest first.
/// </summary>
public class ArenaState
{
	public TimeSpan TournamentLength = TimeSpan.FromHours(1);
	public TimeSpan ScoreGrace = TimeSpan.FromSeconds(10);
	/// <summary>
	/// Tournament models, used in turn (the game's GameDesign/Arena/tournamentModels).
	/// </summary>
	public int ModelCount = 3;
	public TimeSpan EventLength = TimeSpan.FromDays(7);
	public readonly List<ServerTournament> Tournaments = new List<ServerTournament>();
	public readonly List<ServerEvent> Events = new List<ServerEvent>();

	private static readonly string[] eventPrefixes = { "LTE_SPACE_", "LTE_JUNGLE_" };

	/// <summary>
	/// The rewards of every league event by rank, and its exclusive reward (bonus strings as the
	/// game's BonusManager reads them).
	/// </summary>
	public const string EventTiers = "[{\"maxRank\":1,\"badge\":\"Purple\",\"rewards\":[{\"type\":\"credits\",\"number\":500},{\"type\":\"gold_arena_chest\",\"number\":2}]},"
		+ "{\"maxRank\":3,\"badge\":\"Gold\",\"rewards\":[{\"type\":\"credits\",\"number\":300},{\"type\":\"gold_arena_chest\",\"number\":1}]},"
		+ "{\"maxRank\":10,\"badge\":\"Silver\",\"rewards\":[{\"type\":\"credits\",\"number\":150},{\"type\":\"silver_arena_chest\",\"number\":1}]},"
		+ "{\"maxRank\":50,\"badge\":\"Bronze\",\"rewards\":[{\"type\":\"credits\",\"number\":50},{\"type\":\"bronze_arena_chest\",\"number\":1}]}]";
	public const string EventExclusive = "{\"threshold\":20,\"rewards\":[{\"type\":\"equipment\",\"number\":1,\"item\":\"Light Weapon 3\"}]}";

	/// <summary>
	/// The tournament running now, made when the last one is over.
	/// </summary>
	public ServerTournament CurrentTournament(DateTime now)
	{
		ServerTournament last = Tournaments.Count > 0 ? Tournaments[Tournaments.Count - 1] : null;
		if (last == null || now >= last.End)
		{
			DateTime start = last == null ? now : last.End;
			while (start + TournamentLength <= now)
			{
				start += TournamentLength;
			}
			last = AddTournament(start, 0);
		}
		return last;
	}

	/// <summary>
	/// A new tournament from start, of the model given (0: the next in turn).
	/// </summary>
	public ServerTournament AddTournament(DateTime start, int model)
	{
		ServerTournament tournament = new ServerTournament();
		tournament.ID = (Tournaments.Count + 1).ToString(CultureInfo.InvariantCulture);
		tournament.Start = start;
		tournament.End = start + TournamentLength;
		tournament.Model = model > 0 ? model : Tournaments.Count % ModelCount + 1;
		Tournaments.Add(tournament);
		return tournament;
	}

	/// <summary>
	/// The newest event; once it is over and its closed time passed, the next one is announced.
	/// </summary>
	public ServerEvent CurrentEvent(DateTime now)
	{
		ServerEvent last = Events.Count > 0 ? Events[Events.Count - 1] : null;
		if (last == null || (now >= last.End && now >= last.NextAnnounced))
		{
			DateTime start = last == null ? now : last.NextStart;
			while (start + EventLength <= now)
			{
				start += EventLength;
			}
			ServerEvent next = new ServerEvent();
			next.ID = Events.Count + 1;
			next.Prefix = eventPrefixes[Events.Count % eventPrefixes.Length];
			next.Start = start;
			next.End = start + EventLength;
			next.NextAnnounced = next.End;
			next.NextStart = next.End;
			Events.Add(next);
			last = next;
		}
		return last;
	}

	/// <summary>
	/// The players of an event by score (their tournament scores counted for it), best first.
	/// </summary>
	public List<KeyValuePair<string, int>> EventRanking(ServerEvent gameEvent)
	{
		Dictionary<string, int> scores = new Dictionary<string, int>();
		foreach (ServerTournament tournament in Tournaments)
		{
			foreach (KeyValuePair<string, ServerEntry> entry in tournament.Entries)
			{
				if (entry.Value.EventID == gameEvent.ID && entry.Value.Score > 0)
				{
					scores[entry.Key] = (scores.ContainsKey(entry.Key) ? scores[entry.Key] : 0) + entry.Value.Score;
				}
			}
		}
		List<KeyValuePair<string, int>> ranking = new List<KeyValuePair<string, int>>(scores);
		ranking.Sort((a, b) => b.Value.CompareTo(a.Value));
		return ranking;
	}
}

public class ServerTournament
{
	public string ID;
	public DateTime Start;
	public DateTime End;
	public int Model;
	/// <summary>
	/// By user id.
	/// </summary>
	public readonly Dictionary<string, ServerEntry> Entries = new Dictionary<string, ServerEntry>();
}

/// <summary>
/// A player's score in a tournament, and the league event it counts for (0: none).
/// </summary>
public class ServerEntry
{
	public int Score;
	public int EventID;
}

public class ServerEvent
{
	public int ID;
	public string Prefix;
	public DateTime Start;
	public DateTime End;
	/// <summary>
	/// When the next event is announced, and when it starts.
	/// </summary>
	public DateTime NextAnnounced;
	public DateTime NextStart;

	public string Status(DateTime now)
	{
		return now < Start ? "created" : now < End ? "active" : "closed";
	}
}
