/*
 * Follows the people of the street, bus clients, pedestrians, thieves and rioters, as the game's
 * own loop moves them. Clients and walkers come from pools, and a person who is disabled and
 * parked at BuildManager.stackPosition is back in its pool. That is how these tests tell that
 * someone has left the street.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StreetLifeTests : GameTest
{
	[Fact]
	public void TheBusBringsClientsThatShopAndWaitInThePoolAgain()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		// Ten completed stores are set so that a bus comes by hour 10, with its clip and exactly
		// one vehicle.
		Builds.buildStoreCompleted = 10;
		Until(10);
		Run(2f);
		Assert.True(Sounded("bus"));
		Assert.Single(Object.FindObjectsOfType<Vehicle>());
		Run(15f);
		int out_ = Builds.clients.Count(p => p.enabled);
		// Between 6 and 9 clients get off the bus and are enabled.
		Assert.InRange(out_, 6, 9);
		// Fifteen hours later the bakery has made sales, the bus is gone and every client is back
		// in the pool.
		Hours(15);
		Assert.True(bakery.TotalSales > 0);
		Assert.Empty(Object.FindObjectsOfType<Vehicle>());
		Assert.All(Builds.clients, p => { Assert.False(p.enabled); Assert.Equal(BuildManager.stackPosition, p.transform.position); });
	}

	[Fact]
	public void PedestriansWalkAWayAndLeaveTheStreet()
	{
		Load(2);
		Run(8.5f);
		// 8.5 s bring a first pedestrian, and clients are left out so that the walker is picked.
		Person walker = Object.FindObjectsOfType<Person>().First(p => !Builds.clients.Contains(p));
		Assert.True(walker.enabled);
		Vector3 from = walker.transform.position;
		Run(1f);
		Assert.NotEqual(from, walker.transform.position);
		// 90 s take the walker off the street and back to the pool.
		Run(90f);
		Assert.False(walker.enabled);
		Assert.Equal(BuildManager.stackPosition, walker.transform.position);

		// A person made without animation walks and leaves as well.
		Transform prefab = Controller.GetComponent<PersonsManager>().persons[0];
		// The change is made on the prefab, so only persons made after it lack animation; they
		// must still walk and leave.
		Object.Destroy(prefab.animation);
		prefab.GetComponent<Person>().haveAnimation = false;
		Run(100f);
		Assert.Contains(Object.FindObjectsOfType<Person>(), p => p.animation == null && !p.enabled);

		// One sent where no way leads stops where it stands.
		Person stuck = Object.FindObjectsOfType<Person>().First(p => p.enabled && !Builds.clients.Contains(p));
		// No way leads to (5, 3), so the person stays exactly where it stands.
		stuck.settingTarget(5, 3);
		Vector3 at = stuck.transform.position;
		Run(1f);
		Assert.Equal(at, stuck.transform.position);
	}

	[Fact]
	public void AnIncidentDayRobsAStoreAndItsThiefRunsOff()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Build bar = Place(Construct.stores[1], 2, 1);
		Hours(3);
		foreach (Build b in new[] { bakery, bar }) b.set(30, 400, 0, 0, 1, 100, 0, 0, 0, 0);
		Until(0);
		Assert.False(Events.waitForSetDay);
		// At midnight the next event day is set for a later day; hours then run until that day
		// comes, and Until runs on to the event's hour.
		Assert.True(Events.nextDayToEvent > TimerManager.day);
		while (!Events.thisDayHaveEvent) Hours(1);
		Until(Events.hourToEvent);
		// Exactly one of the two stores is robbed; which one depends on the random seed that Fresh
		// sets.
		Build robbed = Builds.builds.Single(b => b.buildStatus == Build.BuildStatusType.investigation);
		Assert.Equal(0, robbed.vault);
		Assert.Contains(robbed.properties.id == 0 ? "Bakery was robbed!" : "Night Bar was robbed!", Shown);
		Npcs thief = Object.FindObjectOfType<Npcs>();
		Assert.Equal("trief", thief.tag);
		// The investigation ends within six game hours, and the thief is gone 60 s after that.
		Run(3f * 2f * TimerManager.secondEquivalenceHour);
		Assert.Equal(Build.BuildStatusType.ready, robbed.buildStatus);
		Run(60f);
		Assert.True(thief == null);
	}

	[Fact]
	public void ARiotClosesTheStoresUntilTheLastRioterIsGone()
	{
		Load(2);
		Build bakery = Place(Construct.stores[0], 5, 1);
		Until(10);
		CloseAlert();
		// generateRiot sets inRiot at once; its message shows after one frame.
		Events.generateRiot();
		Assert.True(Builds.inRiot);
		Engine.Frame();
		Assert.Contains("A riot has broken out", Shown);
		Run(6f);
		// Six rioters spawn, and by hour 11 the bakery is shut; the riot ends with the complete1
		// clip once the last rioter has left.
		Assert.Equal(6, Object.FindObjectsOfType<Npcs>().Length);
		Until(11);
		Assert.False(bakery.isOpen);
		Run(90f);
		Assert.Empty(Object.FindObjectsOfType<Npcs>());
		Assert.False(Builds.inRiot);
		Assert.True(Sounded("complete1"));
		Assert.Contains("The riot is over.", Shown);
	}

	[Fact]
	public void ARiotComesAtMostOnceAWeek()
	{
		Load(2);
		// After one riot has ended, a second in the same week is refused; crossing from 23:00 of
		// weekday 7 into a new week allows one again.
		Events.generateRiot();
		Run(100f);
		Assert.False(Builds.inRiot);
		Events.generateRiot();
		Assert.False(Builds.inRiot);
		TimerManager.setTime(23, 7, 7, 1, 1);
		Hours(1);
		Events.generateRiot();
		Assert.True(Builds.inRiot);
	}
}
