// Stand-in for the store plug-in's Java side (billing is not rebuilt): answers through UnityPlayer.UnitySendMessage
// as the device would. Purchases answer unpaid unless a test's own call sets paid.
using System.Collections.Generic;
using com.unity3d.player;

namespace com.brinoza.tools.amazon
{
	public class ItemStore
	{
		public static bool paid = false;
		private static List<string> owned = new List<string>();

		private string callbackObject;

		public ItemStore (object _activity, string _callbackObject)
		{
			callbackObject = _callbackObject;
		}

		public bool checkBillingSupport ()
		{
			UnityPlayer.UnitySendMessage(callbackObject, "OnBillingSupported", "true");
			return true;
		}

		public void validateProducts (string _productIds)
		{
			foreach (string productId in _productIds.Split(';'))
				UnityPlayer.UnitySendMessage(callbackObject, "OnProductValidated", productId);
		}

		public bool purchaseItem (string _productId, string _developerPayload)
		{
			if (paid && !owned.Contains(_productId))
				owned.Add(_productId);

			UnityPlayer.UnitySendMessage(callbackObject, "OnPurchaseStateChanged", (paid ? "PURCHASED;" : "FAILED;") + _productId);
			return true;
		}

		public bool restorePurchasedItems ()
		{
			UnityPlayer.UnitySendMessage(callbackObject, "OnRestoreTransactions", string.Join(";", owned.ToArray()));
			return true;
		}

		public void setPublicKey (string _key)
		{
		}

		public void onDestroy ()
		{
		}
	}
}
