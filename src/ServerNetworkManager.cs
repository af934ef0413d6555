using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using LitJson;
using System;
using SmartLocalization;
using System.IO;

using StringDictionary = System.Collections.Generic.Dictionary<System.String,System.String>;

public class ServerNetworkManager : MonoBehaviour 
{
    private static ServerNetworkManager instance = null;
    public static ServerNetworkManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ServerNetworkManager)) as ServerNetworkManager;
            }

            return instance;
        }
    }

    public delegate void RefreshPlayerInfoFun();
    public event RefreshPlayerInfoFun refreshPlayerInfo;

    public string AuthKey;
    private bool isLoggedIn = false;

    private string playFabId;
    [SerializeField]
    private string nickName = null;

    [SerializeField]
    private int box = 0;
    [SerializeField]
    private int coin = 0;
    [SerializeField]
    private int adTicket = 0;
    [SerializeField]
    private int elo = 1500;
    [SerializeField]
    private int selectedHeroID = 0;

    [SerializeField]
    private List<HeroModel> heroList;
    [SerializeField]
    private List<BoxBundleModel> boxBundleList;
    [SerializeField]
    private List<CoinBundleModel> coinBundleList;
    
    [SerializeField]
    private int level = 0;
    [SerializeField]
    private int exp = 0;
    [SerializeField]
    private int maxExp = 0;
    [SerializeField]
    private int newsVersion = -1;
    [SerializeField]
    private string newsLink = string.Empty;
    [SerializeField]
    private int eloVersion = 0;
    [SerializeField]
    private DateTime eloRefreshTime;
    [SerializeField]
    private bool isAdsRemoved;


    private PlayerProfileInfo playerProfileInfo;


    [SerializeField]
    private bool isBeta = false;
    [SerializeField]
    private bool isInReview = false;
    [SerializeField]
    private bool showFPS = false;

    [SerializeField]
    private Texture newsTexture;
    
    
    public bool IsLoggedIn { get { return this.isLoggedIn; } }
    public string PlayFabId { get { return this.playFabId; } }
    public string NickName { get { return this.nickName; } }
    public string NickNameWithoutTail
    {
        get 
        {
            if (this.nickName == null || this.nickName == string.Empty)
            {
                return string.Empty;
            }

            return this.nickName.Substring(0, Mathf.Max(this.nickName.Length - 5, 0));
        }
    }
    
    public int Box { get { return this.box; } }
    
    public int Coin { get { return this.coin; } }

    public int AdTicket { get { return this.adTicket; } }
    
    public List<HeroModel> HeroList { get { return heroList; } }
    public HeroModel SelectedHero 
    { 
        get
        {
            return this.heroList[this.selectedHeroID];
        }

        set
        {
            if (value.isPossessed && this.heroList.Contains(value))
            {
                this.selectedHeroID = this.heroList.FindIndex(n => n == value);
            }
        }
    }
    
    public List<BoxBundleModel> BoxBundleList { get { return boxBundleList; } }
    public List<CoinBundleModel> CoinBundleList { get { return coinBundleList; } }

    public int Level { get { return this.level; } }
    public int Exp { get { return this.exp; } }
    public int MaxExp { get { return this.maxExp; } }
    public int MaxLevel = 0;
    public int Elo { get { return this.elo; } }
    public int EloVersion { get { return this.eloVersion; } }
    public DateTime EloRefreshTime { get { return this.eloRefreshTime; } }
    public bool IsAdsRemoved { get { return isAdsRemoved; } }
    public PlayerProfileInfo PlayerProfileInfo { get { return this.playerProfileInfo; } }
    public bool IsBeta { get { return this.isBeta; } }
    public bool IsInReview
    {
        get { return this.isInReview; }
    }
    public bool ShowFPS { get { return this.showFPS; } }

    public int NewsVersion { get { return this.newsVersion; } }
    public string NewsLink { get { return this.newsLink; } }
    public Texture NewsTexture { get { return this.newsTexture; } }
    
    public string AndroidAdmobKey = "ANDROID_ADMOB_AD_UNIT_ID";
    public string iOSAdmobKey = "IOS_ADMOB_AD_UNIT_ID";


    #region LogIn
    public void Login(System.Action onSuccess, System.Action<string> onFailure)
    {
        if (isLoggedIn)
        {
            if (coinBundleList != null && coinBundleList.Count > 0)
            {
                GetNewsImage(onSuccess, () => { onFailure("Dummy Result"); });
            }
            else
            {
                OnLogin(onSuccess, onFailure, "Dummy Result");
            }

            return;
        }

        if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.PLATFORM_DEFAULT)
        {
            Debug.Log( "ServerNetworkManager.Login: Custom for Generic Social Platform");
            this.OnLogin(onSuccess, onFailure, "Dummy Result");
        }
        else
        {
            Debug.Log("ServerNetworkManager.Login: Android Device");
            this.OnLogin(onSuccess, onFailure, "Dummy Result");
        }
    }

    private void OnLogin(System.Action onSuccess, System.Action<string> onFailure, string result)
    {
        Debug.Log("ServerNetworkManager.OnLogin");

        WebRequestManager.Instance.RequestConfig(
            (JsonData config) =>
            {
                IDictionary cfg = config;

                // Check Re view
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (cfg.Contains("is_beta_android") )
                    {
                        int beta = int.Parse(cfg["is_beta_android"].ToString());
                        if (beta == 1)
                        {
                            isBeta = true; 
                        }
                    }
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (cfg.Contains("is_beta_ios")) 
                    {
                        int beta = int.Parse(cfg["is_beta_ios"].ToString());
                        if (beta == 1)
                        {
                            isBeta = true; 
                        }
                    }
                    if (cfg.Contains("reviewing_ios_version")) 
                    {
                        Version reviewingVersion = new Version(cfg["reviewing_ios_version"].ToString());
                        Version currentVersion = new Version(Application.version);

                        Debug.Log("Check Version:" + reviewingVersion.ToString() + " / " + currentVersion.ToString());

                        if (reviewingVersion == currentVersion)
                        {
                            isInReview = true;
                        }
                    }
                }

                if (!isInReview)
                {
                    if (cfg.Contains("news_link"))
                    {
                        this.newsLink = cfg["news_link"].ToString();
                    }

                    if (cfg.Contains("news_version")) 
                    {
                        this.newsVersion = int.Parse(cfg["news_version"].ToString());
                    }
                }

                // max level
                 if (cfg.Contains("max_level"))
                 {
                     MaxLevel = int.Parse(cfg["max_level"].ToString());
                 }
                 else
                 {
                     MaxLevel = Int32.MaxValue;
                 }
                this.showFPS = cfg.Contains("show_fps") && int.Parse(cfg["show_fps"].ToString()) == 1;

                // min version
                bool isMinimumVersionOK = true;
                if (cfg.Contains("min_version"))
                {
                    Version minVersion = new Version(cfg["min_version"].ToString());
                    Debug.Log("   >>>>>> Minimum version to play: " + minVersion);

                    Version currentVersion = new Version(Application.version);

                    Debug.Log("   >>>>>> Current version to play: " + currentVersion);

                    if (currentVersion < minVersion)
                    {
                        isMinimumVersionOK = false;
                    }
                }

                // maintenance
                bool isMaintenance = false;
                if (cfg.Contains("in_maintenance"))
                {
                    int inMaintenance = int.Parse(cfg["in_maintenance"].ToString());
                    if (inMaintenance == 1)
                    {
                        isMaintenance = true; 
                    }
                }

                if (isMinimumVersionOK && !isMaintenance)
                {
                    if (cfg.Contains("avatars") && config["avatars"].IsArray)
                    {
                        for (int i = 0; i < config["avatars"].Count; i++)
                        {
                            JsonData avatar = config["avatars"][i];
                            HeroModel tmpHero = new HeroModel();

                            tmpHero.heroID = avatar["ItemId"].ToString();
                            tmpHero.isPossessed = false;
                            tmpHero.skinID = 1;
                            tmpHero.rank = avatar["ItemClass"].ToString();
                            tmpHero.isHidden = (int)avatar["IsHidden"] == 1;


                            if (!string.IsNullOrEmpty(avatar["CustomData"].ToString()))
                            {
                                Dictionary<string, string> bonus = JsonMapper.ToObject<Dictionary<string, string>>(avatar["CustomData"].ToString());

                                foreach (KeyValuePair<string, string> pair in bonus)
                                {
                                    if (pair.Key == "faction")
                                    {
                                        tmpHero.factionID = pair.Value;
                                    }
                                    else if (pair.Key == "skin")
                                    {
                                        tmpHero.skinID = int.Parse(pair.Value);
                                    }
                                    else
                                    {
                                        tmpHero.bonusList.Add(pair.Key, int.Parse(pair.Value));
                                    }
                                }
                            }

                            if (!this.heroList.Exists(n => n.heroID == tmpHero.heroID))
                            {
                                this.heroList.Add(tmpHero);
                            }
                        }

                        this.heroList = this.heroList.OrderBy(n => n.heroID).ToList();
                    }

                    GetPhotonAuthToken(onSuccess, () => { if (onFailure != null) onFailure("network"); });
                    return;
                }
                else if (isMaintenance)
                {
                    if (onFailure != null)
                    {
                        onFailure("in_maintenence");
                    }
                    return;
                }
                else if (!isMinimumVersionOK)
                {

                    if (onFailure != null) 
                    {
                        onFailure("below_min_version");
                    }
                    return;
                }
                if (onFailure != null)
                {
                    onFailure("network");
                }

            },
            (string error) =>
            {
                if (onFailure != null) 
                {
                    onFailure(error);
                }
            });
    }

    private void OnFailedLogin(System.Action<string> onFailure)
    {
        if (onFailure != null)
        {
            onFailure("network");
        }
    }

    private void GetPhotonAuthToken(System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.GetPhotonAuthToken");

       

        GetCatalog(onSuccess, onFailure);
    }
    #endregion

    #region GetCatalog
    private void GetCatalog(System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.GetCatalog");

        GetBoxStore(onSuccess, onFailure);
    }

    private void GetBoxStore(System.Action onSuccess, System.Action onFailure)
    {
        WebRequestManager.Instance.RequestBoxStoreData(
            (JsonData boxdata) =>
            {
                boxBundleList = new List<BoxBundleModel>
                ();

                 for (int i = 0; i < boxdata.Count; i++)
                 {
                     BoxBundleModel _box = new BoxBundleModel();
                     _box.id = boxdata[i]["id"].ToString();
                     _box.givingAmount = (int)boxdata[i]["count"];
                     _box.bonusAmount = (int)boxdata[i]["bonus"];
                     _box.price = (int)boxdata[i]["price"];
                     boxBundleList.Add(_box);
                 }
                GetCoinStore(onSuccess, onFailure);
            },
            (string failure) =>
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
            );
        
    }

    private void GetCoinStore(System.Action onSuccess, System.Action onFailure)
    {
        string _channel = string.Empty;
#if UNITY_ANDROID

#    if BAZAAR
        _channel = "Bazaar";
#    elif ONESTORE
        _channel = "OneStore";
#    else
        _channel = "GooglePlay";
#    endif

#elif UNITY_IOS
        _channel = "Apple";
#else
        _channel = "TapTap";
#endif

        WebRequestManager.Instance.RequestCoinStoreData(
            (JsonData coindata) =>
            {
                this.coinBundleList = new List<CoinBundleModel>();

                for (int i = 0; i < coindata.Count; i++)
                {
                    string channel = coindata[i]["channel"].ToString();

                    if (_channel != channel)
                    {
                        continue;
                    }

                    CoinBundleModel _coin = new CoinBundleModel();
                    _coin.id = coindata[i]["id"].ToString();
                    _coin.givingAmount = (int)coindata[i]["coins"];
                    _coin.priceInRealMoney = coindata[i]["price"].ToString();
                    _coin.isRemovingAds = (int)coindata[i]["remove_ads"] == 1;
                    _coin.channel = channel;
                    coinBundleList.Add(_coin);
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    PurchaseManager.Instance.Initialize(this.coinBundleList);
                }

               GetNewsImage(onSuccess, onFailure);
            },
            (string failure) =>
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        );
    }

    private void GetNewsImage(System.Action onSuccess, System.Action onFailure)
    {
        if (this.newsVersion == -1)
        {
            GetLeaderboardElo(onSuccess, onFailure);
        }
        else
        {
            StartCoroutine(DownloadNewsImageCoroutine("PATH_FOR_IMAGE_FROM_CDN", () =>
            {
                GetLeaderboardElo(onSuccess, onFailure);
            }));
        }
    }
    #endregion

    #region Link & Login Failed
    public void LinkAccountWithCustomAuthkey(string newAuthkey, System.Action onSuccess, System.Action onFailure)
    {
        this.AuthKey = newAuthkey;
        
        Debug.Log("ServerNetworkManager.LinkAccountWithCurrentAuthkey");

        if (onSuccess != null) 
        {
            onSuccess();
        }
    }

    public void LinkAccountWithGameCenterAuthkey(string newAuthkey, System.Action onSuccess, System.Action onFailure)
    {
        this.AuthKey = newAuthkey;

        Debug.Log("ServerNetworkManager.LinkAccountWithCurrentAuthkey");

        if (onSuccess != null) 
        {
            onSuccess();
        }
    }

    #endregion

    #region Player Info
    
    public void SetPlayerName(string nickNameToUse, System.Action onSuccess, System.Action onFailure)
    {
        string _name = nickNameToUse + "#" + UnityEngine.Random.Range(1000, 9999).ToString ();

        WebRequestManager.Instance.RequestRename(
            _name,
            () =>
            {
                this.nickName = _name;
                onSuccess();
            },
            onFailure
            );
    }

    public void GetPlayerInfo(System.Action onSuccess, System.Action onFailure)
    {
        this.exp = 100;
        this.level = 1;
        if (onSuccess != null) onSuccess();
    }

    public void RefreshPlayerInfo(PlayerProfileInfo _info)
    {
        playerProfileInfo = _info;

        if (_info == null)
        {
            return;
        }

        coin = _info.coins;
		box = _info.boxes;
		exp = _info.experiences;
		maxExp = _info.maxExp;
		level = _info.level;
		nickName = _info.nickname;

        SetHeroPossessedStatus();
    }

    public void RefreshPlayerInfoEvent()
    {
        if (refreshPlayerInfo != null)
        {
            refreshPlayerInfo();
        }
    }
    private void SetHeroPossessedStatus()
    {
        if (this.playerProfileInfo != null &&
            this.playerProfileInfo.avatars != null &&
            this.playerProfileInfo.avatars.Count > 0)
        {
            this.heroList.ForEach(
                s =>
                {
                    s.isPossessed = this.playerProfileInfo.avatars.Find(p => p.heroID == s.heroID) != null ? true : false;
                });
        }
    }

    public void ChangePlayerBoxes(int _amount)
    {
        playerProfileInfo.boxes += _amount;
        RefreshPlayerInfo(playerProfileInfo);
    }

    public void ChangePlayerCoins(int _amount)
    {
        playerProfileInfo.coins += _amount;
        RefreshPlayerInfo(playerProfileInfo);
    }

    #endregion

    #region Ingame
    public void ReportGameStart(System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ReportGameStart");
        
        if (onSuccess != null) onSuccess();
    }

    public void ReportGameComplete(string battleResult, int rank, int playerCount, int enemyElo, int mode, 
        System.Action<OutgameController.GameCompleteResultData> onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ReportGameComplete");
        int coinBefore = this.coin;
       
        WebRequestManager.Instance.ReportBattleResult(
            battleResult, 
            
            (OutgameController.GameCompleteResultData resultData) =>
            {
                resultData.reachedMaxLevel = resultData.currentLevel >= MaxLevel;
                resultData.currentElo = this.elo;
                
                this.GetInventory( () =>
                {
                    resultData.rewardCoin = this.coin - coinBefore;
                    if (onSuccess != null)
                    {
                        onSuccess(resultData);
                    }
                },onFailure);
            },

            () => 
            {
                onFailure();
            }
            );
    }
    #endregion

    #region Outgame
    public void BoxOpenNormal(System.Action<HeroModel, bool, int> onSuccess, System.Action onFailure) 
    {
        Debug.Log("ServerNetworkManager.BoxOpenNormal");
        bool isPossessed = false;
        int compensationAmount = 0;
        HeroModel heroToUse = null;

        WebRequestManager.Instance.RequestBoxOpen
            (
            (JsonData result) =>
             {
                 isPossessed = ((int)result["type"] == 0) ? true : false;
                 if (isPossessed)
                 {
                     compensationAmount = (int)result["coins"];
                 }

                 AvatarModel _avatar = JsonMapper.ToObject<AvatarModel>(result["avatar"].ToJson());
                 heroToUse = Instance.HeroList.Find(s => s.heroID == _avatar.name);
                 if (!isPossessed) heroToUse.isNew = true;

                 GetInventory(
                     () =>
                     {
                         onSuccess(heroToUse, !isPossessed, compensationAmount);
                     }, onFailure);
             },
             (string error) =>
             {
                 Debug.Log("Open Box Failed:" + error);
                 onFailure();
             }
            );
    }

    public void ReceiveDoubleReward(System.Action<int> onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ReceiveDoubleReward");

        int rewardCoinAmount = 1;

        GetInventory(
            () =>
            {
                onSuccess(rewardCoinAmount);
            }, onFailure);
    }

    public void ReceiveFreeCoin(System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ReceiveFreeCoin");

        if (onSuccess != null) onSuccess();
    }

    public void GetInventory(System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.GetInventory");
    
       WebRequestManager.Instance.RequestInventoryData(
            (PlayerProfileInfo info) => 
            {
                if (onSuccess != null) onSuccess();
            },
            (string error) =>
            {
                if (onFailure != null) onFailure();
            });
    }

    public void ValidateiOSPurchase(string receipt, string currencyCode, int purchasePrice, System.Action<int> onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ValidateiOSPurchase");
      
        WebRequestManager.Instance.VerifyPurchaseReceipt(receipt, onSuccess, onFailure);
    }

    public void ValidateAndroidPurchase(string receipt, System.Action<int> onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.ValidateAndroidPurchase");

        WebRequestManager.Instance.VerifyPurchaseAndroid(receipt, onSuccess, onFailure);
    }

    public void PurchaseItem(string itemId, System.Action onSuccess, System.Action onFailure)
    {
        Debug.Log("ServerNetworkManager.PurchaseItem: " + itemId);

        WebRequestManager.Instance.RequestBuyBox
            (
            itemId,
             onSuccess,
             onFailure
            );
    }
	#endregion
		
	#region Title Data

	public void GetTitleData(System.Action onSuccess, System.Action<string> onFailure)
	{
		Debug.Log ("ServerNetworkManager.GetTitleData");
		
		if (onSuccess != null) onSuccess();
		
	}
	#endregion

	#region Coupon
	public void RedeemCoupon(string code, System.Action onSuccess, System.Action onFailure)
	{
		Debug.Log("ServerNetworkManager.RedeemCoupon");

        if (onSuccess != null) onSuccess();
	}
	#endregion

	#region Leaderboard
	public void GetLeaderboardRank(string statName, System.Action<int> onSuccess, System.Action onFailure)
	{
		Debug.Log("ServerNetworkManager.GetLeaderboardRank");

        if (onSuccess != null) onSuccess(1);
	}

	public void GetLeaderboardElo(System.Action onSuccess, System.Action onFailure)
	{
        Debug.Log("ServerNetworkManager.GetLeaderboardElo");
		
		isLoggedIn = true;
		
		if (onSuccess != null) onSuccess();
	}
	#endregion Leaderboard
		

	#region LastWeekReward
	public void GetLastWeekReward(System.Action<bool, int, int> onSuccess, System.Action onFailure)
	{
        Debug.Log("ServerNetworkManager.GetLastWeekReward");

        if (onSuccess != null) onSuccess(false, 0, 0);
	}
	#endregion
	
	private IEnumerator DownloadNewsImageCoroutine(string url, System.Action onSuccess)
    {
        //CACHE

        WWW www = new WWW("file:///" + Application.persistentDataPath + "/news_" + this.newsVersion.ToString() + ".png");
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("DownloadNewsImageCoroutine: Cache exists.");
            this.newsTexture = www.texture;
        }
        else
        {
            Debug.Log("DownloadNewsImageCoroutine: Cache does not exist.");

            Debug.Log("DownloadNewsImageCoroutine: Download image from: " + url);
            www = new WWW(url);
            yield return www;
            this.newsTexture = www.texture;

            if (string.IsNullOrEmpty(www.error) && www.bytes != null)
            {
                File.WriteAllBytes(Application.persistentDataPath + "/news_" + this.newsVersion.ToString() + ".png", www.bytes);
            }
        }

        if (onSuccess != null)
        {
            onSuccess();
        }
    }
}
