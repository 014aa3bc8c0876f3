/*
 * Wraps a Java object created through Unity's AndroidJavaObject bridge and forwards ItemStore's
 * requests to it by Java method name. The constructor takes the current activity from UnityPlayer,
 * passes it along with the callback GameObject's name, then checks for billing support at once.
 * ItemStore passes its own GameObject's name, and that object holds the On... handlers that take
 * string messages.
 */
using System.Text;
using UnityEngine;

namespace ItemStoreInterface
{
	public class ItemStoreConnection
	{
		AndroidJavaObject	itemStoreInterface = null;
		
		
		public	ItemStoreConnection ( string callbackObject )
		{	
			// An empty name only logs an error; construction still goes on.
			if (string.IsNullOrEmpty(callbackObject))
			{
				Debug.LogError("ItemStore: ItemStoreConnection callbackObject is null or empty");
			}
			
			Debug.Log("ItemStore: Android specific initialization");
		
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				Debug.Log("ItemStore: Created AndroidJavaClass");
				using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					Debug.Log("ItemStore: Created AndroidJavaObject");
					Debug.Log("creating amazon itemstore... (if you are now getting a crash like 'accessed stale weak global reference', you have set the wrong define in the smcs, or the required store lib is missing)");
					
					// HINT: if this type is not found, you have not added the required amazon internet store binary library to unity or the define wasnt set correctly...
					
					itemStoreInterface = new AndroidJavaObject("com.brinoza.tools.amazon.ItemStore", activity, callbackObject);		
				}
			}
					
			if (itemStoreInterface != null)
			{
				Debug.Log ("ItemStore: interface created, check for billing support");
			
				// call this at startup:
				itemStoreInterface.Call<bool>("checkBillingSupport");
			}
			else
			{
				Debug.Log ("ItemStore: failed to create interface");
			}
		}

		/// <summary>
		/// Setting the reference to null makes a repeated call do nothing.
		/// </summary>
		public void Destroy()
		{
			if (itemStoreInterface != null) {
				itemStoreInterface.Call("onDestroy"); // no return value
				
				itemStoreInterface	= null;
			}
		}
		
		
		public void RestoreTransactions()
		{
			itemStoreInterface.Call<bool>("restorePurchasedItems");
		}

		public void ValidateProductId (string productId)
		{
		}
		
		/// <summary>
		/// Sends all ids as one ';'-joined string, e.g. {a,b,c} becomes a;b;c. The array must hold
		/// at least one id, since element 0 is read unconditionally.
		/// </summary>
		public void ValidateProductIds (string[] productIds)
		{
			StringBuilder	sb = new StringBuilder();
			
			sb.Append(productIds[0]);
			
			for (int i=1;i<productIds.Length;++i)
			{
				sb.Append (";");
				sb.Append (productIds[i]);
			}
			
			itemStoreInterface.Call("validateProducts", sb.ToString());
		}
		
		public void PurchaseItem(string productId)
		{
			itemStoreInterface.Call<bool>("purchaseItem", new object[] {productId, string.Empty});
		}

		// Sets the public key that would be send to Google Store
		public void SetPublicKey(string key)
		{
			itemStoreInterface.Call("setPublicKey", key);
		}
	}
}
