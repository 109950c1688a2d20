/*
 * Snapshots the player's money into a twelve-slot array whenever the month-change event fires.
 */
using UnityEngine;

public class InfoManager : MonoBehaviour {

	public int[] globalMonthByMonthMoney = new int[12];
	
	// Use this for initialization
	void Awake () 
	{	
		CylerexActivity.addListener("timerEventMonthChange", new CylerexActivity.EventHandler(saveMonthInfo));
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventMonthChange", new CylerexActivity.EventHandler(saveMonthInfo));
	}
	
	public void saveMonthInfo(CylerexEvent e)
	{
		// Files the money under the month just ended: month 1 wraps to 12, slot 11; month 3 lands
		// in slot 1.
		int currentMonth = TimerManager.month - 1;
		if(currentMonth < 1) currentMonth = 12;
		
		globalMonthByMonthMoney[currentMonth-1] = MainGame.globalMoney;
		
	}
}
