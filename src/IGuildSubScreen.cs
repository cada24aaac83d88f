using UnityEngine;

/// <summary>
/// Base of the tabs of the guild window (chat, battle, members, leaderboards, info).
/// </summary>
public abstract class IGuildSubScreen : MonoBehaviour
{
	public GuildHeader header;

	public GuildScreen parent { get; protected set; }

	public virtual void Bind(GuildScreen parent)
	{
		this.parent = parent;
	}
}
