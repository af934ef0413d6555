/*
 * Collects Unity log messages into capped per-severity lists and shows them in an in-game IMGUI
 * window, which also holds debug settings and SDK test buttons. Init must run first: it sets the
 * static instance, builds the GUI styles, sizes the window and registers HandleLog as the log
 * callback. HandleLog routes each message and its stack trace through Log into the normal, warning
 * or error list that GetTargetList picks. OnGUI draws a toggle button and, while showlog is set,
 * the window whose tabs DoMyWindow renders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OutLog : MonoBehaviour
{
	/// <summary>
	/// Index into selectMapGrid, set on the Config tab; 0 is the Random entry.
	/// </summary>
	public static int selectMap = 0;

	/// <summary>
	/// Tab index: 0 to 2 show a log list, 3 the Config tab and 4 the SDK buttons.
	/// </summary>
	private int selectType;
	private string outpath;

	/// <summary>
	/// Static, so every OutLog component shares the same lists.
	/// </summary>
	private static List<string> normal =new List<string> ();
	private static List<string> warning =new List<string>();
	private static List<string> error =new List<string>();
	/// <summary>
	/// Holds raw messages without stack traces; HandleLog fills it, but the window never draws it.
	/// </summary>
	private static List<string> mWriteTxt=new List<string>();

	private string[] selectGrid = new string[]{"Normal","Warning","Error","Config","OneSDK"};
	private string[] selectMapGrid = new string[]{"Random","Map1","Map2","Map3","Map4","Map5"};

	private GUIStyle style;
	private GUIStyle styleBar;
	/// <summary>
	/// Base unit for button sizes and spacing, set by SetSizeRef to 5% of the reference height.
	/// </summary>
	private float height;
	private float winWidth;
	private float winHeight;

	/// <summary>
	/// The cap check runs before each add and uses Count &gt; maxAmount, so a list settles at 401
	/// entries: at 401 the oldest is removed and the new one added.
	/// </summary>
	const int maxAmount=400;
	public static OutLog instance=null;

	public static bool showlog=false;
	/// <summary>
	/// Counts OnClickSwitch calls while the window is hidden; Init and the Close button reset it to
	/// zero.
	/// </summary>
	private static int clickAmount=0;

	Rect windowRect = new Rect(20, 20, 120, 50);
	Vector2 scrollPos = Vector2.zero;

	public void Init()
	{
		instance = this;

		showlog = false;
		clickAmount=0;
		selectMap=0;

		style = new GUIStyle ();
		style.fontSize = 32;

		styleBar = new GUIStyle ();
		if (Application.platform == RuntimePlatform.Android)
		{
			// SetSizeRef needs styleBar, so styleBar must be created before this call. Its own
			// size message is logged before the callback below is registered, so it never reaches
			// the lists.
			SetSizeRef(Screen.currentResolution.width,Screen.currentResolution.height);
		}
		else
		{
			SetSizeRef(Screen.width,Screen.height);
		}

		// From here on Unity hands each log message to HandleLog, so the two LogNormal lines below
		// land in the Normal list.
		Application.RegisterLogCallback (HandleLog);

		LogNormal("Begin to collect log:"+windowRect);
		LogNormal("Player Device Info:" + LitJson.JsonMapper.ToJson(DeviceInfoManager.GetDeviceInfo()));
	}

	/// <summary>
	/// For a 1920x1080 reference, height is 54 and the window is 1536x864 at (192, 108), leaving a
	/// 10% margin on each side.
	/// </summary>
	public void SetSizeRef(int _width,int _height)
	{
		LogNormal("====>>SetSizeRef:"+_width+" - "+_height);

		height = _height * 0.05f;

		winWidth = _width * 0.8f;
		winHeight = _height * 0.8f;
		windowRect = new Rect(_width * 0.1f, _height * 0.1f, winWidth, winHeight);

		styleBar.fixedHeight = height;
	}

	void Update()
	{
	}

	/// <summary>
	/// Does nothing while the window is open; the tenth call while hidden opens it.
	/// </summary>
	public static void OnClickSwitch()
	{
		if(showlog)
			return;

		clickAmount++;
		if(clickAmount>=10)
			showlog=true;
	}

	/// <summary>
	/// The message and its stack trace both go through Log with the same type, so each message adds
	/// two entries to its list, an empty trace adding an empty line.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Capped like the per-severity lists.
		if(mWriteTxt.Count>maxAmount)
			mWriteTxt.RemoveAt(0);
		mWriteTxt.Add (logString);

		Log (type, logString);
		Log (type, stackTrace);
	}

	/// <summary>
	/// Joins the arguments with ", "; a null argument throws on ToString. Types with no list, such
	/// as Assert, are dropped before any joining.
	/// </summary>
	void Log(LogType _type,params object[] objs)
	{
		List<string> target=GetTargetList(_type);
		if(target==null)
			return;

		string log=string.Empty;
		for (int i = 0; i < objs.Length; i++)
		{
			if(i==0)
				log+= objs[i].ToString();
			else
				log+= ", "+objs[i].ToString();
		}

		if(Application.isPlaying)
		{
			if(target.Count>maxAmount)
				target.RemoveAt(0);

			target.Add(log);
		}
	}

	void OnGUI()
	{
		// Drawn every frame, whether the window is open or not, so this corner toggle opens or
		// closes the window without the ten-call switch.
		if (GUI.Button (new Rect (0, 0, height, height), showlog?"X":"O"))
			showlog = !showlog;

		if(!showlog)
			return;
	
		// These write to the shared GUI.skin slider styles, so later IMGUI sliders using the
		// default skin change as well.
		GUI.skin.horizontalSlider.margin =new RectOffset(0,0,(int)(height*0.2f),(int)(height*0.2f));
		GUI.skin.horizontalSlider.fixedHeight=height*0.5f;
		GUI.skin.horizontalSliderThumb.fixedWidth = height;
		GUI.skin.horizontalSliderThumb.fixedHeight = height;
		GUI.skin.horizontalSliderThumb.stretchHeight = true;

		// GUI.Window returns the rect after any drag, so storing it keeps the window where it was
		// moved.
		windowRect = GUI.Window(0, windowRect, DoMyWindow, "View Log");
	}

	void DoMyWindow(int windowID)
	{
		GUILayout.BeginVertical ();
		{
			selectType = GUILayout.SelectionGrid (selectType, selectGrid, selectGrid.Length,GUILayout.Height(height));
			if(selectType<=2)
			{
				// GetLogType also sets the text color as it maps the tab, so the color follows the
				// chosen list.
				List<string> target=GetTargetList(GetLogType(selectType));
				GUILayout.Space(height*0.5f);
				GUILayout.BeginHorizontal ();
				{
					if (GUILayout.Button ("Clear",GUILayout.Width(height*2),GUILayout.Height(height))) {
						// Empties the shared static list itself, not a copy.
						target.Clear();
					}

					GUILayout.Space(height);

					if (Application.platform == RuntimePlatform.Android)
					{
						if(GUILayout.Button ("Resize",GUILayout.Width(height*2),GUILayout.Height(height)))
							SetSizeRef(Screen.currentResolution.width,Screen.currentResolution.height);
						
						GUILayout.Space(height);
					}

					float fontSize = style.fontSize;
					GUILayout.Label ("Font Size:");
					fontSize = GUILayout.HorizontalSlider (fontSize, 12, 48, GUILayout.Width(Screen.width*0.2f),GUILayout.Height(height));
					// The slider runs from 12 to 48, and the cast truncates, so 23.7 becomes 23.
					style.fontSize = (int)fontSize;  

					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal ();
				GUILayout.Space(height*0.5f);
				scrollPos = GUILayout.BeginScrollView (scrollPos,false,true);
				if (target != null || target.Count > 0) {
					for (int i = 0, max = target.Count; i < max; i++) {
						GUILayout.Label (target [i], style);
					}
				}
				GUILayout.EndScrollView ();
			}
			else if(selectType==3)
			{
				GUILayout.Space(height);
				GUILayout.BeginHorizontal ();
				{
					GUILayout.Label (string.Format("Select Room:{0}",selectMapGrid[selectMap]));
										
					GUILayout.Space(height);
				
					selectMap = GUILayout.SelectionGrid (selectMap, selectMapGrid, selectMapGrid.Length,GUILayout.Height(height));
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();


				GUILayout.Space(height);
				GUILayout.BeginHorizontal ();
				{
					GUILayout.Label("API URL:");
					// The TextField writes into the static field as each key is typed. Apply only
					// deletes every PlayerPrefs key and then calls LoadOutGame(true).
					WebRequestManager.apiUrl = GUILayout.TextField(WebRequestManager.apiUrl,GUILayout.Width(Screen.width*0.2f));
				
					GUILayout.Space(height);
				
					if(GUILayout.Button ("Apply",GUILayout.Width(height*2),GUILayout.Height(height)))
					{
						PlayerPrefs.DeleteAll();
						SceneChangeManager.Instance.LoadOutGame(true);
					}
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();


				GUILayout.Space(height);
				GUILayout.BeginHorizontal ();
				{
					GUILayout.Label("Login URL:");
					WebRequestManager.loginUrl = GUILayout.TextField(WebRequestManager.loginUrl,GUILayout.Width(Screen.width*0.2f));

					GUILayout.Space(height);

					if(GUILayout.Button ("Apply",GUILayout.Width(height*2),GUILayout.Height(height)))
					{
						PlayerPrefs.DeleteAll();
						SceneChangeManager.Instance.LoadOutGame(true);
					}
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();


				GUILayout.Space(height);
				GUILayout.BeginHorizontal ();
				{
					GUILayout.Label("Server Postfix:");
					WebRequestManager.nav = GUILayout.TextField(WebRequestManager.nav,GUILayout.Width(Screen.width*0.2f));

					GUILayout.Space(height);

					if(GUILayout.Button ("Apply",GUILayout.Width(height*2),GUILayout.Height(height)))
					{
						PlayerPrefs.DeleteAll();
						SceneChangeManager.Instance.LoadOutGame(true);
					}
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();

				// Address and port fields show only when the Photon settings use the SelfHosted
				// hosting option.
				if(PhotonNetwork.PhotonServerSettings.HostType==ServerSettings.HostingOption.SelfHosted)
				{
					GUILayout.Space(height);
					GUILayout.BeginHorizontal ();
					{
						GUILayout.Label("Server Address:");
						PhotonNetwork.PhotonServerSettings.ServerAddress = GUILayout.TextField(PhotonNetwork.PhotonServerSettings.ServerAddress,GUILayout.Width(Screen.width*0.2f));

						GUILayout.Space(height);

						GUILayout.Label("Server Port:");
						int port;
						// The port is written back only when the text parses as an int. Because
						// the field redraws from ServerPort each frame, typed non-digits vanish
						// and the last valid port stays.
						if(int.TryParse(GUILayout.TextField(PhotonNetwork.PhotonServerSettings.ServerPort.ToString(),GUILayout.Width(Screen.width*0.2f)), out port))
							PhotonNetwork.PhotonServerSettings.ServerPort = port;
					
						GUILayout.Space(height);

						if(GUILayout.Button ("Apply",GUILayout.Width(height*2),GUILayout.Height(height)))
						{
							PlayerPrefs.DeleteAll();
							SceneChangeManager.Instance.LoadOutGame(true);
						}
						GUILayout.FlexibleSpace();
					}
					GUILayout.EndHorizontal();
				}
			}
			else
			{
				// Tab 4: each button calls one method on OneSDKManager.instance.
				GUILayout.Space(height);
				GUILayout.BeginVertical ();
				{
					GUILayout.BeginHorizontal();
					{
						GUILayout.Space(height);
						if (GUILayout.Button ("OpenLogin",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.OpenLogin ();
						GUILayout.Space(height);
						if (GUILayout.Button ("OpenMemberCenter",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.OpenMemberCenter ();	
						GUILayout.Space(height);
						if (GUILayout.Button ("GetUserInfo",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.GetUserInfo ();
						GUILayout.Space(height);
						if (GUILayout.Button ("Logout",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.Logout ();
						GUILayout.Space(height);
						if (GUILayout.Button ("CreateFloatButton",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.CreateFloatButton ();
						GUILayout.Space(height);
						if (GUILayout.Button ("DestoryFloatButton",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.DestoryFloatButton ();	
			

						GUILayout.FlexibleSpace();
					}
					GUILayout.EndHorizontal();

					GUILayout.Space(height);
					GUILayout.BeginHorizontal();
					{
						if (GUILayout.Button ("SwitchAccount",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.SwitchAccount ();
						GUILayout.Space(height);
						if (GUILayout.Button ("ExtendInfoSubmit",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.ExtendInfoSubmit ();
						GUILayout.Space(height);
						if (GUILayout.Button ("IsLogined",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.IsLogined ();	
						GUILayout.Space(height);
						if (GUILayout.Button ("GetSdkChannel",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.GetSdkChannel ();
						GUILayout.Space(height);
					if (GUILayout.Button ("ExitSDK",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.ExitSDK ();
						GUILayout.Space(height);
					if (GUILayout.Button ("PayDialog",GUILayout.Width(height*2),GUILayout.Height(height)))
							OneSDKManager.instance.PayDialog ();

						GUILayout.FlexibleSpace();
					}
					GUILayout.EndHorizontal();
				}
				GUILayout.EndVertical();
			}
			GUILayout.FlexibleSpace();
			
			GUILayout.Space(height);
			GUILayout.BeginHorizontal ();
			{
				GUILayout.FlexibleSpace();
				
				if (GUILayout.Button ("Close",GUILayout.Width(height*2),GUILayout.Height(height))) {
					// Resetting clickAmount means ten more OnClickSwitch calls are needed to
					// reopen the window through that path.
					showlog=false;
					clickAmount=0;
				}
				
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal ();
		}
		GUILayout.EndVertical ();
	}

	/// <summary>
	/// Maps tab 0, 1 and 2 to Log, Warning and Error and sets the matching text color. Any other
	/// value gives Assert, which GetTargetList maps to null, and leaves the color unchanged.
	/// </summary>
	LogType GetLogType(int _value)
	{
		switch(_value)
		{
		case 0:
			style.normal.textColor=Color.white;
			return LogType.Log;
		case 1:
			style.normal.textColor=Color.yellow;
			return LogType.Warning;
		case 2:
			style.normal.textColor=Color.red;
			return LogType.Error;
		default:
			return LogType.Assert;
		}
	}

	List<string> GetTargetList(LogType _type)
	{
		if(_type==LogType.Log)
			return normal;
		else if(_type==LogType.Warning)
			return warning;
		else if((_type==LogType.Error || _type==LogType.Exception))
			return error;

		return null;
	}

	/// <summary>
	/// Goes through Debug.Log, so after Init its text also reaches HandleLog and the Normal list.
	/// </summary>
	public static void LogNormal(string _log)
	{
		Debug.Log (_log);
	}

}
