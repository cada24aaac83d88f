using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer cheats panel, which the scene holds hidden, driven by the host's handler command.
/// </summary>
[Collection("Engine")]
public class CheatsTests
{
	[Fact]
	public void AGrantAndTheBundledSaveReachTheGame()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data, false);
		double credits = InventoryManager.Instance.totalCredits;

		Assert.Equal("", HostCommands.Execute("CheatsWindow_v2.OnDeltaCredits 3"));
		Assert.Equal(credits + 5000, (double)InventoryManager.Instance.totalCredits);

		// The first save of the list: a game played to level 5 by "Saver".
		string save = Resources.Load<TextAsset>("Savegames/list").text.Split(',')[0];
		Assert.Equal("", HostCommands.Execute("CheatsWindow_v2.OnLoadGame " + save));
		Assert.Equal(5, GameManager.Instance.BountyLevel);
		Assert.Equal("Saver", GameManager.Instance.nickname);
		Assert.Contains("label: Level 5", HostCommands.Execute("show"));
		Assert.False(GameplayScene.Instance.cheatsWindow.gameObject.activeInHierarchy);

		// The loaded save is the save file now: a new start plays it.
		TestGame.Start(data, false);
		Assert.Equal(5, GameManager.Instance.BountyLevel);
	}
}
