/*
 * Holds the current date as a GameTime and decides whether the configured season is active by
 * comparing that date with seasonYear and the Easter start fields. Start sets the date from the
 * override or the clock. It must run before IsSeasonActive, which reads the static instance.
 */
using UnityEngine;

[System.Serializable]
public class GameTime
{
	public int	year;
	public int	month;
	public int	day;
	
	public GameTime()
	{}
	
	public GameTime(System.DateTime _time)
	{
		year = _time.Year;
		month = _time.Month;
		day = _time.Day;
	}
	
	public GameTime (GameTime _time)
	{
		year = _time.year;
		month = _time.month;
		day = _time.day;
	}
}

public class SeasonManager : MonoBehaviour 
{
	public int				seasonYear = 2013; // year the season is set up for (events that occur in the season takes place in this year
	
	public int	monthStartEaster = 4;
	public int	dayStartEaster = 19;
		
	public GameTime			overrideDate;
	public bool				useOverrideDate = false;
	
	public Season			season = Season.christmas;
	
	public static GameTime	actDate
	{
		get;
		protected set;
	}
	
	private static SeasonManager instance;
	
	void Start () 
	{
		instance = this;
		actDate = useOverrideDate ? new GameTime(overrideDate) : new GameTime(System.DateTime.Now);
	}
	
	void Update () 
	{
	}
	
	public static void UpdateDate()
	{
		GameTime newDate = new GameTime(System.DateTime.Now);
		// Replaced when the day, month or year differs.
		if (newDate.day != actDate.day || newDate.month != actDate.month || newDate.year != actDate.year)
			actDate = newDate;
	}
	
	public static bool IsSeasonActive(Season _season)
	{
		if (instance.season != _season)
			return false;
		
		switch (_season)
		{
		case Season.christmas:
			// Active from December of seasonYear onward and on every date in a later year.
			return (actDate.year > instance.seasonYear) || (actDate.month >= 12);
		case Season.easter:
			if (actDate.year > instance.seasonYear)
				return true;
			else if (actDate.year < instance.seasonYear)
				return false;
			
			// Within seasonYear the month decides, and the day is compared with dayStartEaster
			// only in the start month itself.
			if (actDate.month > instance.monthStartEaster)
				return true;
			else if (actDate.month < instance.monthStartEaster)
				return false;
			
			return (actDate.day >= instance.dayStartEaster);

		default:
			// Any other season counts as active whenever it is the configured one.
			return true;
		}
	}
}
