/*
 * Serializable log entry holding an event's text id, its in-game date string and its kind.
 */
using UnityEngine;

[System.Serializable]
public class LogEvents
{
	public int idEventText;
	public string dateInGame;
	public enum logTypeEvent {fire, thief, murder, strike, famous, bigspender}; 
	public logTypeEvent type;
	
	public LogEvents(int id, logTypeEvent _t, string date)
	{
		idEventText = id;
		dateInGame  = date;
		type        = _t;
	}
	
}
