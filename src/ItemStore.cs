/*
 * Runs in-app purchases for a list of product GameObjects. Init builds a dictionary keyed by each
 * StoreItemComponent's ProductId, queues every id for validation and loads saved amounts from
 * PlayerPrefs. Update sends one queued id at a time to ItemStoreConnection and sends nothing more
 * until OnProductValidated answers. Purchases and restores go out through the connection and come
 * back as ';'-separated string messages to the On... handlers, which change purchasedProducts and
 * write it back to PlayerPrefs, optionally encrypted. In the editor no connection is made;
 * coroutines wait one to three seconds and then call the same handlers with made-up messages.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using ItemStoreInterface;


//---------------------------------------------------------- STORE ITEM COMPONENT -

public  class StoreItemComponent : MonoBehaviour
{
	// identifiers in various stores
	public	string					appleSKU;
	public	string					amazonSKU;
	public	string					googleSKU;
 
	// the display information
	public	string					NameLocaId;
	public	string					DescriptionLocaId;
	public	string					priceLocaId;
	public	Texture2D				Icon;
	
	public	bool					Consumable;

	
	/// <summary>
	/// Dictionary key in ItemStore and the id sent to the store; it returns amazonSKU, and appleSKU
	/// and googleSKU play no part in it.
	/// </summary>
	public string ProductId
	{
		get { return amazonSKU; }
	}
	
	/// <summary>
	/// Cleared by InitForStore when ItemStore builds its dictionary and set by Validate once a
	/// validation answer names this id; GetAvailableProducts lists only items with it set.
	/// </summary>
	bool	validated;
	public bool  IsValid { get { return validated; } }
	
	public void InitForStore() { validated=false; }
	public void	Validate()	   { validated=true; }
}

//-------------------------------------------------------------- ITEM STORE CLASS -

public class ItemStore : MonoBehaviour
{
	/// <summary>
	/// When true, the saved amounts are encrypted with the random key kept under ITEMSTORE_KEY and
	/// stored as Base64 instead of plain text.
	/// </summary>
	public	bool	ENCRYPTION	= false;
		
	public	bool	isOnline;
	/// <summary>
	/// Set to true in the editor by Init and on device by OnBillingSupported; read through
	/// IsPurchasePossible.
	/// </summary>
	bool	bCanPurchase;
	
	public 	string	googleBillingFree;
	public 	string	googleBillingFull;
	
	string	googleBillingPublicKey;
	
	
	// list of all available items
	public List<GameObject>						AvailableItems = new List<GameObject>();
		
	
	// on purchase callback
	public delegate	void			OnPurchaseComplete	(string productId, bool valid);
			/// <summary>
			/// Non-null while a purchase is waiting for its answer; PurchaseItem refuses a new
			/// purchase until CallAndClearPurchaseCallback resets it.
			/// </summary>
			OnPurchaseComplete		purchaseCallback	= null;
	
	// on restore callback
	public delegate void			OnRestoreComplete	(string[] productIds);


		   OnRestoreComplete		onRestoreComplete	= null;
	
	// store all products
	Dictionary< string, StoreItemComponent >	storeItems				= null;
	
	// store all purchased products
	Dictionary< string, int >					purchasedProducts		= null;
	
	// the save game data
	static	char[]							MESSAGE_SEPARATOR		= new char[]{';'};
	/// <summary>
	/// PlayerPrefs keys: the save entry holds id;count; pairs, the key entry holds the random
	/// encryption key written on the first save.
	/// </summary>
	static  string  						ITEMSTORE_SAVE			= "ItemStore";
	static  string  						ITEMSTORE_KEY			= "ItemStoreKey";
	/// <summary>
	/// As 32 ASCII characters this gives a 32-byte cipher key once EncryptString converts it to
	/// bytes.
	/// </summary>
	static	int								ITEMSTORE_KEY_LENGTH	= 32;
	static	string							ASCIIList				= "abcdefghijklmnopqrstuvwxyz01234567890";
	
	
	// validation	
	ItemStoreConnection						itemStoreConnection		= null;
	
	public	bool					enumlateBoughtAll	= false;
	public	bool					enumlateOffline		= false;
	
	/// <summary>
	/// validationSent is true while one id waits for its answer; itemsToValidate holds the ids not
	/// yet sent and is set to null once the last answer arrives.
	/// </summary>
	bool				validationSent		= false;
	Stack<string>		itemsToValidate		= null;
	
	
	
	public bool		IsPurchasePossible { get { return bCanPurchase; } }
	
	// initialize with Start() not Awake() or it won't find a MonoBehaviour
	protected void Start()
	{
		googleBillingPublicKey = googleBillingFull;

		enumlateBoughtAll=false;
		enumlateOffline		= false;
		
		// Polls reachability every second while this component keeps running; enumlateOffline
		// makes it report offline whatever the network says.
		StartCoroutine( UpdateIsOnline() );
		
		Init ();	
	}
	
	// startup initialization...
	
	
	bool	initialized		= false;
	/// <summary>
	/// Runs only once; later calls return at the guard. Items without a StoreItemComponent are
	/// skipped, and two items with the same ProductId make Dictionary.Add throw.
	/// </summary>
	public void Init ()
	{  
		if ( initialized )
            return;
        initialized = true;
		
		// default options
		bCanPurchase	= false;
		purchaseCallback= null;
	
					
		purchasedProducts = new Dictionary< string, int >();

		
		// create item dictionary
		storeItems = new Dictionary< string, StoreItemComponent >();
		for ( int i=0; i<AvailableItems.Count; i++ )
		{
			StoreItemComponent itemComp = AvailableItems[i].GetComponent<StoreItemComponent>();
		
			if (itemComp != null)
			{
				itemComp.InitForStore();
				storeItems.Add( itemComp.ProductId, itemComp );
			}
		}
	
		
		// connect store to a store handler
		bool	supported	= true;
		
		// No connection is created in the editor, so the request paths below check
		// Application.isEditor before using itemStoreConnection.
		if (Application.isEditor)
		{
			Debug.LogWarning("ItemStore: running in Editor, no real payment available");
			bCanPurchase = true;
		}
		else
		{
			itemStoreConnection	= new ItemStoreConnection( gameObject.name );
		}	
		
		
		
		if (supported)
		{
			if (storeItems.Count > 0)
			{				
				// now validate every product
				itemsToValidate		= new Stack<string>();
				// A stack sends ids in reverse of the dictionary's enumeration order; resetting
				// validationSent lets Update send the first one on the next frame.
				foreach( KeyValuePair<string, StoreItemComponent> pair in storeItems )
				{
					itemsToValidate.Push( pair.Key );
				}
				
				validationSent		= false;
			}
		}
		else
		{
			// if no funcitonality is available, we simply flag all as known
			foreach( KeyValuePair<string, StoreItemComponent> pair in storeItems )
			{
				pair.Value.Validate();
			}
		}
		
		
		// Loaded after the dictionary exists, but saved ids are not checked against it.
		LoadProductIDs();
	}
	
	public static void ShowResoreResult(string[] productIds)
	{
		for (int i=0;i<productIds.Length;++i)
		{
			Debug.Log( "restored product: "+productIds[i] );
		}
	}
	
	/// <summary>
	/// Requeues every product for validation after startup, the same way Init does.
	/// </summary>
	public void	ForceValidation()
	{
		if (storeItems.Count > 0)
		{				
			// now validate every product
			itemsToValidate		= new Stack<string>();
			foreach( KeyValuePair<string, StoreItemComponent> pair in storeItems )
			{
				itemsToValidate.Push( pair.Key );
			}
			
			validationSent		= false;
	
		}	
	}
	
	
	
	
	
	
	// sends the queued ids one at a time; OnProductValidated marks each answer done
	void Update()
	{
		// One request at a time: with a pushed before b, one frame sends b, later frames return
		// here until b's answer clears validationSent, then a is sent.
		if (validationSent || itemsToValidate == null || itemsToValidate.Count == 0)
			return;
		
		validationSent	= true;
		string	productId	= itemsToValidate.Pop();
		
		if (Application.isEditor)
		{
			// In the editor the answer is simulated by calling OnProductValidated with the bare id
			// after one to three seconds.
			StartCoroutine( DelayedValidation(UnityEngine.Random.Range(1.0f, 3.0f), productId) );
		}
		else
		{
			itemStoreConnection.ValidateProductIds( new string[]{ productId } );
		}
	}
	
	IEnumerator UpdateIsOnline()
	{
		while (true)
		{
			NetworkReachability status	= Application.internetReachability;
			
			isOnline	= !enumlateOffline && (status!=NetworkReachability.NotReachable);
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	void OnDestroy()
	{
		if (itemStoreConnection != null)
		{
			itemStoreConnection.Destroy();
			itemStoreConnection = null;
		}
	}
	
	
	/// <summary>
	/// Stays true until the final answer has set the stack to null, so it covers both queued and
	/// in-flight ids.
	/// </summary>
	public bool		IsValidatingItems { get { return validationSent || itemsToValidate!=null; } }
	public bool		HasPurchasedItems { get { return (purchasedProducts.Count>0); } }
	
	/// <summary>
	/// Only one restore callback is kept; a second call replaces the first before its answer
	/// arrives.
	/// </summary>
	public void RestoreTransactions( OnRestoreComplete callback )
	{
		onRestoreComplete	= callback;
		
		if (Application.isEditor)
		{
			StartCoroutine( DelayedRestore(UnityEngine.Random.Range(1.0f, 3.0f)) );
		}
		else
		{
			itemStoreConnection.RestoreTransactions ();
		}
	}
	

	// string would be amazonPurchaseId if needed.
	public bool PurchaseItem(string productId, OnPurchaseComplete callback)
	{	
		// can't re-enter
		if (purchaseCallback!=null)
			return false;
	
		// Stored before the request goes out so OnPurchaseStateChanged can report to it; true
		// means only that the request was issued, false that an earlier purchase is still
		// unanswered.
		purchaseCallback	= callback;

		if (Application.isEditor)
		{
			StartCoroutine( DelayedPurchase(UnityEngine.Random.Range(1.0f, 3.0f), productId) );
		}
		else
		{
			itemStoreConnection.PurchaseItem(productId);
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Lists only items that have received a validation answer, in dictionary order.
	/// </summary>
	public IList< StoreItemComponent > GetAvailableProducts()
	{
		List< StoreItemComponent >	products = new List<StoreItemComponent>();
	
		foreach( KeyValuePair<string, StoreItemComponent> pair in storeItems )
		{
			if (pair.Value.IsValid)
			{
				products.Add( pair.Value );
			}
		}
		
		return products;
	}
	
	public IList< StoreItemComponent > GetAvailableProductsWithoutValidation()
	{
		if ( storeItems == null )
		{
			Debug.LogError("GetAvailableProductsWithoutValidation ERROR: store not initialized yet!");		
			return new List< StoreItemComponent >();
		}
		
		List< StoreItemComponent >	products = new List<StoreItemComponent>();
	
		foreach( KeyValuePair<string, StoreItemComponent> pair in storeItems )
		{
			products.Add( pair.Value );
		}
		
		return products;
	}
	
	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public StoreItemComponent FindProduct(string productId)
	{
		StoreItemComponent	product	= null;
		
		if (!storeItems.TryGetValue(productId, out product))
		{
			return null;
		}
		
		return product;
	}
	
	// how many items of this product was purchased alltogether
	public int	GetProductAmount( string productId )
	{
		// Non-consumables are stored as 1 once bought, so this reads 0 or 1 for them and the
		// remaining count for consumables.
		int		value = 0;
		
		if (purchasedProducts.TryGetValue( productId, out value ) )
		{
			return value;
		}
		
		return 0;
	}

	// called if an item was successful used
	// negative amount for reducing this items count
	public void OnReduceItemAmount(string productId, int difference)
	{
		// Only decreases are applied; zero or positive differences return here, so amounts only
		// grow through the store handlers.
		if (difference >= 0)
		{
			return;
		}

		ChangeProductAmount( productId, difference );
		
		// save all amounts to persistency
		SaveProductChange();
	}
	
	
	void OnBillingSupported(string message)
    {
		Debug.Log( "OnBillingSupported: " + message );

       // The message is compared with the literal text true; whichever branch runs, the block
       // below leaves bCanPurchase true.
       if ("true" == message)
		{
			bCanPurchase = true;
			
			Debug.Log("... billing is possible");
		}
		else
		{
			Debug.Log("... billing is NOT possible");
		}

		if (!bCanPurchase)
		{
			Debug.Log ("Amazon Billing Sandbox mode!");
			bCanPurchase = true;
		}
    }
	
	
	/// <summary>
	/// Handles messages of the form status;productId;..., for example PURCHASED;coins from
	/// DelayedPurchase.
	/// </summary>
	void OnPurchaseStateChanged(string message)
	{
		Debug.Log ("OnPurchaseStateChanged: "+message);
		
		// status, product id, unknown
		string[]	items = message.Split(MESSAGE_SEPARATOR);

		string		productId	= items[1];
		
		// find our StoreItemComponent
		StoreItemComponent	product	= null;
		
		// An id unknown to storeItems fails the pending purchase with an empty id before
		// returning.
		if (!storeItems.TryGetValue( productId, out product ) )
		{
			CallAndClearPurchaseCallback( string.Empty, false );
				
			if ("invalidSKU" == productId)
			{
				Debug.LogWarning ("product id = invalidSKU" );
			}
			else
			{
				Debug.LogError ("product id does not exist in storeItems list:"+productId );
			}
			
			return;
		}	
		
		// PURCHASED and OWNED both count as success; any other status fails the pending purchase.
		bool	valid		=	(( "PURCHASED" == items[0] ) ||
								 ( "OWNED" == items[0] ) );

		
		// purchasement success!
		if ( valid )
		{
			Debug.Log("purchasement successful: "+productId);
			
			// The amount is raised only while a purchase is pending, so a success answer with no
			// callback set changes nothing. Only PURCHASED, not OWNED, goes on to
			// TrackItemPurchasement.
			if (purchaseCallback != null)
			{
				Debug.Log("purchase SUCCESS: "+productId);
	
				ChangeProductAmount( productId, 1 );
				
				// save all amounts to persistency
				SaveProductChange();
			
				CallAndClearPurchaseCallback( productId, true );
				
				// track purchasment of product
				if ("PURCHASED" == items[0])
				{
					TrackItemPurchasement( productId );
				}
			}
		}
		else
		{
			Debug.Log("purchasement not successful: "+productId);
	
			CallAndClearPurchaseCallback( productId, false );
		}
	}
	
	/// <summary>
	/// The field is cleared after the call, so a PurchaseItem started from inside the callback is
	/// still rejected as re-entry.
	/// </summary>
	void CallAndClearPurchaseCallback(string _id, bool _valid)
	{
		if (purchaseCallback != null)
		{
			purchaseCallback( _id, _valid );	
		}
	
		purchaseCallback = null;
	}
	
	void OnRequestPurchase(string message)
	{
		Debug.Log ("OnRequestPurchase: "+message);
	}
	
	/// <summary>
	/// The message lists restored ids separated by ';'. Each adds 1 through ChangeProductAmount,
	/// which leaves an owned non-consumable unchanged but raises a consumable's count, and all
	/// amounts are saved once. An empty message reports null to the callback.
	/// </summary>
	void OnRestoreTransactions(string message)
	{
		Debug.Log ("OnRestoreTransactions: "+message);
		
		if (!string.IsNullOrEmpty(message))
		{
			string[]	idArray = message.Split(MESSAGE_SEPARATOR);
			
			for (int i=0;i<idArray.Length;++i)
			{
				ChangeProductAmount( idArray[i], 1 );
			}
			
			SaveProductChange();
			
			if (onRestoreComplete != null)
			{
				onRestoreComplete( idArray );
			}
		}
		else
		{
			if (onRestoreComplete != null)
			{
				onRestoreComplete( null );
			}
		}
	}
	
	
	
	/// <summary>
	/// The first ';'-field is the id; an unknown id is ignored but still counts as the answer.
	/// Clearing validationSent lets Update send the next id, and an empty stack is set to null so
	/// IsValidatingItems turns false.
	/// </summary>
	void OnProductValidated(string message)
	{
		Debug.Log ("OnProductValidated: "+message);
		
		if (!string.IsNullOrEmpty(message))
		{
			string[]	items		= message.Split(MESSAGE_SEPARATOR);
			string		productId	= null;
			
			productId	= items[0];
	
			StoreItemComponent	product	= null;
	
			if ((productId != null) && storeItems.TryGetValue( productId, out product ) )
			{
				product.Validate();
			}

		}
		
		
		// mark complete
		if (validationSent)
		{
			
			validationSent = false;	
			
			if ((itemsToValidate != null) && (itemsToValidate.Count==0))
			{
				itemsToValidate		= null;
			}			
		}
	}
	
	/// <summary>
	/// Consumables keep a running count: with 2 stored, a difference of -2 gives 0 and removes the
	/// entry, and a new entry is only created for a positive difference. Non-consumables are
	/// recorded as 1 on the first positive change and never lowered. Ids not in storeItems are
	/// ignored.
	/// </summary>
	void ChangeProductAmount( string productId, int difference )
	{
		StoreItemComponent	product	= null;
		
		if (!storeItems.TryGetValue( productId, out product ) )
		{
			return;
		}
		
		// pump amount:
		if (product.Consumable)
		{
			int		amount = 0;
			
			if (! purchasedProducts.TryGetValue( productId, out amount ) )
			{
				if (difference>0)
				{
					purchasedProducts.Add( productId, difference );
				}				
			}
			else
			{
				amount += difference;
				
				if (amount <= 0)
				{
					purchasedProducts.Remove( productId );
				}				
				else
				{
					purchasedProducts[ productId ] = amount;
				}
			}
		}
		else
		{
			// add product to known products
			if (difference>0 && !purchasedProducts.ContainsKey(productId))
			{
				purchasedProducts.Add( productId, 1 );
			}
		}		
	}
	
	void	TrackItemPurchasement( string productId )
	{
		StoreItemComponent	product	= null;
		
		if (!storeItems.TryGetValue( productId, out product ) )
		{
			Debug.LogError("purchased productId not found!");
			return;
		}
		
	}
		
	
	// -- save/load
	void	LoadProductIDs()
	{
		// Both entries are needed; SaveProductChange writes the key entry before the data, so any
		// save creates both.
		if (!PlayerPrefs.HasKey( ITEMSTORE_SAVE ) || !PlayerPrefs.HasKey( ITEMSTORE_KEY ))
		{
			Debug.Log( "no saved purchased products found in player prefs" );
			return;
		}	
		
		Debug.Log( "loading saved products..." );
		
		
		
		string	outData;
		
		if (ENCRYPTION)
		{
			// load encryption key from registry
			string	encKey	= PlayerPrefs.GetString( ITEMSTORE_KEY );
			
			string	inData	= PlayerPrefs.GetString( ITEMSTORE_SAVE );
						
			outData			= DecryptString(inData, encKey);
		}
		else
		{
			outData			= PlayerPrefs.GetString( ITEMSTORE_SAVE );
		}
		
		Debug.Log( "saved value: "+outData );
		
		
		
		// Example: a;2;b;1; splits into five parts because of the trailing ';', and 5/2 gives two
		// pairs, so the empty last part is dropped. Add throws on a repeated id and int.Parse on a
		// non-numeric count.
		string[]	outputProductIds = outData.Split( new char[]{';'} );
				
		int		productCount = outputProductIds.Length/2;
		
		for (int i=0;i<productCount;++i)
		{
			string	productId= outputProductIds[i*2+0];
			int		amount	 = int.Parse(outputProductIds[i*2+1]);
			
			purchasedProducts.Add( productId, amount );
		
			Debug.Log("Purchased: '"+productId+"' Amount: "+amount);
		}
	}
		
	/// <summary>
	/// Rewrites the whole dictionary each time as id;count; pairs. The key entry is created even
	/// when ENCRYPTION is off, so turning encryption on later finds a key.
	/// </summary>
	void	SaveProductChange()
	{
		if (!PlayerPrefs.HasKey( ITEMSTORE_KEY ))
		{
			string	encKey	= RandomString(ITEMSTORE_KEY_LENGTH);
			
			PlayerPrefs.SetString( ITEMSTORE_KEY, encKey );
		}

		StringBuilder		sb	= new StringBuilder();
				
		foreach( KeyValuePair<string, int> pair in purchasedProducts )
		{		
			sb.Append ( pair.Key );
			sb.Append (";");
			sb.Append ( pair.Value.ToString() );
			sb.Append (";");
		}
	
		if (ENCRYPTION)
		{
			// load encyption key from registry
			string	encKey	= PlayerPrefs.GetString( ITEMSTORE_KEY );

			string	outData	= EncryptString(sb.ToString(), encKey);


			PlayerPrefs.SetString ( ITEMSTORE_SAVE, outData );
		}
		else
		{
			PlayerPrefs.SetString ( ITEMSTORE_SAVE, sb.ToString() );
		}
	}
	
	
	
	/// <summary>
	/// Editor simulation: waits, then passes the bare id to OnProductValidated as a validation
	/// answer.
	/// </summary>
	IEnumerator DelayedValidation(float seconds, string productId)
	{
		Debug.Log ("DelayedValidation: "+seconds.ToString()+" for "+productId);
		yield return new WaitForSeconds(seconds);
		
		OnProductValidated(productId);
	}
	
	/// <summary>
	/// Editor simulation: always reports a PURCHASED answer for the requested id.
	/// </summary>
	IEnumerator DelayedPurchase(float seconds, string productId)
	{
		Debug.Log ("DelayedPurchase: "+seconds.ToString()+" for "+productId);
		yield return new WaitForSeconds(seconds);
		
		OnPurchaseStateChanged("PURCHASED;"+productId);
	}
	
	/// <summary>
	/// Calls OnRestoreTransactions once per product, so the restore callback fires once per product
	/// with a one-element array.
	/// </summary>
	IEnumerator DelayedRestore(float seconds)
	{
		Debug.Log ("DelayedRestore: "+seconds.ToString());
		yield return new WaitForSeconds(seconds);

		
		IList< StoreItemComponent >		items = GetAvailableProductsWithoutValidation();
		
		for (int i=0;i<items.Count;++i)
		{
			OnRestoreTransactions( items[i].ProductId );
		}
		
	}
	
	// -- encryption
	
	
	static string RandomString(long Length)
    {
        // Builds the key from one random byte per character, using the byte modulo
        // ASCIIList.Length-1 as the index.
        StringBuilder sb = new StringBuilder();

        using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
        {
            byte[] buffer = new byte[1];
            for (long i = 0; i < Length; i++)
            {
                random.GetBytes(buffer);
                sb.Append( ASCIIList[buffer[0] % (ASCIIList.Length-1)] );
            }
        }
        return sb.ToString();
    }
	
	/// <summary>
	/// Encrypts the UTF-8 text with the default algorithm from SymmetricAlgorithm.Create(), using
	/// the ASCII bytes of strKey as key and a fixed IV, and returns Base64. The CryptoStream must
	/// be closed before reading ms, because closing flushes the final padded block.
	/// </summary>
	string EncryptString(string ClearText, string strKey)
		{	      
			Debug.Log ("Encrypting string: "+ClearText);
			
	      byte[] byKey = System.Text.Encoding.UTF8.GetBytes(ClearText);
	      SymmetricAlgorithm des = SymmetricAlgorithm.Create();
	      MemoryStream ms = new MemoryStream();
	      byte[] IV = System.Text.Encoding.ASCII.GetBytes("ryojvlzmdalyglrj");
		  byte[]	Key	= System.Text.Encoding.ASCII.GetBytes(strKey);
		  
		  Debug.Log("rijn: "+des);
		  
	      ICryptoTransform encrypt = des.CreateEncryptor(Key,IV);
	      CryptoStream cs = new CryptoStream(ms, encrypt,CryptoStreamMode.Write);
	      cs.Write(byKey, 0, byKey.Length);
	      cs.Close();
			
			return Convert.ToBase64String(ms.ToArray());
	   	}
		
		
	/// <summary>
	/// Reverses EncryptString with the same algorithm, key and IV; a different key or altered data
	/// makes the final block fail to decrypt and throws.
	/// </summary>
	string DecryptString(string EncryptedText, string strKey)
		{
			byte[] initialText = Convert.FromBase64String(EncryptedText);
					
			
	      MemoryStream ms = new MemoryStream();
	      SymmetricAlgorithm des = SymmetricAlgorithm.Create();
		  byte[] IV = System.Text.Encoding.ASCII.GetBytes("ryojvlzmdalyglrj");
		  byte[]	Key	= System.Text.Encoding.ASCII.GetBytes(strKey);
		  CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(Key, IV), CryptoStreamMode.Write);
		  cs.Write(initialText, 0, initialText.Length);
		  cs.Close();
			
		  return System.Text.Encoding.UTF8.GetString( ms.ToArray() );
	   	}
}
