/*
 * Drives the game's menus and ties them to global game state: Awake registers this instance as
 * Global.uiController and paints premium price badges, then Start loads store prices, applies
 * saved options, lists saved worlds and shows the first block category. Options, purchases and
 * world choices persist through PlayerPrefs keys such as "Block_<id>", "AudioOn" and
 * "DrawDistance", and are read back on the next launch. Block buttons are found by name, and the
 * number after their second underscore is parsed as the block id by selection, pricing and
 * purchase code alike. Creating or loading a world saves the current one, stores the chosen name
 * and reloads scene 1.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using TelsaVel;

// User Interface Controller
// Manages User Interface events
//////////////////////////////////////////////////////////////////////////
public class UI_Controller : MonoBehaviour
{
    [Header("Gameplay")]
    public GameObject mainPanel;
    public GameObject quitPanel;
    public GameObject loadingScreen;
    public GameObject waterEffect;
    /// <summary>
    /// Optional; EnableToggle returns early when this is unassigned.
    /// </summary>
    public GameObject btn_Toggle;

    // Editor touch indicator UI element
    public TouchIndicator touchIndicator;

    [Header("Menu")]
    public GameObject m_ExitPanel;
    /// <summary>
    /// Category tabs; tab i pairs with m_BlocksScroll[i], and SelectBlockType highlights one tab
    /// and shows its matching scroll.
    /// </summary>
    public Button[] m_BlockTypeButtons;
    /// <summary>
    /// Index 1 is the premium scroll, searched by name for "Btn_Block_&lt;id&gt;" and "Btn_BuyAll"
    /// buttons in Awake and ActualBuy.
    /// </summary>
    public GameObject[] m_BlocksScroll;
    /// <summary>
    /// Green marks a premium item still for sale; grey marks one already owned.
    /// </summary>
    public Sprite m_GreenUSD;
    public Sprite m_GreyUSD;

    /// <summary>
    /// Passes the pause and resume state on to the ad SDK agent.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// Subscribes the interstitial handlers; of these, only the ready handler changes any state.
    /// </summary>
    void OnEnable()
    {
        //Interstitial Events
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }
    void InterstitialAdLoadFailedEvent(IronSourceError error) { }
    void InterstitialAdShowSucceededEvent() { }
    void InterstitialAdShowFailedEvent(IronSourceError error) { }
    void InterstitialAdClickedEvent() { }
    void InterstitialAdClosedEvent() { }

    /// <summary>
    /// Set when an interstitial finishes loading; Update clears it again once targetTime has
    /// counted down to zero.
    /// </summary>
    void InterstitialAdReadyEvent() { isShowAd = true; }
    void InterstitialAdOpenedEvent() { 
       
    }

    /// <summary>
    /// Registers this instance globally before other scripts' Start methods run, then paints each
    /// premium block's badge from its saved ownership flag. If any block is unowned the buy-all
    /// badge stays green; otherwise it turns grey and its button is disabled, which also happens
    /// when m_PremiumBlocks is empty because bUseButton is never set.
    /// </summary>
    private void Awake()
    {
        // Keeps the screen from dimming or locking while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Global.uiController = this;

        // Becomes true as soon as one premium block is found unowned.
        bool bUseButton = false;
        for (int i=0; i<m_PremiumBlocks.Count; ++i)
        {
            string id = m_PremiumBlocks[i].Index.ToString();
            // A stored 1 under "Block_<id>" means owned; a missing key reads as 0, not owned.
            if (PlayerPrefs.GetInt("Block_" + id, 0) == 1)
            {
                m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_Block_" + id).Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
            }
            else
            {
                m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_Block_" + id).Find("USD").GetComponent<Image>().sprite = m_GreenUSD;
                bUseButton = true;
            }
        }
        if (bUseButton)
        {
            m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_BuyAll").Find("USD").GetComponent<Image>().sprite = m_GreenUSD;
        }
        else
        {
            Transform BuyAll = m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_BuyAll");
            BuyAll.Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
            BuyAll.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Runs the startup chain: prices are fetched before Initialize so InitInApps and later price
    /// lookups find m_IAPDataList filled, and Initialize reads the player and cloud controllers set
    /// up elsewhere.
    /// </summary>
    void Start()
    {
        // Fills m_IAPDataList, which GetInAPP_Price searches for display prices.
        IAPController.Instance.GetIAP(out m_IAPDataList);
        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.init();
        StartApp.StartAppWrapper.loadAd();
        Initialize();
        soundController = GetComponent<SoundController>();
        // Lists saved worlds so the select panel already centers on the loaded one.
        InitializeSelectableTerrains();
        // With m_OldBlockType still 0, this resets and then re-highlights tab 0.
        SelectBlockType(0);

        // Hack detection
        ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
        // Tampered stored prefs go to the same handler, which only logs.
        ObscuredPrefs.onAlterationDetected = OnCheaterDetected;

        // The rating check runs once after a random whole-second delay of 8 to 14, since the int
        // overload of Random.Range excludes its upper bound.
        Invoke("RateUs", Random.Range(8, 15));
    }

    #region Exit panel
    /// <summary>
    /// Opened from Update when the Escape key, which Unity also reports for the device back button,
    /// is released.
    /// </summary>
    void ShowExitPanel()
    {
        m_ExitPanel.SetActive(true);
    }

    /// <summary>
    /// The ad SDK gets the back press first; the app quits only when that call returns false.
    /// </summary>
    public void QuitTheGame()
    {
        if (!StartApp.StartAppWrapper.onBackPressed(gameObject.name))
        {
            ActualExit();
        }
    }

    void ActualExit()
    {
        Application.Quit();
    }
    #endregion //Exit panel

    /// <summary>
    /// Countdown in seconds, reduced by frame time each frame; at 60 fps each frame removes about
    /// 0.0167, so 20 reaches zero after about 1200 frames.
    /// </summary>
    public float targetTime = 20.0f;
    void Update()
    {


        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Bring up Exit panel
            ShowExitPanel();
        }
       
        targetTime -= Time.deltaTime;


        // Once the countdown has run out, a ready flag raised by InterstitialAdReadyEvent is
        // dropped again.
        if (isShowAd && targetTime <= 0.0f) {
            isShowAd = false;
        }
    }

    /// <summary>
    /// Shows the loaded ad and right away requests the next, so another ad can be loading for the
    /// following call.
    /// </summary>
    void timerEnded()
    {
        
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();

    }

    /// <summary>
    /// Loads each saved option with its default (audio on, flying off, notifications on, clouds on)
    /// and pushes it into the global systems before InitOptions mirrors those values onto the
    /// option buttons.
    /// </summary>
    void Initialize()
    {
        // Load Options
        Global.bAudioOn = PlayerPrefs.GetInt("AudioOn", 1) == 1;
        Global.playerController.bCanFly = PlayerPrefs.GetInt("Flying", 0) == 1;
        TelsaVel.Engine.m_CanSendPush = PlayerPrefs.GetInt("Notifications", 1) == 1;
        Global.cloudController.ShowCloud(PlayerPrefs.GetInt("Clouds", 1) == 1);
        // With no saved DrawDistance, the default comes from the scene's active draw-distance
        // child: GetDrawDistance gives 4 for child 0, 6 for child 1, 8 for child 2.
        TelsaVel.Engine.ChunkSpawnDistance = TelsaVel.Engine.EngineInstance.lChunkSpawnDistance = PlayerPrefs.GetInt("DrawDistance", GetDrawDistance());

        // Always starts in first-person view; the camera mode is not a saved option.
        Global.playerController.SetCameraMode(PlayerController.CameraMode.FirstPerson);

        InitOptions();

        // Choose the default block
        ChooseBlock(defaultBtn_Block);
        // ChooseBlock has already run EnableMenu(false), so play starts on the main panel; the
        // toggle button is then hidden and its state recorded as on.
        EnableToggle(false);
        TurnOnToggle(true);
        // Disables the remove-ads button when that purchase was saved earlier.
        InitInApps();
    }

    /// <summary>
    /// Invoked once from Start; prompts only when the rating library's own conditions are met and a
    /// network connection is available.
    /// </summary>
    void RateUs()
    {
        if (UniRate.Instance.ShouldPromptForRating())
        {
            UniRate.Instance.PromptIfNetworkAvailable();
        }
    }

    /// <summary>
    /// Only logs; detection does not change gameplay.
    /// </summary>
    void OnCheaterDetected()
    {
        Debug.Log("Cheater Detected!");
    }

    #region Menu
    /// <summary>
    /// Swaps the main panel and the menu, and releases all four arrow inputs so no movement flag
    /// stays set on the player controller while the menu covers the buttons.
    /// </summary>
    public void EnableMenu(bool enable)
    {
        mainPanel.SetActive(!enable);
        menuPanel.SetActive(enable);
        // Reset half Lightview buttons
        MoveArrowUp(false);
        MoveArrowDown(false);
        MoveArrowRight(false);
        MoveArrowLeft(false);
    }

    #region Inventory
    /// <summary>
    /// Serializable so each entry can be filled in the Inspector; pairs a block button with its
    /// count label.
    /// </summary>
    [System.Serializable]
    public class InventoryBlock
    {
        public GameObject button;
        public GameObject deleteIcon;
        public Text txt_Count;
        public int blockIndex;

        /// <summary>
        /// Parses the label text; an empty label yields -1, and any other non-numeric text makes
        /// int.Parse throw.
        /// </summary>
        public int Count
        {
            get
            {
                if (txt_Count.text == string.Empty)
                    return -1;
                return int.Parse(txt_Count.text);
            }
        }

        /// <summary>
        /// Colors the label red only for the exact text "0", green for anything else, then sets the
        /// text.
        /// </summary>
        public void SetTextCount(string value)
        {
            if (value == "0")
                txt_Count.color = Color.red;
            else
                txt_Count.color = Color.green;
            txt_Count.text = value;
        }
    }
    #endregion //Inventory
    
    #region InApps
    /// <summary>
    /// One store product: the id that GetInAPP_Price matches and the price text shown to the
    /// player.
    /// </summary>
    public class IAPData
    {
        public string idName;
        public string price;
    }
    /// <summary>
    /// Filled in Start and stays null until then.
    /// </summary>
    IAPData[] m_IAPDataList;

    /// <summary>
    /// Inspector data for one paid block: its sprite, display name and the pack that also unlocks
    /// it.
    /// </summary>
    [System.Serializable]
    public class PremiumBlockProps
    {
        public Sprite blockSprite;
        /// <summary>
        /// Values are matched two ways: ActualBuy compares ToString() with purchase ids such as
        /// "Pack_3", while ChoosePremiumBlock uses the numeric value, 3 for Pack_3, to pick
        /// "Icon_3" and the price of "Pack_3".
        /// </summary>
        public enum PackType
        {
            None,
            Pack_1,
            Pack_2,
            Pack_3,
            Pack_4,
            Pack_5,
            Pack_6,
            Pack_7,
            Pack_8,
            Pack_9,
            Pack_10,
            Pack_11,
            Pack_12,
            Pack_13,
            Pack_14,
            Pack_15,
        };
        public PackType packType;
        public string blockName;

        /// <summary>
        /// Cache for Index; -1 means not parsed yet.
        /// </summary>
        int index = -1;
        /// <summary>
        /// Reads the number after the last underscore of the sprite name, so "block_12" gives 12,
        /// and caches it. A name without a trailing number returns 0, and because TryParse writes 0
        /// into index on failure, later reads return the cached 0.
        /// </summary>
        public int Index
        {
            get {
                if (index == -1)
                {
                    string[] split = blockSprite.name.Split('_');
                    if (!int.TryParse(split[split.Length-1], out index))
                        return 0;
                }
                return index;
            }
        }
    }
    /// <summary>
    /// List order is the search order for GetPremiumBlockIndex and for marking pack and all-block
    /// purchases.
    /// </summary>
    public List<PremiumBlockProps> m_PremiumBlocks = new List<PremiumBlockProps>();

    /// <summary>
    /// Linear search by product id; no match gives an empty string, which callers show as
    /// "Loading...".
    /// </summary>
    public string GetInAPP_Price(string id)
    {
        for (int i = 0; i < m_IAPDataList.Length; ++i)
        {
            if (m_IAPDataList[i].idName == id)
                return m_IAPDataList[i].price;
        }
        return string.Empty;
    }

    /// <summary>
    /// Only handles the remove-ads button; premium block badges are set in Awake.
    /// </summary>
    public void InitInApps()
    {
        if (PlayerPrefs.GetInt("Block_RemoveAds", 0) == 1)
        {
            btn_RemoveAds.GetComponent<Button>().interactable = false;
        }
    }

    public GameObject btn_RemoveAds;
    public GameObject msgBox_BuyBlock;
    /// <summary>
    /// Dialog for a block that belongs to a pack, offering both the single block and its whole pack
    /// with separate prices.
    /// </summary>
    public GameObject msgBox_BuyBlockAndPack;
    public GameObject msgBox_BuyAllBlocks;
    public GameObject msgBox_RemoveAds;
    /// <summary>
    /// Entry point for premium block buttons: the buy-all button opens its dialog, an owned block
    /// is chosen like a normal block, and an unowned one opens a purchase dialog picked by its
    /// pack, the single-block box for PackType.None and the block-and-pack box otherwise. The
    /// unowned path stores activePremiumIconIndex for BuyBlock, and the pack path also stores
    /// activeIconIndex for BuyPack and HideActiveIcon.
    /// </summary>
    public void ChoosePremiumBlock(GameObject btn_Block)
    {
        if (btn_Block.name == "Btn_BuyAll")
        {
            msgBox_BuyAllBlocks.SetActive(true);
            string price = GetInAPP_Price("AllBlocks");
            if (string.IsNullOrEmpty(price) || price == string.Empty)
            {
                msgBox_BuyAllBlocks.transform.Find("Price").GetComponent<Text>().text = "Loading...";
            }
            else
            {
                msgBox_BuyAllBlocks.transform.Find("Price").GetComponent<Text>().text = price;
            }
        }
        else
        {
            // A name like "Btn_Block_12" splits into "Btn", "Block", "12"; element 2 is the block
            // id, used both as the ownership key suffix and as the product id.
            string[] splitName = btn_Block.name.Split('_');
            if (PlayerPrefs.GetInt("Block_" + splitName[2], 0) == 1)
            {
                ChooseBlock(btn_Block);
            }
            else
            {
                // The id from the button name is mapped to its list position; an id with no match
                // falls back to position 0.
                activePremiumIconIndex = int.Parse(splitName[2]);
                activePremiumBlockIndex = GetPremiumBlockIndex(activePremiumIconIndex);
                string price = GetInAPP_Price(splitName[2]);
                if (m_PremiumBlocks[activePremiumBlockIndex].packType == PremiumBlockProps.PackType.None)
                {
                    msgBox_BuyBlock.SetActive(true);
                    Transform _Block = msgBox_BuyBlock.transform.Find("Icon");
                    _Block.GetComponent<Image>().sprite = m_PremiumBlocks[activePremiumBlockIndex].blockSprite;
                    _Block.GetChild(0).GetComponent<Text>().text = m_PremiumBlocks[activePremiumBlockIndex].blockName;
                    if (string.IsNullOrEmpty(price) || price == string.Empty)
                    {
                        msgBox_BuyBlock.transform.Find("Price").GetComponent<Text>().text = "Loading...";
                    }
                    else
                    {
                        msgBox_BuyBlock.transform.Find("Price").GetComponent<Text>().text = price;
                    }
                }
                else
                {
                    msgBox_BuyBlockAndPack.SetActive(true);
                    Transform _Block = msgBox_BuyBlockAndPack.transform.Find("Block_Icon");

                    _Block.GetComponent<Image>().sprite = m_PremiumBlocks[activePremiumBlockIndex].blockSprite;
                    _Block.GetChild(0).GetComponent<Text>().text = m_PremiumBlocks[activePremiumBlockIndex].blockName;
                    if (string.IsNullOrEmpty(price) || price == string.Empty)
                    {
                        msgBox_BuyBlockAndPack.transform.Find("Block_Price").GetComponent<Text>().text = "Loading...";
                    }
                    else
                    {
                        msgBox_BuyBlockAndPack.transform.Find("Block_Price").GetComponent<Text>().text = price;
                    }

                    // The enum's numeric value names the pack, e.g. Pack_4 gives "4", which
                    // selects child "Icon_4" and product "Pack_4".
                    activeIconIndex = ((int)m_PremiumBlocks[activePremiumBlockIndex].packType).ToString();

                    // The icon stays active after this call; HideActiveIcon turns it off again
                    // using the same activeIconIndex.
                    msgBox_BuyBlockAndPack.transform.Find("Pack_Icons").Find("Icon_" + activeIconIndex).gameObject.SetActive(true);
                    string price_Pack = GetInAPP_Price("Pack_" + activeIconIndex);
                    if (string.IsNullOrEmpty(price_Pack) || price_Pack == string.Empty)
                    {
                        msgBox_BuyBlockAndPack.transform.Find("Pack_Price").GetComponent<Text>().text = "Loading...";
                    }
                    else
                    {
                        msgBox_BuyBlockAndPack.transform.Find("Pack_Price").GetComponent<Text>().text = price_Pack;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a block id parsed from a sprite name to its list position; no match also returns 0, the
    /// same as a match at position 0.
    /// </summary>
    public int GetPremiumBlockIndex(int iconIndex)
    {
        for (int i = 0; i < m_PremiumBlocks.Count; ++i)
        {
            if (m_PremiumBlocks[i].Index == iconIndex)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Turns off the pack icon shown by ChoosePremiumBlock; no matching child, as while
    /// activeIconIndex is still empty, means nothing happens.
    /// </summary>
    public void HideActiveIcon(Transform icons)
    {
        Transform _IconToHide = icons.Find("Icon_" + activeIconIndex);
        if (_IconToHide != null)
        {
            _IconToHide.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Buys the block last opened in a purchase dialog, with its numeric id as the product id.
    /// </summary>
    public void BuyBlock()
    {
        IAPController.Instance.BuyConsumable(activePremiumIconIndex.ToString());
    }

    /// <summary>
    /// Product id is "Pack_" plus the pack number stored by the last block-and-pack dialog.
    /// </summary>
    public void BuyPack()
    {
        IAPController.Instance.BuyConsumable("Pack_" + activeIconIndex);
    }

    public void BuyAllBlocks()
    {
        IAPController.Instance.BuyConsumable("AllBlocks");
    }

    /// <summary>
    /// Opens the remove-ads dialog with its store price, or "Loading..." while the price list has
    /// no entry.
    /// </summary>
    public void RemoveAds()
    {
        msgBox_RemoveAds.SetActive(true);
        string price = GetInAPP_Price("RemoveAds");
        if (string.IsNullOrEmpty(price) || price == string.Empty)
        {
            msgBox_RemoveAds.transform.Find("Price").GetComponent<Text>().text = "Loading...";
        }
        else
        {
            msgBox_RemoveAds.transform.Find("Price").GetComponent<Text>().text = price;
        }
    }

    public void BuyRemoveAds()
    {
        IAPController.Instance.BuyConsumable("RemoveAds");
    }

    /// <summary>
    /// Asks the store to restore earlier purchases.
    /// </summary>
    public void RestoreInApps()
    {
        IAPController.Instance.Restore();
    }

    /// <summary>
    /// Block id, not list position, of the premium block last shown in a purchase dialog.
    /// </summary>
    public int activePremiumIconIndex = 0;
    /// <summary>
    /// List position of that block in m_PremiumBlocks.
    /// </summary>
    int activePremiumBlockIndex = 0;
    /// <summary>
    /// Pack number as text, e.g. "3"; empty until a block-and-pack dialog has opened.
    /// </summary>
    string activeIconIndex = "";
    /// <summary>
    /// Applies a completed purchase by product id: marks the affected blocks owned under
    /// "Block_&lt;id&gt;", greys their badges and saves PlayerPrefs. It then scans the premium list
    /// and greys and disables buy-all only when every block is owned; the first unowned block ends
    /// the method early.
    /// </summary>
    internal void ActualBuy(string _InAppID)
    {
        // Stored as "Block_RemoveAds", the key InitInApps checks on the next launch.
        if (_InAppID == "RemoveAds")
        {
            btn_RemoveAds.GetComponent<Button>().interactable = false;
            AdsManager.instance.m_NoAds = true;
            PlayerPrefs.SetInt("Block_" + _InAppID, 1);
        }
        else if (_InAppID == "AllBlocks")
        {
            m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_BuyAll").Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
            for (int i = 0; i < m_PremiumBlocks.Count; ++i)
            {
                string id = m_PremiumBlocks[i].Index.ToString();
                m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_Block_" + id).Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
                PlayerPrefs.SetInt("Block_" + id, 1);
            }
        }
        else if (_InAppID.Contains("Pack"))
        {
            // Any id containing "Pack" marks each block whose packType.ToString() equals it
            // exactly, so "Pack_2" matches PackType.Pack_2 and not Pack_12.
            for (int i = 0; i < m_PremiumBlocks.Count; ++i)
            {
                if (m_PremiumBlocks[i].packType.ToString() == _InAppID)
                {
                    string id = m_PremiumBlocks[i].Index.ToString();
                    m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_Block_" + id).Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
                    PlayerPrefs.SetInt("Block_" + id, 1);
                }
            }
        }
        else
        {
            // Any other id is taken as a single block id, matching the button "Btn_Block_<id>".
            m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_Block_" + _InAppID).Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
            PlayerPrefs.SetInt("Block_" + _InAppID, 1);
        }
        // Writes to disk at once so ownership survives an unexpected exit.
        PlayerPrefs.Save();

        // GetInt without a default returns 0 for a missing key, so a never-bought block counts as
        // unowned.
        for (int i = 0; i < m_PremiumBlocks.Count; ++i)
        {
            string id = m_PremiumBlocks[i].Index.ToString();
            if (PlayerPrefs.GetInt("Block_" + id) != 1)
                return;
        }

        // Reached only when all premium blocks are owned, including when the list is empty.
        Transform BuyAll = m_BlocksScroll[1].transform.Find("ScrollView").Find("ScrollableList").Find("Btn_BuyAll");
        BuyAll.Find("USD").GetComponent<Image>().sprite = m_GreyUSD;
        BuyAll.GetComponent<Button>().interactable = false;
    }
    #endregion //InApps

    public GameObject menuPanel;

    /// <summary>
    /// Button chosen on startup; its name must follow the "Btn_Block_&lt;id&gt;" pattern that
    /// ChooseBlock parses.
    /// </summary>
    public GameObject defaultBtn_Block;

    /// <summary>
    /// Selection marker that ChooseBlock moves onto the chosen button and centers there.
    /// </summary>
    public GameObject m_SelectIcon;

    public Inventory inventory;

    private Image lastBtnCharacterImage;
    private bool bReinitMouse;
    private int currentBlockIndex;

    /// <summary>
    /// Holds the block whose id follows the second underscore of the button name, moves the
    /// selection marker onto that button and closes the menu. A non-numeric id holds block 0, since
    /// ushort.TryParse sets its output to 0 on failure.
    /// </summary>
    public void ChooseBlock(GameObject btn_Block)
    {
        string[] splitName = btn_Block.name.Split('_');
        ushort blockType = 0;
        ushort.TryParse(splitName[2], out blockType);
        inventory.SetHeldBlock(blockType);
        m_SelectIcon.transform.SetParent(btn_Block.transform);
        m_SelectIcon.transform.localPosition = Vector3.zero;
        EnableMenu(false);
    }

    /// <summary>
    /// Shows or hides an image by setting alpha to 1 or 0 while keeping its color; a null image is
    /// ignored.
    /// </summary>
    private void EnableImage(bool enable, Image img)
    {
        if (img == null)
            return;
        Color c = img.color;
        c.a = enable ? 1 : 0;
        img.color = c;
    }

    /// <summary>
    /// Scroll rate in scrollbar units per second, scaled by the visible fraction of the list.
    /// </summary>
    public float scrollSpeed;

    /// <summary>
    /// Scroll view of the shown block category, replaced by SelectBlockType; the arrow scrolling
    /// stops while it is null.
    /// </summary>
    private ScrollRect scrollView;

    /// <summary>
    /// Press starts the self-repeating TopBlocks loop and cancels any downward loop; release
    /// cancels the upward loop.
    /// </summary>
    public void MoveUp(bool move)
    {
        if (move)
        {
            TopBlocks();
            CancelInvoke("BottomBlocks");
        }
        else
        {
            CancelInvoke("TopBlocks");
        }
    }

    public void MoveDown(bool move)
    {
        if (move)
        {
            BottomBlocks();
            CancelInvoke("TopBlocks");
        }
        else
        {
            CancelInvoke("BottomBlocks");
        }
    }

    /// <summary>
    /// Steps by viewport height divided by list height, so a 400-high view over an 800-high list
    /// moves 0.5 × scrollSpeed scrollbar units per second. It reschedules itself after one frame's
    /// time until cancelled, and a missing scroll view ends the loop.
    /// </summary>
    private void TopBlocks()
    {
        if (scrollView == null)
            return;
        float diff = scrollView.GetComponent<RectTransform>().sizeDelta.y / scrollView.transform.Find("ScrollableList").GetComponent<RectTransform>().sizeDelta.y;
        scrollView.verticalScrollbar.value += diff * scrollSpeed * Time.deltaTime;
        Invoke("TopBlocks", Time.deltaTime);
    }

    /// <summary>
    /// Mirror of TopBlocks that lowers the scrollbar value; MoveDown(false) cancels it.
    /// </summary>
    private void BottomBlocks()
    {
        if (scrollView == null)
            return;
        float diff = scrollView.GetComponent<RectTransform>().sizeDelta.y / scrollView.transform.Find("ScrollableList").GetComponent<RectTransform>().sizeDelta.y;
        scrollView.verticalScrollbar.value -= diff * scrollSpeed * Time.deltaTime;
        Invoke("BottomBlocks", Time.deltaTime);
    }
    #endregion //Menu

    // Audio Controller
    internal SoundController soundController;

    #region Banner
    public GameObject bannerPanel;
    public InputField inputField_Banner;

    /// <summary>
    /// Voxel whose banner is being edited; set by ShowBannerText and cleared by EnterBannerText,
    /// which needs it set.
    /// </summary>
    VoxelInfo m_CurrentBannerVoxelInfo = null;

    /// <summary>
    /// Prefills the input with the banner's text when the voxel has a spawned object; otherwise the
    /// field keeps its previous contents.
    /// </summary>
    public void ShowBannerText(VoxelInfo cVoxelInfo)
    {
        // Show banner from existing Obj
        GameObject cBannerObj = cVoxelInfo.chunk.GetSpawnedObject(cVoxelInfo.index);
        if(cBannerObj!=null)
            inputField_Banner.text = cBannerObj.transform.GetChild(0).GetComponent<TextMesh>().text;

        m_CurrentBannerVoxelInfo = cVoxelInfo;
        bannerPanel.SetActive(true);
    }

    /// <summary>
    /// Wraps banner text to about 15 characters per line so it fits the banner. Lines shorter than
    /// 16 characters stay as typed; longer ones are rebuilt word by word, breaking after a word
    /// when the running line plus the next word would reach 15. Words over 15 characters are first
    /// cut into 15-character pieces, each followed by a newline, and only the remainder is wrapped
    /// normally.
    /// </summary>
    string GetCorrectedText(string _Text)
    {
        string _CorrectedText = string.Empty;

        // Each typed line is handled on its own and rejoined with newlines at the end.
        string[] splittedLine = _Text.Split('\n');
        for (int i = 0; i < splittedLine.Length; ++i)
        {
            // Lines of up to 15 characters pass through unchanged.
            if (splittedLine[i].Length >= 16)
            {
                string[] splittedWord = splittedLine[i].Split(' ');
                if (splittedWord.Length > 0)
                {
                    string RearrangedString = string.Empty;
                    string tempString = string.Empty;

                    for (int j = 0; j < splittedWord.Length; ++j)
                    {
                        // Extra long word need to be divided to prevent out of range
                        if(splittedWord[j].Length > 15)
                        {
                            List<string> SplittedWordList = new List<string>();

                            // E.g. a 35-character word yields two 15-character pieces and leaves 5
                            // characters for normal wrapping.
                            while (splittedWord[j].Length > 15)
                            {
                                SplittedWordList.Add(splittedWord[j].Substring(0, 15));
                                splittedWord[j] = splittedWord[j].Substring(15);
                            }

                            // Add the SplittedWord
                            for (int k = 0; k < SplittedWordList.Count; ++k)
                            {
                                RearrangedString += SplittedWordList[k];
                                RearrangedString += "\n";
                            }
                        }
                        
                        // Arrange the Words
                        if (j < splittedWord.Length - 1)
                        {
                            // Example: "hello world foo bar" (19 characters) keeps "hello " and
                            // "hello world ", then "hello world foo" is 15 long, and adding 3 for
                            // "bar" reaches 15 or more, so it breaks there; the result is "hello
                            // world foo\nbar".
                            tempString += splittedWord[j];
                            if (tempString.Length + splittedWord[j + 1].Length >= 15)
                            {
                                RearrangedString += splittedWord[j] + '\n';
                                tempString = string.Empty;
                            }
                            else
                            {
                                RearrangedString += splittedWord[j] + ' ';
                                tempString += " ";
                            }
                        }
                        else
                        {
                            RearrangedString += splittedWord[j];
                        }

                        // Holds the progress so far on each pass; after the last word it is the
                        // whole rewrapped line.
                        splittedLine[i] = RearrangedString;
                    }
                }
            }

            _CorrectedText += splittedLine[i];
            // Newlines go only between lines, so no trailing newline is added.
            if (i < splittedLine.Length - 1)
            {
                _CorrectedText += '\n';
            }
        }

        return _CorrectedText;
    }

    /// <summary>
    /// Applies the wrapped text to the spawned banner object if one exists, closes the panel, and
    /// stores the text in the engine's banner info even when no object is spawned.
    /// </summary>
    public void EnterBannerText()
    {
        // Set banner custom chunk objet
        GameObject cBannerObj = m_CurrentBannerVoxelInfo.chunk.GetSpawnedObject(m_CurrentBannerVoxelInfo.index);

        // Make sure the text is split into each line for it not to overflow
        string _CorrectedText = GetCorrectedText(inputField_Banner.text);

        if (cBannerObj!=null)
            cBannerObj.transform.GetChild(0).GetComponent<TextMesh>().text = _CorrectedText;
        bannerPanel.SetActive(false);
        
        // Add banner to the database
        Engine.EngineInstance.m_BannerInfo.AddBannerToInfo(m_CurrentBannerVoxelInfo, _CorrectedText);

        // Reset the VoxelInfo Storage
        m_CurrentBannerVoxelInfo = null;
    }
    #endregion//Banner

    #region Options
    [Header("Options")]
    public GameObject optionsPanel;
    public Slider sliderSensitivity;
    public Slider sliderTime;
    public Transform btn_Movement;
    public Transform btn_Sound;
    public Transform btn_Clouds;
    public Transform btn_Notifications;
    public Transform btn_DrawDistance;
    /// <summary>
    /// Both source and target of the time-of-day slider.
    /// </summary>
    public DayNightCycle m_DayNightCycle;

    /// <summary>
    /// Restores the previous tab's scale, white text and hidden scroll, then enlarges, greens and
    /// shows the new one, and points arrow scrolling at its ScrollView. Passing the current id just
    /// reapplies the selected style.
    /// </summary>
    public void SelectBlockType(int _ID)
    {
        m_BlockTypeButtons[m_OldBlockType].transform.localScale = Vector3.one;
        m_BlockTypeButtons[m_OldBlockType].transform.GetChild(0).GetComponent<Text>().color = Color.white;
        m_BlocksScroll[m_OldBlockType].SetActive(false);

        m_BlockTypeButtons[_ID].transform.localScale = Vector3.one * 1.1f;
        m_BlockTypeButtons[_ID].transform.GetChild(0).GetComponent<Text>().color = Color.green;
        m_BlocksScroll[_ID].SetActive(true);

        scrollView = m_BlocksScroll[_ID].transform.Find("ScrollView").GetComponent<ScrollRect>();

        m_OldBlockType = _ID;
    }

    /// <summary>
    /// Tab shown now; starts at 0 to match the first call in Start.
    /// </summary>
    private int m_OldBlockType = 0;

    /// <summary>
    /// Maps the active draw-distance child to a chunk distance: child 0 gives 4, child 1 gives 6,
    /// child 2 gives 8. With no active child it returns 4 + 2 × childCount.
    /// </summary>
    private int GetDrawDistance()
    {
        int result = 4;
        for (int i = 0; i < btn_DrawDistance.childCount; ++i)
        {
            if (btn_DrawDistance.GetChild(i).gameObject.activeSelf)
                break;
            result += 2;
        }
        return result;
    }

    /// <summary>
    /// Index of the first active child, or 0 when none is active.
    /// </summary>
    private int GetActiveButton(Transform btn)
    {
        for (int i = 0; i < btn.childCount; ++i)
        {
            if (btn.GetChild(i).gameObject.activeSelf)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Mirrors current settings onto the option buttons; child 0 is audio on, walking,
    /// notifications on and clouds on, child 1 the opposite. The time slider shows the cycle's
    /// current time rather than a saved value.
    /// </summary>
    public void InitOptions()
    {
        ActivateButton(btn_Sound, Global.bAudioOn ? 0 : 1);
        ActivateButton(btn_Movement, !Global.playerController.bCanFly ? 0 : 1);
        ActivateButton(btn_Notifications, TelsaVel.Engine.m_CanSendPush ? 0 : 1);
        ActivateButton(btn_Clouds, Global.cloudController.bShowClouds ? 0 : 1);
        // Distances 4 and 6 select children 0 and 1; any other value selects child 2, the inverse
        // of GetDrawDistance.
        ActivateButton(btn_DrawDistance, TelsaVel.Engine.ChunkSpawnDistance == 4 ? 0 : TelsaVel.Engine.ChunkSpawnDistance == 6 ? 1 : 2);
        // With nothing saved the slider midpoint is used, e.g. a range of 0.5 to 2 gives 1.25.
        sliderSensitivity.value = PlayerPrefs.GetFloat("Sensitivity", (sliderSensitivity.minValue + sliderSensitivity.maxValue) / 2);
        Global.playerController.MultiplySensitivity(sliderSensitivity.value);
        sliderTime.value = m_DayNightCycle.currentTimeOfDay;
    }

    /// <summary>
    /// Activates only the child at index and hides the rest; an index past the last child falls
    /// back to child 0.
    /// </summary>
    public void ActivateButton(Transform btn, int index)
    {
        if (index >= btn.childCount)
            index = 0;
        for (int i = 0; i < btn.childCount; ++i)
        {
            if (i == index)
                btn.GetChild(i).gameObject.SetActive(true);
            else
                btn.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads each option back from its active child, applies it and stores it under the same keys
    /// Initialize loads, then closes the options panel. The time slider is applied to the day-night
    /// cycle but not stored.
    /// </summary>
    public void SaveOptions()
    {
        Global.bAudioOn = 0 == GetActiveButton(btn_Sound);
        PlayerPrefs.SetInt("AudioOn", Global.bAudioOn ? 1 : 0);
        // Flying is child 1, the reverse of the other switches, where child 0 means on.
        Global.playerController.bCanFly = 1 == GetActiveButton(btn_Movement);
        PlayerPrefs.SetInt("Flying", Global.playerController.bCanFly ? 1 : 0);
        TelsaVel.Engine.m_CanSendPush = 0 == GetActiveButton(btn_Notifications);
        PlayerPrefs.SetInt("Notifications", TelsaVel.Engine.m_CanSendPush ? 1 : 0);
        Global.cloudController.ShowCloud(0 == GetActiveButton(btn_Clouds));
        PlayerPrefs.SetInt("Clouds", Global.cloudController.bShowClouds ? 1 : 0);
        PlayerPrefs.SetFloat("Sensitivity", sliderSensitivity.value);
        Global.playerController.MultiplySensitivity(sliderSensitivity.value);
        m_DayNightCycle.currentTimeOfDay = sliderTime.value;
        TelsaVel.Engine.ChunkSpawnDistance = TelsaVel.Engine.EngineInstance.lChunkSpawnDistance = GetDrawDistance();

        PlayerPrefs.SetInt("DrawDistance", TelsaVel.Engine.ChunkSpawnDistance);
        EnableOptions(false);
    }

    /// <summary>
    /// Skips SetActive when the button is missing or already in the requested state.
    /// </summary>
    public void EnableToggle(bool enable)
    {
        if (btn_Toggle == null)
            return;
        if (enable == btn_Toggle.activeSelf)
            return;
        btn_Toggle.SetActive(enable);
    }

    bool bToggleTurnedOn = false;
    /// <summary>
    /// Only records the requested state; no UI changes here.
    /// </summary>
    public void TurnOnToggle(bool value)
    {
        if (bToggleTurnedOn == value)
            return;
        bToggleTurnedOn = value;
    }

    /// <summary>
    /// Refreshes the option buttons on opening, so they show the stored settings rather than
    /// earlier unsaved clicks.
    /// </summary>
    public void EnableOptions(bool enable)
    {
        optionsPanel.SetActive(enable);
        menuPanel.SetActive(!enable);
        if (enable)
            InitOptions();
    }

    /// <summary>
    /// Shows the slider value rounded to two decimals.
    /// </summary>
    public void OnSensitivityChange(Text outText)
    {
        outText.text = Global.Round(sliderSensitivity.value, 2).ToString();
    }

    /// <summary>
    /// Treats the slider as a fraction of a day: 0.5625 gives 13.5 hours, hour 13 and minute 30,
    /// shown as "13:30"; 0.25 shows "06:00". Minutes are truncated, not rounded.
    /// </summary>
    public void OnTimeChange(Text outText)
    {
        float timeVal = 24 * sliderTime.value;
        int hour = (int)timeVal;
        int minute = (int)((timeVal - hour) * 60);
        string timeText = string.Empty;

        if (hour < 10) timeText += "0";
        timeText += (hour + ":");
        if (minute < 10) timeText += "0";
        timeText += minute;

        outText.text = timeText;
    }
    #endregion //Options

    #region New World
    [Header("New Terrain")]
    public GameObject newTerrainPanel;
    public GameObject hint_TerrainName;
    public InputField inputField_TerrainName;
    public Transform btn_TerrainType;
    public Transform btn_WorldSize;

    /// <summary>
    /// Swaps the menu and new-world panels and clears the name field on both opening and closing.
    /// </summary>
    public void EnableNewTerrain(bool enable)
    {
        menuPanel.SetActive(!enable);
        newTerrainPanel.SetActive(enable);

        inputField_TerrainName.text = string.Empty;
    }

    /// <summary>
    /// A blank name re-shows the hint; otherwise the current world is saved before the new type,
    /// size and name are stored and scene 1 reloads to build it.
    /// </summary>
    public void CreateNewTerrain()
    {
        if (IsEmptyString(inputField_TerrainName.text))
        {
            // Turning the hint off first makes SetActive(true) re-enable it even if it was already
            // visible.
            hint_TerrainName.SetActive(false);
            hint_TerrainName.SetActive(true);
            return;
        }
        TelsaVel.Engine.SaveWorldInstant();
        TelsaVel.Engine.TerrainType = GetTerrainType();
        TelsaVel.Engine.m_CurrentWorldSize = GetWorldSize();
        PlayerPrefs.SetString("WorldName", inputField_TerrainName.text);
        Global.loadType = Global.LoadType.New;

        // Reload Scene
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Cycles a multi-choice button: hides the active child and shows the next, wrapping from the
    /// last to child 0; with no active child nothing changes.
    /// </summary>
    public void NextTypeofButton(Transform btn)
    {
        for (int i = 0; i < btn.childCount; ++i)
        {
            if (btn.GetChild(i).gameObject.activeSelf)
            {
                btn.GetChild(i).gameObject.SetActive(false);
                i++;
                if (i >= btn.childCount)
                    i = 0;
                btn.GetChild(i).gameObject.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Terrain type is the index of the active child, 0 if none is active.
    /// </summary>
    int GetTerrainType()
    {
        for (int i = 0; i < btn_TerrainType.childCount; ++i)
        {
            if (btn_TerrainType.GetChild(i).gameObject.activeSelf)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Child i gives DefaultWorldSize / 4 × 2^(i+1), so with a default of 64, children 0, 1 and 2
    /// give 32, 64 and 128; the division happens first, as integers. With no active child the
    /// default is returned.
    /// </summary>
    int GetWorldSize()
    {
        int multipliyer = 1;
        for (int i = 0; i < btn_WorldSize.childCount; ++i)
        {
            multipliyer *= 2;
            if (btn_WorldSize.GetChild(i).gameObject.activeSelf)
            {
                return TelsaVel.Engine.DefaultWorldSize / 4 * multipliyer;
            }
        }
        return TelsaVel.Engine.DefaultWorldSize;
    }

    /// <summary>
    /// True for null, empty or spaces only; tabs and other whitespace count as content.
    /// </summary>
    private bool IsEmptyString(string s)
    {
        if (string.IsNullOrEmpty(s))
            return true;
        for (int i = 0; i < s.Length; ++i)
        {
            if (s[i] != ' ')
                return false;
        }
        return true;
    }
    #endregion //New World

    #region Select World
    [Header("Select Terrain")]
    public GameObject selectTerrainPanel;
    public GameObject hint_TerrainDelete;
    /// <summary>
    /// Previous, selected (index 1) and next world name labels.
    /// </summary>
    public Text[] text_WorldNames = new Text[3];
    // This could be list but just for sake of simplicity
    int currentWorldIndex = 0;
    /// <summary>
    /// World folder names under Engine.DataPath, in the order Directory.GetDirectories returns
    /// them.
    /// </summary>
    string[] worldNames;

    /// <summary>
    /// Creates the data folder if missing, reads its subfolders as world names, and selects the one
    /// matching the loaded world. If none matches, currentWorldIndex and the labels keep their
    /// earlier values.
    /// </summary>
    void InitializeSelectableTerrains()
    {
        if (!Directory.Exists(Engine.DataPath))
            Directory.CreateDirectory(Engine.DataPath);

        string[] directories = Directory.GetDirectories(Engine.DataPath);
        worldNames = new string[directories.Length];
        // Cuts off the data path plus one separator character, leaving only the folder name.
        for (int i = 0; i < worldNames.Length; ++i)
            worldNames[i] = directories[i].Substring(Engine.DataPath.Length + 1);

        for (int i = 0; i < worldNames.Length; ++i)
        {
            if (worldNames[i] == TelsaVel.Engine.WorldName)
            {
                currentWorldIndex = i;
                SelectCurrentWorld();
            }
        }
    }

    /// <summary>
    /// Centers the selection in the three labels, blanking the previous or next slot at either end
    /// of the list.
    /// </summary>
    void SelectCurrentWorld()
    {
        if (currentWorldIndex > 0)
            text_WorldNames[0].text = worldNames[currentWorldIndex - 1];
        else
            text_WorldNames[0].text = string.Empty;
        text_WorldNames[1].text = worldNames[currentWorldIndex];
        if (currentWorldIndex < worldNames.Length - 1)
            text_WorldNames[2].text = worldNames[currentWorldIndex + 1];
        else
            text_WorldNames[2].text = string.Empty;
    }

    /// <summary>
    /// Stops at the first world rather than wrapping.
    /// </summary>
    public void SelectPreviousWorld()
    {
        currentWorldIndex--;
        if (currentWorldIndex < 0)
            currentWorldIndex = 0;
        SelectCurrentWorld();
    }

    /// <summary>
    /// Stops at the last world rather than wrapping.
    /// </summary>
    public void SelectNextWorld()
    {
        currentWorldIndex++;
        if (currentWorldIndex > worldNames.Length - 1)
            currentWorldIndex = worldNames.Length - 1;
        SelectCurrentWorld();
    }

    public void EnableSelectTerrain(bool enable)
    {
        menuPanel.SetActive(!enable);
        selectTerrainPanel.SetActive(enable);
        if (enable)
        {
            InitializeSelectableTerrains();
        }
    }

    /// <summary>
    /// Saves the current world, then loads whichever name the center label shows.
    /// </summary>
    public void LoadSelectedWorld()
    {
        TelsaVel.Engine.SaveWorldInstant();
        PlayerPrefs.SetString("WorldName", text_WorldNames[1].text);
        Global.loadType = Global.LoadType.Existed;
        // Reload the Scene
        SceneManager.LoadScene(1);
    }

    public GameObject m_DeleteWorld;
    /// <summary>
    /// The loaded world cannot be deleted; the hint is re-triggered instead of opening the
    /// confirmation.
    /// </summary>
    public void DeleteSelectedWorld()
    {
        if (text_WorldNames[1].text == TelsaVel.Engine.WorldName)
        {
            hint_TerrainDelete.SetActive(false);
            hint_TerrainDelete.SetActive(true);
            return;
        }
        m_DeleteWorld.SetActive(true);
    }

    /// <summary>
    /// Deletes the selected world's folder with all contents, refreshes the list, which re-centers
    /// on the loaded world, and closes the confirmation.
    /// </summary>
    public void DeleteWorld()
    {
        Directory.Delete(TelsaVel.Engine.DataPath + "/" + text_WorldNames[1].text, true);
        InitializeSelectableTerrains();

        DoNotDeleteWorld();
    }

    public void DoNotDeleteWorld()
    {
        m_DeleteWorld.SetActive(false);
    }
    
    #endregion //Select World

    #region Controls
    /// <summary>
    /// Each arrow method stores its flag on the player controller, where it stays until called
    /// again with false.
    /// </summary>
    public void MoveArrowUp(bool click)
    {
        Global.playerController.bMoveArrowUp = click;
    }

    public void MoveArrowDown(bool click)
    {
        Global.playerController.bMoveArrowDown = click;
    }

    public void MoveArrowRight(bool click)
    {
        Global.playerController.bMoveArrowRight = click;
    }

    public void MoveArrowLeft(bool click)
    {
        Global.playerController.bMoveArrowLeft = click;
    }

    /// <summary>
    /// True requests placing a block and false resets the request to None; RemoveBlock writes the
    /// same field, so the last call wins.
    /// </summary>
    public void AddBlock(bool click)
    {
        Global.playerController.CurrentBlockEvent = click ? (int)PlayerController.CurrentBlock.Set : (int)PlayerController.CurrentBlock.None;
    }

    public void RemoveBlock(bool click)
    {
        Global.playerController.CurrentBlockEvent = click ? (int)PlayerController.CurrentBlock.Remove : (int)PlayerController.CurrentBlock.None;
    }
    #endregion //Controls
    /// <summary>
    /// Raised when an interstitial is ready and cleared by Update once the countdown ends.
    /// </summary>
    public bool isShowAd;
}
