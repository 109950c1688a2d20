/*
 * Tracks research, missions and a single bank loan. Research sits in the progress list during a
 * timed coroutine, then moves to the researches list. Missions are checked on money increases and
 * on building events: nearby goals are announced once, then rewards are paid once. A loan adds
 * money, sets a due date thirty days ahead and is repaid with interest by a daily check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResearchManager : MonoBehaviour 
{	
	public List<Research> researches = new List<Research>();
	public List<Research> progress = new List<Research>();
	
	public List<Research> precreated;
	
	public List<Missions> listOfMissions = new List<Missions>();
	
	/// <summary>
	/// Ids of missions already announced as close; an id leaves this list when its mission
	/// completes.
	/// </summary>
	public List<int> listShowMissons = new List<int>();
	/// <summary>
	/// Ids of missions already rewarded, checked before any warning or reward so each mission pays
	/// out once.
	/// </summary>
	public List<int> listCompletedMissons = new List<int>();
	
	private BuildManager _buildManager;
	private AudioManager _audioManager;
	private UserInterface _userInterface;
	
	/// <summary>
	/// True while a loan is outstanding; blocks taking another until it is repaid.
	/// </summary>
	public bool lendingCollected = false;
	public int lendingValue = 0;
	public int lendingMonthPay = 0;
	public int lendingDayPay = 0;
	
	public int cacheLandingOption = 0;//valor escolhido na tela de empréstimo para ser passado como confirmação na tela de meses
	public int[] lendingOptions;
	
	[System.Serializable]
	public class Research{
		public int id;
		public int cost;
		public int timeToComplete;
		public float timeStarted;
		public Texture2D icon;
		[Range(0, 1)]
		public int type;
		
		/// <summary>
		/// Id of the research that must be finished first; any negative value means none.
		/// </summary>
		public int need_id = -1;
		
		public bool needBuilds = false;
		public int buildQtd = 0;
	}
	
	[System.Serializable]
	public class Missions{
		public enum MissionType
		{
		    build, //0
		    money, //1
		}
		public int id;
		
		public MissionType type;
		public int need;
		
		public MissionType showType;
		public int showNumber;
		
		public int reward;
		
		public Missions(int _type, int _need, int _reward)
		{
			type = (MissionType)_type;
			need = _need;
			reward = _reward;
		}
	}
	
	void Awake(){
		_buildManager = GetComponent<BuildManager>();
		_audioManager = GetComponent<AudioManager>();
		_userInterface = GetComponent<UserInterface>();
		
		CylerexActivity.addListener("moneyChange", checkForMoneyMission);
		CylerexActivity.addListener("timerEventDayChange", checkDayForLending);
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("moneyChange", checkForMoneyMission);
		CylerexActivity.removeListener("timerEventDayChange", checkDayForLending);
	}
	
	void Start()
	{
		// Passing -1 suppresses the building-count alerts at startup.
		checkForBuildConstruct(-1);
		checkForMoneyMission(new CylerexEvent("moneyChange"));
	}
	
	/// <summary>
	/// Returns 2 while the research runs, 1 once finished, 0 if never started; running is checked
	/// first.
	/// </summary>
	public int findResearch(int id)
	{
		if(progress.Exists(i=> i.id == id))
		return 2;
		if(researches.Exists(i => i.id == id))
		return 1;
		
		return 0;	
	}
	
	/// <summary>
	/// Same codes as the id overload, but matches the exact object instance.
	/// </summary>
	public int findResearch(Research research)
	{
		if(progress.Contains(research))
		return 2;
		if(researches.Contains(research))
		return 1;
		
		return 0;		
	}
	
	public void startResearch(Research research)
	{
		// Starts only unknown research whose prerequisite is finished (code 1) or absent;
		// otherwise no money is taken.
		if(findResearch(research) == 0)
		if((research.need_id > -1 && findResearch(research.need_id) == 1) || research.need_id < 0)
		{
			MainGame.globalMoney -= research.cost;
			research.timeStarted = Time.time;
			
			StartCoroutine("startResearchProgress", research);
		}
	}
	/// <summary>
	/// Runs the timer without charging, checking prerequisites or setting timeStarted.
	/// </summary>
	public void startResearchInitial(Research research)
	{
		StartCoroutine("startResearchProgress", research);
	}
	
	public void checkForMoneyMission(CylerexEvent ev){
		int money = MainGame.globalMoney;
		
		List<Missions> reward = listOfMissions.FindAll(i=> i.type == Missions.MissionType.money && money >= i.need );//Pega as missões que o jogador terminou
		List<Missions> show = listOfMissions.FindAll(i=> i.showType == Missions.MissionType.money && money >= i.showNumber );//Pega os avisos de proximidades de onde ele esta atual de algumas missões
		
		if(show.Count > 0)//Popular a lista de avisos caso tenha alguém
		{
			for(int i = 0; i < show.Count; i++)
			{
				// A mission is announced at most once, and never after it is complete.
				if(!listShowMissons.Contains(show[i].id) && !listCompletedMissons.Contains(show[i].id))
				{
					listShowMissons.Add(show[i].id);
					
					_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[20], 3);
				}
			}
		}
		
		if(reward.Count > 0)
		{
			for(int i = 0; i < reward.Count; i++)
			{
				if(!listCompletedMissons.Contains(reward[i].id))
					completeMission(reward[i].id);
			}
		}
	}
	
	public void completeMission(int id)
	{
		// Marked complete before the reward is added, because raising globalMoney fires
		// moneyChange and re-enters checkForMoneyMission, which must then skip this id.
		listCompletedMissons.Add(id);
		// Indexes listOfMissions by id, so each mission's id must equal its position in the list.
		MainGame.globalMoney += listOfMissions[id].reward;
		
		listShowMissons.RemoveAll(i => i == id);
		
		_audioManager.playFx(AudioManager.FxType.moneyCollect);
		_audioManager.playFx(AudioManager.FxType.completeMission);
		
		_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[21]+listOfMissions[id].reward, 5);
	}
	
	IEnumerator sustWarning()
	{
		yield return new WaitForSeconds(5);
		_userInterface.addAlert(new UserInterface.Alert(MainGame.locale.gameplay.general.alerts[7], 2));
	}
	
	IEnumerator sustEnemyWarning()
	{
		yield return new WaitForSeconds(7);
		_userInterface.addAlert(MainGame.locale.gameplay.general.alerts[16]);
	}
	
	public void checkForBuildConstruct(int buildId){
		
		// Delayed alerts fire when the build count is exactly four or exactly one; calls with -1
		// skip them.
		if(_buildManager.builds.Count == 4 && buildId != -1) StartCoroutine("sustWarning");
		else if(_buildManager.builds.Count == 1 && buildId != -1) StartCoroutine("sustEnemyWarning");
		
		// Build missions complete when the exact build id in need is constructed, while their
		// announcements depend on buildCompleted reaching showNumber.
		List<Missions> reward = listOfMissions.FindAll(i => i.type == Missions.MissionType.build && i.need == buildId);//Pega as missões que o jogador terminou
		List<Missions> show = listOfMissions.FindAll(i=> i.showType == Missions.MissionType.build && _buildManager.buildCompleted >= i.showNumber );//Pega os avisos de proximidades de onde ele esta atual de algumas missões
		
		if(show.Count > 0)//Popular a lista de avisos caso tenha alguém
		{
			for(int i = 0; i < show.Count; i++)
			{
				if(!listShowMissons.Contains(show[i].id) && !listCompletedMissons.Contains(show[i].id))
				{
					listShowMissons.Add(show[i].id);
					_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[20], 3);
				}
			}
		}
		
		if(reward.Count > 0)
		{
			for(int i = 0; i < reward.Count; i++)
			{
				if(!listCompletedMissons.Contains(reward[i].id))
				completeMission(reward[i].id);
			}
		}
		
	}
	
	public void checkDayForLending(CylerexEvent ev)
	{
		// Repayment happens only when the calendar hits the exact due day and month.
		if(lendingCollected && TimerManager.day == lendingDayPay && TimerManager.month == lendingMonthPay)
		{
			// Repayment adds 5 percent, rounded: a 10000 loan costs 10500.
			int finalReward = Mathf.RoundToInt(lendingValue + lendingValue * 0.05f);
			MainGame.globalMoney -= finalReward;
			
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[19]+finalReward, 3);
			
			_audioManager.playFx(AudioManager.FxType.wages);
			
			lendingCollected = false;
		}
	}
	
	/// <summary>
	/// Keeps the research in progress for timeToComplete seconds, then moves it to researches,
	/// where findResearch reports it as finished.
	/// </summary>
	IEnumerator startResearchProgress(Research research)
	{
		progress.Add(research);
		yield return new WaitForSeconds(research.timeToComplete);
		progress.Remove(research);
		researches.Add(research);
		
		yield return null;
	}
	public void simulateLending(int key)
	{
		// The due date is thirty days later, rolled into the next month if needed: day 20 of a
		// 30-day month gives day 20 of the next month, and December rolls to January.
		lendingDayPay = TimerManager.day + 30;
		lendingMonthPay = TimerManager.month;
		if(lendingDayPay > TimerManager.endMonth())
		{
			lendingDayPay = lendingDayPay - TimerManager.endMonth();
			lendingMonthPay++;
			if(lendingMonthPay > 12)
				lendingMonthPay = 1;
		}
		
		cacheLandingOption = key;
	}
	
	public void contractLending()
	{
		getSomeValue(cacheLandingOption);	
	}
	
	public void getSomeValue(int key)
	{
		// Only one loan at a time, and the bank must hold enough credits for the chosen option.
		if(!lendingCollected && _buildManager.creditsBank >= lendingOptions[key])
		{
			// Raising money fires moneyChange, which can complete money missions.
			MainGame.globalMoney += lendingOptions[key];
			
			lendingCollected = true;
			
			// Also re-caches the key and sets the due date from today.
			simulateLending(key);
			
			lendingValue = lendingOptions[key];
			
			_buildManager.creditsBank -= lendingOptions[key];
			
			_audioManager.playFx(AudioManager.FxType.moneyCollect);
			
			_userInterface.addChatWarning("$"+lendingOptions[key]+MainGame.locale.gameplay.general.chats[8]+MainGame.locale.gameplay.menus.boxes.bank, 0);
		}
	}
}
