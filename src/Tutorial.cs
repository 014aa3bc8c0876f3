using UnityEngine;

public enum ActionType
{
	none,
	levelUp
}

public enum TutorialAction
{
	none
}

public enum TutorialTarget
{
	none
}

public class Inventory
{
	public enum ItemTab
	{
		none
	}
}

/// <summary>
/// Walks through its states; each one is done when its required action happens.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public TutState[]		states;
	public int				actState;
	
	private static Tutorial	instance;
	
	void Awake ()
	{
		instance = this;
	}
	
	public static void OnAction(ActionType _action)
	{
		if (instance.actState < instance.states.Length && instance.states[instance.actState].requiredAction == _action)
			instance.actState++;
	}
}
