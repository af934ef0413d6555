/*
 * Builds a PlayerDeviceInfo snapshot from Unity's SystemInfo and Application.platform, with a
 * hyphen-free copy of the device identifier as uuid. It also declares a native entry point and a
 * private MD5-to-hex helper.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;  
using System.Text; 
using LitJson;

public static class DeviceInfoManager{

	
	[DllImport ("__Internal")]	
	private static extern string _Get_Device_id();  
	
	public static PlayerDeviceInfo GetDeviceInfo(){
		
		PlayerDeviceInfo _model=new PlayerDeviceInfo();
		
		string _uuid=string.Empty;
		
		_uuid=SystemInfo.deviceUniqueIdentifier;
		
		// Only uuid loses its hyphens; fake_uuid below keeps the raw identifier from the same
		// source.
		_uuid=_uuid.Replace("-",string.Empty);
		
		OutLog.LogNormal("Get UUID:"+_uuid);
		
		_model.uuid=_uuid;   
		
		
		
		_model.device_model    =SystemInfo.deviceModel;
		_model.device_name     =SystemInfo.deviceName;
		_model.fake_uuid       =SystemInfo.deviceUniqueIdentifier;
		_model.os              =SystemInfo.operatingSystem;
		_model.family          =SystemInfo.operatingSystemFamily.ToString();
		
		string _plateform=string.Empty;
		// Any runtime other than the iOS and Android players, the editor included, is reported as
		// "other".
		if(Application.platform==RuntimePlatform.IPhonePlayer)
			_plateform="ios";
		else if(Application.platform==RuntimePlatform.Android)
			_plateform="android";
		else
			_plateform="other";		
		
		
		_model.platform=_plateform;
		
		return _model;
	}
	
	private static string calcMd5(string srcStr)    
	{    
		MD5 md5 = MD5.Create();    
		byte[] bytes = Encoding.UTF8.GetBytes(srcStr);    
		byte[] result = md5.ComputeHash(bytes);    
		StringBuilder sb = new StringBuilder();    
		foreach (byte val in result)    
		{    
			// "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 digest becomes a
			// 32-character string.
			sb.Append(val.ToString("x2"));    
		}    
		return sb.ToString();    
	}
	
}
