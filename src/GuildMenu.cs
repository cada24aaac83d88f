/*
 * Guild leaderboard sub-screen. LeaderboardScreen keeps whichever GuildLeaderboard (global or
 * local) matches the selected toggle, listens to its update event and rebuilds a list of
 * GuildThumb rows whenever it fires. If the player's guild is ranked outside the top ten, a
 * separator object is placed after the first five rows. Each GuildThumb highlights the player's
 * own guild and opens a GuildInfoPanel when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildThumb : MonoBehaviour
{
    public Text   rank;
    public Image  background;
    public Image  shield;
    public Text   guildName;
    public Text   powerLevel;

    public Image  current;

    Guild guild;

    public void Populate(GuildLeaderboardEntry entry)
    {
        rank.text = entry.rank + string.Empty;
        shield.sprite = GuildResources.GetShield(entry.guild.shieldId);
        guildName.text = entry.guild.name;
        powerLevel.text = entry.guild.totalPower + string.Empty;

        guild = entry.guild;

        // The player's own guild gets a yellow background and the "current" marker; every other
        // guild gets light grey.
        if (guild.id == GuildManager.Instance.activeGuild.id)
        {
            background.color = new Color(1f, 0.92941177f, 0f);
            current.gameObject.SetActive(true);
        }
        else
        {
            background.color = new Color(0.8666667f, 0.8666667f, 0.8666667f);
            current.gameObject.SetActive(false);
        }
    }

    public void OnThumbClicked()
    {
        GuildInfoPanel.Spawn(guild);
    }
}

public class LeaderboardScreen : IGuildSubScreen
{
    public GameObject   entryPrefab;

    public Toggle globalLB;
    public Toggle localLB;

    public RectTransform container;
    public GameObject points1;
    public GameObject loading;

    GuildLeaderboard leaderboard;

    /// <summary>
    /// The global board is fetched here so that leaderboard is already set when Update first reads
    /// leaderboard.type.
    /// </summary>
    void Awake()
    {
        globalLB.Select();

        Fetch(Guild.LeaderboardType.Global);
        Refresh();
    }

    /// <summary>
    /// The toggles are polled every frame; a switch happens only when the selected type differs
    /// from the type of the board currently held.
    /// </summary>
    private void Update()
    {
        if (globalLB.isOn && leaderboard.type != Guild.LeaderboardType.Global)
        {
            Fetch(Guild.LeaderboardType.Global);
            Refresh();
        }

        if (localLB.isOn && leaderboard.type != Guild.LeaderboardType.Local)
        {
            Fetch(Guild.LeaderboardType.Local);
            Refresh();
        }
    }

    /// <summary>
    /// Unsubscribing stops the leaderboard from calling back into this screen after it has been
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (leaderboard != null)
        {
            leaderboard.onLeaderboardUpdated -= OnLeaderboardUpdated;
        }
    }

    /// <summary>
    /// Asking for the type already held does nothing. A different type first unsubscribes from the
    /// old board and clears its rows, so updates from the old board cannot draw into the list.
    /// </summary>
    void Fetch(Guild.LeaderboardType type)
    {
        if (leaderboard != null)
        {
            if (leaderboard.type == type)
            {
                return;
            }

            leaderboard.onLeaderboardUpdated -= OnLeaderboardUpdated;
            Clear();
        }

        leaderboard = GuildManager.Instance.activeGuild.GetLeaderboard(type);
        leaderboard.onLeaderboardUpdated += OnLeaderboardUpdated;
    }

    public void Refresh()
    {
        if (leaderboard == null)
        {
            Debug.LogWarning("[LeaderboardScreen] No leaderboard set. Cannot refresh.");
            return;
        }

        // A board that is not updating is drawn at once; otherwise the loading indicator stays on
        // until the update event redraws the list.
        if (!leaderboard.isUpdating)
        {
            OnLeaderboardUpdated();
        }
        else
        {
            loading.gameObject.SetActive(true);
        }
    }
    
    void OnLeaderboardUpdated()
    {
        Clear();

        // With 10 entries and the guild ranked outside the top ten, the list becomes rows 0–4,
        // then points1, then rows 5–9. This works because SetParent appends each row as the last
        // child and SetAsLastSibling moves points1, which survives Clear, to just after row 4.
        if (!leaderboard.isGuildRanked || leaderboard.inTop10)
        {
            for (int i = 0; i < leaderboard.entries.Count; i++)
            {
                GuildLeaderboardEntry entry = leaderboard.entries[i];

                GameObject thumbObj = SpawnEntry(entry);
                // worldPositionStays false keeps the prefab's local layout when the row is placed
                // under the container.
                thumbObj.transform.SetParent(container, false);
            }

            points1.SetActive(false);
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                // These bounds checks stop early when there are fewer than five, or fewer than
                // ten, entries.
                if (i >= leaderboard.entries.Count)
                {
                    break;
                }

                GuildLeaderboardEntry entry = leaderboard.entries[i];

                GameObject thumbObj = SpawnEntry(entry);
                thumbObj.transform.SetParent(container, false);
            }

            points1.SetActive(true);
            points1.transform.SetAsLastSibling();

            for (int i = 5; i < 10; i++)
            {
                if (i >= leaderboard.entries.Count)
                {
                    break;
                }

                GuildLeaderboardEntry entry = leaderboard.entries[i];

                GameObject thumbObj = SpawnEntry(entry);
                thumbObj.transform.SetParent(container, false);
            }
        }

        loading.gameObject.SetActive(false);
    }

    GameObject SpawnEntry(GuildLeaderboardEntry entry)
    {
        GameObject thumbObj = Instantiate(entryPrefab);
        GuildThumb thumb = thumbObj.GetComponent<GuildThumb>();
        thumb.Populate(entry);

        return thumbObj;
    }

    void Clear()
    {
        foreach (Transform child in container)
        {
            // points1 is a permanent child of the container that is reused on every rebuild, so it
            // is skipped rather than destroyed.
            if (child.gameObject == points1)
            {
                continue;
            }

            Destroy(child.gameObject);
        }
    }
}
