/*
 * Wraps the game's HTTP calls to the login and player API servers as Unity coroutines, each
 * reporting back through caller-supplied success and failure callbacks. Every public
 * Request/Verify/Report method only logs and starts a private coroutine, which builds a URL from
 * the static base URLs, nav and usually ServerNetworkManager.Instance.AuthKey, sends one
 * UnityWebRequest and waits for it. A reply counts as success only when the transport succeeds
 * with HTTP 200 and the JSON envelope parsed by ParseResponseData passes CheckResponse (status 0).
 * Parsed player profiles are pushed into ServerNetworkManager before the callback runs. The
 * inventory request and the Android purchase check keep state in fields between calls.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class WebRequestManager : MonoBehaviour
{
    /// <summary>
    /// Base address for the login-side endpoints (verify_login and new-player creation); every
    /// other endpoint is built on apiUrl, so changing one host does not move the other.
    /// </summary>
    public static string loginUrl = "https://login.game-server.example:9981/";
    public static string apiUrl = "https://api.game-server.example:9981/";

    /// <summary>
    /// Path segment placed between the base URL and every player endpoint. The static config file
    /// is the one request that skips it. Keep the trailing slash, because callers append segments
    /// directly.
    /// </summary>
    public static string nav = "v1/player/";
    private static WebRequestManager instance;
    /// <summary>
    /// Lazily looks up the first WebRequestManager in the loaded scene on first access and caches
    /// it. It returns null when none exists, and the lookup is repeated on every access until one
    /// is found.
    /// </summary>
    public static WebRequestManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType<WebRequestManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Shape of the server's common JSON envelope as read by ParseResponseData: status 0 means
    /// success, message carries error text (or, for the player GET, a value copied into loginType),
    /// and data holds the payload.
    /// </summary>
    public class ResponseData
    {
        public int status;
        public string message;
        /// <summary>
        /// Left null when the reply has no data key, so callbacks that receive data can get null.
        /// </summary>
        public JsonData data;
    }

    /// <summary>
    /// Timeout in seconds for most requests; verify-login, new-player and common-player requests
    /// set 10 seconds instead.
    /// </summary>
    private const int timeout = 5;

    /// <summary>
    /// Handle of the inventory coroutine while it is running; it is cleared when the coroutine
    /// finishes, and RequestInventoryData uses it to cancel a request still in flight.
    /// </summary>
    private Coroutine requestInventoryData = null;
    /// <summary>
    /// The UnityWebRequest owned by the running inventory coroutine, kept so a cancelling call can
    /// dispose it after stopping the coroutine.
    /// </summary>
    private UnityWebRequest inventoryRequest = null;

    /// <summary>
    /// Marks that the current Android purchase check is already on its single retry.
    /// VerifyPurchaseAndroid resets it, RetryVerifyPurchaseAndroid sets it, and the failure
    /// branches read it to choose between retrying and reporting failure.
    /// </summary>
    private bool retryVerifyPurchaseAndroid = false;

    /// <summary>
    /// Member names are turned into URL path segments with ToString(), so each name must match the
    /// server route exactly; renaming a member changes the URL sent. For example, coin_store yields
    /// apiUrl + "v1/player/coin_store".
    /// </summary>
    enum RequestType
    {
        add_coins,
        box_store,
        buy_boxes,
        open_box,
        coin_store,
        avatars,
        verify_purchase,
        rename,
        battle_result,
        configs,
        verify_login,
        pay_check_android
    }

    public void RequestVerifyLogin(string _msg, Action onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to verify login.");
        StartCoroutine(VerifyLoginAction(_msg, onSuccess, onFailure));
    }

    /// <summary>
    /// POSTs the caller's message string unchanged as a JSON body to loginUrl + nav +
    /// "verify_login". onSuccess gets no data, and onFailure gets either a transport description or
    /// the server's message.
    /// </summary>
    IEnumerator VerifyLoginAction(string _msg, Action onSuccess, Action<string> onFailure)
    {
        string _url = loginUrl + nav + RequestType.verify_login.ToString();

        byte[] postBytes = Encoding.Default.GetBytes(_msg);

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        OutLog.LogNormal("Verify Login:" + _url);

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = 10;

        // The coroutine resumes here only after the request finishes, errors or reaches its 10
        // second timeout, so every branch below runs on the main thread.
        yield return _request.Send();

        // A transport error and any HTTP status other than 200 are handled alike; the failure text
        // is built as "Verify Login:" + error + " - " + code, e.g. "Verify Login: - 500" when
        // error is empty.
        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Verify Login failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Verify Login:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            // The HTTP 200 body still has to pass the envelope check; a non-zero status sends the
            // server's message to onFailure instead of onSuccess.
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                OutLog.LogNormal("Verify Login succeed.");
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        // Disposed on every path that reaches the end, after the callbacks have run, so callbacks
        // must not keep the request object.
        _request.Dispose();
    }

    public void RequestAsNewPlayer(PlayerDeviceInfo _deviceInfo, Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to request as new player.");
        StartCoroutine(PlayAsNewPlayer(_deviceInfo, onSuccess, onFailure));
    }

    /// <summary>
    /// Creates a player account by POSTing the device info, serialised with LitJson, to loginUrl +
    /// nav with no further segment. The envelope's data is parsed into a PlayerProfileInfo, which
    /// also updates ServerNetworkManager's stored profile before onSuccess.
    /// </summary>
    IEnumerator PlayAsNewPlayer(PlayerDeviceInfo _deviceInfo, Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        // Logs three identifiers side by side for diagnosis only; nothing below compares them or
        // branches on them.
        OutLog.LogNormal("Compare UUID:" + ServerNetworkManager.Instance.AuthKey + " | " + _deviceInfo.uuid + " | " + DeviceInfoManager.GetDeviceInfo().uuid);

        string _url = loginUrl + nav;

        string _playerInfo = JsonMapper.ToJson(_deviceInfo);

        byte[] postBytes = Encoding.Default.GetBytes(_playerInfo);

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        OutLog.LogNormal("Create New Player:" + _url + " | post value:" + _playerInfo);

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = 10;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Create New Player failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Play as new player:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            OutLog.LogNormal("Create New Player succeed." + _request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                PlayerProfileInfo _info = ParsePlayerProfileInfo(_responseData.data);
                // A null profile calls neither callback, so the caller gets no reply in that case.
                if (_info != null)
                {
                    if (onSuccess != null)
                    {
                        onSuccess(_info);
                    }                    
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        _request.Dispose();
    }

    /// <summary>
    /// An empty AuthKey starts no coroutine and calls neither callback; only an error is logged, so
    /// callers waiting on a callback must handle this case themselves.
    /// </summary>
    public void RequestAsCommonPlayer( Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        string _uuid = ServerNetworkManager.Instance.AuthKey;
        if (string.IsNullOrEmpty(_uuid) == true)
        {
            Debug.LogError("uuid is null");
        }
        else
        {
            OutLog.LogNormal("Begin to request as common player");

            StartCoroutine(PlayAsCommonPlayer(onSuccess, onFailure));
        }
    }

    /// <summary>
    /// GETs the player profile at apiUrl + nav + AuthKey, the same URL the inventory request uses.
    /// This path waits 10 seconds instead of 5, is not cancelled by later calls, and copies the
    /// envelope's message into the profile's loginType.
    /// </summary>
    IEnumerator PlayAsCommonPlayer(Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Compare UUID:" + ServerNetworkManager.Instance.AuthKey + " | " + DeviceInfoManager.GetDeviceInfo().uuid);

        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey;

        OutLog.LogNormal("Get Player Info:" + _url);

        UnityWebRequest _request = UnityWebRequest.Get(_url);
        _request.timeout = 10;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Get Player Info failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Play as regular player:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            OutLog.LogNormal("Get Player Info succeed." + _request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                PlayerProfileInfo _info = ParsePlayerProfileInfo(_responseData.data);
                _info.loginType = _responseData.message;
                if (_info != null)
                {
                    if (onSuccess != null)
                    {
                        onSuccess(_info);
                    }
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        _request.Dispose();
    }

    /// <summary>
    /// Allows only one inventory fetch at a time: a second call stops the running coroutine and
    /// disposes its request before starting over, so only the latest caller's callbacks can fire.
    /// The earlier caller's callbacks are dropped without being called.
    /// </summary>
    public void RequestInventoryData(Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        if (requestInventoryData != null)
        {
            StopCoroutine(requestInventoryData);
            inventoryRequest.Dispose();
        }
        // The key is checked only after the old request has been cancelled, so an empty key
        // cancels the old fetch without starting a new one.
        string _uuid = ServerNetworkManager.Instance.AuthKey;
        if (string.IsNullOrEmpty(_uuid) == true)
        {
            Debug.LogError("uuid is null");
        }
        else
        {
            OutLog.LogNormal("Begin to Get Inventory.");

            requestInventoryData = StartCoroutine(RequestInventoryDataAction(onSuccess, onFailure));
        }
    }

    /// <summary>
    /// Fetches the same profile resource as PlayAsCommonPlayer with the 5 second timeout and keeps
    /// the request in inventoryRequest so it can be cancelled.
    /// </summary>
    IEnumerator RequestInventoryDataAction(Action<PlayerProfileInfo> onSuccess, Action<string> onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey;

        OutLog.LogNormal("Get Inventory:" + _url);

        // Assigned to both the local and the field in one step: the field allows outside disposal,
        // while the local keeps this coroutine working with its own request.
        UnityWebRequest _request = inventoryRequest = UnityWebRequest.Get(_url);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Get Inventory failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Request Inventory:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            OutLog.LogNormal("Get Inventory succeed.");
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if(CheckResponse(_responseData) == true)
            {
                PlayerProfileInfo _info = ParsePlayerProfileInfo(_responseData.data);
                if (_info != null)
                {
                    // RefreshPlayerInfoEvent runs only when onSuccess is supplied, and only after
                    // ParsePlayerProfileInfo has already stored the new profile in
                    // ServerNetworkManager, so listeners see the updated data.
                    if (onSuccess != null)
                    {
                        ServerNetworkManager.Instance.RefreshPlayerInfoEvent();
                        onSuccess(_info);
                    }
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        // Cleared before disposal so a later RequestInventoryData sees no running fetch and does
        // not stop or dispose this request again.
        requestInventoryData = null;
        _request.Dispose();
    }    

    public void RequestCoinStoreData(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to request coin store data");
        StartCoroutine(RequestCoinStoreDataAction(onSuccess, onFailure));
    }

    /// <summary>
    /// GETs the shared coin store list, which does not depend on the player key, and hands the
    /// envelope's data node to onSuccess unchanged.
    /// </summary>
    IEnumerator RequestCoinStoreDataAction(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        string _url = apiUrl + nav + RequestType.coin_store.ToString();

        OutLog.LogNormal("Get Coin Store data:" + _url);

        UnityWebRequest _request = UnityWebRequest.Get(_url);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Get Coin Store data failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Request Coin:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            OutLog.LogNormal("Get Coin Store data succeed:" + _request.downloadHandler.text);
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                if (onSuccess != null)
                {
                    onSuccess(_responseData.data);
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        _request.Dispose();
    }

    public void RequestBoxStoreData(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to request box store data");
        StartCoroutine(RequestBoxStoreDataAction(onSuccess, onFailure));
    }

    /// <summary>
    /// Same flow as the coin store fetch against the box_store route; onSuccess receives the
    /// envelope's data node, which may be null if the server omits it.
    /// </summary>
    IEnumerator RequestBoxStoreDataAction(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        string _url = apiUrl + nav + RequestType.box_store.ToString();

        OutLog.LogNormal("Get Box Store data:" + _url);

        UnityWebRequest _request = UnityWebRequest.Get(_url);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Get Box Store data failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Request Box Store:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            OutLog.LogNormal("Get Box Store data succeed.");
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                if (onSuccess != null)
                {
                    onSuccess(_responseData.data);
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        _request.Dispose();
    }

    public void RequestBuyBox(string id, Action onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to buy box");
        StartCoroutine(RequestBuyBoxAction(id, onSuccess, onFailure));
    }

    /// <summary>
    /// Buys the box with the given id via an empty-bodied POST. Failures of any kind call the
    /// parameterless onFailure, so the caller learns nothing about the cause.
    /// </summary>
    IEnumerator RequestBuyBoxAction(string id, Action onSuccess, Action onFailure)
    {
        // Builds apiUrl + nav + key + "/buy_boxes/" + id; with key "k1" and id "7" the path ends
        // in "v1/player/k1/buy_boxes/7".
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.buy_boxes.ToString() + "/" + id;

        OutLog.LogNormal("Buy Box:" + _url);

        UnityWebRequest _request = UnityWebRequest.Post(_url, string.Empty);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Buy Box failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            OutLog.LogNormal("Buy Box succeed." + _request.downloadHandler.text);
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {                
                if (onSuccess != null)
                {
                    onSuccess();                    
                }
                // Runs after onSuccess, looking up the bought box in ServerNetworkManager's box
                // list to report its givingAmount to the statistics helper; an id that is not in
                // the list reports "0".
                var targetBox = ServerNetworkManager.Instance.BoxBundleList.Find(box => box.id == id);
                RenvevoStatisticsUtil.Instance.PostAction( RenvevoStatisticsAction.cw_buybox, targetBox == null ? "0" : (targetBox.givingAmount).ToString() );
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        _request.Dispose();
    }

    public void RequestBoxOpen(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to open box.");
        StartCoroutine(RequestBoxOpenAction(onSuccess, onFailure));
    }

    /// <summary>
    /// Opens a box with an empty POST. Unlike the other data requests, onSuccess receives the whole
    /// response body re-parsed, not just the envelope's data node.
    /// </summary>
    IEnumerator RequestBoxOpenAction(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.open_box.ToString();

        OutLog.LogNormal("Box Open:" + _url);

        UnityWebRequest _request = UnityWebRequest.Post(_url, string.Empty);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Box Open failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Open Box:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            OutLog.LogNormal("Box Open succeed:" + _request.downloadHandler.text);

            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if(CheckResponse(_responseData) == true)
            {                
                if (onSuccess != null)
                {
                    // The body is parsed a second time here so the caller sees the top-level
                    // status and message as well as data.
                    onSuccess(JsonMapper.ToObject(_request.downloadHandler.text));
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure(_responseData.message);
                }
            }
        }

        _request.Dispose();
    }

    public void RequestBuyCoin(int amount, Action onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to buy coins");
        StartCoroutine(RequestBuyCoinAction(amount, onSuccess, onFailure));
    }

    /// <summary>
    /// Adds coins to the player through a PUT whose JSON body holds the amount, e.g. amount 100
    /// sends {"coins":100}. Success and failure carry no payload.
    /// </summary>
    IEnumerator RequestBuyCoinAction(int amount, Action onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.add_coins.ToString();

        OutLog.LogNormal("Buy Coin:" + _url);

        JsonData _json = new JsonData();
        _json["coins"] = amount;

        byte[] postBytes = Encoding.Default.GetBytes(_json.ToJson());

        // Built with the constructor rather than UnityWebRequest.Put so the JSON body and
        // Content-Type header can be set explicitly.
        UnityWebRequest _request = new UnityWebRequest(_url, "PUT");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Buy Coin failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            OutLog.LogNormal("Buy Coin succeed." + _request.downloadHandler.text);

            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);

            if(CheckResponse(_responseData) == true)
            {                
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        _request.Dispose();
    }

    public void RequestSelectHero(string heroID, Action onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to select hero.");
        StartCoroutine(RequestSelectHeroAction(heroID, onSuccess, onFailure));
    }

    /// <summary>
    /// Sets the player's avatar by PUT to the avatars route, sending the hero id under the JSON key
    /// "name"; the response payload is not read beyond the envelope status.
    /// </summary>
    IEnumerator RequestSelectHeroAction(string heroID, Action onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.avatars.ToString();

        OutLog.LogNormal("Select Hero:" + _url + " | " + heroID);

        JsonData _json = new JsonData();
        _json["name"] = heroID;

        byte[] postBytes = Encoding.Default.GetBytes(_json.ToJson());

        UnityWebRequest _request = new UnityWebRequest(_url, "PUT");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Select Hero failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            OutLog.LogNormal("Select Hero succeed." + _request.downloadHandler.text);

            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);

            if(CheckResponse(_responseData) == true)
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }        
        
        _request.Dispose();
    }

    public void VerifyPurchaseReceipt(string _receipt, Action<int> onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to verify purchase receipt.");
        StartCoroutine(VerifyPurchaseReceiptAction(_receipt, onSuccess, onFailure));
    }

    /// <summary>
    /// Sends a store receipt for server-side checking and reports the granted coin count. Success
    /// needs envelope status 0 and also top-level pid and coins keys in the same body.
    /// </summary>
    IEnumerator VerifyPurchaseReceiptAction(string _receipt, Action<int> onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.verify_purchase.ToString();

        OutLog.LogNormal("Verify Purchase Receipt:" + _url);

        JsonData _json = new JsonData();
        _json["receipt"] = _receipt;

        byte[] postBytes = Encoding.Default.GetBytes(_json.ToJson());

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Verify purchase receipt failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                OutLog.LogNormal("Verify purchase receipt succeed.");

                // The body is parsed again because pid and coins are read from the top level of
                // the reply, not from the envelope's data node.
                JsonData _data = JsonMapper.ToObject(_request.downloadHandler.text);

                // A reply with status 0 that lacks either key is treated as a failed purchase, so
                // onSuccess only ever gets a coin count that the server sent.
                if (_data.ContainsKey("pid") == false || _data.ContainsKey("coins") == false)
                {
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                }
                else
                {
                    if (onSuccess != null)
                    {
                        onSuccess((int)_data["coins"]);
                    }
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        _request.Dispose();
    }

    /// <summary>
    /// Entry point for each new Android purchase check; it resets the retry flag so this purchase
    /// gets its own single retry, whatever happened to an earlier one.
    /// </summary>
    public void VerifyPurchaseAndroid(string _receipt, Action<int> onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to verify purchase for android.");
        retryVerifyPurchaseAndroid = false;
        StartCoroutine(VerifyPurchaseAndroidAction(_receipt, onSuccess, onFailure));
    }

    /// <summary>
    /// Checks an Android order with the server at the pay_check_android route, which is not under
    /// the player key; the player's key travels in the JSON body as uuid instead. Every failure
    /// path retries once through RetryVerifyPurchaseAndroid before onFailure is called.
    /// </summary>
    IEnumerator VerifyPurchaseAndroidAction(string _receipt, Action<int> onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav +RequestType.pay_check_android.ToString();

        // The receipt must itself be a JSON object string, because its order fields are read as
        // dictionary entries.
        IDictionary _result = JsonMapper.ToObject(_receipt);

        JsonData _json = new JsonData();
        _json["uuid"] = ServerNetworkManager.Instance.AuthKey;
        // A missing bd_order_id or bd_order_product_id is sent as an empty string instead of
        // stopping the request, leaving the server to reject the order.
        _json["order_id"] = _result.Contains("bd_order_id") ? _result["bd_order_id"].ToString() : string.Empty;
        _json["item_id"] = _result.Contains("bd_order_product_id") ? _result["bd_order_product_id"].ToString() : string.Empty;

        OutLog.LogNormal("Verify Purchase Android:" + _url + " | " + JsonMapper.ToJson(_json));

        byte[] postBytes = Encoding.Default.GetBytes(_json.ToJson());

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;
        
        yield return _request.Send();

        // Trace: the first attempt fails with the flag false, so a retry is scheduled and no
        // callback fires yet; the retry runs with the flag true, and if it also fails, onFailure
        // is called.
        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Verify purchase receipt failed:" + _request.responseCode + " / " + _request.error);
            if (retryVerifyPurchaseAndroid == false)
            {
                StartCoroutine(RetryVerifyPurchaseAndroid(_receipt, onSuccess, onFailure));
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);

            OutLog.LogNormal("Receive verify purchase for android msg:" + _request.downloadHandler.text);

            if (CheckResponse(_responseData) == true)
            {
                OutLog.LogNormal("Verify purchase receipt succeed.");

                JsonData _data = JsonMapper.ToObject(_request.downloadHandler.text);

                // A status-0 reply without pid and coins also uses the one retry, the same as a
                // transport error or a non-zero status.
                if (_data.ContainsKey("pid") == false || _data.ContainsKey("coins") == false)
                {
                    if (retryVerifyPurchaseAndroid == false)
                    {
                        StartCoroutine(RetryVerifyPurchaseAndroid(_receipt, onSuccess, onFailure));
                    }
                    else
                    {
                        if (onFailure != null)
                        {
                            onFailure();
                        }
                    }
                }
                else
                {
                    if (onSuccess != null)
                    {
                        onSuccess((int)_data["coins"]);
                    }
                }
            }
            else
            {
                if (retryVerifyPurchaseAndroid == false)
                {
                    StartCoroutine(RetryVerifyPurchaseAndroid(_receipt, onSuccess, onFailure));
                }
                else
                {
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                }
            }
        }

        _request.Dispose();
    }

    /// <summary>
    /// Waits 2 seconds, marks the retry as used, and restarts the Android check with the same
    /// receipt and callbacks, giving at most two attempts per VerifyPurchaseAndroid call.
    /// </summary>
    IEnumerator RetryVerifyPurchaseAndroid(string _receipt, Action<int> onSuccess, Action onFailure)
    {
        yield return new WaitForSeconds(2.0f);
        // Set before restarting, so the restarted attempt reports failure instead of scheduling
        // another retry.
        retryVerifyPurchaseAndroid = true;
        StartCoroutine(VerifyPurchaseAndroidAction(_receipt, onSuccess, onFailure));
    }

    public void RequestRename(string _name, Action onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to rename.");
        StartCoroutine(RequestRenameAction(_name, onSuccess, onFailure));
    }

    /// <summary>
    /// Renames the player by POSTing {"new_name": name} to the rename route; outcomes carry no
    /// detail to the caller.
    /// </summary>
    IEnumerator RequestRenameAction(string _name, Action onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.rename.ToString();

        OutLog.LogNormal("Rename:" + _url +" | "+_name);

        JsonData _json = new JsonData();
        _json["new_name"] = _name;

        byte[] postBytes = Encoding.Default.GetBytes(_json.ToJson());

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Rename failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                OutLog.LogNormal("Rename succeed.");
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        _request.Dispose();
    }

    public void ReportBattleResult(string _battleResult, Action<OutgameController.GameCompleteResultData> onSuccess, Action onFailure)
    {
        OutLog.LogNormal("Begin to report battle result.");
        StartCoroutine(ReportBattleResultAction(_battleResult, onSuccess, onFailure));
    }

    /// <summary>
    /// POSTs the caller's battle result string as the JSON body and turns the reply's level and
    /// experience fields into a GameCompleteResultData for onSuccess.
    /// </summary>
    IEnumerator ReportBattleResultAction(string _battleResult, Action<OutgameController.GameCompleteResultData> onSuccess, Action onFailure)
    {
        string _url = apiUrl + nav + ServerNetworkManager.Instance.AuthKey + "/" + RequestType.battle_result.ToString();

        OutLog.LogNormal("Report battle result:" + _url +" | "+_battleResult);

        // The string is sent as-is, so the caller must supply valid JSON for the application/json
        // header.
        byte[] postBytes = Encoding.Default.GetBytes(_battleResult);

        UnityWebRequest _request = new UnityWebRequest(_url, "POST");

        _request.uploadHandler = new UploadHandlerRaw(postBytes);
        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.SetRequestHeader("Content-Type", "application/json");
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Report battle result failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else
        {
            ResponseData _responseData = ParseResponseData(_request.downloadHandler.text);
            if (CheckResponse(_responseData) == true)
            {
                OutLog.LogNormal("Report battle result succeed." + _request.downloadHandler.text);

                JsonData _data = JsonMapper.ToObject(_request.downloadHandler.text);

                // All five keys must be present at the top level of the reply. If any is missing,
                // or onSuccess is null, the else branch calls onFailure even though the server
                // reported status 0.
                if (onSuccess != null && _data.ContainsKey("prevLevel") == true && _data.ContainsKey("currLevel") == true
                    && _data.ContainsKey("currExp") == true && _data.ContainsKey("nextExp") == true && _data.ContainsKey("rewardExp") == true )
                {
                    OutgameController.GameCompleteResultData _resultData = new OutgameController.GameCompleteResultData();
                    _resultData.previousLevel = (int)_data["prevLevel"];
                    _resultData.currentLevel = (int)_data["currLevel"];
                    _resultData.currentEXP = (int)_data["currExp"];
                    _resultData.requiredEXP = (int)_data["nextExp"];
                    _resultData.rewardExp = (int)_data["rewardExp"];
                    onSuccess(_resultData);
                }
                else if (onFailure != null)
                {
                    onFailure();
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        _request.Dispose();
    }

    public void RequestConfig(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        OutLog.LogNormal("Begin to request config");
        StartCoroutine(RequestConfigAction(onSuccess, onFailure));
    }

    /// <summary>
    /// Fetches a static settings file rather than an enveloped API reply, so status and message are
    /// not checked; any non-empty body counts as success.
    /// </summary>
    IEnumerator RequestConfigAction(Action<JsonData> onSuccess, Action<string> onFailure)
    {
        // The path is appended straight to apiUrl without nav, so the file is served outside the
        // player routes.
        string _url = apiUrl + "static/system_settings.json";

        OutLog.LogNormal("Get Config:" + _url);

        UnityWebRequest _request = UnityWebRequest.Get(_url);
        _request.timeout = timeout;

        yield return _request.Send();

        if (_request.isError || _request.responseCode != 200)
        {
            OutLog.LogNormal("Get Config failed:" + _request.responseCode + " / " + _request.error);
            if (onFailure != null)
            {
                onFailure("Request Config:" + _request.error + " - " + _request.responseCode);
            }
        }
        else
        {
            string _data = _request.downloadHandler.text;

            OutLog.LogNormal("Get Config succeed:" + _request.downloadHandler.text);

            // An empty body is the only content failure detected here; a non-empty body is handed
            // to the JSON parser as it is.
            if (string.IsNullOrEmpty(_data) == false)
            {
                if (onSuccess != null)
                {
                    _data.Replace("\\", string.Empty);

                    onSuccess(JsonMapper.ToObject(_data));
                }
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure("config data is null");
                }
            }
        }

        _request.Dispose();
    }

    /// <summary>
    /// Reduces an envelope to pass or fail: a null envelope fails silently, a non-zero status logs
    /// its message and fails, and status 0 passes whatever data holds.
    /// </summary>
    private bool CheckResponse(ResponseData _data)
    {
        if (_data == null)
        {
            return false;
        }

        if (_data.status != 0)
        {
            Debug.LogError("status error:" + _data.message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Parses the raw body into a ResponseData, expecting top-level status and message keys. A
    /// missing data key becomes null, so a payload-free success still passes CheckResponse.
    /// </summary>
    private ResponseData ParseResponseData(string _data)
    {
        JsonData _jsonData = JsonMapper.ToObject(_data);
        ResponseData _response = new ResponseData();
        _response.status = (int)_jsonData["status"];
        _response.message = _jsonData["message"].ToString();
        if (_jsonData.ContainsKey("data") == true)
        {
            _response.data = _jsonData["data"];
        }
        else
        {
            _response.data = null;
        }

        return _response;
    }

    /// <summary>
    /// Converts a profile JSON node into a PlayerProfileInfo and stores it in ServerNetworkManager
    /// before returning, so every successful profile parse replaces the shared player state even
    /// when the caller's onSuccess is null.
    /// </summary>
    private PlayerProfileInfo ParsePlayerProfileInfo(JsonData _data)
    {
        string _info = _data.ToJson();

        OutLog.LogNormal("PlayerInfo:" + _info);

        if (string.IsNullOrEmpty(_info) == true)
        {
            return null;
        }

        PlayerProfileInfo _player = new PlayerProfileInfo();
        // The id, uuid, level, experiences, coins, boxes and avatars keys are read without checks,
        // while nickname and maxExp are optional.
        _player.id = (int)_data["id"];
        _player.uuid = _data["uuid"].ToString();
        if (_data.ContainsKey("nickname") == true)
        {
            _player.nickname = _data["nickname"].ToString();
        }
        else
        {
            _player.nickname = string.Empty;
        }        
        _player.level = (int)_data["level"];
        _player.experiences = (int)_data["experiences"];
        // maxExp falls back to -1 when the server omits it, so code reading it must treat negative
        // values as unknown rather than as a real cap.
        if (_data.ContainsKey("maxExp") == true)
        {
            _player.maxExp = (int)_data["maxExp"];
        }
        else
        {
            _player.maxExp = -1;
        }
        _player.coins = (int)_data["coins"];
        _player.boxes = (int)_data["boxes"];
        // The raw avatars node is stored first because ParseAvatars builds the avatar list from
        // _avatarsJson, so the two lines must stay in this order.
        _player._avatarsJson = _data["avatars"];
        _player.ParseAvatars();

        // This update comes before the return, so ServerNetworkManager already holds the new
        // profile when the calling coroutine invokes its callbacks.
        ServerNetworkManager.Instance.RefreshPlayerInfo(_player);

        return _player;
    }
    
    /// <summary>
    /// Fire-and-forget statistics upload: it takes a full URL and form from the caller and gives no
    /// callback, so results appear only in the log.
    /// </summary>
    public void SendRenvevoStatistics(string url, WWWForm _form)
    {
        OutLog.LogNormal("Begin to Send Renvevo Statistics.");
        StartCoroutine(SendRenvevoStatisticsAction(url, _form));
    }

    IEnumerator SendRenvevoStatisticsAction(string url, WWWForm _form)
    {
        // The using block disposes the request once the coroutine leaves it, including when the
        // coroutine is stopped, unlike the other requests that call Dispose manually.
        using (UnityWebRequest www = UnityWebRequest.Post(url, _form))
        {
            OutLog.LogNormal("Send Renvevo Statistics:" + url + " | post value:" + www.uploadHandler);

            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.Send();

            // Only transport errors are told apart; any HTTP status, including error codes, is
            // logged as complete.
            if (www.isError)
            {
                Debug.Log("====>>Send Renvevo Statistics error:" + www.error);
            }
            else
            {
                Debug.Log("Send Renvevo Statistics complete!" + www.responseCode);
            }
        }
    }
}
