/*
 * Checks the news feed and downloadable packs against the test server and a local folder set as
 * the storage root. AddNews posts a form to the server's news endpoint; Publish writes a zip pack
 * with one locale row and one monster, then a table of contents listing it at a version, and Entry
 * puts each file under the pack's asset path. Each test starts a game, waits with Until for a sync
 * to land, and restarts from the same data folder to check what was kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class NewsTests
{
	[Fact]
	public void NewsSyncFillsTheViewAndTheBadge_ADeepLinkIsClaimedOnce()
	{
		// The news list lives in shared server state, so it is cleared under its lock before this
		// test adds its two items.
		lock (TestGame.Server.State)
		{
			TestGame.Server.State.Area<NewsState>().Items.Clear();
		}
		AddNews("id=a&date=2020_01_01_00_00_00&title=Old+news&action=url:https://example.com/a&label=Read");
		AddNews("id=b&date=2020_01_02_00_00_00&title=A+gift&action=dlink:store&label=Claim");
		string data = TestGame.NewDataFolder();
		GameplayScene scene = TestGame.Start(data);
		// The highest level is raised to the news unlock level so the button can appear.
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("news");

		Until(() => NewsManager.Instance.news.Count == 2);
		Assert.True(scene.newsButton.activeInHierarchy);
		// Both items must arrive and the button's badge must count 2.
		Assert.Equal("2", scene.newsButton.transform.Find("Notifications/Text").GetComponent<Text>().text);

		HostCommands.Execute("click newsButton");
		string shown = HostCommands.Execute("show");
		Assert.Contains("Title: A gift", shown);
		Assert.Contains("Title: Old news", shown);

		// The newest item, the deep link, comes first; a second press does nothing.
		HostCommands.Execute("click thumbPrefab(Clone)/Action");
		HostCommands.Execute("click thumbPrefab(Clone)/Action");
		Assert.Equal(new List<string> { "store" }, scene.deepLinkMessages);
		// The second child of the container is the older item with the url action; it is pressed
		// directly and must open its link.
		Button read = scene.uiRoot.Find("NewsPanel(Clone)/container").GetChild(1).Find("Action").GetComponent<Button>();
		Engine.Run(() => read.Press());
		Assert.Contains("https://example.com/a", Engine.OpenedUrls);

		// Claimed for good: after a restart its button stays disabled.
		Engine.Pause(true);
		TestGame.Start(data, false);
		HostCommands.Execute("GameplayScene.OnNewsButton");
		// After the restart the deep link item's button must be disabled and labelled Claimed.
		Assert.Contains("Action [button disabled]\n        Label: Claimed", HostCommands.Execute("show"));
	}

	[Fact]
	public void ASyncThatDropsAnItemWithoutAnImageKeepsSyncing()
	{
		// An item with no image field is added next to a kept one; the sync must first deliver
		// both.
		AddNews("id=noimage&title=No+image");
		AddNews("id=kept&title=Kept");
		TestGame.Start();
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("news");
		Until(() => NewsManager.Instance.news.Exists(x => x.id == "noimage"));

		lock (TestGame.Server.State)
		{
			// The item is removed under the state lock and the stamp invalidated to force a new
			// sync, which must drop it.
			TestGame.Server.State.Area<NewsState>().Items.RemoveAll(x => (string)x["id"] == "noimage");
		}
		Engine.Run(NewsManager.Instance.InvalidateToCStamp);
		Until(() => !NewsManager.Instance.news.Exists(x => x.id == "noimage"));
		// A later item must still arrive after the drop, and the untouched item must remain.
		AddNews("id=later&title=Later");
		Engine.Run(NewsManager.Instance.InvalidateToCStamp);
		Until(() => NewsManager.Instance.news.Exists(x => x.id == "later"));
		Assert.Contains(NewsManager.Instance.news, x => x.id == "kept");
	}

	[Fact]
	public void ADlcPackOfAHigherVersionDownloadsAndRegisters_ALowerVersionDoesNot()
	{
		FirebaseStorage.LocalRoot = TestGame.NewDataFolder();
		string folder = Path.Combine(FirebaseStorage.LocalRoot, "dlc", "AndroidETC2");
		// Packs and their table go in dlc/AndroidETC2 under a fresh storage root.
		Directory.CreateDirectory(folder);
		string data = TestGame.NewDataFolder();

		// Version 1 is published before the first start, so that start must load its locale key,
		// monster model and monster parameters.
		Publish(folder, 1, "DLC_TEST_ONE");
		TestGame.Start(data);
		Until(() => Locale.StringExists("DLC_TEST_ONE"));
		Assert.NotNull(GraphicsManager.Instance.GetMonsterModel("dlcmon"));
		Assert.Contains(GameManager.Instance.allMonsterParameters, x => x["index"] == "dlcmon");

		// A higher version: the sync takes it, the next start downloads it.
		Publish(folder, 2, "DLC_TEST_TWO");
		Engine.Run(DLCManager.Instance.InvalidateToCStamp);
		// Until waits for the synced table to report version 2; the restart then loads the new
		// pack.
		Until(() => DLCManager.Instance.entries[0].version == 2);
		TestGame.Start(data);
		Until(() => Locale.StringExists("DLC_TEST_TWO"));
		Assert.NotNull(GraphicsManager.Instance.GetMonsterModel("dlcmon"));

		// A lower version: the cached pack stays.
		Publish(folder, 1, "DLC_TEST_LOWER");
		TestGame.Start(data);
		// Waiting until lastModified matches the table file's write time proves the new table was
		// read before checking that its lower version was ignored.
		Until(() => DLCManager.Instance.lastModified == File.GetLastWriteTimeUtc(Path.Combine(folder, "ToC.csv")));
		Engine.Advance(1f);
		Assert.False(Locale.StringExists("DLC_TEST_LOWER"));
		Assert.Equal(2, DLCManager.Instance.entries[0].version);
		Assert.NotNull(GraphicsManager.Instance.GetMonsterModel("dlcmon"));
	}

	static void AddNews(string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent body = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
			client.PostAsync(TestGame.Server.Url + "/news/add", body).Result.EnsureSuccessStatusCode();
		}
	}

	// The pack "pack1" (one locale row, one monster) and a ToC listing it at that version.
	static void Publish(string folder, int version, string localeKey)
	{
		string pack = Path.Combine(folder, "pack1");
		// The zip is built under a temporary name and then moved over any earlier pack, so the
		// pack path is replaced by a complete file.
		using (ZipArchive zip = ZipFile.Open(pack + ".tmp", ZipArchiveMode.Create))
		{
			Entry(zip, "locale/strings.txt", "key,en_US\n" + localeKey + ",From the pack\n");
			Entry(zip, "monsters/monsterstoc.txt", "index,monsterName,unlock_rank,element,skeleton,skin\ndlcmon,MONSTER_DLC,0,Fire,dlcmon_SkeletonData,default\n");
			Entry(zip, "monsters/dlcmon.prefab", "prefab");
			Entry(zip, "monsters/dlcmon_portrait.png", "png");
		}
		File.Move(pack + ".tmp", pack, true);
		// Besides the version, only the locale key changes between calls, which is how the tests
		// tell which pack got loaded.
		File.WriteAllText(Path.Combine(folder, "ToC.csv"), "PACK_NAME,URL,VERSION\npack1," + new Uri(pack) + "," + version + "\n");
	}

	static void Entry(ZipArchive zip, string path, string text)
	{
		// Every path is prefixed with the pack's asset folder; disposing the writer closes the
		// entry before the next one is created, as a zip in create mode allows only one open
		// entry.
		using (StreamWriter writer = new StreamWriter(zip.CreateEntry("assets/assetbundles/pack1/" + path).Open()))
		{
			writer.Write(text);
		}
	}
}
