/*
 * Runs one placed building from construction to removal. While it is being built it shows
 * placeholder objects. Once ready, a store or service serves clients, earns money into a local
 * vault and reacts to hourly and monthly timer events. Player actions such as hiring, restocking,
 * collecting, reforming, upgrading and demolishing each start a coroutine by name, guarded by a
 * busy flag, and charge or credit MainGame.globalMoney. The ConstructManager lists have_money,
 * in_construction, having_trouble and in_investigation are kept in step with this building's
 * state. setConfig fills the manager references on first use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Build : MonoBehaviour 
{
	/// <summary>
	/// Kind of building. Stores and services run the client loop and listen to timer events, while
	/// environment and advertise buildings disable the component once ready.
	/// </summary>
	public enum BuildTypeStyle
	{
		store = 1,
		environment,
		service,
		advertise
	}
	
	public BuildTypeStyle buildType;
	public BuildStatusType buildStatus = BuildStatusType.preparing;
	
	/// <summary>
	/// Selects which level startUpgrade raises. Stock, price and employee levels index the matching
	/// arrays in BuildProperties, while security has a fixed cap of 3.
	/// </summary>
	public enum upgradeType
	{
		stock,
		price,
		security,
		employee
	}
	
	/// <summary>
	/// Only ready lets Update serve clients and lets the hourly handler open the doors; any other
	/// status makes that handler close them.
	/// </summary>
	public enum BuildStatusType
	{
		preparing = 1,
		ready,
		reforming,
		investigation,
		destroing
	}
	
	public enum BuildCategory
	{
		nothing,
		food,
		eletronics,
		entertainment,
		clothing,
		drink,
		perfume
	}
	
	/// <summary>
	/// Grid cell whose buildReference is cleared when the building is destroyed.
	/// </summary>
	public PathfindingGrid sideWalk;
	public Transform doorBehind;
	/// <summary>
	/// Clients are only served while this is true. Every path that sets it false also starts
	/// closeDoors, except timeToReform, which leaves the ejection to the next hourly check.
	/// </summary>
	public bool isOpen = false;
	
	/// <summary>
	/// Per-building settings edited in the inspector. prices, stock and employees hold one value
	/// per upgrade level and are indexed by priceLevel, stockLevel and employeesLevel, so each
	/// needs at least one entry.
	/// </summary>
	[System.Serializable]
	public class BuildProperties
	{
		public Vector2 size;
		public int doorInGridPosition;
		
		public int id;
		public int cost;
		public Texture2D ico;
		
		//loja fica aberta só de dia?
		public bool isDailyStore;
		
		public BuildCategory category;
		public bool isPeopleBuild = true;
		public bool needSideWalk = true;
		/// <summary>
		/// Construction wait in seconds as used by WaitForSeconds, 12 game hours by default; a
		/// reform waits twice and an investigation three times this value.
		/// </summary>
		public float timeToPrepare = TimerManager.secondEquivalenceHour * 12;
		
		public GameObject localPrefab;
		
		public Transform topIconPosition;
		public Renderer lineToMark;
		
		public int employeeCost;
		public int capacity;
		public bool canFireEmployee = true;
		//employee 1 pode contratar automatico?
		public bool contractOneAutomatic = false;
		
		public int[] prices;
		public int[] stock;
		public int[] employees;
		public int[] publicity;
	}
	
	
	
	/// <summary>
	/// Random identifier created once in setConfig.
	/// </summary>
	public string guid_id;
	/// <summary>
	/// Grid cells covered by the building; constructInTime puts one placeholder on each and
	/// startDestroying releases each one.
	/// </summary>
	public List<PathfindingGrid> gridOcupation = new List<PathfindingGrid>();
	
	
	public BuildProperties properties;
	
	public ConstructManager _constructManager;
	public BuildManager _buildManager;
	public UserInterface _userInterface;
	private AudioManager _audioManager;
	public float timeStartConstruct;
	/// <summary>
	/// Money earned but not yet collected; write it through vault so the have_money list stays in
	/// step.
	/// </summary>
	private int _localVault;
	/// <summary>
	/// Clients waiting inside; attendClient removes them from the front and closeDoors sends them
	/// all out.
	/// </summary>
	public List<Person> clients_inside = new List<Person>();
	/// <summary>
	/// Upgrade levels; the price, employee and stock levels are indices into the properties arrays,
	/// so they must stay below those lengths.
	/// </summary>
	private int priceLevel;
	private int employeesLevel;
	private int stockLevel;
	/// <summary>
	/// Units left to sell; only stores spend it, and zero reports trouble code 1.
	/// </summary>
	private int localStock;
	private int securityLevel;
	/// <summary>
	/// Revenue this month, zeroed by OnCloseMonth, while totalSales keeps growing.
	/// </summary>
	private int salesInMonth;
	private int totalSales;
	/// <summary>
	/// Kept in fields so OnDestroy and startDestroying remove the same delegate instances that
	/// setConfig registered.
	/// </summary>
	private CylerexActivity.EventHandler timerEventHourChange;
	private CylerexActivity.EventHandler timerEventMonthChange;
	public int popularity = 3;
	
	/// <summary>
	/// Placeholder objects shown during construction, one per occupied cell.
	/// </summary>
	private GameObject[] constructoids;
	
	/// <summary>
	/// Number of employees; zero reports trouble code 3 and stops service.
	/// </summary>
	private int employeesHide = 0;
	/// <summary>
	/// Employees serving right now; together with clients_attention it reserves one employee per
	/// client being served.
	/// </summary>
	private int employessBusy = 0;
	
	private int clients_attention = 0;
	
	private bool _hiringEmployee;
	private bool _restocking;
	private bool _collecting;
	
	/// <summary>
	/// Money taken out of the vault but not yet credited by collectLocalMoney; getAll exposes it so
	/// callCollectStart can resume the payout.
	/// </summary>
	private int tempStockMoney;
	/// <summary>
	/// Makes a second closeDoors end at once while one is still ejecting clients.
	/// </summary>
	private bool closing_doors = false;
	
	private bool _isFiring;
	private bool _isSelling;
	/// <summary>
	/// Set by destroyBuildSelling so the final message reports the selling amount.
	/// </summary>
	private bool selling;
	
	private bool _upgradingStock;
	private bool _upgradingPrice;
	private bool _upgradingSecurity;
	private bool _upgradingEmployee;
	
	
	
	/// <summary>
	/// Condition from 0 to 100; sales wear it down, zero reports trouble code 2 and a reform
	/// restores it to 100.
	/// </summary>
	private int localConservation = 100;
	
	/// <summary>
	/// The checks run in order and the first match wins, so a store with no stock and no employees
	/// reports 1. Environment and advertise buildings always report 0, and a service never reports
	/// 1.
	/// </summary>
	public int haveTrouble
	{
		//0 = nenhum
		//1 = sem estoque
		//2 = pegando fogo
		//3 = sem empregados
		get
		{
			if(buildType == BuildTypeStyle.store || buildType == BuildTypeStyle.service)
			{
				if(localStock <= 0 && buildType == BuildTypeStyle.store)
					return 1;
				if(localConservation <= 0)
					return 2;
				if(this.employeesHide <= 0)
					return 3;
			}
			
			return 0;
			
		}
	}
	
	/// <summary>
	/// The setter keeps have_money listing the buildings with a positive vault, treating a negative
	/// value like zero. It changes no list while _constructManager is null.
	/// </summary>
	public int vault
	{
		get
		{
			return _localVault;
		}
		set
		{
			_localVault = value;
			
			if(_localVault > 0)
			{
				if(_constructManager != null && !_constructManager.have_money.Contains(this))
					_constructManager.have_money.Add(this);
			}
			else
			{
				if(_constructManager != null && _constructManager.have_money.Contains(this))
					_constructManager.have_money.Remove(this);
			}
		}
	}
	
	public int productPrice
	{
		get
		{
			return properties.prices[priceLevel];
		}
	}
	
	public int stock
	{
		get
		{
			return localStock;
		}
	}
	
	public int maxStock
	{
		get
		{
			return properties.stock[stockLevel];
		}
	}
	
	public int localSecurity
	{
		get
		{
			return securityLevel;
		}
	}
	
	public int SalesMonth
	{
		get
		{
			return salesInMonth;
		}
	}
	
	public int TotalSales
	{
		get
		{
			return totalSales;
		}
	}
	
	public int conservation
	{
		get
		{
			return localConservation;
		}	
	}
	
	/// <summary>
	/// Restores state in one call without starting any timed coroutine. If _constructManager is
	/// still null, the have_money list is brought in step later when setConfig re-assigns vault.
	/// </summary>
	public void set(int tStock, int tVault, int tStockLevel, int tPriceLevel, int temployeesHide, int tConservation, int tSecurityLevel, int tEmployeeLevel, int sMonth, int iTotalSales)
	{
		localStock = tStock;
		vault = tVault;
		stockLevel = tStockLevel;
		priceLevel = tPriceLevel;
		employeesHide = temployeesHide;
		localConservation = tConservation;
		securityLevel = tSecurityLevel;
		employeesLevel = tEmployeeLevel;
		salesInMonth = sMonth;
		totalSales = iTotalSales;
	}
	
	/// <summary>
	/// Index order: 0 stock, 1 vault, 2 stock level, 3 price level, 4 employees, 5 conservation, 6
	/// money in collection, 7 security level, 8 employee level. This differs from the parameter
	/// order of set.
	/// </summary>
	public int[] getAll()
	{
		int[] temp = new int[9];
		
		temp[0] = localStock;
		temp[1] = vault;
		temp[2] = stockLevel;
		temp[3] = priceLevel;
		temp[4] = employeesHide;
		temp[5] = localConservation;
		temp[6] = tempStockMoney;
		temp[7] = securityLevel;
		temp[8] = employeesLevel;
		
		return temp;
	}
	
	/// <summary>
	/// The body runs only while _constructManager is null, taking every manager from the object
	/// tagged GameController. Only stores and services subscribe to the hour and month events.
	/// </summary>
	void setConfig()
	{
		if(_constructManager == null)
		{
			_constructManager = GameObject.FindWithTag("GameController").GetComponent<ConstructManager>();
			_userInterface = _constructManager.GetComponent<UserInterface>();
			_audioManager = _constructManager.GetComponent<AudioManager>();
			_buildManager = _constructManager.GetComponent<BuildManager>();
			
			guid_id = System.Guid.NewGuid().ToString();
			
			if(buildType == BuildTypeStyle.store || buildType == BuildTypeStyle.service)
			{
				timerEventHourChange = new CylerexActivity.EventHandler(OnCheckToOpenOrClose);
				timerEventMonthChange = new CylerexActivity.EventHandler(OnCloseMonth);
				
				CylerexActivity.addListener("timerEventHourChange", timerEventHourChange);
				CylerexActivity.addListener("timerEventMonthChange", timerEventMonthChange);
				
			}
			
			// Re-runs the vault setter now that _constructManager exists, so a vault restored
			// earlier through set is added to have_money.
			vault = vault;
		}
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventHourChange", timerEventHourChange);
		CylerexActivity.removeListener("timerEventMonthChange", timerEventMonthChange);
	}
	
	/// <summary>
	/// Starts the timed build, fills a store's stock to the maximum for its current level and lists
	/// the building as under construction. With contractOneAutomatic it also hires one employee
	/// through the paid path, charging 100 at once.
	/// </summary>
	public void startConstruction(bool playSound)
	{
		setConfig();
		
		timeStartConstruct = Time.time;
		StartCoroutine("constructInTime");
		
		if(buildType == BuildTypeStyle.store)
		{
			localStock = properties.stock[stockLevel];
		}
		
		if(playSound)
			_audioManager.playFx(AudioManager.FxType.startConstruction);
		
		if(!_constructManager.in_construction.Contains(this))
			_constructManager.in_construction.Add(this);
		
		if(properties.contractOneAutomatic)
		{
			callHireEmployee();
		}
		
	}
	
	/// <summary>
	/// Shows a random placeholder on each occupied cell for timeToPrepare seconds, then removes
	/// them, announces completion and hands over to startActivities.
	/// </summary>
	private IEnumerator constructInTime()
	{
		constructoids = new GameObject[gridOcupation.Count];
		for(int i = 0 ; i < gridOcupation.Count ; i++)
		{
			constructoids[i] = Instantiate(_constructManager.constructoids[Random.Range(0,_constructManager.constructoids.Length)], gridOcupation[i].transform.position,Quaternion.identity) as GameObject;
		}
		yield return new WaitForSeconds(properties.timeToPrepare);
		
		for(int i = 0 ; i < constructoids.Length ; i++)
		{
			Destroy(constructoids[i].gameObject);
		}
		
		if(_constructManager.in_construction.Contains(this))
			_constructManager.in_construction.Remove(this);
		
		_userInterface.addChatWarning(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.chats[0], 0);
		
		_audioManager.playFx(AudioManager.FxType.warning1);
		
		startActivities();
	}
	
	
	/// <summary>
	/// Attaches the optional localPrefab as a child and marks the building ready. It runs setConfig
	/// itself, so it works without construction. Trouble found here, such as a store with no
	/// employees yet, is listed without the chat warning that addInTrouble would post.
	/// </summary>
	public void startActivities()
	{
		setConfig();
		
		if(properties.localPrefab != null)
		{
			GameObject obj = Instantiate(properties.localPrefab, transform.position, transform.rotation) as GameObject;
			
			obj.transform.parent = this.transform;
		}
		
		buildStatus = BuildStatusType.ready;
		
		
		if(haveTrouble > 0 && !_constructManager.having_trouble.Contains(this))
			_constructManager.having_trouble.Add(this);
	}
	
	
	
	/// <summary>
	/// While ready, stores and services try each frame to start serving one client; environment and
	/// advertise disable the component, which stops further Update calls.
	/// </summary>
	void Update () 
	{
		if(buildStatus == BuildStatusType.ready)
		{
			switch(buildType)
			{
				case BuildTypeStyle.store:
					OnActiveStores();
				break;
				
				case BuildTypeStyle.service:
					OnActiveStores();
				break;
				
				case BuildTypeStyle.environment:
					this.enabled = false;
				break;
				
				case BuildTypeStyle.advertise:
					this.enabled = false;
				break;
			}
		}
		
	}
	
	public bool haveImployees
	{
		get
		{
			if(this.employeesHide <= 0)
				return false;
			
			return true;
		}
	}
	
	public int employeesHided
	{
		get
		{
			return employeesHide;
		}
	}
	
	/// <summary>
	/// Employee cap at the current employee level.
	/// </summary>
	public int maxEmployees
	{
		get
		{
			return properties.employees[employeesLevel];
		}
	}
	
	/// <summary>
	/// Starts at most one attendClient per frame, reserving one waiting client and one free
	/// employee. Example: with 3 clients inside and 2 employees, services start on two frames and
	/// the third client waits until an employee is released.
	/// </summary>
	void OnActiveStores()
	{
		if(isOpen && clients_inside.Count > clients_attention && employeesHide > 0 && employessBusy < employeesHide)
		{
			clients_attention ++;
			employessBusy ++;
			
			
			// Started by name so closeDoors and startDestroying can stop every running service
			// with StopCoroutine("attendClient").
			StartCoroutine("attendClient");
		}
	}
	
	/// <summary>
	/// A store serves for half a game hour and a service for one and a half. If the building closed
	/// meanwhile nothing is sold, and closeDoors resets the counters instead.
	/// </summary>
	IEnumerator attendClient()
	{
		if(buildType == BuildTypeStyle.store)
			yield return new WaitForSeconds(TimerManager.secondEquivalenceHour / 2f);
		else
			yield return new WaitForSeconds(TimerManager.secondEquivalenceHour * 1.5f);
		
		if(isOpen)
		{
			
			try
			{
				//atender cliente 
				int compras = 0;
				if(buildType == BuildTypeStyle.store)
				{
					// Integer Random.Range excludes its upper bound, so a store sells 1 to 9
					// units, capped by stock: with 4 left and 7 drawn, 4 are sold and stock
					// reaches 0.
					compras = Random.Range(1,10);
					
					if(compras > localStock)
						compras = localStock;
					
					localStock = localStock - compras;
				}
				else
				{
					// A service bills 1 or 2 units and uses no stock.
					compras = Random.Range(1,3);
				}
				
			
				// Revenue is unit price times units: at price 12 and 3 units, the vault, monthly
				// sales and total sales each grow by 36.
				int prices = properties.prices[priceLevel] * compras;
				vault = vault + prices;
				
				salesInMonth = salesInMonth + prices;
				totalSales = totalSales + prices;
				
				clients_attention--;
				employessBusy--;
				
				// Each sale has an even chance of lowering conservation by one.
				if(Random.Range(0,2) == 0)
					localConservation--;
				
				// The front client leaves, which lowers the count OnActiveStores compares against.
				if(clients_inside.Count > 0)
				{
					clients_inside[0].exitToStore();
					clients_inside.RemoveAt(0);
				}
				
				// closeDoors may have reset the counters to 0 while this service waited, so the
				// decrements above are clamped at 0.
				if(clients_attention < 0)
					clients_attention = 0;
				
				if(employessBusy < 0)
					employessBusy = 0;
				
				if(localConservation < 0)
					localConservation = 0;
				
				// If a sale leaves the building without stock, without conservation or without
				// staff, it closes at once and is listed as in trouble.
				if(haveTrouble > 0)
				{
					this.isOpen = false;
					StartCoroutine("closeDoors");
					
					addInTrouble();
				}
					
			}
			catch(UnityException e)
			{
				// Any Unity error during the sale closes the building rather than leaving the
				// client half served.
				Debug.Log(e.Message);
				
				this.isOpen = false;
				StartCoroutine("closeDoors");
			}
		}
	}
	
	public bool isHiring
	{
		get
		{
			return _hiringEmployee;
		}
	}
	
	/// <summary>
	/// Charges a flat 100 and starts the two-hour hire. hireEmployee sets _hiringEmployee before
	/// its first wait, so a second call in the same frame already sees it.
	/// </summary>
	public void callHireEmployee()
	{
		if(!_hiringEmployee)
		{
			MainGame.globalMoney -= 100;
			_audioManager.playFx(AudioManager.FxType.removeMoney);
			StartCoroutine("hireEmployee");
		}
	}
	
	/// <summary>
	/// Starts a hire without charging money or checking _hiringEmployee.
	/// </summary>
	public void callHideEmployeeStart()
	{
		StartCoroutine("hireEmployee");
	}
	
	
	/// <summary>
	/// Adds one employee after two game hours, then rechecks trouble so a building stuck on code 3
	/// can leave having_trouble.
	/// </summary>
	IEnumerator hireEmployee()
	{
		_hiringEmployee = true;
		yield return new WaitForSeconds(TimerManager.secondEquivalenceHour * 2f);
		this.employeesHide ++;
		_hiringEmployee = false;
		_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[5] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);		
		
		addInTrouble();
		yield return null;
	}
	
	public bool isRestocking
	{
		get
		{
			return _restocking;
		}
	}
	
	/// <summary>
	/// Cost is a third of the unit price, by integer division, for each missing unit. Example:
	/// price 30 with 20 of 50 in stock costs 10 times 30 = 300.
	/// </summary>
	public void callRestock()
	{
		if(!_restocking)
		{
			int priceKg = (productPrice / 3);
			int total = properties.stock[stockLevel] - localStock;
			
			MainGame.globalMoney -= (priceKg * total); 
			_audioManager.playFx(AudioManager.FxType.removeMoney);
			StartCoroutine("restockLocal");
		}
	}
	
	/// <summary>
	/// Starts a restock without charging.
	/// </summary>
	public void callRestockStart()
	{
		StartCoroutine("restockLocal");
	}
	
	IEnumerator restockLocal()
	{
		_restocking = true;
		
		// The amount is fixed before the four-hour wait, so sales made meanwhile are not refilled:
		// 20 of 50 plus 30 ordered, with 5 sold during the wait, ends at 45.
		int totalToRestock = properties.stock[stockLevel] - localStock;
		
		yield return new WaitForSeconds(TimerManager.secondEquivalenceHour * 4f);
		localStock += totalToRestock;
		_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[4] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);		
		
		_restocking = false;
		
		addInTrouble();
		_audioManager.playFx(AudioManager.FxType.complete1);
		yield return null;
	}
	
	public bool isCollecting
	{
		get
		{
			return _collecting;
		}
	}
	
	/// <summary>
	/// Empties the vault at once, which drops the building from have_money, and holds the amount in
	/// tempStockMoney until the short delay ends.
	/// </summary>
	public void callCollect()
	{
		if(!_collecting)
		{
			tempStockMoney = vault;
			vault = 0;
		

			StartCoroutine("collectLocalMoney");
		}
	}
	
	/// <summary>
	/// Resumes a payout with a given amount, such as index 6 of getAll, without touching the vault.
	/// </summary>
	public void callCollectStart(int floatMoney)
	{
		tempStockMoney = floatMoney;
		
		StartCoroutine("collectLocalMoney");
	}
	
	/// <summary>
	/// Credits the held amount after 0.3 seconds and clears it; if startDestroying stops this
	/// early, it adds the amount to its own payout.
	/// </summary>
	IEnumerator collectLocalMoney()
	{
		_collecting = true;
		yield return new WaitForSeconds(0.3f);
		MainGame.globalMoney += tempStockMoney;
		
		_collecting = false;
		
		_audioManager.playFx(AudioManager.FxType.moneyCollect);
		
		_userInterface.addChatWarning("$" + tempStockMoney + MainGame.locale.gameplay.general.chats[8] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);		
		
		tempStockMoney = 0;
		yield return null;
	}
	
	/// <summary>
	/// Costs half the building cost and does nothing while a reform is already running.
	/// </summary>
	public void callToReform()
	{
		if(buildStatus != BuildStatusType.reforming)
		{
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.chats[6],0);
			MainGame.globalMoney -= (properties.cost / 2);
			_audioManager.playFx(AudioManager.FxType.removeMoney);
			_audioManager.playFx(AudioManager.FxType.startReform);
			callToReformInStart();
		}
	}
	
	/// <summary>
	/// Starts a reform without charging; the building counts as under construction until it ends.
	/// </summary>
	public void callToReformInStart()
	{
		if(!_constructManager.in_construction.Contains(this))
			_constructManager.in_construction.Add(this);
		
		StartCoroutine("timeToReform");
	}
	
	/// <summary>
	/// Keeps the building closed for twice timeToPrepare, then restores conservation to 100 and
	/// moves the whole vault into global money.
	/// </summary>
	private IEnumerator timeToReform()
	{
		this.isOpen = false;
		buildStatus = BuildStatusType.reforming;
		
		timeStartConstruct = Time.time;
		yield return new WaitForSeconds(properties.timeToPrepare * 2);
		
		localConservation = 100;
		MainGame.globalMoney += vault;
		vault = 0;
		
		buildStatus = BuildStatusType.ready;
		
		if(_constructManager.in_construction.Contains(this))
			_constructManager.in_construction.Remove(this);
		
		addInTrouble();
	}
	
	/// <summary>
	/// Runs hourly. Trouble or a riot closes an open ready building. Because zero employees already
	/// counts as trouble for stores and services, the opening branches below only run with at least
	/// one employee.
	/// </summary>
	void OnCheckToOpenOrClose(CylerexEvent ev)
	{
		if(buildStatus == BuildStatusType.ready)
		{
			if(haveTrouble > 0 || _buildManager.inRiot)
			{
				if(isOpen)
				{
					isOpen = false;
					
					addInTrouble();
					StartCoroutine("closeDoors");
				}
				
				
			}
			else if(properties.isDailyStore)
			{
				// Example: with morningHour 6 and sunshineHour 18, a daily store is open from hour
				// 6 through 17.
				if(TimerManager.hour >= MainGame.morningHour && TimerManager.hour < MainGame.sunshineHour && employeesHide > 0)
				{
					if(!isOpen)
					{
						isOpen = true;
					}
				}
				else
				{
					if(isOpen)
					{
						isOpen = false;
						StartCoroutine("closeDoors");
					}
				}
			}
			else
			{
				// With the same hours, any other building is open from hour 18 through 5 and
				// closed from 6 through 17.
				if(TimerManager.hour < MainGame.morningHour || (TimerManager.hour >= MainGame.sunshineHour && employeesHide > 0))
				{
					if(!isOpen)
					{
						isOpen = true;
					}
				}
				else
				{
					if(isOpen)
					{
						isOpen = false;
						StartCoroutine("closeDoors");
					}
				}
			}
			
		}
		else
		{
			// Any status other than ready, such as reform or investigation, keeps the doors shut
			// and sends remaining clients out.
			if(isOpen || clients_inside.Count > 0)
			{
				isOpen = false;
				StartCoroutine("closeDoors");
			}
		}
	}
	
	/// <summary>
	/// Syncs having_trouble with haveTrouble; the warning is posted only when the building is newly
	/// added, so repeated calls don't repeat it.
	/// </summary>
	private void addInTrouble()
	{
		if(haveTrouble > 0 )
		{
			if(!_constructManager.having_trouble.Contains(this))
			{
				_userInterface.addChatWarning(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.chats[3],1);
				_constructManager.having_trouble.Add(this);
			}
				
		}
		else
		{
			if(_constructManager.having_trouble.Contains(this))
				_constructManager.having_trouble.Remove(this);
		}
	}
	
	/// <summary>
	/// Waits for the end of the frame, stops every running attendClient and sends clients out one
	/// every 0.3 seconds. It then empties the list and frees all employees.
	/// </summary>
	private IEnumerator closeDoors()
	{
		
		if(!closing_doors)
		{
			closing_doors = true;
			
			yield return new WaitForEndOfFrame();
			if(clients_inside != null)
			{
				
				if(clients_inside.Count > 0 )
				{
					StopCoroutine("attendClient");
					for(int i = 0 ; i < clients_inside.Count ; i++)
					{
						yield return new WaitForSeconds(0.3f);
						
						// The list can shrink during each wait, so the index is checked again
						// before use.
						if(clients_inside.Count > i && clients_inside[i] != null)
						{
							clients_inside[i].exitToStore();
						}
					}
					
					clients_inside.Clear();
				}
				
		
				clients_attention = 0;
				employessBusy = 0;
			
			}
			
			closing_doors = false;
			
		}
		else
		{
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Wipes vault and stock, closes the doors and holds the building in investigation.
	/// </summary>
	public void startTrief()
	{
		vault = 0;
		localStock  = 0;
		
		if(isOpen)
		{
			isOpen = false;
			StartCoroutine("closeDoors");
		}
			
		
		StartCoroutine("timeToInvestigation");
		_userInterface.addMinilogMessage(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.minilogs[0],1);
	}
	
	/// <summary>
	/// Zeroes stock and conservation, so after the investigation a store reports code 1 ahead of
	/// code 2 and a service reports code 2, until restocked or reformed.
	/// </summary>
	public void startFire()
	{
		localStock  = 0;
		localConservation = 0;
		
		if(isOpen)
		{
			isOpen = false;
			StartCoroutine("closeDoors");
		}
			
		
		StartCoroutine("timeToInvestigation");
		
		_userInterface.addMinilogMessage(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.minilogs[1],0);
	}
	
	public void startInvestigation()
	{
		StartCoroutine("timeToInvestigation");
	}
	
	/// <summary>
	/// Blocks the building for three times timeToPrepare while listed in in_investigation, then
	/// returns it to ready and rechecks trouble.
	/// </summary>
	private IEnumerator timeToInvestigation()
	{
		buildStatus = BuildStatusType.investigation;
		timeStartConstruct = Time.time;
		
		if(!_constructManager.in_investigation.Contains(this))
			_constructManager.in_investigation.Add(this);
		
		yield return new WaitForSeconds(properties.timeToPrepare * 3);
		buildStatus = BuildStatusType.ready;
		
		if(_constructManager.in_investigation.Contains(this))
			_constructManager.in_investigation.Remove(this);
		
		addInTrouble();
	}
	
	/// <summary>
	/// Monthly handler; only the monthly sales figure is cleared.
	/// </summary>
	void OnCloseMonth(CylerexEvent ev)
	{
		salesInMonth = 0;
	}
	public bool isFiring
	{
		get
		{
			return _isFiring;
		}
	}
	
	/// <summary>
	/// Removes the employee and charges half of employeeCost at once; fireTemp only delays the
	/// messages. Nothing happens with no employees or when canFireEmployee is false.
	/// </summary>
	public void fireEmployee()
	{
		if(!_isFiring && employeesHide > 0 && properties.canFireEmployee)
		{
			_buildManager.firedEmployeesInWeek++;
			MainGame.globalMoney -= (properties.employeeCost / 2);
			employeesHide--;
			StartCoroutine("fireTemp");
		}
			
	}
	
	private IEnumerator fireTemp()
	{
		_isFiring = true;
		yield return new WaitForSeconds(1.5f);
		_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[14] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);
		
		
		// The alert shows only when the weekly count is exactly 3, so later firings that week show
		// none.
		if(_buildManager.firedEmployeesInWeek == 3)
			_userInterface.addAlert(MainGame.locale.gameplay.general.alerts[3]);
		
		_isFiring = false;
	}
	
	public void sellStock()
	{
		if(!_isSelling && localStock > 0)
		{
			StartCoroutine("startSellStock");
		}
		
	}
	
	/// <summary>
	/// After 1.5 seconds, sells the stock left at that moment for half the unit price, rounded
	/// down: 12 units at price 7 give 12 times 3 = 36.
	/// </summary>
	private IEnumerator startSellStock()
	{
		_isSelling = true;
		yield return new WaitForSeconds(1.5f);
		MainGame.globalMoney += (localStock * (productPrice / 2 ) );
		localStock = 0;
		_isSelling = false;
	}
	
	/// <summary>
	/// Refunds half the cost at once; startDestroying does the actual removal.
	/// </summary>
	public void destroyBuild()
	{
		if(buildStatus != BuildStatusType.destroing)
		{
			MainGame.globalMoney += properties.cost / 2;
			StartCoroutine("startDestroying");
		}
			
	}
	
	/// <summary>
	/// Pays the full cost plus 2000; selling makes the final message show that amount.
	/// </summary>
	public void destroyBuildSelling()
	{
		if(buildStatus != BuildStatusType.destroing)
		{
			selling = true;
			MainGame.globalMoney += properties.cost + 2000;
			StartCoroutine("startDestroying");
		}
			
	}
	
	public bool upgradingStock
	{
		get
		{
			return _upgradingStock;
		}
	}
	
	
	public bool upgradingPrice
	{
		get
		{
			return _upgradingPrice;
		}
	}
	
	public bool upgradingSecurity
	{
		get
		{
			return _upgradingSecurity;
		}
	}
	
	public bool upgradingEmployee
	{
		get
		{
			return _upgradingEmployee;
		}
	}
	
	/// <summary>
	/// Uses the string overload of StartCoroutine with one argument, so startDestroying can stop it
	/// by name.
	/// </summary>
	public void upgradeAttributes(upgradeType attr)
	{
		StartCoroutine("startUpgrade",attr);
	}
	
	/// <summary>
	/// Each step costs 1000 times the level being reached: 1000 from level 0, 3000 from level 2.
	/// Price, stock and employee levels stop at the last array index and security stops at 3. A
	/// request for an attribute already upgrading does nothing, but different attributes can
	/// upgrade at the same time.
	/// </summary>
	private IEnumerator startUpgrade(upgradeType attr)
	{
		bool upgraded = false;
		
		switch(attr)
		{
			case upgradeType.employee:
				if(!_upgradingEmployee && employeesLevel < (properties.employees.Length - 1))
				{
					_upgradingEmployee = true;
					MainGame.globalMoney -= 1000 * (employeesLevel + 1);
					_audioManager.playFx(AudioManager.FxType.removeMoney);
					yield return new WaitForSeconds(1.5f);
					employeesLevel ++;
					_upgradingEmployee = false;
					upgraded = true;
				}
				
			break;
			
			case upgradeType.price:
				if(!_upgradingPrice && priceLevel < (properties.prices.Length - 1))
				{
					_upgradingPrice = true;
					MainGame.globalMoney -= 1000 * (priceLevel + 1);
					_audioManager.playFx(AudioManager.FxType.removeMoney);
					yield return new WaitForSeconds(1.5f);
					priceLevel ++;
					_upgradingPrice = false;
					upgraded = true;
				}
			break;
			
			case upgradeType.stock:
				if(!_upgradingStock && stockLevel < (properties.stock.Length - 1))
				{
					_upgradingStock = true;
					MainGame.globalMoney -= 1000 * (stockLevel + 1);
					_audioManager.playFx(AudioManager.FxType.removeMoney);
					yield return new WaitForSeconds(1.5f);
					stockLevel ++;
					_upgradingStock = false;
					upgraded = true;
				}
				
			break;
			
			case upgradeType.security:
				if(!_upgradingSecurity && securityLevel < 3)
				{
					_upgradingSecurity = true;
					MainGame.globalMoney -= 1000 * (securityLevel + 1);
					_audioManager.playFx(AudioManager.FxType.removeMoney);
					yield return new WaitForSeconds(1.5f);
					securityLevel ++;
					_upgradingSecurity = false;
					upgraded = true;
				}
				
			break;
		}
		
		if(upgraded)
		{
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.chats[18] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);
			_audioManager.playFx(AudioManager.FxType.complete2);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Tears the building down. It removes it from selection, stops timed status work and sends
	/// clients out. It then releases the manager lists and grid cells, pays out the vault plus any
	/// money still in collection, and destroys the object.
	/// </summary>
	private IEnumerator startDestroying()
	{
		_buildManager.deselectBuild();
		collider.enabled = false;
		yield return new WaitForEndOfFrame();
		_buildManager.removeBuild(this);
		
		if(buildStatus == BuildStatusType.investigation)
		{
			StopCoroutine("timeToInvestigation");
		}else if(buildStatus == BuildStatusType.reforming)
		{
			StopCoroutine("timeToReform");
		}
		
		// Set only after the checks above, which need the previous status to choose which
		// coroutine to stop.
		buildStatus = BuildStatusType.destroing;
		
		CylerexActivity.removeListener("timerEventHourChange", timerEventHourChange);
		CylerexActivity.removeListener("timerEventMonthChange", timerEventMonthChange);
		
		if(isOpen)
		{
			isOpen = false;
			if(clients_inside.Count > 0 )
			{
				StopCoroutine("attendClient");
				for(int i = 0 ; i < clients_inside.Count ; i++)
				{
					if(clients_inside.Count > i && clients_inside[i] != null)
					{
						clients_inside[i].exitToStore();
					}
				}
			}
			
			// Runs closeDoors inside this coroutine and waits for it, which also resets the
			// service counters.
			yield return closeDoors();
		}
		_audioManager.playFx(AudioManager.FxType.removeBuild);
		
		if(_constructManager.having_trouble.Contains(this))
			_constructManager.having_trouble.Remove(this);
		
		if(_constructManager.in_investigation.Contains(this))
			_constructManager.in_investigation.Remove(this);
		
		if(_constructManager.in_construction.Contains(this))
		{
			_constructManager.in_construction.Remove(this);
			for(int i = 0 ; i < constructoids.Length ; i++)
			{
				Destroy(constructoids[i].gameObject);
			}
		}
		
		if(sideWalk != null)
			sideWalk.buildReference = null;
		
		for(int i = 0 ; i < gridOcupation.Count ; i++)
		{
			_constructManager.removeGridPositions(gridOcupation[i]);
		}
		
		// Vault money plus, if a collection was cut short, the amount it was holding.
		int collected = vault;
		
		// Disabling stops Update, so no new service starts during teardown.
		this.enabled = false;
		
		if(_isFiring)
		{
			StopCoroutine("fireTemp");
		}
		if(_hiringEmployee)
		{
			
			StopCoroutine("hireEmployee");
		}
		
		if(_collecting)
		{
			collected += tempStockMoney;
			StopCoroutine("collectLocalMoney");
		}
		
		if(_restocking)
		{
			StopCoroutine("restockLocal");
		}
		
		if(_upgradingStock || _upgradingPrice || _upgradingSecurity || _upgradingEmployee)
		{
			StopCoroutine("startUpgrade");
		}
		
		if(collected > 0)
		{
			_userInterface.addChatWarning("$" + collected + MainGame.locale.gameplay.general.chats[8] + MainGame.locale.gameplay.general.builds.stores[properties.id],0);		
			MainGame.globalMoney += collected;
		}
			
		_audioManager.playFx(AudioManager.FxType.moneyCollect);
		
		
		if(!selling)
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.chats[16] + (properties.cost / 2),0);		
		else
			_userInterface.addChatWarning(MainGame.locale.gameplay.general.builds.stores[properties.id] + MainGame.locale.gameplay.general.chats[16] + (properties.cost + 2000),0);		
			
		Destroy(gameObject);
	}
}
