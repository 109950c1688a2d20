/*
 * Draws an OnGUI overlay: queued alerts one at a time with an OK button, the newest chat warnings
 * over the menu bar and a short dated log, on rects sized in Awake from a 1280x720 base;
 * mouseOrTouchPermission reports whether the pointer is clear of the bar and any open alert.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserInterface : MonoBehaviour
{
	public class Alert
	{
		public string text;
		public int kind;
		
		public Alert(string _text, int _kind)
		{
			text = _text;
			kind = _kind;
		}
	}
	
	public Rect rectMenuBarGroup;
	
	private Rect rectAlert;
	private Rect rectAlertLabel;
	private Rect rectAlertButton;
	
	private Queue<Alert> alerts         = new Queue<Alert>();
	private List<string> chatWarnings   = new List<string>();
	private List<string> minilogMessages = new List<string>();
	
	private const int maxChatWarnings    = 5;
	private const int maxMinilogMessages = 3;
	
	void Awake()
	{
		// Must run before eH below, which uses the ratios it stores; eW works from the screen
		// width directly.
		TextureUtils.verifyResolution();
		
		float barHeight  = TextureUtils.eH(100);
		// GUI rects start at the top left, so the bar fills the bottom 100 base pixels: y 620 to
		// 720 on a 720-pixel screen.
		rectMenuBarGroup = new Rect(0, Screen.height - barHeight, Screen.width, barHeight);
		
		float alertWidth  = eW(500);
		float alertHeight = TextureUtils.eH(200);
		// Centred: at 1280x720 the alert is 500 by 200 at (390, 260), with the OK button 120 wide
		// at (580, 390).
		rectAlert       = new Rect((Screen.width - alertWidth) / 2, (Screen.height - alertHeight) / 2, alertWidth, alertHeight);
		rectAlertLabel  = new Rect(rectAlert.x + eW(20), rectAlert.y + TextureUtils.eH(20), alertWidth - eW(40), alertHeight - TextureUtils.eH(100));
		rectAlertButton = new Rect(rectAlert.x + (alertWidth - eW(120)) / 2, rectAlert.y + alertHeight - TextureUtils.eH(70), eW(120), TextureUtils.eH(50));
	}
	
	public float eW(float w)
	{
		return w * Screen.width / 1280f;
	}
	
	public void addAlert(string text)
	{
		addAlert(new Alert(text, 0));
	}
	
	public void addAlert(Alert alert)
	{
		alerts.Enqueue(alert);
	}
	
	public void addChatWarning(string text, int kind)
	{
		chatWarnings.Add(text);
		if (chatWarnings.Count > maxChatWarnings) chatWarnings.RemoveAt(0);
	}
	
	public void addMinilogMessage(string text, int kind)
	{
		// Stamps the game date, so day 3, month 1, hour 14 gives "3/1 14h: "; only the three
		// newest messages are kept.
		string date = TimerManager.day + "/" + TimerManager.month + " " + TimerManager.hour + "h: ";
		minilogMessages.Add(date + text);
		if (minilogMessages.Count > maxMinilogMessages) minilogMessages.RemoveAt(0);
	}
	
	public void buildOnSelectedEvent()
	{
		GetComponent<GameManager>().playerStatus = GameManager.PlayerStatusType.building;
	}
	
	public bool mouseOrTouchPermission()
	{
		Vector2 pointer;
		if (Input.touchCount > 0) {
			pointer = Input.GetTouch(0).position;
		} else {
			Vector3 mouse = Input.mousePosition;
			pointer = new Vector2(mouse.x, mouse.y);
		}
		// Input's origin is the bottom left and the rects' the top left, so y is flipped: mouse y
		// 10 on a 720 screen becomes 710, inside the bar.
		pointer.y = Screen.height - pointer.y;
		
		if (rectMenuBarGroup.Contains(pointer)) return false;
		if (alerts.Count > 0 && rectAlert.Contains(pointer)) return false;
		return true;
	}
	
	void OnGUI()
	{
		float lineHeight = TextureUtils.eH(20);
		
		for (int i = 0; i < minilogMessages.Count; i++) {
			GUI.Label(new Rect(eW(10), TextureUtils.eH(10) + i * lineHeight, eW(600), lineHeight), minilogMessages[i]);
		}
		
		for (int i = 0; i < chatWarnings.Count; i++) {
			string line = chatWarnings[chatWarnings.Count - 1 - i];
			GUI.Label(new Rect(rectMenuBarGroup.x + eW(10), rectMenuBarGroup.y + i * lineHeight, rectMenuBarGroup.width - eW(20), lineHeight), line);
		}
		
		if (alerts.Count > 0) {
			GUI.Label(rectAlertLabel, alerts.Peek().text);
			if (GUI.Button(rectAlertButton, "OK")) {
				alerts.Dequeue();
			}
		}
	}
}
