using UnityEngine;

public class DecoShop : MonoBehaviour
{
	public int[]			unlockLevels;
	
	private static DecoShop	instance;
	
	/// <summary>
	/// Deco items that the level just reached unlocks.
	/// </summary>
	public static int numNew
	{
		get;
		protected set;
	}
	
	void Awake ()
	{
		instance = this;
	}
	
	public static void CountNew()
	{
		numNew = 0;
		
		foreach (int unlockLevel in instance.unlockLevels)
		{
			// Progress.level counts from 0, the shown level from 1.
			if (unlockLevel == Progress.level + 1)
				numNew++;
		}
	}
}
