/// <summary>
/// Adds up what the player did.
/// </summary>
public static class ActionCounter
{
	public static int money
	{
		get;
		private set;
	}
	
	public static void OnMoney(int _money)
	{
		money += _money;
	}
}
