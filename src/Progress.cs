/*
 * Holds the player's level, XP and money in static properties, backed by one instance that Awake
 * registers with Savegame. Every static method reads that instance, so Awake must have run first.
 * AddXP can level up, plays a sound, refreshes visibleXp and spawns a FlyingXP object. Save
 * strings use the form "xp|level|money|moneyTotal".
 */
using UnityEngine;

public class Progress : ISavedata {

	public float			barFillTime;
	public float			barClearTime;
	
	public GUIStyle			styleStar;
	public GUIStyle			styleMoney;
	public float			timeFlyingXP;
	public float			offsetFlyingXP;
	
	public GUIStyle			styleLevel;
	public Vector2			offsetLevel;
	
	public GUIStyle			styleGiftCounter;
	public Vector2			offsetGiftCounter;
	
	public GUIStyle			styleProgressCounter;
	public Vector2			offsetProgressCounter;
	
	public AudioClip		soundLevelUp;
	public AudioClip		soundXP;
	public AudioClip		soundGold;
	
	public float			maxSizeFactor;
	public float			wayFlyingXP;
	
	private float 			bellCounter;
	private float			barFillSpeed;
	
	/// <summary>
	/// Sum of all XP added since the last GetAndResetTrackXP call.
	/// </summary>
	private int				trackXP;
	
	private static Progress instance;
	
	public static float visibleXp = 0.0f;
	
	public static int level
	{
		get;
		protected set;
	}
	public static int xp
	{
		get;
		protected set;
	}
	public static float progress
	{
		get;
		protected set;
	}
	public static int money 
	{ 
		get; 
		protected set; 
	}
	public static int moneyTotal
	{
		get;
		protected set;
	}
	
	private void Awake ()
	{
		instance = this;
		DontDestroyOnLoad(this);
		
		Savegame.AddClass(this);
	}

	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public static void AddXP(int _xp)
	{
		if (_xp == 0) // do not float no ZERO!
			return;
		
		GameObject go = new GameObject();
		FlyingXP xpFlyer = (FlyingXP)go.AddComponent(typeof(FlyingXP));
		
		Vector2 start = Game.WorldToScreenPoint(Vector3.zero);
		start.y += instance.offsetFlyingXP;
		
		xp += _xp;
		instance.trackXP += _xp;
				
		// At most one level is gained per call, and any surplus stays in xp. Example: at level 0
		// the threshold is 60, so adding 70 gives level 1 with 10 left.
		if (xp >= instance.GetXpForLevel(level+1)) 
		{
			xp -= instance.GetXpForLevel(level+1);
			level++;
			
			// Tested on the level after the new one: it passes for every value under 20, for each
			// multiple of 10 and for multiples of 5 below 50. Reaching level 44 tests 45 and
			// passes; reaching 54 tests 55 and does not.
			if (level+1 < 20 || ((level + 1) % 10) == 0 || (((level + 1) % 5) == 0 && (level + 1) < 50))
			{
				// Divides play time by 60, rounded to hundredths: 90 becomes Round(150) * 0.01 =
				// 1.5.
				float minutes = Mathf.Round(DayManager.totalPlayTime / 0.6f) * 0.01f;
				FlurryHandler.LogEvent("Level " + (level+1).ToString(), "playedMinutes", minutes.ToString());
				Tutorial.OnAction(ActionType.levelUp);
				
				DecoShop.CountNew();
			}
			
			instance.audio.PlayOneShot(instance.soundLevelUp);
		}
		else 
		{
			instance.audio.PlayOneShot(instance.soundXP);
		}
		
		// Fraction of the way to the next level: 30 XP at level 0 gives 30 / 60 = 0.5.
		visibleXp = Mathf.Clamp01((float)xp / (float)instance.GetXpForLevel(level+1));
		
		xpFlyer.Setup(_xp, start, instance.wayFlyingXP, instance.timeFlyingXP, instance.styleStar);
	}
	
	private int GetXpForLevel(int _level)
	{
		// XP needed to climb from _level - 1 to _level: 60 for level 1, 75 for level 2.
		return 55 + 5 * (_level * _level);
	}
	
	public override string GetSaveData () 
	{	
		string data = string.Empty;
		data += xp.ToString();
		data += "|";
		data += level.ToString();
		data += "|";
		data += money.ToString();
		data += "|";
		data += moneyTotal.ToString();
		return data;
	}
	
	public override void SetSaveData(char _version, string _in)
	{
		// Savegame.Load passes version zero when no file exists, so the defaults stay. Versions
		// other than '1' are ignored by the switch.
		if (_version == 0 || string.IsNullOrEmpty(_in))
			return;

		switch (_version) 
		{
			case '1':
			{
				string[] values = _in.Split('|');
				xp = System.Convert.ToInt32(values[0]);
				level = System.Convert.ToInt32(values[1]);
				money = System.Convert.ToInt32(values[2]);
				moneyTotal = System.Convert.ToInt32(values[3]);
                DecoShop.CountNew();
                visibleXp = Mathf.Clamp01((float)xp / (float)instance.GetXpForLevel(level+1));
				break;
			}
			
			default:
			{
				break;
			}
		}		
	}

	public int GetAndResetTrackXP()
	{
		int result = trackXP;
		trackXP = 0;
		return result;
	}
	
	public static void AddMoney(int _value)
	{
		money += _value;
		
		if (_value > 0)
		{
			instance.audio.PlayOneShot(instance.soundGold);
			moneyTotal += _value;
			ActionCounter.OnMoney(_value);
		}
	}
	
	public static bool SpendMoney(int _value)
	{
		if (money >= _value)
		{
			money -= _value;
			return true;
		}
			
		return false;
	}
}
