/*
 * Turns a lamp's projector on at night and off in the morning through the timeToSunshine and
 * timeToMorning events; Awake sets the starting state from the current hour. The handlers are kept
 * in fields so OnDestroy removes the same delegates that Awake added.
 */
using UnityEngine;

public class PosteLuz : MonoBehaviour 
{
	public Projector fontLight;
	
	private CylerexActivity.EventHandler listenerMorning;
	private CylerexActivity.EventHandler listenerSunshine;
	
	void Awake()
	{
		fontLight.enabled = false;
		
		listenerMorning = new CylerexActivity.EventHandler(morningDisable);
		listenerSunshine = new CylerexActivity.EventHandler(sunshineEnabled);
		
		CylerexActivity.addListener("timeToSunshine",listenerSunshine);
		CylerexActivity.addListener("timeToMorning",listenerMorning);
		
		if(TimerManager.hour >= MainGame.sunshineHour || TimerManager.hour < MainGame.morningHour)
		{
			fontLight.enabled = true;
		}
	}
	
	
	public void morningDisable(CylerexEvent ev)
	{
		fontLight.enabled = false;
	}
	
	public void sunshineEnabled(CylerexEvent ev)
	{
		fontLight.enabled = true;
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timeToSunshine",listenerSunshine);
		CylerexActivity.removeListener("timeToMorning",listenerMorning);
	}
}
