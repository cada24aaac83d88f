using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a league event's leaderboard: one row a top entry, "rank. name score".
/// </summary>
public class GameEventLeaderboardView : MonoBehaviour
{
	public RectTransform entryList;

	public void Clear()
	{
		foreach (Transform child in entryList)
		{
			Destroy(child.gameObject);
		}
	}

	public void SetValues(GameEventLeaderboard leaderboard)
	{
		Clear();
		foreach (GameEventLeaderboard.Entry entry in leaderboard.entries)
		{
			GameObject row = new GameObject("Entry", typeof(RectTransform), typeof(Text));
			row.transform.SetParent(entryList, false);
			row.GetComponent<Text>().text = string.Format("{0}. {1} {2}", entry.rank, entry.userName, entry.score);
		}
	}
}
