/*
 * Wraps Unity IAP in one persistent MonoBehaviour. It registers a fixed catalog of products,
 * starts purchases by product ID, checks receipts, and passes verified purchases to the game UI
 * and an analytics call. Two parallel string lists pair each in-game product ID with its store ID
 * by position, and InitializePurchasing feeds those pairs to the purchasing builder. Init or
 * InitializePurchasing must run first: until Unity IAP calls OnInitialized and fills the
 * controller and extension fields, BuyProductID, Restore and GetIAP return early or return empty.
 * Purchases then arrive asynchronously through ProcessPurchase, which is where content is granted.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

#region implementation

public class IAPController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Backing field for the singleton; it stays null until CreateInstance runs.
    /// </summary>
    static IAPController instance;
    public static IAPController Instance
    {
        get
        {
            // Lazy creation means the first access from anywhere builds the object, so callers do
            // not have to place it in a scene.
            if (instance == null)
            {
                CreateInstance();
            }

            return instance;
        }
    }
    public static void CreateInstance()
    {
        if (instance == null)
        {
            // Reuses a scene object already named "IAPController" instead of making a second one;
            // if none exists, a new object with the component is created.
            GameObject gameObject = GameObject.Find("IAPController");
            if (gameObject == null)
            {
                gameObject = new GameObject("IAPController");
                gameObject.AddComponent<IAPController>();
            }

            instance = gameObject.GetComponent<IAPController>();
        }
    }
    private void Start()
    {
        // Keeps the object and its store state alive across scene loads, so purchasing is set up
        // once per run.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Set only by OnInitialized; null means Unity IAP has not finished starting.
    /// </summary>
    public IStoreController m_StoreController;
    public IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Store product IDs, matched by index with kBlockIAPIDs: entry i here is the store-side ID for
    /// entry i there, so both lists must be reordered, extended or trimmed together.
    /// </summary>
    internal List<string> kBlockStoreIDs = new List<string>()
    {
        "explorationpro.removeads",
        "explorationpro.buyall_blocks",
        "explorationpro.bundle1.home_appliances",
        "explorationpro.bundle2.gadgets",
        "explorationpro.bundle3.kitchen_cabinets",
        "explorationpro.bundle4.board_games",
        "explorationpro.bundle5.deco",
        "explorationpro.bundle6.closets",
        "explorationpro.bundle7.game_consoles",
        "explorationpro.bundle8.dj_tools",
        "explorationpro.bundle9.racks",
        "explorationpro.bundle10.picture_frames",
        "explorationpro.bundle11.pathways",
        "explorationpro.bundle12.car_appliance",
        "explorationpro.bundle13.pipes",
        "explorationpro.bundle14.pipes2",
        "explorationpro.bundle15.chemistry",
        "explorationpro.block1.mini_fridge",
        "explorationpro.block2.stove",
        "explorationpro.block3.speaker",
        "explorationpro.block4.component",
        "explorationpro.block5.oven",
        "explorationpro.block6.aircondioner",
        "explorationpro.block7.washing",
        "explorationpro.block11.fan",
        "explorationpro.block12.bluetooth_speaker",
        "explorationpro.block8.lphone",
        "explorationpro.block9.lpad",
        "explorationpro.block10.billboard",
        "explorationpro.block13.cabinet",
        "explorationpro.block14.cabinet_dark",
        "explorationpro.block15.kitchen_cabinet1",
        "explorationpro.block16.kitchen_cabinet2",
        "explorationpro.block17.kitchen_cabinet3",
        "explorationpro.block18.book_shelf",
        "explorationpro.block19.safe",
        "explorationpro.block20.sink",
        "explorationpro.block21.chess",
        "explorationpro.block22.scrabble",
        "explorationpro.block23.monopoly",
        "explorationpro.block24.checker",
        "explorationpro.block25.clock",
        "explorationpro.block26.fire_place",
        "explorationpro.block27.deco1",
        "explorationpro.block28.deco2",
        "explorationpro.block29.deco3",
        "explorationpro.block30.deco4",
        "explorationpro.block31.closet1",
        "explorationpro.block32.closet2",
        "explorationpro.block33.nes",
        "explorationpro.block34.playstation",
        "explorationpro.block35.xbox",
        "explorationpro.block36.tv_gameon",
        "explorationpro.block37.turntable",
        "explorationpro.block38.dj_mixer",
        "explorationpro.block39.rack1",
        "explorationpro.block40.rack2",
        "explorationpro.block41.pic_frame1",
        "explorationpro.block42.pic_frame2",
        "explorationpro.block43.pic_frame3",
        "explorationpro.block44.coffee",
        "explorationpro.block45.pathway1",
        "explorationpro.block46.pathway2",
        "explorationpro.block47.leaf_ball",
        "explorationpro.block48.lettuce",
        "explorationpro.block49.cabbage",
        "explorationpro.block50.pineapple",
        "explorationpro.block51.cherryblossom",
        "explorationpro.block52.maple_tree",
        "explorationpro.block53.lamp",
        "explorationpro.block54.calendar",
        "explorationpro.block55.pattern1",
        "explorationpro.block56.pattern2",
        "explorationpro.block57.pattern3",
        "explorationpro.block58.pattern4",
        "explorationpro.block59.pattern5",
        "explorationpro.block60.pattern6",
        "explorationpro.block61.pattern7",
        "explorationpro.block62.pattern8",
        "explorationpro.block63.gas_tank",
        "explorationpro.block64.pressure_gauge",
        "explorationpro.block65.pipe1",
        "explorationpro.block66.pipe2",
        "explorationpro.block67.pipe3",
        "explorationpro.block68.pipe4",
        "explorationpro.block69.pipe5",
        "explorationpro.block70.pipe6",
        "explorationpro.block71.pipe7",
        "explorationpro.block72.pipe8",
        "explorationpro.block73.pipe9",
        "explorationpro.block74.pipe10",
        "explorationpro.block75.pipe11",
        "explorationpro.block76.pipe12",
        "explorationpro.block77.pipe13",
        "explorationpro.block78.pipe14",
        "explorationpro.block79.pipe15",
        "explorationpro.block80.pipe16",
        "explorationpro.block81.pipe17",
        "explorationpro.block82.pipe18",
        "explorationpro.block83.pipe19",
        "explorationpro.block84.pipe20",
        "explorationpro.block85.apparatuses",
        "explorationpro.block86.test_equip",
        "explorationpro.block87.vials",
        "explorationpro.block88.microscope"
    };

    /// <summary>
    /// In-game product IDs, used as the Unity IAP product IDs and reported back in ProcessPurchase;
    /// for example "RemoveAds" at index 0 pairs with the store ID at index 0 of kBlockStoreIDs.
    /// </summary>
    internal List<string> kBlockIAPIDs = new List<string>()
    {
        "RemoveAds",
        "AllBlocks",
        "Pack_1",
        "Pack_2",
        "Pack_3",
        "Pack_4",
        "Pack_5",
        "Pack_6",
        "Pack_7",
        "Pack_8",
        "Pack_9",
        "Pack_10",
        "Pack_11",
        "Pack_12",
        "Pack_13",
        "Pack_14",
        "Pack_15",
        "128",
        "138",
        "157",
        "158",
        "168",
        "169",
        "201",
        "249",
        "248",
        "202",
        "203",
        "204",
        "240",
        "241",
        "242",
        "243",
        "271",
        "244",
        "245",
        "246",
        "247",
        "259",
        "260",
        "261",
        "250",
        "251",
        "253",
        "254",
        "255",
        "256",
        "257",
        "258",
        "262",
        "264",
        "265",
        "267",
        "263",
        "266",
        "269",
        "270",
        "272",
        "273",
        "274",
        "275",
        "276",
        "277",
        "278",
        "279",
        "280",
        "281",
        "282",
        "283",
        "284",
        "286",
        "287",
        "288",
        "289",
        "290",
        "291",
        "292",
        "293",
        "294",
        "295",
        "296",
        "297",
        "298",
        "299",
        "300",
        "301",
        "302",
        "303",
        "304",
        "305",
        "306",
        "311",
        "312",
        "313",
        "314",
        "315",
        "316",
        "317",
        "318",
        "319",
        "320",
        "307",
        "308",
        "309",
        "310"
    };
    #region IAPController
    public void Init()
    {
        // Skips setup once a controller is held; InitializePurchasing also guards itself with
        // IsInitialized.
        if(m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void BuyConsumable(string _ID)
    {
        // Finds the index of _ID and reads the same string back, so only IDs present in
        // kBlockIAPIDs reach BuyProductID; an unknown ID gives index -1, and the indexer throws
        // here, outside BuyProductID's try block.
        BuyProductID(kBlockIAPIDs[kBlockIAPIDs.FindIndex(w => w == _ID)]);
    }

    static System.Action<bool> ct;

    /// <summary>
    /// Starts a store purchase only when IAP is initialized and the product exists and is
    /// available; otherwise it returns silently. The outcome arrives later through ProcessPurchase
    /// or OnPurchaseFailed, not from this call.
    /// </summary>
    void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
            }
        }
        catch (Exception e)
        {

            // Exceptions from the product lookup or the purchase start are logged and swallowed.
            Debug.Log(e);
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        // The builder collects product definitions and per-store settings before the single
        // Initialize call.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        // The loop runs up to kBlockStoreIDs.Count and indexes kBlockIAPIDs with the same i, so
        // kBlockIAPIDs must be at least as long.
        for (int i = 0; i < kBlockStoreIDs.Count; i++)
        {
            // Every product is registered as Consumable under its in-game ID, with the same store
            // ID mapped for the Apple, Google Play, WinRT and Amazon stores.
            builder.AddProduct(kBlockIAPIDs[i], ProductType.Consumable, new IDs
            {
                { kBlockStoreIDs[i], AppleAppStore.Name },

                { kBlockStoreIDs[i], GooglePlay.Name },

                { kBlockStoreIDs[i], WinRT.Name },

                { kBlockStoreIDs[i], AmazonApps.Name }

            });

        }
        // Initialization is asynchronous; the result comes back through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references are needed: the controller for products and purchases, and the extension
        // provider for Restore.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.m_StoreController = controller;
        // From here on, BuyProductID, Restore and GetIAP stop returning early.
        this.m_StoreExtensionProvider = extensions;

        Debug.Log("IAP OnInitialized");
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP OnInitializeFailed");
    }

    /// <summary>
    /// Called when a purchase completes.
    ///
    /// May be called at any time after OnInitialized().
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        // Starts as true, so only an IAPSecurityException from Validate marks the receipt invalid.
        bool validPurchase = true;
        // Checks the receipt against the Google Play and Apple tangle data and the running app's
        // identifier.
        CrossPlatformValidator validator = new CrossPlatformValidator(
                GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);
        try
        {
            validator.Validate(args.purchasedProduct.receipt);
        }
        catch (IAPSecurityException)
        {
            validPurchase = false;
        }

        if (validPurchase)
        {
            // definition.id is the in-game ID from kBlockIAPIDs, so the UI controller receives
            // values such as "Pack_3" or "128".
            Global.uiController.ActualBuy(args.purchasedProduct.definition.id);
            GameOfWhales.Instance.InAppPurchased(args.purchasedProduct.definition.id, (float)args.purchasedProduct.metadata.localizedPrice,
                                                           args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
            
        }

        // Complete is returned for valid and invalid receipts alike, so the store treats the
        // transaction as finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;

    }

    /// <summary>
    /// Called when a purchase fails.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }

    public void Restore()
    {
        if (m_StoreExtensionProvider == null)
        {
            return;
        }
        // Asks the Apple extension to restore past transactions, which come back through
        // ProcessPurchase; the result flag passed to this callback is ignored.
        m_StoreExtensionProvider.GetExtension<UnityEngine.Purchasing.IAppleExtensions>().RestoreTransactions(result =>
        {
        });
    }

    /// <summary>
    /// Fills BlockPrices with localized price strings for the UI, or with an empty array when IAP
    /// is not ready or has no products.
    /// </summary>
    public void GetIAP(out UI_Controller.IAPData[] BlockPrices)
    {
        if (m_StoreController == null || m_StoreController.products == null)
        {
            BlockPrices = new UI_Controller.IAPData[0];
            return;
        }

        Product[] products = m_StoreController.products.all;
        if (products == null || products.Length == 0)
        {
            BlockPrices = new UI_Controller.IAPData[0];
            return;
        }

        // Sized by kBlockIAPIDs rather than by products, so if fewer products come back, the later
        // slots stay null.
        BlockPrices = new UI_Controller.IAPData[kBlockIAPIDs.Count];

        // Pairs products[i] with kBlockIAPIDs[i] by position, not by product ID.
        for (int i = 0; i < products.Length; i++)
        {
            BlockPrices[i] = new UI_Controller.IAPData();
            BlockPrices[i].idName = kBlockIAPIDs[i];
            BlockPrices[i].price = products[i].metadata.localizedPriceString;
        }
    }
    #endregion
}
#endregion
