/*
 * Wraps the Reign in-app purchase manager in a Unity component. A caller must call Configure with
 * the item count and store keys, then AddItem exactly that many times, then Init, which hands the
 * same item list to every platform's store entry. When the store is created, the component
 * requests product info and awards interrupted purchases. Buy, restore and product info results
 * come back through protected callbacks that raise the public delegates. Retries for Init and
 * getProductInfo are scheduled with Invoke by method name, so renaming either method silently
 * stops its retries.
 */
using UnityEngine;
using Reign;

public class Purchasing : MonoBehaviour {

  public InAppPurchaseID[] PurchaseIds;

  protected bool configured = false;
  protected bool initialized = false;
  /// <summary>
  /// Counts Init attempts; only the first failure schedules a retry, so the store is created in at
  /// most two attempts.
  /// </summary>
  protected int initTries = 0;
  /// <summary>
  /// Counts product info requests; retries continue while it is below 3, so at most three requests
  /// are made.
  /// </summary>
  protected int infoTries = 0;
  /// <summary>
  /// Starts at -1 so the first AddItem stores at slot 0; after Configure(3, ...) and three AddItem
  /// calls it is 2, which is Length - 1, the value Init requires.
  /// </summary>
  protected int purchaseIdIndex = -1;
  protected bool sandboxMode;
  protected string googlePlayBase64Key;
  protected string iosSharedKey;

  public delegate void OnConsumeDelegate(string sku);
  public OnConsumeDelegate OnConsume;
  public delegate void OnPurchaseFailedDelegate(string sku, string info);
  public OnPurchaseFailedDelegate OnPurchaseFailed;
  public delegate void OnProductInfoDelegate(string sku, string formattedPrice);
  public OnProductInfoDelegate OnProductInfo;
  public delegate void OnRestoreDelegate(string sku);
  public OnRestoreDelegate OnRestore;

  public void Configure(int numOfItems, bool sandboxMode, string googlePlayBase64Key, string iosSharedKey) {
    // Any later Configure call is ignored, so the array size cannot change after items have been
    // added.
    if(!configured) {
      configured = true;
      PurchaseIds = new InAppPurchaseID[numOfItems];
      this.sandboxMode = sandboxMode;
      this.googlePlayBase64Key = googlePlayBase64Key;
      this.iosSharedKey = iosSharedKey;
    }
  }

  public void AddItem(string sku, float priceIfOfflineInUSD, bool consumeable = true) {
    sku = prepareSkuForStore(sku);
    if(configured) {
      purchaseIdIndex++;
      // An extra item still advances the index past Length - 1, so Init's equality check will then
      // refuse to run.
      if(purchaseIdIndex < PurchaseIds.Length) {
        // The offline price is cast from float to decimal and tagged with "$", and the flag picks
        // the consumable or non-consumable purchase type.
        PurchaseIds[purchaseIdIndex] = new InAppPurchaseID(sku, (decimal)priceIfOfflineInUSD, "$", consumeable ? InAppPurchaseTypes.Consumable : InAppPurchaseTypes.NonConsumable);
      } else {
        Debug.LogError("Item count > configured num of items, please configure correctly!");
      }
    } else {
      Debug.LogError("Configure Purchases first!");
    }
  }

  public void Init() {
    if(configured) {
      // Init runs only when exactly the configured number of items has been added.
      if(purchaseIdIndex == PurchaseIds.Length - 1) {
        initTries++;
        // The same array is given to every store, and onInAppPurchaseCreated receives the outcome.
        InAppPurchaseManager.Init(new InAppPurchaseDesc {
          Testing = sandboxMode,
          ClearNativeCache = false,
          Android_Amazon_InAppIDs = PurchaseIds,
          Android_GooglePlay_InAppIDs = PurchaseIds,
          Android_Samsung_InAppIDs = PurchaseIds,
          BB10_BlackBerryWorld_InAppIDs = PurchaseIds,
          Editor_InAppIDs = PurchaseIds,
          iOS_AppleStore_InAppIDs = PurchaseIds,
          WinRT_MicrosoftStore_InAppIDs = PurchaseIds,
          WP8_MicrosoftStore_InAppIDs = PurchaseIds,
          Android_InAppPurchaseAPI = InAppPurchaseAPIs.GooglePlay,
          BB10_InAppPurchaseAPI =  InAppPurchaseAPIs.BlackBerryWorld,
          iOS_InAppPurchaseAPI = InAppPurchaseAPIs.AppleStore,
          WinRT_InAppPurchaseAPI = InAppPurchaseAPIs.MicrosoftStore,
          WP8_InAppPurchaseAPI = InAppPurchaseAPIs.MicrosoftStore,
          Android_GooglePlay_Base64Key = googlePlayBase64Key,
          iOS_AppleStore_SharedSecretKey = iosSharedKey
        }, onInAppPurchaseCreated);
      } else {
        Debug.LogError("Item count is not equal to the configured num of items, please configure correctly!");
      }
    } else {
      Debug.LogError("Configure and add items first!");
    }
  }

  public void Buy(string sku) {
    if(configured) {
      sku = prepareSkuForStore(sku);
      // The outcome arrives in onBuyResult.
      InAppPurchaseManager.MainInAppAPI.Buy(sku, onBuyResult);
    } else {
      Debug.LogError("Configure and add items first!");
    }
  }

  public void Restore() {
    // The outcome arrives in onRestoreApps.
    InAppPurchaseManager.MainInAppAPI.Restore(onRestoreApps);
  }

  //this can be used to alter the sku before a call is made to the actual store
  //for example in case some characters need to be replaced for certain setups of the store
  protected string prepareSkuForStore(string sku) {
    return sku;
  }
  //hook to alter the string given by the store before it's given to the app
  protected string prepareSkuForApp(string sku) {
    return sku;
  }

  protected void onInAppPurchaseCreated(bool succeeded) {
    if(succeeded) {
      Debug.Log("OnInAppPurchaseCreated - succeeded");
      // Product info and interrupted purchases are requested only after the store reports success.
      getProductInfo();
      InAppPurchaseManager.MainInAppAPI.AwardInterruptedPurchases(onAwardInterruptedPurchases);
    } else {
      // The first failure retries Init after 4 seconds; Init raises initTries to 2, so a second
      // failure ends here.
      if(initTries == 1) {
        Debug.LogWarning("OnInAppPurchaseCreated - failed, attempting retry.");
        Invoke("Init", 4.0f);
      } else {
        Debug.LogWarning("OnInAppPurchaseCreated - failed, no more retries.");
      }
    }
  }
  protected void onAwardInterruptedPurchases(string sku, bool succeeded) {
    sku = prepareSkuForStore(sku);
    if(succeeded) {
      Debug.Log("OnAwardInterruptedPurchases - succeeded");
      // An index of -1 is treated as a sku that is not among the registered items.
      int appIndex = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(sku);
      if(appIndex != -1) {
        // An interrupted purchase is reported through OnConsume, the same delegate a successful
        // Buy uses.
        if(OnConsume != null) OnConsume(prepareSkuForApp(sku));
      } else {
        Debug.LogWarning("OnAwardInterruptedPurchases - unknown sku='" + prepareSkuForApp(sku) + "'");
      }
    } else {
      if(OnPurchaseFailed != null) OnPurchaseFailed(prepareSkuForApp(sku), "buy");
      Debug.Log("OnAwardInterruptedPurchases - failed");
    }
  }
  protected void onProductInfosReceived(InAppPurchaseInfo[] priceInfos, bool succeeded) {
    if(succeeded) {
      Debug.Log("onProductInfosReceived - succeeded");
      if(OnProductInfo != null && priceInfos.Length > 0) {
        for(int i = 0; i < priceInfos.Length; i++) {
          OnProductInfo(prepareSkuForApp(priceInfos[i].ID), priceInfos[i].FormattedPrice);
        }
      }
    } else {
      // Example: attempts 1 and 2 fail and each schedules a retry; when attempt 3 fails, infoTries
      // is 3 and no further request is made.
      if(infoTries < 3) {
        Debug.Log("onProductInfosReceived failed, retry");
        Invoke("getProductInfo", 3.0f);
      } else {
        Debug.Log("onProductInfosReceived failed, out of retries. " + infoTries + " attempts failed.");
      }
    }
  }
  protected void getProductInfo() {
    infoTries++;
    InAppPurchaseManager.MainInAppAPI.GetProductInfo(onProductInfosReceived);
  }
  protected void onBuyResult(string sku, string receipt, bool succeeded) {
    if(succeeded) {
      Debug.Log("Buy - succeeded");
      // The store's sku is used unchanged for the lookup and goes through prepareSkuForApp only
      // before it reaches the app.
      int appIndex = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(sku);
      if(appIndex != -1) {
        if(OnConsume != null) OnConsume(prepareSkuForApp(sku));
      } else {
        Debug.LogWarning("Buy - unknown sku='" + prepareSkuForApp(sku) + "'");
      }
    } else {
      if(OnPurchaseFailed != null) OnPurchaseFailed(prepareSkuForApp(sku), "buy");
      Debug.LogWarning("Buy - failed for sku='" + prepareSkuForApp(sku) + "'");
    }
  }
  protected void onRestoreApps(string sku, bool succeeded) {
    if(succeeded) {
      Debug.Log("OnRestoreApps - succeeded");
      int appIndex = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(sku);
      if(appIndex != -1) {
        // Restored skus go to OnRestore rather than OnConsume, so the app can tell a restore from
        // a new purchase.
        if(OnRestore != null) OnRestore(prepareSkuForApp(sku));
      }
      else
        Debug.LogWarning("OnRestoreApps - unknown sku='" + prepareSkuForApp(sku) + "'");
    } else {
      // The "restore" info string lets an OnPurchaseFailed handler tell a restore failure from a
      // "buy" failure.
      if(OnPurchaseFailed != null) OnPurchaseFailed(prepareSkuForApp(sku), "restore");
      Debug.Log("OnRestoreApps - failed");
    }
  }
}
