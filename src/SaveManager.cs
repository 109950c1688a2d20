/*
 * Persists game state to XML files next to Unity's persistent data folder and restores it into the
 * BuildManager, EventManager, ResearchManager and pathfinding grid components. Three XML shapes
 * are kept: SaveStatement for one profile's game, ConfigStatement for settings, and
 * SaveListStatement for the slot list. Paths are computed by MenuConfig, so it must run before any
 * load, save or delete, and claimForBuidings also resolves sibling components through Config
 * before loading. Saves run as coroutines, each guarded by its own flag; each captures state at
 * the end of a frame, serializes it to one line of XML and overwrites the file, and a finished
 * game save then rewrites the slot list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// Root of one game save. True/false flags are stored as 1 or 0 ints and turned back with == 1 on
/// load, so any other value reads as false.
/// </summary>
[XmlRoot("commanager")]
public class SaveStatement{
	/// <summary>
	/// Holds MainGame.globalMoney at save time and is written back to it first on load.
	/// </summary>
	public int zM;
	public int hour;
	public int day;
	public int weekday;
	public int month;
	public int year;
	public int riotInWeek;
	public int agentsInWeek;
	public int haveAgentsInThisWeek;
	public int firedEmployeesWeek;
	public int weekInterest;
	public int creditBank;
	/// <summary>
	/// Every placed build, in BuildManager.builds order. It is left null when there are none, and
	/// load then skips the whole build section.
	/// </summary>
	[XmlArrayItem("build")] public BuildStruct[] builds;
	
	public int buildCompleted;
	public int buildStoreCompleted;
	public int buildDestroyed;
	
	public EventStruct eventManager;
	/// <summary>
	/// In-progress entries (status 0) come first, then finished ones (status 1). See saveAllData
	/// for how the remaining time is split and stored.
	/// </summary>
	public Researches[] researches;
	
	public int[] missionsShowed;
	public int[] missionsCompleted;
	
	public int lendingCollected;
	public int lendingValue;
	public int lendingMonthPay;
	public int lendingDayPay;

	public struct BuildStruct{
		public string id;
		public int stock;
		public int stocklevel;
		public int pricelevel;
		public int securitylevel;
		public int employeelevel;
		public int employees;
		public int conservation;
		public int status;
		public int vault;
		public string timeToConstruct;
		/// <summary>
		/// Set to 1 from Build.isHiring when saving and replayed through callHideEmployeeStart on
		/// load.
		/// </summary>
		public int hiding;
		public int restocking;
		public int collecting;
		/// <summary>
		/// Value from getAll index 6, handed back to callCollectStart on load when collecting is 1.
		/// </summary>
		public int collectTemp;
		public Positions position;
		/// <summary>
		/// Cells the build occupies. It stays null when the build occupied none, because
		/// saveAllData only allocates the array for a non-empty list.
		/// </summary>
		[XmlArrayItem("grid")] public GridItem[] grids;
		public GridItem sideWalk;
		public int thisMonthSales;
		public int totalSales;
		public struct GridItem{
			public int x;
			public int y;
		}
		/// <summary>
		/// Position parts are kept as float.ToString text and parsed back with Convert.ToSingle.
		/// Only the Y rotation is stored, so loaded builds get their yaw back and no other
		/// rotation.
		/// </summary>
		public struct Positions{
			public string x;
			public string y;
			public string z;
			public string yRotation;
		}
	}
	public struct EventStruct{
		public int thisDayHaveEvent;
		public int waitForSetDay;
		public int nextDayToEvent;
		public int hourToEvent;
	}
	public struct Researches{
		public int id;
		public string timeToEnd;
		/// <summary>
		/// For an in-progress research, the seconds already elapsed, rounded.
		/// </summary>
		public int timeToStart;
		public int status;
	}
}

[XmlRoot("config")]
public class ConfigStatement{
	public string language;
	public int music_volume;
	public int sfx_volume;
}


/// <summary>
/// Slot list shared by all profiles. saveAllData refreshes the date and money of the entry at
/// MainGame.slotSaving.
/// </summary>
[XmlRoot("savelist")]
public class SaveListStatement{
	public SaveItem[] saves;
	public struct SaveItem{
		public int day;
		public int month;
		public int year;
		public int money;
		public int level_id;
		public string level_name;
		public string profile;
	}
}

public class SaveManager : MonoBehaviour {
	public SaveStatement saveData;
	public ConfigStatement configData;
	public SaveListStatement saveListData;
	private BuildManager _buildManager;
	private EventManager _eventManager;
	private ResearchManager _researchManager;
	private PathfindingControl _pathControl;
	private UserInterface _userInterface;
	/// <summary>
	/// Build prefabs looked up by properties.id text when saved builds are recreated. Saved ids
	/// with no match here are skipped on load.
	/// </summary>
	public List<Build> listBuilds = new List<Build>();
	/// <summary>
	/// True while saveAllData runs. callSaveData returns early while it is set.
	/// </summary>
	public bool saving;
	
	private string pathSaveData;
	private string filepath;
	private string configpath;
	private string savepath;
	/// <summary>
	/// Names the game save file. The initializer reads MainGame.profileSave once, and Config reads
	/// it again so that a profile chosen later is used.
	/// </summary>
	public string profile = MainGame.profileSave;
	private string configFile = "conf_commanager";
	private string saveList = "s4v3l1st_commanager";
	private string saveDataNameExt = ".mn";
	private bool savingSaveList;
	private bool savingConfig;

	/// <summary>
	/// Resolves sibling managers and the object tagged Pathfinding, and sets up the pathfinding
	/// grid before any build claims cells. It then refreshes the profile and paths, which is why
	/// claimForBuidings must call it before loadData: filepath is built from profile.
	/// </summary>
	void Config()
	{	
		_buildManager = gameObject.GetComponent<BuildManager>();
		_eventManager = gameObject.GetComponent<EventManager>();
		_researchManager = gameObject.GetComponent<ResearchManager>();
		_userInterface = gameObject.GetComponent<UserInterface>();
		_pathControl = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		_pathControl.setConfig();	
			
		profile = MainGame.profileSave;
		MenuConfig();
	}

	
	void MenuConfig(){
		
		pathSaveData = Application.persistentDataPath;
		// Drops the last path segment so the files sit in the parent of the persistent data
		// folder, e.g. "/a/b/c" becomes "/a/b/". With no '/' in the path, LastIndexOf gives -1 and
		// Substring throws.
		pathSaveData = pathSaveData.Substring(0, pathSaveData.LastIndexOf('/'));
		pathSaveData = pathSaveData + "/";
		
		// All three files share the .mn extension. Each profile has its own game file, while the
		// config and slot list files are shared.
		filepath = pathSaveData + profile + saveDataNameExt;
		configpath = pathSaveData + configFile + saveDataNameExt;
		savepath = pathSaveData + saveList + saveDataNameExt;
	}

	
	/// <summary>
	/// Copies the settings into the MainGame defaults. A missing file leaves configData as it was,
	/// so a value from an earlier load still counts as success.
	/// </summary>
	public bool claimForConfig()
	{
		MenuConfig();
		loadConfig();
		if(configData != null)
		{	
			MainGame.defaultLocale = configData.language;
			MainGame.defaultMusicVolume = configData.music_volume;
			MainGame.defaultSfxVolume = configData.sfx_volume;
			return true;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Returns whether a slot list is held. A missing file clears it to null, while a read error
	/// keeps the previous list.
	/// </summary>
	public bool claimForSaveList()
	{
		MenuConfig();
		loadSaveList();
		if(saveListData != null)
		{	
			return true;
		}else{
			return false;
		}
	}	
	
	/// <summary>
	/// Loads the slot list first so saveAllData can later update it, then wires components and
	/// paths, then reads the profile's game file. If saveData is still null after that, nothing is
	/// restored.
	/// </summary>
	public void claimForBuidings()
	{ 
		claimForSaveList();
		Config();
		loadData();
		if(saveData != null)
		{
			try{		
				//LOAD GLOBAL STATS
				MainGame.globalMoney = saveData.zM;
				TimerManager.setTime(saveData.hour, saveData.day, saveData.weekday, saveData.month, saveData.year);
				_eventManager.hourToEvent = saveData.eventManager.hourToEvent;
				_eventManager.nextDayToEvent = saveData.eventManager.nextDayToEvent;
				_eventManager.waitForSetDay = saveData.eventManager.waitForSetDay == 1?true:false;
				_eventManager.thisDayHaveEvent = saveData.eventManager.thisDayHaveEvent == 1?true:false;
				_buildManager.riotInWeek = saveData.riotInWeek == 1?true:false;
				_buildManager.haveAgentsInThisWeek = saveData.haveAgentsInThisWeek == 1?true:false;
				_buildManager.agentsInWeek = saveData.agentsInWeek;
				_buildManager.firedEmployeesInWeek = saveData.firedEmployeesWeek;
				_buildManager.weekJuros = saveData.weekInterest;
				_buildManager.creditsBank = saveData.creditBank;
				_buildManager.buildCompleted = saveData.buildCompleted;
				_buildManager.buildStoreCompleted = saveData.buildStoreCompleted;
				_buildManager.buildDestroyed = saveData.buildDestroyed;
				_researchManager.lendingValue = saveData.lendingValue;
				_researchManager.lendingCollected = saveData.lendingCollected == 1?true:false;
				_researchManager.lendingDayPay = saveData.lendingDayPay;
				_researchManager.lendingMonthPay = saveData.lendingMonthPay;
				//LOAD RESEARCHES
				if(saveData.researches != null && saveData.researches.Length > 0)
				{
					for(int r=0; r < saveData.researches.Length; r++)
					{
						// Saved research ids are matched against the precreated list. Unknown ids
						// are dropped.
						ResearchManager.Research tRsh = _researchManager.precreated.Find(rn => rn.id == saveData.researches[r].id);
						if(tRsh != null)
						{
							if(saveData.researches[r].status == 0){
								// Worked example: a 100-second research saved 40 seconds in has
								// timeToEnd "60" and timeToStart 40. It resumes here with
								// timeToComplete 60 counted from now, so that a later save
								// counts its remaining time from here too.
								tRsh.timeToComplete = Mathf.RoundToInt(System.Convert.ToSingle(saveData.researches[r].timeToEnd));
								tRsh.timeStarted = Time.time;
								_researchManager.startResearchInitial(tRsh);
							}else{
								// Finished research goes straight into the researches list without
								// restarting.
								_researchManager.researches.Add(tRsh);
							}
						}
					}
				}
				//LOAD LIST SHOWED MISSIONS
				if(saveData.missionsShowed != null && saveData.missionsShowed.Length > 0)
				{
					// Mission ids are appended to whatever the lists already hold. The lists are
					// not cleared first.
					for(int m=0; m < saveData.missionsShowed.Length; m++)
					{
						_researchManager.listShowMissons.Add(saveData.missionsShowed[m]);
					}
				}
				//LOAD LIST COMPLETED MISSIONS
				if(saveData.missionsCompleted != null && saveData.missionsCompleted.Length > 0)
				{
					for(int mC=0; mC < saveData.missionsCompleted.Length; mC++)
					{
						_researchManager.listCompletedMissons.Add(saveData.missionsCompleted[mC]);
					}
					
				}
				
				//LOAD BUILDS
				if(saveData.builds != null && saveData.builds.Length > 0)
				{ 
				 	// Keeps the completed counter at least as large as the number of saved builds.
				 	// For example, a stored 3 with 5 saved builds becomes 5.
				 	if(_buildManager.buildCompleted < saveData.builds.Length){ 
						_buildManager.buildCompleted = saveData.builds.Length; 
					}
					int storeCount = 0;
					
					for(int i=0; i < saveData.builds.Length; i++)
					{
						Build tPrefab = listBuilds.Find(n => n.properties.id.ToString() == saveData.builds[i].id);
						if(tPrefab != null)
						{
							Vector3 pos = new Vector3(System.Convert.ToSingle(saveData.builds[i].position.x), System.Convert.ToSingle(saveData.builds[i].position.y), System.Convert.ToSingle(saveData.builds[i].position.z));
								Build newBuild = Instantiate(tPrefab, pos, Quaternion.Euler(new Vector3(0f, System.Convert.ToSingle(saveData.builds[i].position.yRotation), 0f))) as Build;
								// Status is cast straight to Build.BuildStatusType, and the same
								// value picks the start-up calls in the switch below.
								newBuild.buildStatus = (Build.BuildStatusType)saveData.builds[i].status;
								_buildManager.addBuildStarted(newBuild);
								// Relinks the sidewalk cell both ways, build to cell and cell to
								// build. When the lookup returns null, the link is skipped.
								PathfindingGrid tGrid = _pathControl.getNodeGrid(saveData.builds[i].sideWalk.x, saveData.builds[i].sideWalk.y);
								if (tGrid != null){
									newBuild.sideWalk = tGrid;
									tGrid.buildReference = newBuild;
								}
								// Each saved cell is re-added to the build's occupation and marked
								// as a building-area obstacle, so pathfinding treats it as taken.
								for(int gc=0; saveData.builds[i].grids != null && gc < saveData.builds[i].grids.Length; gc++)
								{
									PathfindingGrid newGrid = _pathControl.getNodeGrid(saveData.builds[i].grids[gc].x, saveData.builds[i].grids[gc].y);
									newBuild.gridOcupation.Add(newGrid);
									_pathControl.setObstacle(newGrid.x, newGrid.y, PathfindingGrid.gridType.buidingArea);
								}
								// Argument order differs from the getAll index order used when
								// saving. Changing a field's mapping here or there means changing
								// both.
								newBuild.set(
									saveData.builds[i].stock, 
									saveData.builds[i].vault, 
									saveData.builds[i].stocklevel, 
									saveData.builds[i].pricelevel, 
									saveData.builds[i].employees, 
									saveData.builds[i].conservation, 
									saveData.builds[i].securitylevel, 
									saveData.builds[i].employeelevel,
									saveData.builds[i].thisMonthSales,
									saveData.builds[i].totalSales
								);
								// Preparing restarts construction, and ready, reforming and
								// investigation start activities; reforming also calls the reform
								// start and investigation the investigation start. Any other value
								// starts nothing.
								switch(newBuild.buildStatus)
								{
									case Build.BuildStatusType.preparing:
										newBuild.startConstruction(false);
									break;
									case Build.BuildStatusType.ready:
										newBuild.startActivities();
									break;
									case Build.BuildStatusType.reforming:
										newBuild.startActivities();
										newBuild.callToReformInStart();
									break;
									case Build.BuildStatusType.investigation:
										newBuild.startActivities();
										newBuild.startInvestigation();
									break;
								}
								// Store and service builds are counted even while preparing, but
								// their restock, collect and hide tasks resume only when status is
								// not preparing.
								if(newBuild.buildType == Build.BuildTypeStyle.store 
								   || newBuild.buildType == Build.BuildTypeStyle.service){
									storeCount++;
									if(saveData.builds[i].status != (int)Build.BuildStatusType.preparing){
										if(saveData.builds[i].restocking == 1)
										{
											newBuild.callRestockStart();
										}
										if(saveData.builds[i].collecting == 1)
										{
											newBuild.callCollectStart(saveData.builds[i].collectTemp);
										}
										if(saveData.builds[i].hiding == 1)
										{
											newBuild.callHideEmployeeStart();
										}
									}
								}
						}
					}
					// Raised to at least the store and service count, never lowered.
					if(_buildManager.buildStoreCompleted < storeCount){
						_buildManager.buildStoreCompleted = storeCount;
					}
				}
			}catch(UnityException err){
				// Only UnityException is caught here; other exception types leave the method.
				Debug.Log(err.Message);
			}
		}
	}
	
	
	/// <summary>
	/// Lines are joined without separators, which matches the single-line XML the save coroutines
	/// write. A missing file leaves configData untouched, and any error is only logged.
	/// </summary>
	public void loadConfig()
	{
		try{
			if(File.Exists(configpath))
			{
				string loadedXml = string.Empty;
				using (StreamReader reader = File.OpenText(configpath))
				{  
					string line = String.Empty;
					while ((line = reader.ReadLine()) != null)
					{
						loadedXml += line;
					}
				}
				XmlSerializer serializer = new XmlSerializer(typeof(ConfigStatement));	
				configData = serializer.Deserialize (new StringReader(loadedXml)) as ConfigStatement;
			}
		}catch{
			Debug.Log("Error to load config file");
		}			
	}	
	
	/// <summary>
	/// Same read pattern as loadConfig, except that a missing file sets saveListData to null.
	/// </summary>
	public void loadSaveList()
	{
		try{
			if(File.Exists(savepath))
			{
				string loadedXml = string.Empty;
				using (StreamReader reader = File.OpenText(savepath))
				{  
					string line = String.Empty;
					while ((line = reader.ReadLine()) != null)
					{
						loadedXml += line;
					}
				}
				XmlSerializer serializer = new XmlSerializer(typeof(SaveListStatement));	
				saveListData = serializer.Deserialize (new StringReader(loadedXml)) as SaveListStatement;
			}else{
				saveListData = null;
			}
		}catch{
			Debug.Log("Error to load config file");
		}			
	}
	
	/// <summary>
	/// Reads the current profile's file into saveData. A missing file or parse error leaves
	/// saveData as it was.
	/// </summary>
	public void loadData()
	{
		try{
			if(File.Exists(filepath))
			{
				string loadedXml = string.Empty;
				using (StreamReader reader = File.OpenText(filepath))
				{  
					string line = String.Empty;
					while ((line = reader.ReadLine()) != null)
					{
						loadedXml += line;
					}
				}
				XmlSerializer serializer = new XmlSerializer(typeof(SaveStatement));	
				saveData = serializer.Deserialize (new StringReader(loadedXml)) as SaveStatement;
			}
		}catch{
			Debug.Log("Error to load");
		}
	}
	
	
	/// <summary>
	/// Does nothing while a slot-list write is running or when no list is held, so a list is
	/// written only after one was loaded or assigned.
	/// </summary>
	public void callSaveList(){
		if(savingSaveList || saveListData == null){
			return;
		}
		
		StartCoroutine("saveDataListing");
	}
	
	/// <summary>
	/// file is a profile name. The path uses pathSaveData, so MenuConfig must have run first, and a
	/// missing file is ignored.
	/// </summary>
	public void removeSaveFile(string file){		
		string tFilePath = pathSaveData + file + saveDataNameExt;
		try{
			
			if(File.Exists(tFilePath))
			{
				File.Delete(tFilePath);
			}
		}catch(UnityException err){
			Debug.Log("Save error: " + err.Message);
		}
	}
	
	private IEnumerator saveDataListing()
	{
		// Set before the wait so that calls made during this frame are turned away.
		savingSaveList = true;
		
		yield return new WaitForEndOfFrame();		
		XmlSerializer serializer = new XmlSerializer(typeof(SaveListStatement));
		StringWriter str = new StringWriter();
		serializer.Serialize(str, saveListData);
		try
		{	
			// Newlines are stripped so the file holds one line. File.CreateText truncates an
			// existing file, so each write replaces the whole list.
			string context = str.ToString().Replace("\n", String.Empty);	
			if (!File.Exists(savepath))
			{
				using(StreamWriter sw = File.CreateText(savepath))
				{ 
					sw.WriteLine( string.Empty );
				}
			}
			//Write the text to the file.
			using(StreamWriter sw = File.CreateText(savepath))
			{ 
				sw.WriteLine( context );
			}
			savingSaveList = false;
		}catch(Exception err){
			savingSaveList = false;
			Debug.Log("Save error: " + err.Message);
		}
		
		yield return null;
	}

	public void callSaveConfig(){
		if(savingConfig){
			return;
		}
		
		StartCoroutine("saveDataConfig");
	}	
	
	/// <summary>
	/// Rebuilds configData from the current MainGame defaults instead of writing the loaded object,
	/// then writes it the same way as the slot list.
	/// </summary>
	private IEnumerator saveDataConfig()
	{
		savingConfig = true;
		yield return new WaitForEndOfFrame();
		
		configData = new ConfigStatement();
		configData.language = MainGame.defaultLocale;
		configData.music_volume = MainGame.defaultMusicVolume;
		configData.sfx_volume = MainGame.defaultSfxVolume;
		
		XmlSerializer serializer = new XmlSerializer(typeof(ConfigStatement));
		StringWriter str = new StringWriter();
		serializer.Serialize(str, configData);
		try
		{	
			string context = str.ToString().Replace("\n", String.Empty);	
			if (!File.Exists(configpath))
			{
				using(StreamWriter sw = File.CreateText(configpath))
				{ 
					sw.WriteLine( string.Empty );
				}
			}
			//Write the text to the file.
			using(StreamWriter sw = File.CreateText(configpath))
			{ 
				sw.WriteLine( context );
			}
			savingConfig = false;
		}catch(Exception err){
			savingConfig = false;
			Debug.Log("Save error: " + err.Message);
		}
		
		yield return null;
	}		
	
	/// <summary>
	/// Ignored while a game save is running. saveAllData defers the capture to the end of the
	/// frame.
	/// </summary>
	public void callSaveData(){
		if(saving){
			return;
		}
		StartCoroutine("saveAllData");
	}
	
	private IEnumerator saveAllData()
	{
		// A fresh object means fields not set below, such as the hiding, restocking and collecting
		// flags, start at 0 and never carry over from the last save.
		saveData = new SaveStatement();//Always create a new SaveStatement
		saving = true;
		yield return new WaitForEndOfFrame();
		
		try{
			//Save Global
			saveData.zM = MainGame.globalMoney;
			saveData.hour = TimerManager.hour;
			saveData.day = TimerManager.day;
			saveData.weekday = TimerManager.weekday;
			saveData.month = TimerManager.month;
			saveData.year = TimerManager.year;

			if (saveListData != null){
				if(saveListData.saves != null && saveListData.saves.Length > 0){
					// Updates only the in-memory slot entry, which reaches disk through
					// callSaveList after the game file is written. MainGame.slotSaving must be a
					// valid index into saves.
					int slot = MainGame.slotSaving;
					saveListData.saves[slot].day = TimerManager.day;
					saveListData.saves[slot].month = TimerManager.month;
					saveListData.saves[slot].year = TimerManager.year;
					saveListData.saves[slot].money = MainGame.globalMoney;
				}
			}			
			//Save Event
			saveData.eventManager.hourToEvent = _eventManager.hourToEvent;
			saveData.eventManager.nextDayToEvent = _eventManager.nextDayToEvent;
			saveData.eventManager.waitForSetDay = _eventManager.waitForSetDay?1:0;
			saveData.eventManager.thisDayHaveEvent = _eventManager.thisDayHaveEvent?1:0;
			saveData.riotInWeek = _buildManager.riotInWeek?1:0;
			saveData.haveAgentsInThisWeek = _buildManager.haveAgentsInThisWeek?1:0;
			saveData.agentsInWeek = _buildManager.agentsInWeek;
			saveData.firedEmployeesWeek = _buildManager.firedEmployeesInWeek;
			saveData.weekInterest = _buildManager.weekJuros;
			saveData.creditBank = _buildManager.creditsBank;
			//Save Researches
			if(_researchManager.progress.Count > 0 || _researchManager.researches.Count > 0)
			{	
				// The array size is the sum of both lists, with in-progress researches filled
				// first.
				saveData.researches = new SaveStatement.Researches[_researchManager.progress.Count + _researchManager.researches.Count];
				int rCount = 0;
				for(int r=0; r < _researchManager.progress.Count; r++)
				{
					// Remaining time is timeToComplete minus the seconds since timeStarted on
					// Time.time. timeToStart keeps the elapsed part, so the two add back to
					// timeToComplete.
					float timeNeed = _researchManager.progress[r].timeToComplete - (Time.time - _researchManager.progress[r].timeStarted);
					saveData.researches[rCount].id = _researchManager.progress[r].id;
					saveData.researches[rCount].timeToStart = Mathf.RoundToInt(_researchManager.progress[r].timeToComplete - timeNeed);
					saveData.researches[rCount].timeToEnd = timeNeed.ToString();
					saveData.researches[rCount].status = 0;
					rCount++;
				}
				for(int r=0; r < _researchManager.researches.Count; r++)
				{
					saveData.researches[rCount].id = _researchManager.researches[r].id;
					// For finished research this text is not read back; load restores status 1
					// entries by id alone.
					saveData.researches[rCount].timeToEnd = _researchManager.researches[r].ToString();
					saveData.researches[rCount].status = 1;
					rCount++;
				}
			}
			//Save Missions
			saveData.missionsShowed = _researchManager.listShowMissons.ToArray();
			saveData.missionsCompleted = _researchManager.listCompletedMissons.ToArray();	
			//Save Extempre
			saveData.buildCompleted = _buildManager.buildCompleted;
			saveData.buildStoreCompleted = _buildManager.buildStoreCompleted;
			saveData.buildDestroyed = _buildManager.buildDestroyed;
			saveData.lendingValue = _researchManager.lendingValue;
			saveData.lendingCollected = _researchManager.lendingCollected?1:0;
			saveData.lendingDayPay = _researchManager.lendingDayPay;
			saveData.lendingMonthPay = _researchManager.lendingMonthPay;
			//Save Builds
			if(_buildManager.builds.Count > 0)
			{
				saveData.builds = new SaveStatement.BuildStruct[_buildManager.builds.Count];
				for(int i=0; i < _buildManager.builds.Count; i++)
				{
					saveData.builds[i].id = _buildManager.builds[i].properties.id.ToString();
					saveData.builds[i].status =	(int)_buildManager.builds[i].buildStatus;						
					Vector3 p = _buildManager.builds[i].transform.position;
					saveData.builds[i].position.x = p.x.ToString();
					saveData.builds[i].position.y = p.y.ToString();
					saveData.builds[i].position.z = p.z.ToString();
					saveData.builds[i].position.yRotation = _buildManager.builds[i].transform.rotation.eulerAngles.y.ToString();
					// getAll order is 0 stock, 1 vault, 2 stocklevel, 3 pricelevel, 4 employees, 5
					// conservation, 6 collectTemp, 7 securitylevel and 8 employeelevel.
					int [] tAll = _buildManager.builds[i].getAll();
					saveData.builds[i].stock = tAll[0];
					saveData.builds[i].vault = tAll[1];
					saveData.builds[i].stocklevel = tAll[2];
					saveData.builds[i].pricelevel = tAll[3];
					saveData.builds[i].employees = tAll[4];
					saveData.builds[i].conservation = tAll[5];
					saveData.builds[i].collectTemp = tAll[6];
					saveData.builds[i].securitylevel = tAll[7];
					saveData.builds[i].employeelevel = tAll[8];
					saveData.builds[i].thisMonthSales = _buildManager.builds[i].SalesMonth;
					saveData.builds[i].totalSales = _buildManager.builds[i].TotalSales;
					if(_buildManager.builds[i].isHiring){
						saveData.builds[i].hiding = 1;
					}
					if(_buildManager.builds[i].isRestocking){
						saveData.builds[i].restocking = 1;
					}
					if(_buildManager.builds[i].isCollecting){
						saveData.builds[i].collecting = 1;
					}
					// With no occupied cells, grids stays null.
					if(_buildManager.builds[i].gridOcupation.Count > 0){
						saveData.builds[i].grids = new SaveStatement.BuildStruct.GridItem[_buildManager.builds[i].gridOcupation.Count];
						for(int gc=0; gc < saveData.builds[i].grids.Length; gc++)
						{
							saveData.builds[i].grids[gc].x = _buildManager.builds[i].gridOcupation[gc].x;
							saveData.builds[i].grids[gc].y = _buildManager.builds[i].gridOcupation[gc].y;
						}
					}					
					// Without a sidewalk the stored cell is -1,-1, off the grid, so load links none.
					if(_buildManager.builds[i].sideWalk != null)
					{
						saveData.builds[i].sideWalk.x = _buildManager.builds[i].sideWalk.x;
						saveData.builds[i].sideWalk.y = _buildManager.builds[i].sideWalk.y;
					}else{
						saveData.builds[i].sideWalk.x = -1;
						saveData.builds[i].sideWalk.y = -1;
					}
				}
			}	
			
		}catch(UnityException err){
			Debug.Log(err.Message);
		}
		//arquiving
		XmlSerializer serializer = new XmlSerializer(typeof(SaveStatement));
		StringWriter str = new StringWriter();
		serializer.Serialize(str, saveData);
		try
		{	
			string context = str.ToString().Replace("\n", String.Empty);	
			if (!File.Exists(filepath))
			{
				using(StreamWriter sw = File.CreateText(filepath))
				{ 
					sw.WriteLine( string.Empty );
				}
			}
			//Write the text to the file.
			using(StreamWriter sw = File.CreateText(filepath))
			{ 
				sw.WriteLine( context );
			}
			// The flag clears before the slot list is queued, and the chat warning shows only
			// after the game file write succeeds.
			saving = false;
			callSaveList();
			_userInterface.addChatWarning(MainGame.locale.gameplay.menus.general.game_save, 0);
		}catch(Exception err){
			saving = false;
			Debug.Log("Save error: " + err.Message);
		}
		
		yield return null;
	}
}
