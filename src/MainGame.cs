/*
 * Holds game-wide static state: profile, save slot, starting money, volumes, day hours and the
 * loaded language; setDefault resets time and money, and the locale getter loads the language the
 * first time it is read.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class MainGame {

	public static string profileSave = "player1";
	
	public static Language _language = null;
	
	private static int _globalMoney = 6500;
	private static CylerexEvent moneyEvent = new CylerexEvent("moneyChange");
	public static int globalMoney{
		get{
			return _globalMoney;
		}
		set{
			// Only increases raise the shared moneyChange event, so spending never triggers
			// money-mission checks.
			if(value > _globalMoney){
				_globalMoney = value;
				CylerexActivity.dispatchListener(moneyEvent);
			}else{
				_globalMoney = value;
			}
		}
	}
	
	public static string defaultLocale = "pt_br"; //Available languages: en_us, pt_br
	
	public static int slotSaving = 0;
	
	public static int defaultMusicVolume = 25;
	public static int defaultSfxVolume = 75;
	
	public static void setDefault()
	{
		TimerManager.setDefault();
		_globalMoney = 6500;
	}
	
	public static Language locale{
		get{
			if(_language == null)
				loadLanguages();
			
			return _language;
		}
	}
	
	public static int morningHour = 7;
	public static int sunshineHour = 19;
	
	public static void loadLanguages(){
		// Any locale other than the two supported ones falls back to en_us before the XML is
		// loaded from the locale resources folder.
		if(defaultLocale != "pt_br" && defaultLocale != "en_us")
			defaultLocale = "en_us";

		var localeXML = Resources.Load("locale/"+defaultLocale);
		var serializer = new XmlSerializer(typeof(Language));
		
		_language = serializer.Deserialize(new StringReader(localeXML.ToString())) as Language;
		
		System.GC.Collect();
	}
}
