/*
 * Checks the static progress state through the running scene: experience and level-ups, money with
 * its lifetime total, and the savegame that stores both. Each test builds the scene, advances it
 * with Host frames, then reads statics, found components, drawn GUI lines and the captured log.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	[Fact]
	public void AddXPCarriesOneLevelACallWithItsEffects ()
	{
		Program.BuildScene();
		Host.Frame();

		// 500 xp against a 60 xp threshold raises just one level per call, leaving 440; the zero
		// call must not level again.
		Progress.AddXP(500);
		Progress.AddXP(0);
		Host.Frame();

		// Level 1 needs 60 xp: one level only, the rest stays.
		Assert.Equal(1, Progress.level);
		Assert.Equal(440, Progress.xp);
		Assert.Equal(1f, Progress.visibleXp);
		Assert.Equal(1, Logged("Analytics: Level 2 (playedMinutes"));
		Assert.Equal(1, Logged("Sound: level_up"));
		Assert.Equal(1, GameObject.Find("Tutorial").GetComponent<Tutorial>().actState);
		Assert.Equal(2, DecoShop.numNew);
		Assert.Single(GUI.drawn);
		Assert.EndsWith(" +500", GUI.drawn[0]);

		Host.Run(2f);
		Assert.Empty(GUI.drawn);

		// The rest above the next threshold levels up on the next call.
		Progress.AddXP(10);
		// The kept 440 plus 10 makes 450; level 2 takes 75 of it, leaving 375.
		Assert.Equal(2, Progress.level);
		Assert.Equal(375, Progress.xp);
	}

	[Fact]
	public void MoneyCountsEarningsAndRefusesSpendingWhenShort ()
	{
		Program.BuildScene();
		Host.Frame();
		Progress progress = GameObject.Find("Progress").GetComponent<Progress>();

		// The negative amount lowers money only: moneyTotal and the action counter keep the 50
		// earned, and the gold sound plays once.
		Progress.AddMoney(50);
		Progress.AddMoney(-20);

		Assert.Equal(30, Progress.money);
		Assert.Equal(50, Progress.moneyTotal);
		Assert.Equal(50, ActionCounter.money);
		Assert.Equal(1, Logged("Sound: gold"));
		Assert.False(Progress.SpendMoney(31));
		Assert.Equal(30, Progress.money);
		Assert.True(Progress.SpendMoney(30));
		Assert.Equal(0, Progress.money);

		Progress.AddXP(5);
		Progress.AddXP(7);
		// Tracked xp sums both calls, 5 + 7, and reading it clears it.
		Assert.Equal(12, progress.GetAndResetTrackXP());
		Assert.Equal(0, progress.GetAndResetTrackXP());
	}

	[Fact]
	public void SavegameKeepsProgressEncryptedAndOnlyAfterTheLoad ()
	{
		Program.BuildScene();
		GameObject duplicateObject = new GameObject("Duplicate");
		duplicateObject.SetActive(false);
		Store duplicate = duplicateObject.AddComponent<Store>();
		duplicate.saveId = 1;
		Savegame.AddClass(duplicate);
		Assert.Equal(1, Logged("Savegame: id of Duplicate (Store) is identical to Progress (Progress)"));

		// Saving before the first frame has loaded the savegame writes no file.
		string path = Game.GetPath("park_full");
		Savegame.Save();
		Assert.False(File.Exists(path));

		Host.Frame();
		Assert.True(Savegame.loaded);
		Assert.Equal(0, Progress.level);
		Assert.False(Savegame.StartGame());

		Progress.AddXP(70);
		Progress.AddMoney(40);
		Progress.SpendMoney(15);
		// Pausing writes the save: 70 xp gives level 1 with 10 left and 40 minus 15 leaves 25, so
		// the plain row 10|1|25|40 must not appear.
		Host.Pause(true);

		string content = File.ReadAllText(path, Encoding.Unicode);
		Assert.Equal('1', content[0]);
		Assert.DoesNotContain("10|1|25|40", content);

		string dataPath = Application.persistentDataPath;
		// The reload also picks a fresh data folder, so the old path is put back before
		// rebuilding; values return only after a frame.
		Reload();
		Application.persistentDataPath = dataPath;
		Program.BuildScene();
		Assert.Equal(0, Progress.money);
		Host.Frame();

		Assert.Equal(10, Progress.xp);
		Assert.Equal(1, Progress.level);
		Assert.Equal(25, Progress.money);
		Assert.Equal(40, Progress.moneyTotal);
	}
}
