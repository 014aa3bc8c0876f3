/*
 * Runs the in-app shop: Start builds one row per product, Update polls the item store until every
 * row validates, and Draw shows each row as bought, offline, busy or buyable. Start must run
 * before Update or Draw, since it sets the static instance, the row list and the layout rects that
 * the static methods read. A buy goes from Draw to a focus request, then OnGetFocus, OnBuy and the
 * OnPurchaseComplete callback. A restore goes from RestoreTransactions to OnRestoreComplete, with
 * StopRestore as a timeout. activeTransactions allows only one purchase or restore at a time, and
 * while the savegame is not loaded, owned animals go to a '|'-separated PlayerPrefs string instead
 * of the park.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


/// <summary>
/// Most members are static and reach per-window state through instance, which Start sets; with more
/// than one Store, the one that starts last is the one they use.
/// </summary>
public class Store : IScrollableWindow
{
    public GUIStyle styleGroup;
    public GUIStyle styleFrame;
    public GUIStyle styleIcon;
    public GUIStyle styleBought;
    public GUIStyle styleButton;
    public GUIStyle styleButtonInactive;
    public GUIStyle styleOffline;
    /// <summary>
    /// Busy steps per second: busyCounter grows by busySpeed times the frame time, so 1.5 cycles
    /// through the four busy strings about every 2.7 s.
    /// </summary>
    public float busySpeed = 1.5f;

    /// <summary>
    /// Rows in product order; a row's index fixes its vertical position, and rows are only
    /// appended, never removed or reordered.
    /// </summary>
    private static List<StoreItemInfo> items;
    private static Store instance;
    /// <summary>
    /// Filled in Start with zero to three dots; busyIndex picks the one to show.
    /// </summary>
    private static string[] busyStrings = new string[4];
    /// <summary>
    /// Index of the row whose buy button was pressed, read by OnGetFocus.
    /// </summary>
    private int selected;

    private Rect rectIcon;
    private Rect rectFrame;
    private Rect rectBought;
    private Rect rectButton;

    /// <summary>
    /// Fractional animation position from 0 up to 4; its integer part becomes busyIndex.
    /// </summary>
    private float busyCounter;

    /// <summary>
    /// Validated rows not yet bought; recounted from scratch after a purchase or restore, but
    /// incremented row by row during the Update poll.
    /// </summary>
    public static int numItemsAvailable
    {
        get;
        protected set;
    }

    public static bool fullVersion
    {
        get;
        protected set;
    }

    /// <summary>
    /// ItemStore component on the same GameObject, fetched in Start; every product query, purchase
    /// and restore goes through it.
    /// </summary>
    public static ItemStore store
    {
        get;
        protected set;
    }

    /// <summary>
    /// Set while a purchase or restore is pending; OnBuy and RestoreTransactions return early while
    /// it is set, and the callbacks or StopRestore clear it.
    /// </summary>
    public static bool activeTransactions
    {
        get;
        protected set;
    }

    /// <summary>
    /// Ends the Update poll once true; only Start sets it back to false.
    /// </summary>
    private static bool allItemsValidated;
    private static int busyIndex;
    /// <summary>
    /// Handle to the running StopRestore timeout so OnRestoreComplete can stop it; null when none
    /// runs.
    /// </summary>
    private static IEnumerator stopRestoreRoutine;


    private void Start()
    {
        instance = this;

        // Set to true, so every row is drawn as bought and no buy button shows.
        fullVersion = true;

        busyStrings[0] = string.Empty;
        busyStrings[1] = ".";
        busyStrings[2] = ". .";
        busyStrings[3] = ". . .";

        // Each rect takes its position from the style margin and its size from the style's fixed
        // size, relative to the row group it is drawn in.
        rectFrame = new Rect(styleFrame.margin.left, styleFrame.margin.top, styleFrame.fixedWidth, styleFrame.fixedHeight);
        rectIcon = new Rect(styleIcon.margin.left, styleIcon.margin.top, styleIcon.fixedWidth, styleIcon.fixedHeight);
        rectBought = new Rect(styleBought.margin.left, styleBought.margin.top, styleBought.fixedWidth, styleBought.fixedHeight);
        rectButton = new Rect(styleButton.margin.left, styleButton.margin.top, styleButton.fixedWidth, styleButton.fixedHeight);

        store = GetComponent<ItemStore>();

        // Rows are built from the unvalidated product list so the shop can draw before the store
        // responds.
        IList<StoreItemComponent> initialItems = store.GetAvailableProductsWithoutValidation();
        items = new List<StoreItemInfo>(initialItems.Count);

        // Centres each row: a scaled width of 1024 and a row width of 800 give x = (1024 - 800) *
        // 0.5 = 112.
        float posX = (GuiScaling.scaledWidth - instance.styleGroup.fixedWidth) * 0.5f;

        foreach (var component in initialItems)
        {
            StoreItemEx storeComponent = (StoreItemEx)component;
            var info = new StoreItemInfo();

            info.locaTitle = LocaManager.GetString(storeComponent.NameLocaId);
            info.locaDesc = LocaManager.GetString(storeComponent.DescriptionLocaId);
            info.locaPrice = LocaManager.GetString(storeComponent.priceLocaId);
            info.icon = storeComponent.Icon;
            info.animal = storeComponent.animalType;
            info.validated = false;

            // Until validation, bought mirrors what the park has already unlocked, so owned
            // animals show as bought even offline.
            bool bought = ParkManager.IsAnimalAvailable(info.animal);
            info.bought = bought;
            info.productID = storeComponent.ProductId;

            // Row y is the top margin plus one pitch per row already added: with top margin 10,
            // height 100 and bottom margin 20, the third row (Count 2) starts at 10 + 2 * 120 =
            // 250.
            info.rect = new Rect(posX, instance.styleGroup.margin.top + items.Count * (instance.styleGroup.fixedHeight + instance.styleGroup.margin.bottom), instance.styleGroup.fixedWidth, instance.styleGroup.fixedHeight);

            items.Add(info);
        }

        // Group height ends after the last row; with no products items[-1] throws.
        instance.rectGroup = new Rect(0, 0, GuiScaling.scaledWidth, items[items.Count - 1].rect.y + instance.styleGroup.fixedHeight + instance.styleGroup.margin.bottom);

        // Update fills in validated, bought and the available count as products respond.
        allItemsValidated = false;
        numItemsAvailable = 0;
    }

    protected override void Update()
    {
        base.Update();

        busyCounter += busySpeed * Time.deltaTime;

        // Wrapping at the string count keeps the cast index within 0 to 3: 3.9 casts to 3, while
        // 4.05 wraps to 0.
        if (busyCounter >= busyStrings.Length)
            busyCounter = 0;

        busyIndex = (int)instance.busyCounter;

        // Polls until every row matches a valid product, then unlocks or removes each animal by
        // its owned amount.
        if (!allItemsValidated)
        {
            IList<StoreItemComponent> availableItems = store.GetAvailableProducts();
            // A count mismatch keeps the poll running; a row that finds its match only after other
            // products clears the flag again, so finishing can take one more frame.
            allItemsValidated = availableItems.Count == items.Count;

            for (int i = 0; i < items.Count; i++)
            {
                // Rows validated in an earlier frame are skipped, so their park update and note
                // count are not repeated.
                if (!items[i].validated)
                {
                    for (int j = 0; j < availableItems.Count; j++)
                    {

                        // Rows and products are matched by animal type, not by product id.
                        if (((StoreItemEx)availableItems[j]).animalType == items[i].animal)
                        {
                            if (availableItems[j].IsValid)
                            {
                                // Owned quantity from the store; above zero counts as bought.
                                int amount = store.GetProductAmount(availableItems[j].ProductId);
                                items[i].validated = true;
                                items[i].bought = amount > 0;

                                // Counts unbought validated items for the shop note.
                                if (!items[i].bought) //only show the store note if there is an item to buy
                                    numItemsAvailable++;

                                if (amount > 0)
                                {
                                    ParkManager.AddAvailableAnimalType(items[i].animal);
                                }
                                else
                                {
                                    ParkManager.RemoveAvailableAnimalType(items[i].animal);
                                }

                            }
                            else
                                allItemsValidated = false;

                            // Stops at the first product with this row's animal, valid or not.
                            break;
                        }
                        else
                            allItemsValidated = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Showing the window restarts the busy dots from the empty string; hiding changes nothing.
    /// </summary>
    public static void OnShow(bool _show)
    {
        if (!_show)
            return;

        instance.busyCounter = 0f;
    }

    public static void Draw(float _fade)
    {
        // _fade sets the alpha of everything drawn; GUI.color is reset to white at the end so
        // later GUI calls are not tinted.
        GUI.color = new Color(1f, 1f, 1f, _fade);

        // A copy is shifted by the scroll offset, so the stored layout stays unscrolled; row rects
        // are relative to this group.
        Rect rectGroup = new Rect(instance.rectGroup);
        rectGroup.y += instance.scrolling;
        GUI.BeginGroup(rectGroup);

        for (int i = 0; i < items.Count; i++)
        {
            GUI.BeginGroup(items[i].rect);

            GUI.Label(instance.rectFrame, items[i].locaDesc, instance.styleFrame);

            // The shared icon style gets its background swapped per row before drawing, so it ends
            // up holding the last row's icon.
            instance.styleIcon.normal.background = items[i].icon;
            GUI.Label(instance.rectIcon, string.Empty, instance.styleIcon);

            // Drawing order sets priority: bought, offline price, busy dots, then the live buy
            // button.
            if (fullVersion || items[i].bought)
            {
                GUI.DrawTexture(instance.rectBought, instance.styleBought.normal.background);
            }
            else if (!store.isOnline)
            {
                GUI.Label(instance.rectButton, items[i].locaPrice, instance.styleButtonInactive);
            }
            else if (!items[i].validated || items[i].buyActive)
            {
                // Every waiting row uses the same busyIndex, so their dots move in step.
                GUI.Label(instance.rectButton, busyStrings[busyIndex], instance.styleButtonInactive);
            }
            else if (GUI.Button(instance.rectButton, items[i].locaPrice, instance.styleButton))
            {
                // The buy runs later in OnGetFocus, after the focus manager hands focus to this
                // window.
                if (!instance.buttonLocked)
                {
                    instance.selected = i;
                    FocusManager.RequestFocus(instance.gameObject);
                }
            }

            GUI.EndGroup();
        }

        GUI.EndGroup();

        GUI.color = Color.white;
    }

    /// <summary>
    /// Appends a row below the last and regrows the group rect with the same layout math as Start;
    /// unlike Start it sets no validated, bought or productID.
    /// </summary>
    private void AddItem(StoreItemEx _product)
    {
        float posX = (GuiScaling.scaledWidth - instance.styleGroup.fixedWidth) * 0.5f;

        StoreItemInfo product = new StoreItemInfo();

        product.locaTitle = LocaManager.GetString(_product.NameLocaId);
        product.locaDesc = LocaManager.GetString(_product.DescriptionLocaId);
        product.locaPrice = LocaManager.GetString(_product.priceLocaId);
        product.icon = _product.Icon;
        product.animal = _product.animalType;

        product.rect = new Rect(posX, instance.styleGroup.margin.top + items.Count * (instance.styleGroup.fixedHeight + instance.styleGroup.margin.bottom), instance.styleGroup.fixedWidth, instance.styleGroup.fixedHeight);

        items.Add(product);

        instance.rectGroup = new Rect(0, 0, GuiScaling.scaledWidth, items[items.Count - 1].rect.y + instance.styleGroup.fixedHeight + instance.styleGroup.margin.bottom);
    }

    /// <summary>
    /// It always clears the selection and releases focus, whether or not a buy was started.
    /// </summary>
    public void OnGetFocus()
    {
        // selected is -1 when nothing was pressed.
        if (selected >= 0)
            OnBuy(items[selected].animal);

        instance.selected = -1;
        FocusManager.ReleaseFocus();
    }

    /// <summary>
    /// Gives the savegame an empty string.
    /// </summary>
    public override string GetSaveData()
    {
        string data = string.Empty;

        return data;
    }

    public override void SetSaveData(char _version, string _in)
    {
        // Version 0 means no save file existed and empty input means nothing was stored; both
        // return at once, and version '1' reads nothing either.
        if (_version == (char)0 || string.IsNullOrEmpty(_in))
            return;

        switch (_version)
        {
            case '1':
                {

                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Linear search returning the first row with that animal, or null if none.
    /// </summary>
    public static StoreItemInfo GetItem(AnimalType _animal)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].animal == _animal)
                return items[i];
        }

        return null;
    }

    /// <summary>
    /// Only one purchase at a time; always returns false, even when the purchase starts.
    /// </summary>
    public static bool OnBuy(AnimalType _animal)
    {
        if (activeTransactions)
            return false;

        StoreItemInfo info = GetItem(_animal);

        // purchase the item specified
        if (store.PurchaseItem(info.productID, instance.OnPurchaseComplete))
        {
            info.buyActive = true;
            activeTransactions = true;
        }

        return false;
    }


    /// purchase was successful - the product has been unlocked for the user
    private void OnPurchaseComplete(string _productId, bool _valid)
    {
        // Rescans every valid product, not only the one bought, so any row whose owned amount
        // changed is updated.
        IList<StoreItemComponent> availableItems = store.GetAvailableProducts();
        for (int i = 0; i < availableItems.Count; i++)
        {
            if (!availableItems[i].IsValid)
                continue;

            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].animal == ((StoreItemEx)availableItems[i]).animalType)
                {
                    items[j].validated = true;
                    // Comparing bought before and after makes the unlock and analytics event fire
                    // only on the change from not owned to owned.
                    bool bought = items[j].bought;
                    items[j].bought = store.GetProductAmount(availableItems[i].ProductId) > 0;
                    if (items[j].bought && !bought)
                    {
                        // Before the savegame is loaded the park cannot take animals, so the
                        // purchase goes to PlayerPrefs.
                        if (Savegame.loaded)
                        {
                            ParkManager.AddAvailableAnimalType(((StoreItemEx)availableItems[i]).animalType);
                            FlurryHandler.LogEvent("IAP", ((StoreItemEx)availableItems[i]).animalType.ToString(), Progress.level.ToString());
                        }
                        else
                        {
                            // The whole PlayerPrefs list is read, appended to and written back.
                            var animals = GetSavedPurchasedAnimals();
                            animals.Add(((StoreItemEx)availableItems[i]).animalType);
                            SetSavedPurchasedAnimals(animals);
                            FlurryHandler.LogEvent("IAP", ((StoreItemEx)availableItems[i]).animalType.ToString(), "-1");
                        }
                    }
                    // Clears the busy state of every matched valid row, not only the row that was
                    // bought.
                    items[j].buyActive = false;

                    
                    break;
                }
            }
        }

        // Closes the shop popup so the result is seen.
        if (HUD.GetActivePopup() == PopupType.box_store)
            HUD.ClosePopup(PopupType.box_store);

        numItemsAvailable = 0;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].validated && !items[i].bought)
                numItemsAvailable++;
        }

        Store.activeTransactions = false;
    }

    /// restores any transactions done by the user for this application
    /// the callback provides an array of all previously purchased and valid productIds
    public static void RestoreTransactions()
    {
        if (activeTransactions)
            return;

        // Every row is then marked unvalidated and unbought, so each one shows busy dots until the
        // callback reports ownership, unless fullVersion is set.
        Store.store.RestoreTransactions(instance.OnRestoreComplete);
        for (int i = 0; i < items.Count; i++)
        {
            items[i].validated = false;
            items[i].bought = false;
        }

        activeTransactions = true;

        // Kept so OnRestoreComplete can cancel this timeout.
        stopRestoreRoutine = StopRestore();
        instance.StartCoroutine(stopRestoreRoutine);
    }

    /// <summary>
    /// Releases the transaction lock after 20 s if the restore callback never arrives.
    /// </summary>
    private static IEnumerator StopRestore()
    {
        yield return new WaitForSeconds(20f);

        activeTransactions = false;
        stopRestoreRoutine = null;
    }

    /// triggered after the restore is complete. provides an array of valid productIds that were restored for the user account
    public void OnRestoreComplete(string[] _productIds)
    {
        IList<StoreItemComponent> availableItems = store.GetAvailableProducts();

        // Saved list can pick up repeat entries here, since Add does not check for duplicates.
        var animals = GetSavedPurchasedAnimals();

        // Every available product, valid or not, is applied: owned ones are unlocked and unowned
        // ones removed, in the park when the savegame is loaded and in the saved list otherwise.
        for (int i = 0; i < availableItems.Count; i++)
        {
            StoreItemEx itemTemp = (StoreItemEx)availableItems[i];
            int amount = store.GetProductAmount(itemTemp.ProductId);
            if (Savegame.loaded)
            {
                if (amount > 0)
                {
                    ParkManager.AddAvailableAnimalType(itemTemp.animalType);
                }
                else
                {
                    ParkManager.RemoveAvailableAnimalType(itemTemp.animalType);
                }
            }
            else
            {
                if (amount > 0)
                {
                    animals.Add(itemTemp.animalType);
                }
                else
                {
                    // List.Remove drops only the first matching entry.
                    animals.Remove(itemTemp.animalType);
                }
            }

            // Passes the owned amount, so the row's bought becomes amount > 0.
            SetValidated(itemTemp.animalType, amount);
        }

        if (!Savegame.loaded)
            SetSavedPurchasedAnimals(animals);

        numItemsAvailable = 0;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].validated && !items[i].bought)
                numItemsAvailable++;
        }

        Store.activeTransactions = false;

        // Stopping the timeout keeps it from clearing a lock set by a later transaction.
        if (stopRestoreRoutine != null)
        {
            instance.StopCoroutine(stopRestoreRoutine);
            stopRestoreRoutine = null;
        }
    }

    private static void SetValidated(AnimalType _type, int _count)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].animal == _type)
            {
                items[i].validated = true;

                // A negative count marks the row validated but leaves bought unchanged.
                if (_count >= 0)
                    items[i].bought = _count > 0;

                return;
            }
        }
    }

    /// <summary>
    /// Lets other GUI code show the same dot animation as the shop rows.
    /// </summary>
    public static string GetBusyString()
    {
        return busyStrings[busyIndex];
    }

    /// <summary>
    /// Reads '|'-separated enum names and skips unknown or undefined entries with an error log.
    /// </summary>
    public static List<AnimalType> GetSavedPurchasedAnimals()
    {
        var res = new List<AnimalType>();

        if (PlayerPrefs.HasKey("PurchasedInApps"))
        {
            // Split keeps empty pieces, such as the one from an empty stored string; the loop
            // skips them.
            var purchased = PlayerPrefs.GetString("PurchasedInApps").Split('|');

            for (int i = 0; i < purchased.Length; i++)
            {
                if (String.IsNullOrEmpty(purchased[i]))
                    continue;
                try
                {
                    // Enum.Parse also accepts numeric strings and turns them into values with no
                    // named member without throwing, which IsDefined then catches.
                    AnimalType t = (AnimalType)Enum.Parse(typeof(AnimalType), purchased[i]);
                    if (Enum.IsDefined(typeof(AnimalType), t))
                    {
                        res.Add(t);
                    }
                    else
                        Debug.LogError(purchased[i] + " is not an underlying value of AnimalType (Store)");
                }
                catch (ArgumentException)
                {
                    Debug.LogError(purchased[i] + " is not a member of AnimalType (Store)");
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Writes names joined by '|', with no trailing separator.
    /// </summary>
    public static void SetSavedPurchasedAnimals(List<AnimalType> _list)
    {
        var str = string.Empty;
        for (int i = 0; i < _list.Count; i++)
        {
            // Enum names are written, so a list of two types becomes first|second.
            str += _list[i].ToString();
            if (i+1 < _list.Count)
                str += "|";
        }

        // The whole key is overwritten with the new list.
        PlayerPrefs.SetString("PurchasedInApps", str);
    }
}
