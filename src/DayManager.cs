using UnityEngine;

public class DayManager : MonoBehaviour
{
	/// <summary>
	/// Seconds played in all.
	/// </summary>
	public static float totalPlayTime
	{
		get;
		protected set;
	}
	
	void Update ()
	{
		totalPlayTime += Time.deltaTime;
	}
}
