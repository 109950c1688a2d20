/*
 * Swaps scenery once enough stores are completed: activeThis turns on every Renderer under the
 * show transforms and turns off those under the hide transforms. Start activates it silently if
 * buildStoreCompleted already reaches buildNumbers. Otherwise the hourly handler activates it
 * between hours 8 and 9 with a sound and an alert, and ready keeps that from repeating.
 */
using UnityEngine;

public class BuildingHidden : MonoBehaviour 
{
	public Transform[] show;
	public Transform[] hide;
	
	public BuildManager _buildManager;
	public AudioManager _audioManager;
	public UserInterface _userInterface;
	
	/// <summary>
	/// While false, activation never happens.
	/// </summary>
	public bool buildDepends = false;
	public int buildNumbers = 0;
	public int alertId = 0;
	
	private bool ready =false;
	//Aciona na troca de dia
	void Start()
	{
		CylerexActivity.addListener("timerEventHourChange",new CylerexActivity.EventHandler(hourEventHandler));
		
		if(buildDepends && _buildManager.buildStoreCompleted >= buildNumbers)
			activeThis();
		
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventHourChange",new CylerexActivity.EventHandler(hourEventHandler));
	}
	
	
	void hourEventHandler(CylerexEvent ev)
	{
		if(TimerManager.hour >= 8 && TimerManager.hour <= 9 && !ready && buildDepends && _buildManager.buildStoreCompleted >= buildNumbers)
		{
			
			activeThis();
			_audioManager.playFx(AudioManager.FxType.events1);
			_userInterface.addAlert(MainGame.locale.gameplay.general.alerts[alertId]);
		}
	}
	
	private void activeThis()
	{
		for(int i = 0 ; i < show.Length ; i++)
		{
			Renderer[] showChilds = show[i].GetComponentsInChildren<Renderer>();
			foreach(Renderer child in showChilds)
			{
				child.enabled = true;
			}
		}
		
		for(int i = 0 ; i < hide.Length ; i++)
		{
			Renderer[] hideChilds = hide[i].GetComponentsInChildren<Renderer>();
			foreach(Renderer child in hideChilds)
			{
				child.enabled = false;
			}
		}
		
		ready = true;
	}
}
