/// <summary>
/// Holds the game's texts in nested groups: general alerts, chats, minilogs, holidays and store
/// names, and the menus' bank box and save strings; nothing here fills them.
/// </summary>
public class Language
{
	public Gameplay gameplay;
	
	public class Gameplay
	{
		public GeneralTexts general;
		public Menus menus;
	}
	
	public class GeneralTexts
	{
		public string[] alerts;
		public string[] chats;
		public string[] minilogs;
		public string[] holidays;
		public Builds builds;
	}
	
	public class Builds
	{
		public string[] stores;
	}
	
	public class Menus
	{
		public Boxes boxes;
		public MenusGeneral general;
	}
	
	public class Boxes
	{
		public string bank;
	}
	
	public class MenusGeneral
	{
		public string game_save;
	}
}
