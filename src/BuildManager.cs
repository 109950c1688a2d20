/*
 * Keeps the placed builds and their counters, the street's ways, the pool of clients the bus lets
 * out, the selections and the state of the week.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildManager : MonoBehaviour
{
	public List<Build> builds = new List<Build>();
	
	[System.Serializable]
	public class Ways
	{
		public Vector2 start;
		public Vector2 end;
	}
	
	public VehicleWays busWay;
	public Vector2[] peopleWays;
	
	[System.Serializable]
	public class Holiday
	{
		public int id;
		public int warningDay;
		public int warningMonth;
	}
	
	public Holiday[] holiday;
	
	public bool inRiot;
	public bool riotInWeek;
	public bool haveAgentsInThisWeek;
	public int firedEmployeesInWeek;
	public int agentsInWeek;
	public int weekJuros;
	public int creditsBank;
	public int buildCompleted;
	public int buildStoreCompleted;
	public int buildDestroyed;
	
	/// <summary>
	/// Parking spot for clients not in use, 100 units below the street; the street builder creates
	/// the pool there.
	/// </summary>
	public static Vector3 stackPosition = new Vector3(0f, -100f, 0f);
	
	public Person[] clients;
	/// <summary>
	/// Clients handed out minus those given back, never below zero.
	/// </summary>
	private int clientsOut;
	
	public Person peopleSelected;
	public Build buildSelected;
	
	/// <summary>
	/// Added in Awake and removed in OnDestroy, since CylerexActivity is static and would keep
	/// calling a destroyed manager's handler.
	/// </summary>
	void Awake()
	{
		CylerexActivity.addListener("timerEventDayChange", dayEventHandler);
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventDayChange", dayEventHandler);
	}
	
	private void dayEventHandler(CylerexEvent ev)
	{
		// TimerManager moves weekday from 7 back to 1 before sending the day event, so the weekly
		// counters reset as the new week begins.
		if (TimerManager.weekday == 1) {
			riotInWeek           = false;
			firedEmployeesInWeek = 0;
			haveAgentsInThisWeek = false;
			agentsInWeek         = 0;
		}
	}
	
	public void addBuild(Build build)
	{
		builds.Add(build);
		buildCompleted ++;
		
		if (build.buildType == Build.BuildTypeStyle.store || build.buildType == Build.BuildTypeStyle.service) {
			buildStoreCompleted ++;
		}
		
		GetComponent<ResearchManager>().checkForBuildConstruct(build.properties.id);
	}
	
	public void addBuildStarted(Build build)
	{
		builds.Add(build);
	}
	
	public void removeBuild(Build build)
	{
		builds.Remove(build);
		buildDestroyed ++;
	}
	
	/// <summary>
	/// Returns the first disabled client but leaves it disabled, so the caller must enable it, or
	/// the next call hands out the same one; clientsOut goes up on every hit.
	/// </summary>
	public Person getNextClientAvailable()
	{
		if (clients == null) return null;
		
		foreach(Person p in clients) {
			if (p != null && !p.enabled) {
				clientsOut ++;
				return p;
			}
		}
		
		return null;
	}
	
	public void removeClient()
	{
		if (clientsOut > 0) clientsOut --;
	}
	
	public Build.BuildCategory getInteresting()
	{
		// A category weighted by count: with two bakeries and one bar, food comes up two times in
		// three.
		List<Build> found = builds.FindAll(i => i.buildType == Build.BuildTypeStyle.store || i.buildType == Build.BuildTypeStyle.service);
		
		if (found.Count == 0) return Build.BuildCategory.nothing;
		
		return found[Random.Range(0, found.Count)].properties.category;
	}
	
	public void deselectBuild()
	{
		buildSelected = null;
	}
	
	public void IAAgentDone()
	{
		agentsInWeek ++;
		haveAgentsInThisWeek = true;
		GetComponent<ConstructManager>().IAConstructHouse();
	}
	
}
