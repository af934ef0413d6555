/*
 * Bridges Unity to an Android SDK through a Java object created in Awake. Outgoing wrappers first
 * ask the SDK whether a function name is supported, then send that name through a generic
 * callFunction entry. The one-string methods have the signature that Unity's native-to-script
 * messages target. onCallBack parses "code|message" results and turns them into alerts, the
 * login-ready signal or login verification. Purchases go through the current Activity's
 * PurchaseItem, with a loading canvas shown until PurchaseSucceed or PurchaseFailed hides it. A
 * successful purchase is validated by the server before coins are credited.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
public class OneSDKManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to wake wins; onCallBack reads its flags through this
	/// field.
	/// </summary>
	public static OneSDKManager instance;
	
    /// <summary>
    /// Created in Awake and used by every wrapper and by CheckMethod, so no wrapper may run before
    /// Awake.
    /// </summary>
    AndroidJavaObject oneSDKJO;
    AndroidJavaClass unityJC;
	AndroidJavaObject currentActivity;
	
    /// <summary>
    /// Read only once, in Awake, so a change made after Awake has no effect on the Java object
    /// already created.
    /// </summary>
    public string oneSDKClassName = "com.baidu.mgame.onesdk.OneSDK";
    
    /// <summary>
    /// Only the INIT_SUCCESS branch of onCallBack sets this to true.
    /// </summary>
    public bool isInit;
	#region CallBack
	
	/// <summary>
	/// These codes are compared against the integer before the '|' in onCallBack. Codes with no
	/// case in its switch, such as REALNAME_REGISTER or PUSH_BIND, reach the default branch and are
	/// ignored.
	/// </summary>
	public const int PARAM_ERROR = -1;
    //-------------init start -------------------
    public const int INIT_SUCCESS = 1;
    public const int INIT_FAIL = 2;
    //-------------init end --------------------
	
	
    // ------------Login start ----------------
    public const int LOGIN_SUCCESS = 11;
    public const int LOGIN_FAIL = 12;
    public const int LOGIN_CANCEL = 13;


    //------------Login end ----------------

    //------------Logout start ----------------
    public const int LOGOUT_SUCCESS = 21;
    public const int LOGOUT_FAIL = 22;
    public const int LOGOUT_CANCEL = 23;

    //------------Logout end ----------------

    //-------------Pay stat ----------------
    public const int PAYMENT_SUCCESS = 31;
    public const int REPLACEMENT_SUCCESS = 32;
    public const int PAYMENT_FAIL = 33;
    public const int PAYMENT_FAIL_GET_ORDERNO = 34;
    public const int PAYMENT_FAIL_REPEAT = 35;
    public const int PAYMENT_FAIL_UNKNOWN = 36;
    public const int PAYMENT_WAITING = 41;
    public const int PAYMENT_CANCEL = 42;
    public const int PAYMENT_WANDOUJIA_MOBILE = 43;
  
    //------------Pay end ----------------

    //-------------realname register start ------------
    public const int REALNAME_REGISTER = 51;
    public const int ANTIADDICTION_QUERY = 52;
    //-------------realname register end-------------

    //-------------获取用户信息 start ----------------
    public const int USERINFO_VALID = 61;
    public const int USERINFO_SUCCESS = 62;
    public const int USERINFO_FAIL = 63;
    //-------------获取用户信息 end ----------------

    //-------------enter platform start---------------------------
    public const int PLATFORM_ENTER = 71;
    public const int PLATFORM_ENTER_FAIL = 72;
    public const int PLATFORM_BACK = 73;
    //------------enter platform end--------------------
    
    
    //--------------account switch start --------------------
    public const int ACCOUNTSWITCH_SUCCESS= 81;
    public const int ACCOUNTSWITCH_FAIL= 82;
    public const int ACCOUNTSWITCH_CANCEL= 83;
    //--------------account switch end--------------------
	
	//--------------exit game start --------------
	public const int EXIT_GAME= 91;
    //--------------exit game end ----------------

    //--------------查询订单状态start ----------------
    public const int QUERY_ORDER_STATUS_SUCCESS = 101;
    public const int QUERY_ORDER_STATUS_FAIL = 102;
    public const int QUERY_ORDER_STATUS_DEALING = 103;
    public const int QUERY_ORDER_STATUS_UNKNOWN = 104;
    //------------- 查询订单状态end----------------
    
    //--------------submit role start ----------------
    public const int SUBMITROLEINFO_SUCCESS = 110;
    public const int SUBMIRTOLEINFO_FAIL = 111;
    //-------------submit role--------------

    // ------------exitGame begin-------------------

    public const int EXITGAME_SUCCESS = 107;
    public const int EXITGAME_FAIL = 108;
    // ------------exitGame end---------------------
    
    // ------------- message center start------------
    public const int PUSH_RECEIVED = 201;
    public const int PUSH_BIND = 202;
    //-------------- message center end -------------

	#endregion
	
	// Use this for initialization
	void Awake () {
		instance=this;
		// default state is false;
		isInit=false;

        OutLog.LogNormal("====>>Get OneSDK instance");
	    // The loading canvas shown here is hidden by initAds; the INIT_SUCCESS path does not hide
	    // it.
	    UIManager.Instance.ShowCanvas("Loading Canvas");
	    unityJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    // UnityPlayer.currentActivity is the running Android Activity; Pay later calls
	    // PurchaseItem on this object.
	    currentActivity = unityJC.GetStatic<AndroidJavaObject>("currentActivity");
	    // Creates a new Java instance of the named class through its no-argument constructor.
	    oneSDKJO = new AndroidJavaObject(oneSDKClassName);
	}
		
    /// <summary>
    /// Only logs. onCallBack routes the user-info codes and a successful account switch here.
    /// </summary>
    public void OpenLogin()
    {
        OutLog.LogNormal("====>>OneSDK openLogin");
    }

    public void init(string msg)
    {
        OutLog.LogNormal("====>>single sdk init:"+msg);
    }
    
    /// <summary>
    /// Hides the canvas shown in Awake and starts the login flow through OutgameController, the
    /// same hand-off that INIT_SUCCESS performs.
    /// </summary>
    public void initAds(string msg)
    {
        OutLog.LogNormal("====>>single sdk initAds:" + msg);
        UIManager.Instance.HideCanvas("Loading Canvas");
        
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().ReadyToLogin();
    }

    /// <summary>
    /// 框架回调信息接口,开发者可以接受到回调信息在接口解析处理。
    /// </summary>
    /// <param name="msg"></param>
    public void ReceiveSDKMsg(string msg)
    {
        OutLog.LogNormal("====>>SDK Msg:" + msg);
    }

    /// <summary>
    /// 开启会员中心
    /// </summary>
    public void OpenMemberCenter()
    {
        // Every wrapper follows this pattern: when CheckMethod reports the function as
        // unsupported, an alert has already been shown and no call reaches the SDK.
        if (!CheckMethod("openMemberCenter")) return;
        OutLog.LogNormal("====>>OneSDK openMemberCenter");
        oneSDKJO.Call("callFunction", "openMemberCenter");
    }

    /// <summary>
    /// 获取登录用户信息
    /// </summary>
    public void GetUserInfo()
    {
        if (!CheckMethod("getUserInfo")) return;
        OutLog.LogNormal("====>>OneSDK getUserInfo");
        oneSDKJO.Call("callFunction", "getUserInfo");

    }

    /// <summary>
    /// 注销实现，成功后会注销当前账户信息
    /// </summary>
    public void Logout()
    {
        if (!CheckMethod("logout")) return;
        OutLog.LogNormal("====>>OneSDK logout");
        oneSDKJO.Call("callFunction", "logout");
    }

    /// <summary>
    /// 创建悬浮按钮功能，开发者可以调用此方法在游戏中创建悬浮按钮
    /// </summary>
    public void CreateFloatButton()
    {
        if (!CheckMethod("createFloatButton")) return;
        OutLog.LogNormal("====>>OneSDK createFloatButton");
        oneSDKJO.Call("callFunction", "createFloatButton");
    }

    /// <summary>
    /// 销毁悬浮按钮功能
    /// </summary>
    public void DestoryFloatButton()
    {
        if (!CheckMethod("destoryFloatButton")) return;
        OutLog.LogNormal("====>>OneSDK destoryFloatButton");
        oneSDKJO.Call("callFunction", "destoryFloatButton");

    }
    
    /// <summary>
    /// 切换账户，用户可以在游戏中切换登录账号, 由游戏开发者调用方法
    /// </summary>
    public void SwitchAccount()
    {
        if (!CheckMethod("switchAccount")) return;
        OutLog.LogNormal("====>>OneSDK switchAccount");
        oneSDKJO.Call("callFunction", "switchAccount");

    }
    
    /// <summary>
    /// 扩展信息提交
    /// </summary>
    public void ExtendInfoSubmit()
    {
        if (!CheckMethod("extendInfoSubmit")) return;
        OutLog.LogNormal("====>>OneSDK extendInfoSubmit");
        // Unlike the other wrappers, this one passes the role info from OneSDKDataUtils as an
        // extra argument after the function name.
        oneSDKJO.Call("callFunction", "extendInfoSubmit", OneSDKDataUtils.getInstance().getRoleInfo());
    }
    
    /// <summary>
    /// 用于判断是否已经登录
    /// </summary>
    public bool IsLogined()
    {
        // An unsupported function yields false, which callers cannot tell apart from "not logged
        // in".
        if (!CheckMethod("isLogined")) return false;
        OutLog.LogNormal("====>>OneSDK isLogined");
        return oneSDKJO.Call<bool>("callBooleanFunction", "isLogined");
    }

    /// <summary>
    /// 获取游戏渠道号，渠道号来源于SDK中心
    /// </summary>
    public string GetSdkChannel()
    {
        // Returns null when the function is unsupported, so callers must handle null as well as
        // the SDK's own value.
        if (!CheckMethod("getSdkChannel")) return null;
        OutLog.LogNormal("====>>OneSDK getSdkChannel");
        return oneSDKJO.Call<string>("callStringFunction", "getSdkChannel"); 
    }

    /// <summary>
    /// 退出SDK
    /// </summary>
    public void ExitSDK()
    {
        if (!CheckMethod("exitSDK")) return;
        OutLog.LogNormal("====>>OneSDK exitSDK");
        oneSDKJO.Call("callFunction", "exitSDK");
    }
    
    /// <summary>
    /// 平台生命周期管理_ 启动1
    /// </summary>
    /// <param name="_msg"></param>
    public void onRestart(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onRestart");
    }
    /// <summary>
    /// 平台生命周期管理_暂停2
    /// </summary>
    /// <param name="_msg"></param>
    public void onPause(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onPause");
    }

    /// <summary>
    /// 平台生命周期管理_调用3
    /// </summary>
    /// <param name="_msg"></param>
    public void onResume(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onResume");
    }
    /// <summary>
    /// 平台生命周期管理_停止4
    /// </summary>
    /// <param name="_msg"></param>
    public void onStop(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onStop:"+_msg);
        // Any stop message quits the application; the other lifecycle handlers here only log.
        Application.Quit();
    }
    
    public void onDestroy(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onDestroy");
    }

    public void onActivityResult(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onActivityResult");
    }

    public void onNewIntent(string _msg)
    {
        OutLog.LogNormal("====>>OneSDK onNewIntent");
    }
    
    public void PayDialog()
    {
        OutLog.LogNormal("====>>OneSDK PayDialog");
    }
    
	/// <summary>
	/// Shows the loading canvas, which stays up until PurchaseSucceed or PurchaseFailed hides it.
	/// The item label is the localized "UI.Shop.Coin" format with givingAmount as {0}; for example
	/// "{0} Coins" with 100 becomes "100 Coins".
	/// </summary>
	public void Pay(CoinBundleModel _model)
	{
		
		OutLog.LogNormal("====>>OneSDK request payment:"+_model.id);
		
		UIManager.Instance.ShowCanvas("Loading Canvas"); 
		
		
		currentActivity.Call("PurchaseItem",ServerNetworkManager.Instance.AuthKey,_model.id,string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Coin"),_model.givingAmount),_model.priceInRealMoney);
	}
    /// <summary>
    /// A Java interface proxy whose onResponse only logs the message.
    /// </summary>
    public class SingleSDKPurchaseCallback : AndroidJavaProxy
    {
        public SingleSDKPurchaseCallback() : base("com.renvevo.platform.single.callback.IDKSDKCallBack") { }
        public void onResponse(string msg)
        {
            OutLog.LogNormal("====>>Purchase Callback:" + msg);
        }
    }

    public void PaymentStart(string _msg)
    {
        OutLog.LogNormal("====>>Payment Start");
    }

    /// <summary>
    /// The raw purchase message goes to the server for validation; coins change only in the success
    /// callback.
    /// </summary>
    public void PurchaseSucceed(string msg)
    {
        OutLog.LogNormal("====>>Purchase succeed:" + msg);
        // 下一步 验证，然后给钱
        ServerNetworkManager.Instance.ValidateAndroidPurchase(msg,(result)=>{
                                                             
            // The validation result is passed to ChangePlayerCoins before the canvas is hidden and
            // OutgameController is told about the purchase.
            ServerNetworkManager.Instance.ChangePlayerCoins(result);
			
		    UIManager.Instance.HideCanvas("Loading Canvas"); 
		
            UnityEngine.GameObject.FindObjectOfType<OutgameController>().OnPurchseItem();                                                 
                                                             
        },()=>{
			// On a failed validation the coins stay unchanged; the canvas is hidden and an alert
			// is shown.
			UIManager.Instance.HideCanvas("Loading Canvas");
			
			UIManager.Instance.ShowAlert("Error. Your android purchase information is invalid.");
			
		});
        
    }

    public void PurchaseFailed(string msg)
    {
        OutLog.LogNormal("====>>Purchase failed:" + msg);
		UIManager.Instance.HideCanvas("Loading Canvas"); 
    }

    private bool CheckMethod(string _method)
    {
        // Costs one Java call before every wrapper call, because support is asked each time and
        // not cached.
        bool _isSupported = oneSDKJO.Call<bool>("isSupportFunction", _method);
        if (!_isSupported)
        {
			// The alert names the unsupported function, for example "nonsupport logout".
			UIManager.Instance.ShowAlert(string.Format("nonsupport {0}",_method));
        }
        return _isSupported;
    }
	#region Call Back
	
    /// <summary>
    /// Expects "code|message"; for example "1|ok" gives code 1 (INIT_SUCCESS) and message "ok".
    /// Null, empty or '|'-free input is logged and dropped.
    /// </summary>
    public void onCallBack(string _str)
    {
        if (string.IsNullOrEmpty(_str) || !_str.Contains("|"))
        {
            OutLog.LogNormal("OneSDK callback value is wrong");
            return;
        }
        string[] _params = _str.Split('|');
        // int.Parse throws a FormatException if the text before the first '|' is not an integer;
        // "-1" parses to PARAM_ERROR.
        int _code = int.Parse(_params[0]);
        // Split keeps only the second field as the message, so a message that itself contains '|'
        // is cut at its first '|'.
        string _msg = _params[1];

        OutLog.LogNormal("====>>Callback:" + _code + " - " + _msg);

        switch (_code)
        {
            case PARAM_ERROR:
                showDialog(_msg);
                break;

            case INIT_SUCCESS:
                showDialog(_msg);
                // isInit is set through the static instance, which is the object Awake registered.
                instance.isInit=true;
                UnityEngine.GameObject.FindObjectOfType<OutgameController>().ReadyToLogin();
                break;

            case INIT_FAIL:
                showDialog(_msg);
                break;

            case LOGIN_SUCCESS:
                // The login message is sent for verification first. In the success callback it is
                // parsed again as JSON, and its "uid" becomes the server AuthKey before
                // OutgameController retrieves it.
                WebRequestManager.Instance.RequestVerifyLogin(_msg,
                    ()=>{
                        Dictionary<string,string> _jsonToDictionary=new Dictionary<string, string>();
                        
                        try{
                            JsonData jd=JsonMapper.ToObject(_msg);
                            
                            _jsonToDictionary.Add("uid",jd["uid"].ToString());
                            _jsonToDictionary.Add("token",jd["token"].ToString());
                        }catch(System.Exception ex){
                            Debug.LogError(ex.StackTrace);
                        }
                        
                        
                        
                        ServerNetworkManager.Instance.AuthKey=_jsonToDictionary["uid"];

        				UnityEngine.GameObject.FindObjectOfType<OutgameController>().RetrieveAuthKey();
                    },(error)=>{
                        // A failed verification is only logged; AuthKey is left unchanged.
                        OutLog.LogNormal("====>>OneSDK verify login failed:"+error);
                    }
                    );
                
                
                // The dialog with the raw login message appears whatever the verification outcome.
                showDialog(_msg);
                break;

            case LOGIN_FAIL:
                showDialog(_msg);
                break;
            case LOGIN_CANCEL:
                showDialog(_msg);
                break;

            case LOGOUT_SUCCESS:
                showDialog(_msg);
                break;
            case LOGOUT_FAIL:
                showDialog(_msg);
                break;
            case LOGOUT_CANCEL:
                showDialog(_msg);
                break;

            case PAYMENT_SUCCESS:
                showDialog(_msg);
                break;
            case REPLACEMENT_SUCCESS:
                showDialog(_msg);
                break;
            case PAYMENT_FAIL:
                showDialog(_msg);
                break;
            case PAYMENT_FAIL_GET_ORDERNO:
                showDialog(_msg);
                break;
            case PAYMENT_FAIL_REPEAT:
                showDialog(_msg);
                break;
            case PAYMENT_FAIL_UNKNOWN:
                showDialog(_msg);
                break;
            case PAYMENT_WAITING:
                showDialog(_msg);
                break;
            case PAYMENT_CANCEL:
                showDialog(_msg);
                break;
            
            case USERINFO_SUCCESS:
                showDialog(_msg);
                break;

            // Both user-info codes route to OpenLogin, which only logs.
            case USERINFO_VALID:
            case USERINFO_FAIL:
                //open login ui
                instance.OpenLogin();
                break;

            case PLATFORM_ENTER:
            case PLATFORM_ENTER_FAIL:
            case PLATFORM_BACK:
                showDialog(_msg);
                break;
                
            case ACCOUNTSWITCH_SUCCESS:
                showDialog(_msg);

                //open login ui
                instance.OpenLogin();
                break;
            case ACCOUNTSWITCH_FAIL:
            case ACCOUNTSWITCH_CANCEL:
                showDialog(_msg);
                break;
            
            // EXIT_GAME is accepted but has no effect.
            case EXIT_GAME:
                break;
            
            case QUERY_ORDER_STATUS_SUCCESS:
            case QUERY_ORDER_STATUS_FAIL:
            case QUERY_ORDER_STATUS_DEALING:
            case QUERY_ORDER_STATUS_UNKNOWN:
                showDialog(_msg);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Shows the message text as received from the SDK, untranslated.
    /// </summary>
    private void showDialog(string _msg)
    {
		UIManager.Instance.ShowAlert(_msg);
    }
	#endregion
	
	// Update is called once per frame
	void Update () {
	
        
    }
}
