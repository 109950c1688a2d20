/*
 * Runs one bakery through its life as a store: serving clients, opening hours, trouble, and each
 * action the player can take on it, with the money each action moves. OpenBakery loads level 2,
 * places the bakery at (5, 1) and runs to hour 10, by which time it must be open. Each test starts
 * from that point.
 */
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	Build OpenBakery()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Until(10);
		Assert.True(bakery.isOpen);
		return bakery;
	}

	[Fact]
	public void AStoreServesItsClientsByDayAndClosesOnTrouble()
	{
		Build bakery = OpenBakery();
		Person client = Builds.getNextClientAvailable();
		// A client from the pool starts on sidewalk cell (12, 2) and is sent toward food stores.
		client.Initialize(Object.FindObjectOfType<PathfindingControl>().getNodeGrid(12, 2).transform.position);
		client.setInterest(Build.BuildCategory.food, Builds);
		Hours(3);
		Assert.True(bakery.stock < 60);
		// Each unit sold puts 10 in the vault, so 15 units sold out of 60 give 150; SalesMonth
		// equals the vault because nothing has been collected yet.
		Assert.Equal((60 - bakery.stock) * 10, bakery.vault);
		Assert.Equal(bakery.vault, bakery.SalesMonth);
		Until(MainGame.sunshineHour);
		Assert.False(bakery.isOpen);
		Until(MainGame.morningHour);
		Assert.True(bakery.isOpen);

		// With stock at 0, the store closes within the hour and prints a trouble message.
		bakery.set(0, 0, 0, 0, 1, 100, 0, 0, 0, 0);
		Hours(1);
		Assert.False(bakery.isOpen);
		Assert.Contains("Bakery is in trouble", Shown);
	}

	[Fact]
	public void StoreActionsMoveMoneyAndLandAfterTheirWait()
	{
		Build bakery = OpenBakery();
		int money = MainGame.globalMoney;
		// Hiring is charged 100 at once, and the employee arrives after two hours, making 2.
		bakery.callHireEmployee();
		Assert.Equal(money - 100, MainGame.globalMoney);
		Hours(2);
		Assert.Equal(2, bakery.employeesHided);
		Assert.Contains("New employee hired at Bakery", Shown);

		bakery.set(30, 200, 0, 0, 3, 100, 0, 0, 0, 0);
		money = MainGame.globalMoney;
		// Each firing costs 150 and counts toward the week; the third brings an alert that has to
		// be closed before its message is checked.
		for (int i = 0; i < 3; i++) { bakery.fireEmployee(); Run(2f); }
		Assert.Equal(money - 3 * 150, MainGame.globalMoney);
		Assert.Equal(3, Builds.firedEmployeesInWeek);
		CloseAlert();
		Assert.Contains("That is the third employee fired this week.", Shown);

		money = MainGame.globalMoney;
		// Collecting moves the vault's 200 into the money after a second.
		bakery.callCollect();
		Run(1f);
		Assert.Equal(money + 200, MainGame.globalMoney);
		Assert.Contains("$200 received from Bakery", Shown);
		// The restock is charged at once, 90 for a stock of 30 out of 60, and four hours later the
		// stock is full.
		bakery.callRestock();
		Assert.Equal(money + 200 - 3 * 30, MainGame.globalMoney);
		Hours(4);
		Assert.Equal(60, bakery.stock);
		Assert.Contains("Restock done at Bakery", Shown);

		money = MainGame.globalMoney;
		// Selling the stock pays 5 per unit, so 60 units give 300 and empty it; a second sale with
		// nothing left pays nothing.
		bakery.sellStock();
		Run(2f);
		Assert.Equal(money + 60 * 5, MainGame.globalMoney);
		Assert.Equal(0, bakery.stock);
		bakery.sellStock();
		Run(2f);
		Assert.Equal(money + 60 * 5, MainGame.globalMoney);
		money = MainGame.globalMoney;
		// The four upgrades cost 4000 together and take effect after two seconds: maxStock 120,
		// price 15, security 1, max employees 3.
		bakery.upgradeAttributes(Build.upgradeType.stock);
		bakery.upgradeAttributes(Build.upgradeType.price);
		bakery.upgradeAttributes(Build.upgradeType.security);
		bakery.upgradeAttributes(Build.upgradeType.employee);
		Assert.Equal(money - 4000, MainGame.globalMoney);
		Run(2f);
		Assert.Equal(new[] { 120, 15, 1, 3 }, new[] { bakery.maxStock, bakery.productPrice, bakery.localSecurity, bakery.maxEmployees });
		Assert.Contains("Upgrade finished at Bakery", Shown);

		money = MainGame.globalMoney;
		// A reform is charged 500 at once and ends within four game hours, with one extra second
		// of margin, bringing conservation back to 100.
		bakery.callToReform();
		Assert.Equal(money - 500, MainGame.globalMoney);
		Assert.Equal(Build.BuildStatusType.reforming, bakery.buildStatus);
		Run(2f * 2f * TimerManager.secondEquivalenceHour + 1f);
		Assert.Equal(Build.BuildStatusType.ready, bakery.buildStatus);
		Assert.Equal(100, bakery.conservation);

		Build bar = Place(Construct.stores[1], 2, 1);
		money = MainGame.globalMoney;
		// Demolishing pays 500, frees the bakery's cells and counts one destroyed build; a
		// destroyed Unity object then compares equal to null.
		bakery.destroyBuild();
		Run(1f);
		Assert.True(bakery == null);
		Assert.Equal(money + 500, MainGame.globalMoney);
		Assert.Contains("Bakery was demolished. You got $500", Shown);
		Assert.True(Object.FindObjectOfType<PathfindingControl>().getNodeGrid(4, 0).walkable);
		Assert.Equal(1, Builds.buildDestroyed);
		// The bar's vault is added to the expected total, because selling returns it on top of the
		// 3200.
		money = MainGame.globalMoney + bar.vault;
		bar.destroyBuildSelling();
		Run(1f);
		Assert.Empty(Builds.builds);
		Assert.Equal(money + 3200, MainGame.globalMoney);
		Assert.Contains("Night Bar was demolished. You got $3200", Shown);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("constructoid")); // the bar was still being built
	}
}
