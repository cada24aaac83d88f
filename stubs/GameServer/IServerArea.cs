// Stand-in for the game's HTTP backend (the real servers are not available here).

/// <summary>
/// One area of the backend (login, guilds, news...), one file each. GameServer makes one of
/// every class implementing this and lets it add its endpoints to the router.
/// </summary>
public interface IServerArea
{
	void Register(ServerRouter router, ServerState state);
}
