// Stand-in for Reign's in-app purchases (billing plugin): init succeeds, product info from the configured ids and
// their offline prices, purchases answer unpaid. Not the real plugin; plain and small.
// Test hook (stand-in only): InAppPurchaseManager.MainInAppAPI.TestMarkPaid(id) marks one payment for id, so
// the next Buy of that id succeeds. Nothing else makes a purchase succeed. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Reign
{
    public enum InAppPurchaseTypes
    {
        NonConsumable,
        Consumable
    }

    public enum InAppPurchaseAPIs
    {
        GooglePlay,
        AppleStore,
        MicrosoftStore,
        BlackBerryWorld
    }

    public class InAppPurchaseID
    {
        public string ID;
        public decimal Price;
        public string CurrencySymbol;
        public InAppPurchaseTypes Type;

        public InAppPurchaseID(string id, decimal price, string currencySymbol, InAppPurchaseTypes type)
        {
            ID = id;
            Price = price;
            CurrencySymbol = currencySymbol;
            Type = type;
        }
    }

    public class InAppPurchaseInfo
    {
        public string ID;
        public string FormattedPrice;
    }

    // What Purchasing.Init configures. This host is the editor, so Editor_InAppIDs is the list in use.
    public class InAppPurchaseDesc
    {
        public bool Testing;
        public bool ClearNativeCache;
        public InAppPurchaseID[] Editor_InAppIDs;
        public InAppPurchaseID[] Android_GooglePlay_InAppIDs;
        public InAppPurchaseID[] Android_Amazon_InAppIDs;
        public InAppPurchaseID[] Android_Samsung_InAppIDs;
        public InAppPurchaseID[] iOS_AppleStore_InAppIDs;
        public InAppPurchaseID[] WinRT_MicrosoftStore_InAppIDs;
        public InAppPurchaseID[] WP8_MicrosoftStore_InAppIDs;
        public InAppPurchaseID[] BB10_BlackBerryWorld_InAppIDs;
        public InAppPurchaseAPIs Android_InAppPurchaseAPI;
        public InAppPurchaseAPIs iOS_InAppPurchaseAPI;
        public InAppPurchaseAPIs WinRT_InAppPurchaseAPI;
        public InAppPurchaseAPIs WP8_InAppPurchaseAPI;
        public InAppPurchaseAPIs BB10_InAppPurchaseAPI;
        public string Android_GooglePlay_Base64Key;
        public string iOS_AppleStore_SharedSecretKey;
    }

    public class InAppPurchaseAPI
    {
        readonly InAppPurchaseID[] _ids;
        readonly HashSet<string> _paid = new HashSet<string>();

        internal InAppPurchaseAPI(InAppPurchaseID[] ids)
        {
            _ids = ids ?? new InAppPurchaseID[0];
        }

        // Stand-in only, for tests: the next Buy of id is paid.
        public void TestMarkPaid(string id)
        {
            _paid.Add(id);
        }

        // Paid only after TestMarkPaid(id) (which it uses up); otherwise failed with no receipt.
        public void Buy(string inAppID, Action<string, string, bool> purchasedCallback)
        {
            bool paid = _paid.Remove(inAppID);
            purchasedCallback(inAppID, paid ? "stand-in receipt " + inAppID : null, paid);
        }

        // Nothing was bought before, so nothing is restored: the callback is not called.
        public void Restore(Action<string, bool> restoreCallback)
        {
        }

        // No purchase was interrupted, so nothing is awarded: the callback is not called.
        public void AwardInterruptedPurchases(Action<string, bool> awardCallback)
        {
        }

        // Every configured id with its offline price in its currency, e.g. "$0.99".
        public void GetProductInfo(Action<InAppPurchaseInfo[], bool> productInfoCallback)
        {
            var infos = new InAppPurchaseInfo[_ids.Length];
            for (int i = 0; i < _ids.Length; i++)
            {
                infos[i] = new InAppPurchaseInfo
                {
                    ID = _ids[i].ID,
                    FormattedPrice = _ids[i].CurrencySymbol + _ids[i].Price.ToString("0.00", CultureInfo.InvariantCulture)
                };
            }
            productInfoCallback(infos, true);
        }

        // The index of id among the configured ids, or -1.
        public int GetAppIndexForAppID(string appID)
        {
            for (int i = 0; i < _ids.Length; i++)
            {
                if (_ids[i].ID == appID)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public static class InAppPurchaseManager
    {
        // Set by Init; each Init starts a fresh store with no payments marked.
        public static InAppPurchaseAPI MainInAppAPI;

        public static void Init(InAppPurchaseDesc desc, Action<bool> createdCallback)
        {
            MainInAppAPI = new InAppPurchaseAPI(desc.Editor_InAppIDs);
            createdCallback(true);
        }
    }
}
