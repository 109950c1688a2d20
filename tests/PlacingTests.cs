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
		Assert.Equal(6500 - 1000 - 100 + 500, MainGame.globalMoney); // cost, the first hire, the build mission
		PathfindingControl grid = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		foreach (Vector2 cell in new[] { new Vector2(5, 1), new Vector2(4, 1), new Vector2(5, 0), new Vector2(4, 0) })
			Assert.Contains(grid.getNodeGrid((int)cell.x, (int)cell.y), bakery.gridOcupation);
		Assert.Same(bakery, grid.getNodeGrid(5, 2).buildReference);
		Assert.Equal(Build.BuildStatusType.preparing, bakery.buildStatus);
		Assert.Equal(1, Builds.buildCompleted);
		Hours(2);
		Assert.Equal(Build.BuildStatusType.ready, bakery.buildStatus);
		Assert.Contains("Bakery is ready to open.", Shown);
		Assert.Null(Place(Construct.stores[1], 4, 0));
	}
}
