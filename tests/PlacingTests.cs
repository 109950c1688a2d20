/*
 * Checks placing a store the way the player does it: choosing it, moving the preview over a cell
 * and confirming, with the desktop mouse and with mobile touch. Place from GameTest sets the
 * chosen build and the build_select status, moves the mouse, runs a frame so the preview follows
 * and then clicks. The preview's door marker, its material and its rotation are read from
 * ConstructManager.
 */
using UnityEngine;
using Xunit;

public class PlacingTests : GameTest
{
	[Fact]
	public void AClickPlacesTheChosenBuildOnItsCells()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Assert.NotNull(bakery);
		// 6500 at the start, less the bakery's cost of 1000 and 100 for its first hire, plus the
		// build mission's reward of 500.
		Assert.Equal(6500 - 1000 - 100 + 500, MainGame.globalMoney); // cost, the first hire, the build mission
		PathfindingControl grid = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		// A store placed at (5, 1) takes a 2x2 block that reaches one cell left and one cell down;
		// the sidewalk cell (5, 2) in front of it refers back to it.
		foreach (Vector2 cell in new[] { new Vector2(5, 1), new Vector2(4, 1), new Vector2(5, 0), new Vector2(4, 0) })
			Assert.Contains(grid.getNodeGrid((int)cell.x, (int)cell.y), bakery.gridOcupation);
		Assert.Same(bakery, grid.getNodeGrid(5, 2).buildReference);
		Assert.Equal(Build.BuildStatusType.preparing, bakery.buildStatus);
		Assert.Equal(1, Builds.buildCompleted);
		// Two game hours take the bakery from preparing to ready.
		Hours(2);
		Assert.Equal(Build.BuildStatusType.ready, bakery.buildStatus);
		Assert.Contains("Bakery is ready to open.", Shown);
		// (4, 0) lies inside the bakery's block, so the placing is refused and Place returns null.
		Assert.Null(Place(Construct.stores[1], 4, 0));
	}

	[Fact]
	public void ThePreviewTurnsToTheSidewalkMarksWhereItCannotStandAndCanBeCancelledOrTouched()
	{
		Load(2);
		Construct.buildData = Construct.stores[0];
		Manager.playerStatus = GameManager.PlayerStatusType.build_select;
		Input.mousePosition = Levels.ScreenOf(5, 5);
		Engine.Frame();
		Assert.Equal(new Vector3(22f, 0.41f, 6f), Construct.gridControlDoor.position); // its first frame looks at the screen's centre
		Engine.Frame();
		Transform door = Construct.gridControlDoor;
		// On the second frame the door marker stands at the cell under the mouse, turned 90
		// degrees and drawn with the gridDoor material.
		Assert.Equal(new Vector3(10f, 0.41f, 10f), door.position);
		Assert.Equal("gridDoor", door.renderer.sharedMaterial.name);
		Assert.Equal(90f, door.rotation.eulerAngles.y, 1);
		Input.mousePosition = Levels.ScreenOf(5, 3);
		Engine.Frame();
		// The store cannot stand at (5, 3), so the marker turns to gridDeny.
		Assert.Equal("gridDeny", Construct.gridControlDoor.renderer.sharedMaterial.name);
		// stopConstruct goes back to idle, so the next click places nothing.
		Construct.stopConstruct();
		Assert.Equal(GameManager.PlayerStatusType.idle, Manager.playerStatus);
		Click(Levels.ScreenOf(5, 5));
		Assert.Empty(Builds.builds);

		Levels.inputType = GameManager.InputStyleType.mobile;
		Fresh();
		Load(2);
		Construct.buildData = Construct.stores[0];
		Manager.playerStatus = GameManager.PlayerStatusType.build_select;
		Input.touches.Add(new Touch { phase = TouchPhase.Began, position = Levels.ScreenOf(5, 5) });
		// On mobile a touch that begins moves the preview but does not place the store;
		// constructByTouch does the placing.
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(new Vector3(10f, 0.41f, 10f), Construct.gridControlDoor.position);
		Assert.Empty(Builds.builds);
		Construct.constructByTouch();
		Assert.Single(Builds.builds);
	}
}
