/*
 * Schedules and triggers random trouble, and pays holiday bonuses, from clock events. On day
 * changes with at least two builds, it takes turns picking an event day one to three days ahead
 * and, when that day arrives, an event hour from 2 to 22. At that hour it hits a random ready
 * store with a theft or a fire, or sends in a thief from a people way, depending on the hour and
 * the store's vault, security and conservation. Riots spawn six rioters and end once removeRiotman
 * has counted them all out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class EventManager : MonoBehaviour
{
	public Npcs ladrao;
	public Npcs riotmans;
	
	private BuildManager _buildManager;
	private AudioManager _audioManager;
	private PathfindingControl _pathControl;
	private UserInterface _userInterface;
	private int riotCounter;
		
	public bool thisDayHaveEvent;
	public int  nextDayToEvent;
	public int  hourToEvent;
	
	public List<LogEvents> logEvents = new List<LogEvents>();
	public bool waitForSetDay = true;
	
	void Awake()
	{
		_buildManager  = GetComponent<BuildManager>();
		_audioManager  = GetComponent<AudioManager>();
		_userInterface = GetComponent<UserInterface>();
		_pathControl   = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();

		CylerexActivity.addListener("timerEventHourChange", hourEventHandler);
		CylerexActivity.addListener("timerEventDayChange", dayEventHandler);
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventHourChange", hourEventHandler);
		CylerexActivity.removeListener("timerEventDayChange", dayEventHandler);
	}
	
	void Start()
	{
		// When neither an event nor a target day is set, restores scheduling so the next day
		// change picks a day.
		if (!thisDayHaveEvent && !waitForSetDay && nextDayToEvent == 0) waitForSetDay = true;
	}
	
	
	private void hourEventHandler(CylerexEvent ev)
	{
		if (thisDayHaveEvent) {
			// thisDayHaveEvent stays true after firing and is cleared at the next scheduling day
			// change.
			if (TimerManager.hour == hourToEvent) {
				
				List<Build> readyList = _buildManager.builds.FindAll(i => i.buildType == Build.BuildTypeStyle.store && i.buildStatus == Build.BuildStatusType.ready);
				// With no ready store, the event is skipped.
				if (readyList.Count == 0) return;
				Build putTrouble      = readyList[Random.Range(0, readyList.Count)];
				
				// hourToEvent runs from 2 to 22, so one band always applies. Night theft needs
				// security below 3. Daytime gives a fire at conservation 35 or less with security
				// below 2, else theft at security below 1. Evening theft needs security below 1.
				// Any other case sends a thief from a random people way.
				if (hourToEvent >= 2 && hourToEvent < 7) {
					if (putTrouble.vault > 0 && putTrouble.localSecurity < 3) {
						putTrouble.startTrief();
						
						if (putTrouble.sideWalk != null) runTriefRun(putTrouble.sideWalk.thisTransform.position);
						
					} else {
						runTriefRun();
					}
					
				} else if (hourToEvent >= 7 && hourToEvent < 20) {
					if (putTrouble.conservation <= 35 && putTrouble.localSecurity < 2) {
						putTrouble.startFire();
					}	else if (putTrouble.vault > 0 && putTrouble.localSecurity < 1) {
						putTrouble.startTrief();
						
						if (putTrouble.sideWalk != null) runTriefRun(putTrouble.sideWalk.thisTransform.position);
					}	else {
						runTriefRun();
					}
					
				} else if (hourToEvent >= 20 && hourToEvent < 23 ) {
					if (putTrouble.vault > 0 && putTrouble.localSecurity < 1) {
						putTrouble.startTrief();
						
						if (putTrouble.sideWalk != null) runTriefRun(putTrouble.sideWalk.thisTransform.position);
					}	else {
						runTriefRun();
					}
				}
			}
		}
	}
	
	public void generateRiot()
	{
		// Allows one riot at a time and at most one per week; riotInWeek is not cleared here.
		if (!_buildManager.inRiot && !_buildManager.riotInWeek) {
			_userInterface.addAlert(MainGame.locale.gameplay.general.alerts[2]);
			
			_buildManager.inRiot	 = true;
			_buildManager.riotInWeek = true;
			
			StartCoroutine("putRiotInScreen");
		}
	}
	
	private IEnumerator putRiotInScreen()
	{
		Vector2 posGrid = _buildManager.peopleWays[Random.Range(0, _buildManager.peopleWays.Length)];
		Vector3 pos = _pathControl.getNodeGrid((int)posGrid.x, (int)posGrid.y).thisTransform.position;
		
		int riotTotal = 6;
		
		// Spawns 6 rioters one second apart at one random people way, counting each in
		// riotCounter.
		while(riotTotal > 0) {
			Instantiate(riotmans, pos, Quaternion.identity);
			riotCounter ++;
			riotTotal--;
			
			yield return new WaitForSeconds(1f);
		}
		
		yield return null;
	}
	
	public void removeRiotman()
	{
		riotCounter --;
		
		// Held at zero so that extra calls cannot leave a negative count.
		if (riotCounter <= 0) {
			riotCounter               = 0;
			_buildManager.inRiot      = false;
			
			_audioManager.playFx(AudioManager.FxType.complete1);
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[13], 2);
		}
	}
	
	private void runTriefRun()
	{
		// A UnityException from the spawn is logged instead of escaping the handler.
		try {
			Vector2 posGrid = _buildManager.peopleWays[Random.Range(0, _buildManager.peopleWays.Length)];
			Vector3 pos = _pathControl.getNodeGrid((int)posGrid.x, (int)posGrid.y).thisTransform.position;
	
			Instantiate(ladrao, pos, Quaternion.identity);
		} catch (UnityException e) {
			Debug.Log(e.Message);
		}
	}
	
	
	private void runTriefRun(Vector3 pos)
	{
		try {
			Instantiate(ladrao, pos, Quaternion.identity);
		} catch (UnityException e) {
			Debug.Log(e.Message);
		}
	}
	
	
	private void dayEventHandler(CylerexEvent ev)
	{
		if (_buildManager.builds.Count >= 2) {
			if (waitForSetDay) {
				thisDayHaveEvent  = false;
				waitForSetDay     = false;
				// Integer Random.Range excludes its upper bound, so the event lands 1 to 3 days
				// ahead.
				nextDayToEvent    = TimerManager.day + Random.Range(1, 4);
				// Past month end, the value becomes its distance from the last day: end 30, day 29
				// and a roll of 3 give 32, then |30 - 32| = 2.
				nextDayToEvent    = Mathf.Abs(nextDayToEvent > TimerManager.endMonth() ? TimerManager.endMonth() - nextDayToEvent : nextDayToEvent);
			} else if (TimerManager.day == nextDayToEvent) {
				thisDayHaveEvent  = true;
				waitForSetDay     = true;
				hourToEvent       = Random.Range(2, 23);
			}
		}
		
		// For each holiday whose warning date is today, posts an alert with its name, adds 10000
		// money and plays the holiday sound.
		if (_buildManager.holiday.Length > 0) {
			for(int i=0;i<_buildManager.holiday.Length;i++) {
				if (_buildManager.holiday[i].warningMonth == TimerManager.month && _buildManager.holiday[i].warningDay == TimerManager.day) {
					StringBuilder msg = new StringBuilder(MainGame.locale.gameplay.general.alerts[11]);
					msg.Replace("{holiday}", MainGame.locale.gameplay.general.holidays[_buildManager.holiday[i].id]);
					
					_userInterface.addAlert(new UserInterface.Alert(msg.ToString(), 3) );
					
					MainGame.globalMoney += 10000;
					_audioManager.playFx(AudioManager.FxType.holiday);
				}
			}
		}
	}
}
