/*
 * Builds two Java HashMap objects for an Android SDK bridge, one of role fields and one of product
 * fields, when the shared instance is first made through getInstance. Purchase finds a coin bundle
 * by id in the server network manager's list and passes it to the SDK manager's Pay. The two maps
 * are only read back through their getters. ServerNetworkManager.Instance must already exist on
 * first use, because initData reads its AuthKey.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;


public class OneSDKDataUtils
{

    private AndroidJavaObject mRoleInfo;
    private AndroidJavaObject mProductionInfo;

    /// <summary>
    /// Made lazily by the first getInstance call. The constructor is public, so direct construction
    /// makes a separate instance with its own maps.
    /// </summary>
    private static OneSDKDataUtils instance;
    public OneSDKDataUtils()
    {
        initData();
    }

    public static OneSDKDataUtils getInstance()
    {
        if (instance == null)
        {
            instance = new OneSDKDataUtils();
        }
        return instance;
    }


    public void Purchase(string id)
    {
        Debug.Log("OneSDKDataUtils.Purchase: " + id);

        // Find returns null when no bundle has this id, and then Purchase does nothing beyond the
        // log line.
        CoinBundleModel model = ServerNetworkManager.Instance.CoinBundleList.Find((x) => { return x.id == id; });


        if (model != null)
        {
            OneSDKManager.instance.Pay(model);
        }
    }


    private void initData()
    {
        Dictionary<string, string> roleInfoDict = new Dictionary<string, string>();
        roleInfoDict.Add("roleId", "123456");
        roleInfoDict.Add("roleName", "角色名称");
        roleInfoDict.Add("roleLevel", "10");
        roleInfoDict.Add("roleCTime", "1382542569");
        roleInfoDict.Add("serverId", "0");
        roleInfoDict.Add("serverName", "服务器名称");
        roleInfoDict.Add("type", "enterServer");
        // Each pair is copied into a java.util.HashMap through a JNI put call, so the map can be
        // passed to Java code as one object.
        mRoleInfo = new AndroidJavaObject("java.util.HashMap");
        foreach (KeyValuePair<string, string> item in roleInfoDict)
        {
            mRoleInfo.Call<string>("put", item.Key, item.Value);
        }

        Dictionary<string, string> productionInfoDict = new Dictionary<string, string>();
        // AuthKey is read once, at construction, so orderNo keeps the key from that moment even if
        // the manager's key changes later.
        productionInfoDict.Add("orderNo", ServerNetworkManager.Instance.AuthKey);
        productionInfoDict.Add("productId", "1234567890");
        productionInfoDict.Add("productName", "商品名称");
        productionInfoDict.Add("productDesc", "productdesc支付描述");
        productionInfoDict.Add("count", 1 + "");
        productionInfoDict.Add("productUnit", "个");
        productionInfoDict.Add("extendInfo", "extinfo");

        mProductionInfo = new AndroidJavaObject("java.util.HashMap");
        foreach (KeyValuePair<string, string> item in productionInfoDict)
        {
            mProductionInfo.Call<string>("put", item.Key, item.Value);
        }

    }

    public AndroidJavaObject getProductionInfo()
    {
        return mProductionInfo;
    }

    public AndroidJavaObject getRoleInfo()
    {
        return mRoleInfo;
    }
}
