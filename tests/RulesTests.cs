/*
 * Covers the game's rules over time and space: calendar roll-over and its events, saving and
 * loading, the pathfinding grid, placement limits, opening hours, loan limits and incident
 * outcomes. Grid and At look up the level's PathfindingControl, so they work only after Load. Each
 * test moves the clock with setTime, Hours or Until and checks the state that results. The save
 * tests write through saveCall and then use Fresh and Load as a new run would, so the level has to
 * rebuild everything from the save alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	/// <summary>
	/// The lookup runs on each access, so after Fresh and Load it finds the new level's grid
	/// instead of a destroyed one.
	/// </summary>
	static PathfindingControl Grid { get { return GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>(); } }
	/// <summary>
	/// This is the world position of a cell's node; it is used as the start and end of findPath and
	/// to match points on a path.
	/// </summary>
	static Vector3 At(int x, int y) { return Grid.getNodeGrid(x, y).transform.position; }

	[Fact]
	public void TheClockRollsOverDaysWeeksMonthsAndYears()
	{
		Load(2);
		List<string> seen = new List<string>();
		foreach (string name in new[] { "timerEventHourChange", "timerEventDayChange", "timerEventMonthChange", "timeToSunshine", "timeToMorning" })
			CylerexActivity.addListener(name, e => seen.Add(e.name));
		// Sets a moment, clears the record, runs one game hour and returns hour, day, weekday,
		// month and year in that order.
		int[] Tick(int hour, int day, int weekday, int month, int year)
		{
			TimerManager.setTime(hour, day, weekday, month, year);
			seen.Clear();
			Hours(1);
			return new[] { TimerManager.hour, TimerManager.day, TimerManager.weekday, TimerManager.month, TimerManager.year };
		}
		// Counts the hour, day and month change events, in that order.
		int[] Sent() { return new[] { "Hour", "Day", "Month" }.Select(n => seen.Count(e => e == "timerEvent" + n + "Change")).ToArray(); }

		// 8:00 to 9:00 on day 30 changes only the hour: one hour event, no day or month event.
		Assert.Equal(new[] { 9, 30, 4, 1, 1 }, Tick(8, 30, 4, 1, 1));
		Assert.Equal(new[] { 1, 0, 0 }, Sent());
		// Weekday 7 wraps to 1: 23:00 on day 29 becomes 0:00 on day 30, with an hour event and a
		// day event.
		Assert.Equal(new[] { 0, 30, 1, 1, 1 }, Tick(23, 29, 7, 1, 1));
		Assert.Equal(new[] { 1, 1, 0 }, Sent());
		// Day 30 is the last day of a month, so day 30 of month 2 rolls to day 1 of month 3 and
		// all three events fire.
		Assert.Equal(new[] { 0, 1, 4, 3, 1 }, Tick(23, 30, 3, 2, 1));
		Assert.Equal(new[] { 1, 1, 1 }, Sent());
		// Month 12 rolls to month 1 of year 2, and weekday 1 goes to 2.
		Assert.Equal(new[] { 0, 1, 2, 1, 2 }, Tick(23, 30, 1, 12, 1));
		Assert.Equal(new[] { 1, 1, 1 }, Sent());

		// Reaching sunshineHour sends timeToSunshine right after the hour event, and reaching
		// morningHour sends timeToMorning; there is no day event, since the day does not change.
		Tick(MainGame.sunshineHour - 1, 5, 5, 1, 2);
		Assert.Equal(new[] { "timerEventHourChange", "timeToSunshine" }, seen);
		Tick(MainGame.morningHour - 1, 5, 5, 1, 2);
		Assert.Equal(new[] { "timerEventHourChange", "timeToMorning" }, seen);
	}

	[Fact]
	public void ASaveGivesBackBuildsResearchesMissionsAndLoanAndResumesTheirWork()
	{
		Load(2);
		Research.startResearch(Research.precreated[0]);
		// getSomeValue(1) takes the 5000 loan, which shows later in the saved loan fields.
		Research.getSomeValue(1);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Build bar = Place(Construct.stores[1], 8, 1);
		Build clothing = Place(Construct.stores[2], 11, 1);
		// Three hours make the three stores ready, so the status changes below start from ready.
		Hours(3);
		Research.startResearch(Research.precreated[1]);
		Run(25f);
		bar.callToReform();
		clothing.startInvestigation();
		Place(Construct.services[0], 19, 1); // clear of the rivals' alert
		Run(15f); // the second research 40 s into its 60 s
		Manager.saveCall();
		Engine.Frame();
		string State()
		{
			return string.Join(";", Builds.builds.Select(b => b.properties.id + " " + b.buildStatus + " " + b.transform.position + " " + b.sideWalk.x + " " + b.gridOcupation.Count))
				+ "|" + string.Join(",", Research.researches.Select(r => r.id)) + "|" + string.Join(",", Research.progress.Select(r => r.id))
				+ "|" + string.Join(",", Research.listShowMissons) + "|" + string.Join(",", Research.listCompletedMissons)
				+ "|" + Research.lendingCollected + " " + Research.lendingValue + " " + Research.lendingDayPay + "/" + Research.lendingMonthPay + " " + Builds.creditsBank;
		}
		string saved = State();
		// Each build gives id, status, position, sidewalk x and cell count; positions are twice
		// the cell x at z 2, for example cell 19 at x 38. Then come the research ids, the ids in
		// progress, the shown missions, the completed missions 0 and 2, and the loan: collected,
		// 5000, due day 1 of month 2, credit 3000.
		Assert.Equal("0 ready (10.0, 0.0, 2.0) 5 4;1 reforming (16.0, 0.0, 2.0) 8 4;2 investigation (22.0, 0.0, 2.0) 11 4;3 preparing (38.0, 0.0, 2.0) 19 4|0|1|1|0,2|True 5000 1/2 3000", saved);

		Fresh();
		Load(2);
		// The string matches after a new run only if every field came back from the save.
		Assert.Equal(saved, State());
		// Grid occupation is rebuilt as well: the service at (19, 1) blocks (18, 0), and its
		// sidewalk cell (19, 2) refers to it.
		Assert.False(Grid.getNodeGrid(18, 0).walkable);
		Assert.Same(Builds.builds[3], Grid.getNodeGrid(19, 2).buildReference);

		// Ten more seconds leave about 10 of the research's 60 s, and a second save and reload
		// must keep that remainder.
		Run(10f);
		Assert.Equal(2, Research.findResearch(1));
		Manager.saveCall();
		Engine.Frame();
		Fresh();
		Load(2);
		Assert.Equal(2, Research.findResearch(1)); // about 10 s of it left
		// The remaining 10 s finish it, so the progress was kept across the reload and did not
		// restart.
		Run(10f);
		Assert.Equal(1, Research.findResearch(1));
		// Seven hours end the reform, the investigation and the construction, and each build then
		// has its one employee.
		Hours(7);
		Assert.All(Builds.builds, b => Assert.Equal(Build.BuildStatusType.ready, b.buildStatus));
		Assert.All(Builds.builds, b => Assert.Equal(1, b.employeesHided));
	}

	[Fact]
	public void ABuildSavedWithoutCellsLoadsAndSoDoTheBuildsAfterIt()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Place(Construct.stores[1], 8, 1);
		// With its cells cleared, the bakery is saved with none; loading must still restore it,
		// and the bar after it with its four cells.
		bakery.gridOcupation.Clear();
		Manager.saveCall();
		Engine.Frame();
		Fresh();
		Load(2);
		Assert.Equal(2, Builds.builds.Count);
		Assert.Empty(Builds.builds[0].gridOcupation);
		Assert.Equal(4, Builds.builds[1].gridOcupation.Count);
	}

	[Fact]
	public void FindPathKeepsToItsTypeGoesRoundABlockOrFindsNothing()
	{
		Load(2);
		PathfindingGrid.gridType walk = PathfindingGrid.gridType.sidewalk;
		// A sidewalk path to the far side of the street: points at z 6 are allowed only at x 0,
		// where the crossing is.
		List<Vector3> across = Grid.findPath(At(5, 2), At(5, 4), walk, false);
		Assert.Equal(13, across.Count); // by the crossing at x 0
		Assert.All(across, p => Assert.True(p.z != 6f || p.x == 0f));
		// (5, 1) is not sidewalk, so no path of that type reaches it and the list comes back
		// empty.
		Assert.Empty(Grid.findPath(At(5, 2), At(5, 1), walk, false));

		// Straight along the row from x 1 to x 10, which is 10 points including both ends.
		Assert.Equal(10, Grid.findPath(At(1, 2), At(10, 2), walk, false).Count);
		Grid.setObstacle(5, 2, PathfindingGrid.gridType.buidingArea);
		List<Vector3> round = Grid.findPath(At(1, 2), At(10, 2), walk, false);
		// With (5, 2) blocked, the path goes round by row 3, past (12, 3), and is 20 points long
		// instead of 10.
		Assert.Equal(20, round.Count);
		Assert.DoesNotContain(At(5, 2), round);
		Assert.Contains(At(12, 3), round);

		Grid.setObstacle(0, 3, PathfindingGrid.gridType.buidingArea);
		// With (0, 3) blocked as well, no sidewalk route is left and findPath returns an empty
		// list.
		Assert.Empty(Grid.findPath(At(1, 2), At(10, 2), walk, false));
	}

	[Fact]
	public void PlacingIsRefusedOnATakenCellWithoutASidewalkAndOffTheGrid()
	{
		Load(2);
		Place(Construct.stores[0], 5, 1);
		int money = MainGame.globalMoney;
		Assert.Null(Place(Construct.stores[1], 6, 1)); // overlaps the bakery's x 4..5
		// environment[0] at (8, 0) has no sidewalk in front of it and is refused.
		Assert.Null(Place(Construct.environment[0], 8, 0));
		Assert.Null(Place(Construct.stores[1], 23, 5)); // would reach x 24
		// Refused placings charge nothing and leave cells such as (6, 1) walkable.
		Assert.Equal(money, MainGame.globalMoney);
		Assert.Single(Builds.builds);
		Assert.True(Grid.getNodeGrid(6, 1).walkable);
		// The same builds are accepted one row up at (8, 1), and at x 22, where they stay on the
		// grid.
		Assert.NotNull(Place(Construct.environment[0], 8, 1));
		Assert.NotNull(Place(Construct.stores[1], 22, 5));
	}

	[Fact]
	public void DayStoresOpenByDayAndNightStoresByNightWhenStaffed()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Build bar = Place(Construct.stores[1], 8, 1);
		Build clothing = Place(Construct.stores[2], 11, 1);
		Hours(3);
		// The slot that the fire and incident calls fill with 1 or 3 is 0 here, so the clothing
		// store has no staff and stays closed even by day.
		clothing.set(60, 0, 0, 0, 0, 100, 0, 0, 0, 0);
		Hours(1);
		Assert.Equal(new[] { true, false, false }, new[] { bakery.isOpen, bar.isOpen, clothing.isOpen });
		// The bakery opens by day and the bar by night: they swap exactly at sunshineHour and swap
		// back at morningHour, not an hour before.
		Until(MainGame.sunshineHour - 1);
		Assert.Equal(new[] { true, false }, new[] { bakery.isOpen, bar.isOpen });
		Until(MainGame.sunshineHour);
		Assert.Equal(new[] { false, true }, new[] { bakery.isOpen, bar.isOpen });
		Until(MainGame.morningHour - 1);
		Assert.Equal(new[] { false, true }, new[] { bakery.isOpen, bar.isOpen });
		Until(MainGame.morningHour);
		Assert.Equal(new[] { true, false }, new[] { bakery.isOpen, bar.isOpen });
	}

	[Fact]
	public void ALoanIsRefusedPastTheCreditAndWhileOneRuns()
	{
		Load(2);
		TimerManager.setTime(8, 30, 2, 1, 1);
		// Option 2 asks for more than the 8000 of bank credit and is refused, leaving money and
		// credit as they were.
		Research.getSomeValue(2);
		Assert.Equal(new[] { 6500, 8000 }, new[] { MainGame.globalMoney, Builds.creditsBank });
		Assert.False(Research.lendingCollected);
		// Option 1 lends 5000 and cuts the credit to 3000; option 0 right after is refused,
		// because a loan is running.
		Research.getSomeValue(1);
		Research.getSomeValue(0);
		Assert.Equal(new[] { 11500, 3000, 5000 }, new[] { MainGame.globalMoney, Builds.creditsBank, Research.lendingValue });
		Assert.True(Research.lendingCollected);

		TimerManager.setTime(23, 27, 1, 2, 1);
		Hours(49); // to Feb 30; taken Jan 30, due 30 days later
		Assert.False(Research.lendingCollected);
		// 5250 is the 5000 plus 250 of interest.
		Assert.Equal(11500 - 5250, MainGame.globalMoney);
		// Once the loan is repaid, option 0 lends 1000 from the credit that is left, which the
		// repayment did not restore: 6250 + 1000 and 3000 - 1000.
		Research.getSomeValue(0);
		Assert.Equal(new[] { 7250, 2000 }, new[] { MainGame.globalMoney, Builds.creditsBank });
	}

	/// <summary>
	/// Plays one incident in a new game. Fresh resets the state, deleting the save stops Load from
	/// resuming the last run, and clearing output makes Shown hold only this run's text. The
	/// bakery's vault, conservation and security are set in the hour before the event, and the
	/// event is forced for that day at the given hour.
	/// </summary>
	Build Incident(int hour, int vault, int security, int conservation)
	{
		Fresh();
		System.IO.File.Delete(System.IO.Path.Combine(dir, "player1.mn")); // a new game
		output.GetStringBuilder().Clear();
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		// This is the hour before, with wrap-around: hour 3 gives 2, and hour 0 would give 23.
		Until((hour + 23) % 24);
		bakery.set(60, vault, 0, 0, 1, conservation, security, 0, 0, 0);
		Events.thisDayHaveEvent = true;
		Events.hourToEvent = hour;
		Until(hour);
		// One and a half seconds let the incident play out before the checks.
		Run(1.5f);
		return bakery;
	}

	void Robbed(Build b)
	{
		// A robbery empties vault and stock, puts the store under investigation and causes no
		// fire; a thief tagged trief is in the scene.
		Assert.Equal(new[] { 0, 0 }, new[] { b.vault, b.stock });
		Assert.Equal(Build.BuildStatusType.investigation, b.buildStatus);
		Assert.Contains("Bakery was robbed!", Shown);
		Assert.DoesNotContain("caught fire", Shown);
		Assert.NotNull(GameObject.FindWithTag("trief"));
	}

	void Spared(Build b)
	{
		// The thief still appears, but the store stays ready and keeps its vault.
		Assert.Equal(Build.BuildStatusType.ready, b.buildStatus);
		Assert.True(b.vault >= 500);
		Assert.DoesNotContain("Bakery was robbed!", Shown);
		Assert.DoesNotContain("caught fire", Shown);
		Assert.NotNull(GameObject.FindWithTag("trief"));
	}

	[Fact]
	public void AnIncidentFollowsTheHourTheSecurityAndTheConservation()
	{
		// At hour 3, security 2 is robbed and 3 is spared; at hour 21, security 0 is robbed and 1
		// is spared; at hour 12, security 0 is robbed even at full conservation, while security 2
		// with conservation 30 is spared.
		Robbed(Incident(3, 500, 2, 20));
		Spared(Incident(3, 500, 3, 100));
		Robbed(Incident(21, 500, 0, 20));
		Spared(Incident(21, 500, 1, 100));
		Robbed(Incident(12, 500, 0, 100));
		Spared(Incident(12, 500, 2, 30));

		// Hour 12 with security 1 and conservation 30 brings a fire instead: stock and
		// conservation drop to 0, the vault is kept, and the investigation is over within six
		// hours.
		Build b = Incident(12, 500, 1, 30);
		Assert.Contains("Bakery caught fire!", Shown);
		Assert.Equal(new[] { 0, 0 }, new[] { b.conservation, b.stock });
		Assert.True(b.vault >= 500);
		Assert.Equal(Build.BuildStatusType.investigation, b.buildStatus);
		Hours(6);
		Assert.Equal(Build.BuildStatusType.ready, b.buildStatus);
	}
}
