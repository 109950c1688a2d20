/*
 * Plays the game on the stub engine. Each test loads a scene, runs simulated time or single
 * frames, and then checks three things: the game's static state, the screen text that was printed,
 * and the files under dir. Fresh and a second Load stand for a restart, so the checks after them
 * test what the game kept across runs.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameStartTests : GameTest
{
	[Fact]
	public void TheStartScreenSetsTheLanguageAndLoadsTheStreet()
	{
		Load(0);
		Assert.Contains("[button_english", Shown);
		Assert.Contains("[button_portugues", Shown);
		// The 720-pixel screen turns this upward mouse y into GUI y 720 - 310 = 410. So the click
		// hits the button whose rect holds (640, 410), and the next assert shows that this is the
		// Portuguese one.
		Click(new Vector3(640f, 310f, 0f));
		Assert.Equal("pt_br", MainGame.defaultLocale);
		Run(1f);
		Assert.Contains("pt_br", File.ReadAllText(Path.Combine(dir, "conf_commanager.mn")));
		Assert.Contains("[logo_publisher", Shown);
		// After 1 + 2.8 seconds the start level is still loaded, and after 0.3 more it is level 2.
		// The switch therefore falls between 3.8 and 4.1 seconds after the click.
		Run(2.8f);
		Assert.Equal(0, Application.loadedLevel);
		Run(0.3f);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal("Padaria", MainGame.locale.gameplay.general.builds.stores[0]);

		// On this restart the chosen locale is read back, so no language buttons are shown. The
		// street still loads within 4 seconds without a click.
		Fresh();
		output.GetStringBuilder().Clear();
		Load(0);
		Assert.Equal("pt_br", MainGame.defaultLocale);
		Assert.DoesNotContain("[button_english", Shown);
		Run(4f);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void TheClockMovesTheStreetLightsAndKeepsTheMonthsMoney()
	{
		Load(2);
		Projector light = Object.FindObjectOfType<PosteLuz>().fontLight;
		Assert.False(light.enabled);
		// The clock reads 8 one hour after the street loads.
		Hours(1);
		Assert.Equal(8, TimerManager.hour);
		Until(MainGame.sunshineHour);
		Assert.True(light.enabled);
		// Running to midnight moves the day and the weekday from 1 to 2.
		Until(0);
		Assert.Equal(2, TimerManager.day);
		Assert.Equal(2, TimerManager.weekday);
		Until(MainGame.morningHour);
		Assert.False(light.enabled);

		// One hour from here crosses into month 2. The money at that moment becomes the first
		// entry of the month-by-month record.
		TimerManager.setTime(23, 30, 3, 1, 1);
		MainGame.globalMoney = 4321;
		Hours(1);
		Assert.Equal(2, TimerManager.month);
		Assert.Equal(4321, Object.FindObjectOfType<InfoManager>().globalMonthByMonthMoney[0]);
	}

	[Fact]
	public void SavingWritesTheProfileAndTheSlotList()
	{
		Load(2);
		SaveManager save = Controller.GetComponent<SaveManager>();
		// The slot list starts with one empty slot. The claim below fills it from the save, with
		// the starting 6500 and day 1.
		save.saveListData = new SaveListStatement { saves = new SaveListStatement.SaveItem[1] };
		Until(11);
		Engine.Frame();
		string[] profile = File.ReadAllLines(Path.Combine(dir, "player1.mn"));
		Assert.Single(profile);
		Assert.Contains("<hour>11</hour>", profile[0]);
		Assert.Contains("Game saved.", Shown);
		Engine.Frame();
		save.saveListData = null;
		Assert.True(save.claimForSaveList());
		Assert.Equal(6500, save.saveListData.saves[0].money);
		Assert.Equal(1, save.saveListData.saves[0].day);

		MainGame.globalMoney = 7000;
		Manager.saveCall();
		Engine.Frame();
		Assert.Contains("<zM>7000</zM>", File.ReadAllText(Path.Combine(dir, "player1.mn")));
		save.removeSaveFile("player1");
		Assert.False(File.Exists(Path.Combine(dir, "player1.mn")));

		// A save that cannot be written lets the next one through.
		Directory.CreateDirectory(Path.Combine(dir, "player1.mn"));
		Manager.saveCall();
		Engine.Frame();
		Assert.False(save.saving);
		Directory.Delete(Path.Combine(dir, "player1.mn"));
		Manager.saveCall();
		Engine.Frame();
		Assert.True(File.Exists(Path.Combine(dir, "player1.mn")));
	}

	[Fact]
	public void AStartedGameRestoresItsSave()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Hours(3);
		bakery.set(20, 0, 0, 0, 1, 100, 0, 0, 0, 0);
		bakery.callRestock();
		Research.getSomeValue(0);
		Manager.saveCall();
		Engine.Frame();
		int money = MainGame.globalMoney;
		int hour = TimerManager.hour;

		Fresh();
		Load(2);
		Assert.Equal(money, MainGame.globalMoney);
		Assert.Equal(hour, TimerManager.hour);
		Assert.Equal(7000, Builds.creditsBank);
		Assert.True(Research.lendingCollected);
		Assert.Contains(0, Research.listCompletedMissons);
		Build restored = Assert.Single(Builds.builds);
		Assert.Equal(Build.BuildStatusType.ready, restored.buildStatus);
		Assert.Equal(1, restored.employeesHided);
		PathfindingControl grid = Object.FindObjectOfType<PathfindingControl>();
		// The bakery placed at (5, 1) is rebuilt on the path grid. Node (4, 0) becomes unwalkable
		// and node (5, 2) refers to the restored build.
		Assert.False(grid.getNodeGrid(4, 0).walkable);
		Assert.Same(restored, grid.getNodeGrid(5, 2).buildReference);
		Assert.Equal(20, restored.stock);
		Hours(4);
		Assert.Equal(60, restored.stock); // the restock resumed
	}

	[Fact]
	public void MoneyRisesSignalAndANewGameStartsOver()
	{
		int signals = 0;
		// Money changes by +10 and then -20, but the listener counts only one signal, so only the
		// rise signals.
		CylerexActivity.addListener("moneyChange", e => signals++);
		MainGame.globalMoney += 10;
		MainGame.globalMoney -= 20;
		Assert.Equal(1, signals);
		TimerManager.setTime(3, 9, 2, 5, 2);
		MainGame.setDefault();
		Assert.Equal(6500, MainGame.globalMoney);
		Assert.Equal(MainGame.morningHour, TimerManager.hour);
		Assert.Equal(1, TimerManager.month);
		// A locale with no language data falls back to en_us, with its English store names.
		MainGame.defaultLocale = "fr_fr";
		MainGame.loadLanguages();
		Assert.Equal("en_us", MainGame.defaultLocale);
		Assert.Equal("Bakery", MainGame.locale.gameplay.general.builds.stores[0]);
	}
}
