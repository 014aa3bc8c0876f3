/*
 * Drives the in-app shop through the scene and through ItemStore directly, with the plug-in
 * answering by UnitySendMessage. Purchases fail unless a test sets StorePlugin.paid, which Reload
 * resets to false before each test. Answers reach the store one frame later, so most steps call
 * OnBuy or RestoreTransactions and then advance with Host.Frame or Host.Run before asserting.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using StorePlugin = com.brinoza.tools.amazon.ItemStore;

public class StoreTests : GameTest
{
	[Fact]
	public void ShopValidatesItsRowsAndSetsTheParkByOwnedAmounts ()
	{
		// Owned amounts saved by an earlier session; after validation the park holds exactly the
		// owned animals, so the pony added below is taken away again.
		PlayerPrefs.SetString("ItemStore", "animal_pig;1;");
		PlayerPrefs.SetString("ItemStoreKey", "key");
		ParkManager.AddAvailableAnimalType(AnimalType.pony);
		Program.BuildScene();
		Host.Frame();
		// Validation is not done after the first frame; the rows are checked after a further
		// second.
		Assert.False(Store.GetItem(AnimalType.goat).validated);

		Host.Run(1f);
		Assert.True(Store.GetItem(AnimalType.goat).validated);
		Assert.Equal(2, Store.numItemsAvailable);
		Assert.True(ParkManager.IsAnimalAvailable(AnimalType.pig));
		Assert.False(ParkManager.IsAnimalAvailable(AnimalType.pony));

		HUD.OpenPopup(PopupType.box_store);
		Host.Frame();
		Assert.Contains(GUI.drawn, _line => _line.EndsWith(" A goat for the park.\\nIt eats everything."));
		Assert.Contains(GUI.drawn, _line => _line.EndsWith(" [icon_goat]"));

		// A drag locks the buttons; the rows fit the screen, so nothing scrolls.
		Store store = GameObject.Find("ItemStore").GetComponent<Store>();
		// Holding the button and moving 200 pixels counts as a drag.
		Input.mouseButton = true;
		Input.mousePosition = new Vector3(640f, 300f, 0f);
		Host.Frame();
		Input.mousePosition = new Vector3(640f, 500f, 0f);
		Host.Frame();
		Assert.True(store.buttonLocked);
		Assert.Equal(0f, store.scrolling);

		HUD.ClosePopup(PopupType.box_store);
		Host.Frame();
		Assert.Empty(GUI.drawn);
	}

	[Fact]
	public void BuyingUnlocksOnlyWhatIsPaidOneAtATime ()
	{
		Program.BuildScene();
		Host.Run(1f);
		HUD.OpenPopup(PopupType.box_store);

		// Unpaid, the answer is FAILED: nothing is bought, the transaction lock is released and
		// the popup closes.
		Store.OnBuy(AnimalType.pony);
		Host.Frame();
		Assert.False(Store.GetItem(AnimalType.pony).bought);
		Assert.False(Store.activeTransactions);
		Assert.Equal(PopupType.none, HUD.GetActivePopup());

		StorePlugin.paid = true;
		Store.OnBuy(AnimalType.pony);
		// While the pony purchase is open, a second purchase does not start.
		Store.OnBuy(AnimalType.pig);
		Assert.True(Store.GetItem(AnimalType.pony).buyActive);
		Assert.False(Store.GetItem(AnimalType.pig).buyActive);
		Host.Frame();

		Assert.True(Store.GetItem(AnimalType.pony).bought);
		Assert.False(Store.GetItem(AnimalType.pig).bought);
		Assert.True(ParkManager.IsAnimalAvailable(AnimalType.pony));
		Assert.Equal(2, Store.numItemsAvailable);
		// The pony is counted on top of the earlier available items.
		Assert.Equal(1, Logged("Analytics: IAP (pony = 0)"));
	}

	[Fact]
	public void PurchasesBeforeTheLoadGoToThePlayerPrefsList ()
	{
		Program.BuildScene();
		// With the Game object inactive the savegame is not loaded, so a paid goat is not given to
		// the park but remembered in the PlayerPrefs list.
		GameObject.Find("Game").SetActive(false);
		Host.Run(1f);

		StorePlugin.paid = true;
		Store.OnBuy(AnimalType.goat);
		Host.Frame();
		Assert.False(ParkManager.IsAnimalAvailable(AnimalType.goat));
		Assert.Equal(new List<AnimalType> { AnimalType.goat }, Store.GetSavedPurchasedAnimals());

		// Unknown names and bare numbers are logged and skipped, the empty entry is dropped, and
		// order is kept.
		PlayerPrefs.SetString("PurchasedInApps", "pony|unicorn|7||goat");
		Assert.Equal(new List<AnimalType> { AnimalType.pony, AnimalType.goat }, Store.GetSavedPurchasedAnimals());
		Assert.Equal(1, Logged("unicorn is not a member of AnimalType"));
		Assert.Equal(1, Logged("7 is not an underlying value of AnimalType"));
	}

	[Fact]
	public void RestoreBringsBackWhatWasPaidOrGivesUpAfter20Seconds ()
	{
		Program.BuildScene();
		Host.Run(1f);
		StorePlugin.paid = true;
		Store.OnBuy(AnimalType.goat);
		Host.Frame();
		ParkManager.RemoveAvailableAnimalType(AnimalType.goat);

		// The plug-in answers with every id it recorded as paid; the goat comes back and
		// validation starts anew.
		Store.RestoreTransactions();
		Assert.True(Store.activeTransactions);
		Assert.False(Store.GetItem(AnimalType.goat).validated);
		Host.Frame();
		Assert.False(Store.activeTransactions);
		Assert.True(Store.GetItem(AnimalType.goat).bought);
		Assert.True(ParkManager.IsAnimalAvailable(AnimalType.goat));
		Assert.Equal(2, Store.numItemsAvailable);

		// No answer reaches the store: the lock is released by the fallback.
		GameObject.Find("ItemStore").name = "Elsewhere";
		Store.RestoreTransactions();
		Host.Run(19f);
		Assert.True(Store.activeTransactions);
		// The lock holds at 19 seconds and is gone by 20.5, so the fallback fires at about 20.
		Host.Run(1.5f);
		Assert.False(Store.activeTransactions);
	}

	/// <summary>
	/// Built inactive so ENCRYPTION and the items are set before activation starts the component;
	/// coins is consumable, pony is not.
	/// </summary>
	private static ItemStore NewItemStore (string _name, bool _encryption)
	{
		GameObject gameObject = new GameObject(_name);
		gameObject.SetActive(false);
		ItemStore store = gameObject.AddComponent<ItemStore>();
		store.ENCRYPTION = _encryption;

		foreach (string productId in new string[] { "coins", "pony" })
		{
			StoreItemComponent product = new GameObject(productId).AddComponent<StoreItemComponent>();
			product.amazonSKU = productId;
			product.Consumable = productId == "coins";
			store.AvailableItems.Add(product.gameObject);
		}

		gameObject.SetActive(true);
		Host.Frame();
		return store;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ItemStoreCountsAndKeepsPurchasedAmounts (bool _encryption)
	{
		ItemStore store = NewItemStore("Store", _encryption);
		// Only validated products are listed; validation finishes within half a second.
		Assert.Empty(store.GetAvailableProducts());
		Assert.Equal(2, store.GetAvailableProductsWithoutValidation().Count);
		Host.Run(0.5f);
		Assert.Equal(2, store.GetAvailableProducts().Count);
		Assert.False(store.IsValidatingItems);
		Assert.Null(store.FindProduct("unicorn"));
		Assert.Same(store.GetAvailableProducts()[0], store.FindProduct(store.GetAvailableProducts()[0].ProductId));

		StorePlugin.paid = true;
		foreach (string productId in new string[] { "coins", "coins", "pony", "pony" })
		{
			// Each paid purchase starts, and any further purchase while it is open is refused
			// until the frame delivers the answer.
			Assert.True(store.PurchaseItem(productId, (_id, _valid) => { }));
			Assert.False(store.PurchaseItem("pony", (_id, _valid) => { }));
			Host.Frame();
		}
		// Coins, consumable, count every purchase; the pony stays at one.
		Assert.Equal(2, store.GetProductAmount("coins"));
		Assert.Equal(1, store.GetProductAmount("pony"));

		store.OnReduceItemAmount("coins", 1);
		store.OnReduceItemAmount("coins", -1);
		Assert.Equal(1, store.GetProductAmount("coins"));
		// With encryption the stored string must not show the plain id.
		Assert.Equal(_encryption, !PlayerPrefs.GetString("ItemStore").Contains("coins"));

		// A second store reads the same PlayerPrefs, so the amounts survive; -1 here takes the
		// last coin.
		ItemStore later = NewItemStore("Later", _encryption);
		Assert.Equal(1, later.GetProductAmount("coins"));
		Assert.Equal(1, later.GetProductAmount("pony"));
		later.OnReduceItemAmount("coins", -1);
		Assert.Equal(0, later.GetProductAmount("coins"));
	}
}
