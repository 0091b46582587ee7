/*
 * Keeps one persistent IxviRo object and forwards game, ad, reward, sign-in, leaderboard,
 * achievement, language and daily-reward requests to static methods of the Java class, by name.
 * Most calls return the Java result at once. Prompt and GetCoinsPressed instead park a single
 * callback that a later reply consumes. Ad-closed and sign-in events are fanned out to registered
 * IBXListener objects. Private handlers such as OnGetCoinsAdClosed, the on...Result methods and
 * onAdsServerRequestCompleted are not called from this class.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

/// <summary>
/// Unity-side bridge to the Android class com.torretra.IxviRo. Each call makes a fresh
/// AndroidJavaClass and calls a static method by name, so every method-name string here must match
/// the Java side exactly.
/// </summary>
public class IxviRo : MonoBehaviour {

	const string XML_RESOURCES_PATH = "/Plugins/Android/res/";
	const string XML_FILENAME = "strings.xml";
	
	/// <summary>
	/// Set only by the first instance's Awake; any later IxviRo destroys its own GameObject, so one
	/// instance survives scene loads.
	/// </summary>
	static IxviRo s_instance = null;
	XmlDocument _xmlDocument;
	
	string _xmlFolder = string.Empty;
	string _defaultLanguage = string.Empty;
	string _data = string.Empty;
	
	[SerializeField]
	bool m_debug = false;
	
	/// <summary>
	/// One slot each: a second Prompt or GetCoinsPressed before the reply replaces the earlier
	/// callback, and the slot is not cleared after use.
	/// </summary>
	System.Action<bool> m_promptCallback;
	System.Action<bool> m_getCoinsAdClosedCallback;

	/// <summary>
	/// Only read and written through the IsBannerShowAvailable property, which makes no Java call;
	/// IsBannerShowing is the one that asks Java.
	/// </summary>
	[SerializeField] bool isBannerShowAvailable = true;	
	[SerializeField] bool _IsGetCoinsAvailable = true;


	[SerializeField] bool _IsDailyRewardAvailable = true;
	[SerializeField] string _DailyRewardId = "dia3";

	private List<IBXListener> _bxListeners;
	[SerializeField] bool _isRewardAdAvailableToShow;
	private bool _crossPromotionInitialized;

	/// <summary>
	/// Returns null until the first IxviRo has run Awake.
	/// </summary>
	public static IxviRo GetInstance()
	{
		return s_instance;
	}
	
	public bool Debugging
	{
		get{ return m_debug; }
		set{ m_debug = value; }
	}
	
	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);
			Initialize();
		}
		else
		{
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// Runs only for the surviving instance; _bxListeners is created here, so on an instance
	/// destroyed as a duplicate it stays null.
	/// </summary>
	void Initialize()
	{
		_bxListeners = new List<IBXListener>();

		_defaultLanguage = string.Empty;
		_xmlFolder = string.Empty;
		_data = string.Empty;
		_xmlDocument = null;
		_crossPromotionInitialized = false;
		
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
	}

	void Start()
	{
		// This runs again from onAdsServerRequestCompleted; once ads have been received, the flag
		// makes repeat calls return at once.
		InitCrossPromotion();
	}

	public void EnterGame()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("EnterInGame");
	}
	public void ExitGame()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ExitInGame");
	}

	public bool IsBannerShowAvailable
	{
		get { return isBannerShowAvailable; }
		set { isBannerShowAvailable = value; }
	}
	public bool IsBannerShowing()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass( "com.torretra.IxviRo" );
		return ixviRo.CallStatic<bool>("IsBannerShowing");
	}

	public void OnWin()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// Java names don't always match the C# ones: OnLose calls OnDie, OnEndTurn calls
		// OnCustomEvent, OnExitGame calls OnapplicationExit, and OnPurchaseCompleted calls
		// SetAdsEnabled with false. OnWin and OnLose both pass the two ints 1 and 1.
		ixviRo.CallStatic("OnWin", new object[]{1, 1});
	}
	public void OnLose()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("OnDie", new object[]{1, 1});
	}
	public void OnLoaded()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("OnLoaded");
	}
	public void SetBannerPosition(int position)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("SetBannerPosition", new object[]{position});
	}
	public void OnEndTurn()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("OnCustomEvent");
	}
	public void OnExitGame()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("OnapplicationExit");
	}
	public void OnMoreGames()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("OnMoreGames");
	}
	public void OnPurchaseCompleted()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("SetAdsEnabled", new object[]{false});
	}
	
	public void SaveEvent(string aScreen, string aCategory, string aAction, string aLabel)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("SaveEvent", new object[]{aScreen, aCategory, aAction, aLabel});
	}
	
	public void OnRate(string url)
	{
		// Opens the url directly through Unity rather than through the Java class.
		Application.OpenURL(url);
	}
	
	public void OnShare(string subject, string msg)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// The third argument is the market_url property read through the Java side, with a
		// fallback store link passed as its default.
		ixviRo.CallStatic("Share", new object[]{subject, msg, GetInstance().GetStringProperty("market_url", "https://play.google.com/store/apps/details?id=com.torretra.busrush")});
	}
	
	public void Prompt(string title, string msg, System.Action<bool> callback)
	{
		m_promptCallback = callback;
		
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// The last two arguments are "IxviRo" and the method name OnPromptResult, so that method
		// must keep its name for the reply to reach it.
		ixviRo.CallStatic("ShowMsgWithCB", new object[]{title, msg, "IxviRo", "OnPromptResult"});
	}
	
	void OnPromptResult(string param)
	{
		if (m_promptCallback != null) {
			// bool.Parse accepts "true" or "false" in any letter case and throws FormatException
			// for anything else.
			m_promptCallback(bool.Parse(param));
		}
	}
	
	public bool IsGetCoinsAvailable()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass( "com.torretra.IxviRo" );
		return ixviRo.CallStatic<bool>("IsGetCoinsAvailable");
	}
	
	public void GetCoinsPressed(System.Action<bool> callback) 
	{
		m_getCoinsAdClosedCallback = callback;
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ShowGetCoinsAd");
	}
	
	void OnGetCoinsAdClosed(string param) 
	{
		if (m_getCoinsAdClosedCallback != null) {
			m_getCoinsAdClosedCallback(bool.Parse(param));
		}
	}
	
	public void ShowGooglePlus()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic( "ShowGooglePlusOne" );
	}
	public void HideGooglePlus()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic( "HideGooglePlusOne" );
	}
	
	public void GPGLogin()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic( "InitGooglePlayServices" );
		
		if (Debugging) {
			UnityEngine.Debug.Log( "IxviRo.GPGLogin()" );
		}
	}
	public void GPGLogout()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic( "LogoutGooglePlayServices" );
	}
	public bool IsGPGAuthenticated()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<bool>( "IsGooglePlayServicesConnected" );
	}
	
	public void GPGShowLeaderboard(string id)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ShowLeaderboard", new object[]{id});
	}
	
	public void GPGShowLeaderboards()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ShowLeaderboards");
	}
	
	public void GPGReportScore(long score, string id)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// The Java call takes the id first and the score second, the reverse of this method's
		// parameters.
		ixviRo.CallStatic("SubmitScore", new object[]{id, score});
	}
	
	public void GPShowAchievements()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ShowAchievements");
	}
	
	public void GPUnlockAchievement(string aAchievementId)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("UnlockAchievement", new object[]{aAchievementId});	
	}
	
	public void GPUnlockIncrementalAchievement(string aAchievementId, int aIncrement)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("UnlockIncrementalAchievement", new object[]{aAchievementId, aIncrement});
	}
	
	public bool ShowRate()
	{
		// Always true; no Java call is made.
		return true;
	}
	
	public int GetIntProperty(string property, int defaultValue)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// defaultValue is forwarded to the native side.
		return ixviRo.CallStatic<int>("GetIntProperty", new object[]{property, defaultValue});
	}
	
	public string GetStringProperty(string property, string defaultValue)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<string>("GetStringProperty", new object[]{property, defaultValue});
	}
	
	public void SetAdReward(int reward)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("SetAdReward", new object[]{reward});
	}    
	
	public bool IsRewardedAdAvailableToShow()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<bool>("IsRewardedAdAvailableToShow");
	}    
	public void ShowRewardedAd(string action)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("ShowRewardedAd", new object[]{action});
	}    
	
	public bool IsAdRewardAvailable()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<bool>("IsAdRewardAvailable");
	}    
	public int GetAdReward()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<int>("GetAdReward");
	}  
	
	public void SendUserFeedback()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("sendUserFeedback");
	}
	
	public string GetLanguageValue(string property)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		// Reads through the Java getBXvalues method, passing "-" as the default.
		return ixviRo.CallStatic<string>("getBXvalues", new object[]{property, "-"});
	}
	
	public string GetApplicationLanguage()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<string>("Getapplicationlanguage");
	}
	
	public void SetApplicationLanguage(string aLanguaje)
	{
		// The pref stores the lowercased code while Java receives it as given; e.g. "ES" is stored
		// as "es" but sent as "ES". A null argument throws at ToLower.
		PlayerPrefs.SetString("defaultLanguage", aLanguaje.ToLower());
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("Setapplicationlanguage", new object[]{ aLanguaje });
		if(m_debug)
			UnityEngine.Debug.Log("IxviRo.SetApplicationLanguage() " + PlayerPrefs.GetString("defaultLanguage", aLanguaje.ToLower()));
	}

	public void DailyRewardInit(bool aNotificate)
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		ixviRo.CallStatic("DailyRewardInit", new object[]{ aNotificate });
	}
	/// <summary>
	/// Each daily-reward getter asks Java on every call; nothing is cached on the C# side.
	/// </summary>
	public bool IsDailyRewardAvailable()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<bool>("IsDailyRewardAvailable");
	}
	public string GetDailyRewardId()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<string>("GetDailyRewardId");
	}	
	public int GetDailyRewardValue()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<int>("GetDailyRewardValue");
	}
	public string GetDailyRewardTitle()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<string>("GetDailyRewardTitle");
	}
	public string GetDailyRewardDescription()
	{
		AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
		return ixviRo.CallStatic<string>("GetDailyRewardDescription");
	}
	
	private void InitCrossPromotion()
	{
		if (!_crossPromotionInitialized)
		{
			AndroidJavaObject ixviRo = new AndroidJavaClass("com.torretra.IxviRo");
			string json = ixviRo.CallStatic<string>("GetCrossPromotionAds");
			// Any non-empty string sets the flag, even when no CrossPromotionManager exists yet,
			// so later calls then skip the fetch.
			if (json != string.Empty)
			{
				if (AlbeTix.IxviRo.CrossPromotion.CrossPromotionManager.GetInstance() != null)
				{
					AlbeTix.IxviRo.CrossPromotion.CrossPromotionManager.GetInstance().SetAds(json);
				}
				_crossPromotionInitialized = true;
			}
		}
	}
	
	public void AddListener(IBXListener aListener)
	{
		// Duplicates are allowed, and a listener added twice receives each event twice.
		_bxListeners.Add(aListener);
	}

	public void RemoveListener(IBXListener aListener)
	{
		// Removes the first matching reference and breaks at once, before the enumerator would see
		// the changed list; a listener added twice stays registered once.
		foreach(IBXListener listener in _bxListeners)
		{
			if(listener == aListener)
			{
				_bxListeners.Remove(listener);
				break;
			}
		}
	}
	
	public void RemoveAllListener()
	{
		_bxListeners.Clear();
	}
	
	#region ======================================= IBXListener interface ======================================================================
	
	void onAdLoadClosedResult()
	{
		// Listeners run in the order they were added; one that adds or removes a listener inside
		// this callback changes the list mid-foreach, which throws InvalidOperationException.
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onAdLoadClosed();
		}
	}
	void onAdWinClosedResult()
	{
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onAdWinClosed();
		}
	}
	void onAdLoseClosedResult()
	{
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onAdLoseClosed();
		}
	}
	void onAdExitClosedResult()
	{
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onAdExitClosed();
		}
	}
	void onAdRewardedClosedResult()
	{
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onAdRewardedClosed();
		}
	}
	
	/// <summary>
	/// Logs every time, unlike GPGLogin, which logs only when Debugging is on.
	/// </summary>
	void onGPGLogin()
	{
		UnityEngine.Debug.Log("IxviRo.cs - onGPGLogin()");
		foreach (IBXListener listener in _bxListeners)
		{                       
			listener.onGPGLogin();
		}
	}
	
	void onGPGLogout()
	{
		UnityEngine.Debug.Log("IxviRo.cs - onGPGLogout()");
		foreach (IBXListener listener in _bxListeners)
		{
			listener.onGPGLogout();
		}
	}
	
	#endregion ======================================= IBXListener interface ======================================================================

	void onAdsServerRequestCompleted()
	{
		// Fetches the cross-promotion ads again if none have been received yet.
		InitCrossPromotion();
	}
}
