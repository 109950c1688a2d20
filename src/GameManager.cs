/*
 * Holds the input style, build variant and player status, and drives the game clock. Awake keeps
 * the screen on, loads languages, starts Cron and asks SaveManager to claim buildings. Cron raises
 * TimerManager.hour every secondEquivalenceHour seconds and autosaves at hours 11 and 20 when no
 * save is running.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
	public enum PlayerStatusType {idle, build_select, building}
	public enum InputStyleType {desktop, mobile}
	public enum BuildStyleType {full, demo}
	
	public InputStyleType inputType;
	public BuildStyleType buildType;
	
	private PlayerStatusType _playerStatus;
		
	public bool saveAutomatic = true;
	
	/* Class Initiate */
	private UserInterface _userInterface;
	private SaveManager _saveManager;
	
	public PlayerStatusType playerStatus { 
		// Entering build_select notifies the interface; other values are only stored.
		set {
			_playerStatus = value;
			
			if (value == PlayerStatusType.build_select) {
				_userInterface.buildOnSelectedEvent();
			}
		}
		get { return _playerStatus;}
	}
	
	public bool isIdle {
		get {
			if (playerStatus == PlayerStatusType.idle) return true;
			return false;
		}
	}
	
	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		MainGame.loadLanguages();
		StartCoroutine("Cron");
		
		_userInterface = GetComponent<UserInterface>();
		_saveManager   = GetComponent<SaveManager>();
		
		_saveManager.claimForBuidings();
	}
	
	public bool isSaving()
	{
		return _saveManager.saving;
	}
	
	public void saveCall()
	{
		_saveManager.callSaveData();
	}
	
	private IEnumerator Cron()
	{
		while(true) {
			// WaitForSeconds uses scaled time, so Time.timeScale changes the clock speed.
			yield return new WaitForSeconds(TimerManager.secondEquivalenceHour);
			TimerManager.hour ++;

			if (saveAutomatic) {
				if (TimerManager.hour == 11 || TimerManager.hour == 20) {
					if (!isSaving()) _saveManager.callSaveData();
				}
			}
			
		}
	}
}
