/*
 * Checks the management side of a loaded level 2 through the GameTest helpers: holiday alerts,
 * research order, mission hints and rewards, bank loans, rival agents, hidden scenery, camera
 * scrolling and sound effects. Each test loads the level and then drives the game, either by
 * calling manager methods directly or by moving the clock with Run, Hours, Until and setTime. It
 * then checks money, build lists, played clips and the console text in Shown. Level 2 starts with
 * 6500, so each expected balance is written as that base plus or minus the amounts involved.
 */
using Enum = System.Enum;
using System.Linq;
using UnityEngine;
using Xunit;

public class ManagementTests : GameTest
{
	[Fact]
	public void AHolidayAlertPaysAndItsButtonPlacesNoBuild()
	{
		Load(2);
		Camera.main.transform.position = new Vector3(23f, 20f, 4.75f);
		// setTime takes hour, day, weekday, month, year, so this is 23:00 on day 2; one game hour
		// crosses into day 3, and that day change is where the holiday alert and its payment are
		// expected.
		TimerManager.setTime(23, 2, 2, 1, 1);
		Hours(1);
		// 6500 is the starting money, 10000 comes with the holiday and 1000 with the money mission
		// that the higher balance completes.
		Assert.Equal(6500 + 10000 + 1000, MainGame.globalMoney); // with the money mission
		Assert.True(Sounded("holiday"));
		Assert.Contains("Carnival is coming!", Shown);
		Construct.buildData = Construct.stores[0];
		Manager.playerStatus = GameManager.PlayerStatusType.build_select;
		// The click lands on the alert's OK button and must be used by the alert alone, so no
		// build is placed even though build_select is active with a store chosen.
		CloseAlert();
		Assert.Empty(Builds.builds);
		// With the alert gone, the same screen point reaches the grid and the store that is still
		// selected is placed there.
		CloseAlert();
		Assert.Single(Builds.builds);
	}

	[Fact]
	public void AResearchIsPaidOnlyAfterItsPrerequisiteAndEndsInItsTime()
	{
		Load(2);
		ResearchManager.Research first = Research.precreated[0], second = Research.precreated[1];
		// The second research needs the first, so starting it first is refused without a charge:
		// findResearch gives 0 and the money stays at 6500.
		Research.startResearch(second);
		Assert.Equal(0, Research.findResearch(second));
		Assert.Equal(6500, MainGame.globalMoney);
		// Starting the first costs 500, from 6500 to 6000; findResearch then reads 2 while it runs
		// and 1 once it is done.
		Research.startResearch(first);
		Assert.Equal(6000, MainGame.globalMoney);
		Assert.Equal(2, Research.findResearch(0));
		// Half a second past timeToComplete leaves the frame loop room to finish the research.
		Run(first.timeToComplete + 0.5f);
		Assert.Equal(1, Research.findResearch(0));
		// Once its prerequisite is done, the second research is accepted and reads 2.
		Research.startResearch(second);
		Assert.Equal(2, Research.findResearch(1));
	}

	[Fact]
	public void MissionsHintPayOnceAndTheBuildsBringWarnings()
	{
		Load(2);
		// Loading alone prints the hint for a mission that is nearly done.
		Assert.Contains("A mission is nearly done.", Shown);
		// The first store completes mission 0 and pays its $500 reward, with the completeMission
		// clip.
		Place(Construct.stores[0], 5, 1);
		Assert.Contains("Mission complete! Reward: $500", Shown);
		Assert.True(Sounded("completeMission"));
		// Eight seconds of play bring the rival-stores alert, which must be closed so that the
		// next placing clicks reach the grid.
		Run(8f);
		Assert.Contains("Rival stores are coming", Shown);
		CloseAlert();
		Place(Construct.stores[1], 2, 1);
		Place(Construct.stores[0], 8, 1);
		Place(Construct.stores[2], 11, 1);
		Assert.Equal(4, Builds.builds.Count);
		// Mission 0 is recorded as completed once, and mission 2 is now the shown one.
		Assert.Equal(new[] { 0 }, Research.listCompletedMissons);
		Assert.Equal(new[] { 2 }, Research.listShowMissons);
		Run(6f);
		CloseAlert(); // the scenery's, which came first
		Assert.Contains("Your street is growing.", Shown);
	}

	[Fact]
	public void ALoanIsPaidBackWithInterestOnItsDueDay()
	{
		Load(2);
		// Option 1 is simulated and then contracted: it adds 5000 to the money, leaves 3000 of
		// bank credit and sets the due date to day 1 of month 2.
		Research.simulateLending(1);
		Research.contractLending();
		Assert.Equal(6500 + 5000, MainGame.globalMoney);
		Assert.Equal(3000, Builds.creditsBank);
		Assert.Equal(new[] { 1, 2 }, new[] { Research.lendingDayPay, Research.lendingMonthPay });
		// A month has 30 days, so one hour after 23:00 on day 30 of month 1 the clock reaches day
		// 1 of month 2, the due date.
		TimerManager.setTime(23, 30, 2, 1, 1);
		Hours(1);
		// 5250 is the 5000 borrowed plus 250 of interest, paid with the wages clip.
		Assert.Equal(6500 + 5000 - 5250, MainGame.globalMoney);
		Assert.True(Sounded("wages"));
		Assert.Contains("Loan paid back to the bank: $5250", Shown);
		Assert.False(Research.lendingCollected);
	}

	[Fact]
	public void ARivalAgentBuildsAHouseOnAFreeRivalSpotOnly()
	{
		Load(2);
		// The agent puts a house of id 5 on the rival spot without charging the player and counts
		// one agent for the week.
		Builds.IAAgentDone();
		Build house = Assert.Single(Builds.builds);
		Assert.Equal(5, house.properties.id);
		Assert.Equal(6500, MainGame.globalMoney);
		Assert.Equal(1, Builds.agentsInWeek);
		PathfindingControl grid = Object.FindObjectOfType<PathfindingControl>();
		// The house blocks cell (21, 6), and cell (20, 4) refers back to it.
		Assert.False(grid.getNodeGrid(21, 6).walkable);
		Assert.Same(house, grid.getNodeGrid(20, 4).buildReference);
		// A second agent finds the spot taken and adds nothing.
		Builds.IAAgentDone();
		Assert.Single(Builds.builds);
	}

	[Fact]
	public void TheHiddenSceneryShowsInTheMorningOnceEnoughStoresStand()
	{
		Load(2);
		BuildingHidden scenery = Object.FindObjectOfType<BuildingHidden>();
		Renderer shown = scenery.show[0].GetComponentsInChildren<Renderer>()[0], hidden = scenery.hide[0].GetComponentsInChildren<Renderer>()[0];
		// Three completed stores are set directly, so the reveal condition already holds when the
		// morning comes.
		Builds.buildStoreCompleted = 3;
		// By hour 8 the show renderers must be on and the hide renderers off.
		Until(8);
		Assert.True(shown.enabled);
		Assert.False(hidden.enabled);
		Assert.True(Sounded("events1"));
		Assert.Contains("A new part of the street's scenery has been revealed!", Shown);
	}

	[Fact]
	public void TheCameraScrollsAtTheEdgesOrByDragAndStaysInItsBounds()
	{
		Load(2);
		Transform cam = Camera.main.transform;
		// The mouse sits at the left edge, at mid-height.
		Input.mousePosition = new Vector3(0f, 360f, 0f);
		Engine.Frame();
		// A single frame is enough to scroll the camera left (x below 23) and toward a higher z.
		Assert.True(cam.position.x < 23f && cam.position.z > 6f);
		Run(30f);
		// Thirty seconds of edge scrolling reach the bound, where x stops at 13.
		Assert.Equal(13f, cam.position.x);

		Levels.inputType = GameManager.InputStyleType.mobile;
		// The switch to mobile input is tested on a new run: Fresh clears the engine and static
		// state, and Load builds the level again.
		Fresh();
		Load(2);
		cam = Camera.main.transform;
		Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(640f, 360f) });
		Engine.Frame();
		Input.touches[0] = new Touch { phase = TouchPhase.Moved, position = new Vector2(700f, 360f) };
		// Dragging a touch 60 pixels to the right moves the camera to x 20, checked to three
		// decimals.
		Run(1f);
		Assert.Equal(20f, cam.position.x, 3);
		// While building, a touch held near the right edge (x 1270) scrolls the camera right, as
		// the mouse does at an edge.
		Manager.playerStatus = GameManager.PlayerStatusType.building;
		Input.touches[0] = new Touch { phase = TouchPhase.Stationary, position = new Vector2(1270f, 360f) };
		Engine.Frame();
		Assert.True(cam.position.x > 20f);
	}

	[Fact]
	public void EachSoundEffectPlaysItsOwnClip()
	{
		Load(2);
		AudioManager audio = Controller.GetComponent<AudioManager>();
		// Enum.GetValues yields every FxType, and each playFx must add a clip named exactly as its
		// enum member.
		foreach (AudioManager.FxType fx in Enum.GetValues(typeof(AudioManager.FxType)))
		{
			audio.playFx(fx);
			Assert.Equal(fx.ToString(), Played.Last().name);
		}
	}
}
