/*
 * Serializable settings for one tutorial step: the action it waits for, what to highlight or show,
 * which buttons are enabled and how long before its popup appears.
 */
using UnityEngine;

[System.Serializable]
public class TutState
{
	public ActionType			requiredAction;
	public string				loca;
	public string				highlightedItem;
	public TutorialAction		tutorialAction;
	public Inventory.ItemTab	inventoryTab;
	public ParticleSystem		particles;
	public TutorialTarget		target;
	public bool					pretendInactive;
	public bool					inTutorialBox = true;
	public bool					btnBackActive;
	public bool					btnShopActive;
	public bool					btnAchievementsActive;
	public bool					btnClockoutActive;
	public bool					btnMapActive;
	public float				popupDelay = 2f;
}
