/// <summary>
/// Holds the game clock in statics: setting hour to 24 or more subtracts 24 and moves day and
/// weekday on, wrapping weekday from 7 to 1 and day past 30 into the next month and year, then
/// sends the month, day and hour events and an event at the sunshine or morning hour; setTime and
/// setDefault send none.
/// </summary>
public static class TimerManager
{
	public static float secondEquivalenceHour = 10f;
	
	public static int day = 1;
	public static int weekday = 1;
	public static int month = 1;
	public static int year = 1;
	
	private static int _hour = MainGame.morningHour;
	public static int hour
	{
		get { return _hour; }
		set
		{
			bool newDay = false;
			bool newMonth = false;
			
			_hour = value;
			if(_hour >= 24)
			{
				_hour -= 24;
				newDay = true;
				
				day ++;
				weekday ++;
				if(weekday > 7)
					weekday = 1;
				
				if(day > endMonth())
				{
					day = 1;
					month ++;
					newMonth = true;
					if(month > 12)
					{
						month = 1;
						year ++;
					}
				}
			}
			
			// Events go out only after every field is updated, month before day, so a month
			// listener already sees day 1.
			if(newMonth)
				CylerexActivity.dispatchListener(new CylerexEvent("timerEventMonthChange"));
			if(newDay)
				CylerexActivity.dispatchListener(new CylerexEvent("timerEventDayChange"));
			
			CylerexActivity.dispatchListener(new CylerexEvent("timerEventHourChange"));
			
			if(_hour == MainGame.sunshineHour)
				CylerexActivity.dispatchListener(new CylerexEvent("timeToSunshine"));
			if(_hour == MainGame.morningHour)
				CylerexActivity.dispatchListener(new CylerexEvent("timeToMorning"));
		}
	}
	
	public static void setTime(int hour, int day, int weekday, int month, int year)
	{
		_hour = hour;
		TimerManager.day = day;
		TimerManager.weekday = weekday;
		TimerManager.month = month;
		TimerManager.year = year;
	}
	
	public static void setDefault()
	{
		setTime(MainGame.morningHour, 1, 1, 1, 1);
	}
	
	// The game's months have 30 days each.
	public static int endMonth()
	{
		return 30;
	}
}
