using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JALVANEXFacebook : AutoCreatedSingleton<JALVANEXFacebook>
{
	#region Extensions
	public Action<bool> m_reauthFinishedEvent;
	public static System.Action m_onChangedLoginEvent;
	public static System.Action<bool,string> m_onDialogResult;
	
	public struct AppRequest
	{
		public string	id;
		public string	fromFBID;
		public string	fromName;
		public string 	data;
		
		public void Delete()
		{
			JALVANEXFacebook fb = AutoCreatedSingleton<JALVANEXFacebook>.Instance;
			fb.DeleteObject(this.id);
			this.id = string.Empty;
			this.fromFBID = string.Empty;
			this.fromName = string.Empty;
			this.data = string.Empty;
		}
	}
	
	public class UserInfo
	{
		public string m_name;
		public string m_id;
		public List<AppRequest> m_requests;
	}
	
	Action<bool, string> m_loginAction = null;
	bool m_initialized = false;
	List<object> m_cachedFriends = null;
	string m_appID;
	private string m_authToken = string.Empty;
	
	public string AuthToken
	{
		get
		{
			return m_authToken;
		}
	}

	public string DebugAuthToken
	{
		get
		{
			return m_authToken;
		}
		set
		{
			Facebook.instance.accessToken		= m_authToken;
			Facebook.instance.appAccessToken	= m_authToken;
			m_authToken							= value;
		}
	}

	public bool DebugIsLoggedIn
	{
		get
		{
			return CurrentUser != null;
		}
		set
		{
			if( value == true )
			{
				CurrentUser 		= new UserInfo();
				CurrentUser.m_name 	= "TEST GUY";
			}
			else
			{
				CurrentUser = null;
			}
		}
	}

	public UserInfo CurrentUser { get; private set; }
	
	public string GetPictureURL(string fbid)
	{
		return "http://graph.facebook.com/v2.1/" + fbid + "/picture";
	}
	
	public string PictureURL
	{
		get
		{
			if( CurrentUser != null ){
				return GetPictureURL(CurrentUser.m_id);
			} else {
				return string.Empty;
			}
		}
	}

	public enum HttpMethodType
	{
		GET,
		POST,
		DELETE,
	}
	
	private static string BuildRequestUrl(Uri baseUrl, string relativeGraphPath, Dictionary<string, string> args)
	{
		string path = relativeGraphPath;
		bool first = true;
		foreach (var d in args)
		{
			if (first)
			{
				path += "?";
				first = false;
			}
			else
			{
				path += "&";
			}
			
			path += d.Key + "=" + d.Value;
		}
		
		return new Uri(baseUrl, path).ToString();
	}

	// private variables ===============================
	
	static Action<bool,JALVANEXFacebook.UserInfo>	s_userInfoHandler	= null;
	static Action<string>	s_messageHandler	= null;
	static Action<P31Error>	s_errorHandler	= null;

	// internal events =================================

	void fbAuthSucceeded()
	{
		if( !Application.isEditor ){
			AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_authToken = FacebookAndroid.getAccessToken();
		}
		Debug.Log("FB Auth Token: " + AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_authToken, "FB");
		
		Debug.LogWarning("*** testing IsLoggedIn: " + AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn());
		
		JALVANEXAnalytics.LogEvent("Social.FB_LoggedIn", false, false);
		if( m_loginAction != null ){
			m_loginAction(true, AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_authToken);
		}
		m_loginAction = null;
		
		this.GetLoggedInUserInfo((bSuccess, ui) =>
		{
			if( m_onChangedLoginEvent != null )
			{
				m_onChangedLoginEvent();
			}
		});
	}

	// test HACK instead of P31Error we're getting a string from LogginIn ---------------------
	void fbAuthFailedStr( string errorMsg ) 
	{
		fbAuthFailed( new P31Error(errorMsg) );
	}
	// ----------------------------------------------------------------------------------------

	void fbAuthFailed( P31Error error )
	{
		UnityEngine.Debug.Log ("fbAuthFailed error:" + error.ToString ());
		if( m_loginAction != null ){
			m_loginAction(false, error.message);
		}
		m_loginAction = null;
	}

	// public API ==============================

	protected override void Awake ()
	{
		base.Awake ();
		
		this.DebugAuthToken = "INVALID";
		
		// hook up our Facebook event handlers
		FacebookManager.sessionOpenedEvent				+= fbAuthSucceeded;
		FacebookManager.loginFailedEvent 				+= fbAuthFailed;
		FacebookManager.reauthorizationFailedEvent 		+= FacebookManager_reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent 	+= FacebookManager_reauthorizationSucceededEvent;

		// a dialog finished successfully.  Some dialogs return a URL, not all
		FacebookManager.dialogCompletedWithUrlEvent += ( string url ) =>
		{
			if( m_onDialogResult != null )
			{
				m_onDialogResult(true, url);
			}
		};

		// a dialog failed to display.  Common reasons include no network connectivity or too many dialogs requested
		FacebookManager.dialogFailedEvent += ( P31Error err ) =>
		{
			Debug.LogError("FB dialog failed: " + err.ToString());
			if( m_onDialogResult != null )
			{
				m_onDialogResult(false, err.message);
			}
		};
	}	

	void FacebookManager_reauthorizationSucceededEvent ()
	{
		if (this.m_reauthFinishedEvent != null)
			this.m_reauthFinishedEvent (true);
	}
	void FacebookManager_reauthorizationFailedEvent (P31Error error)
	{
		Debug.LogError ("FB - failed reauth: " + error.ToString ());
		if (this.m_reauthFinishedEvent != null)
			this.m_reauthFinishedEvent (false);
	}

	public void Init(string appId)
	{
		Debug.Log("JALVANEXFacebook:Init( " + appId + " )", "FB");
		if (this.m_initialized){
			Debug.LogWarning("Init already called!", "FB");
			return;
		}
		
		m_appID = appId;
		FacebookAndroid.init(true);
		this.m_initialized = true;
	}
	
	private IEnumerator _EditorLogin(Action<bool, string> action, string[] permissions)
	{		
		yield return new WaitForEndOfFrame();
	}
	
	public void SendAppToUserRequest( string fbid, string message, string data ) {
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters [ "data" ] = data;
		parameters [ "message" ] = message;
		
		GraphRequest( fbid + "/apprequests", HttpMethodType.POST, parameters, null, GenericHandleGraphDone);
	}
	
	public void DeleteObject(string fullid)
	{
		GraphRequest(fullid, HttpMethodType.DELETE, null, null, GenericHandleGraphDone);
	}

	// displays dialog to other player with the in_params specifying the message data
	public void SendAppRequests( string to, string title, string message, string data, Dictionary<string, string> in_params = null ) {
		Dictionary<string, string> parameters = in_params;
		if( parameters == null ){
			parameters = new Dictionary<string, string>();
		}
		
		parameters[ "to" ] = to;
		parameters[ "title" ] = title;
		parameters[ "message" ] = message;
		parameters[ "data" ] = data;
		
		ShowDialog( "apprequests", parameters );
	}
	
	public void CheckForAppRequests( Action<bool> OnDoneCheckingForRequests )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters[ "fields" ] = "from,id,data";
		GraphRequest("me/apprequests", HttpMethodType.GET, parameters, OnDoneCheckingForRequests, HandleApprequests);
	}
	
	public void ShowDialog(string dlgName, Dictionary<string, string> parameters)
	{
		FacebookCombo.showDialog( dlgName, parameters );
	}

	public bool LoginWithRequestedPermissions(Action<bool, string> action, string permissions)
	{
		Debug.Log("JALVANEXFacebook:LoginWithRequestedPermissions", "FB");
		
		if( !this.m_initialized ){
			UnityEngine.Debug.LogWarning("Calling LoginWithRequestedPermissions before Init");
			return false;
		}

		this.m_loginAction = action;
		FacebookCombo.loginWithReadPermissions( permissions.Split (',') );
		return true;
	}
	
	public bool IsLoggedIn()
	{
		Debug.Log("JALVANEXFacebook:IsLoggedIn","FB");
		
		if (!this.m_initialized) {
			Debug.LogWarning ("Calling IsLoggedIn before Init", "FB");
			return false;
		}
		bool isLoggedIn = false;
		
		isLoggedIn = FacebookAndroid.isSessionValid();
	
		Debug.Log ("isLoggedIn: " + isLoggedIn, "FB");
		return isLoggedIn;
	}

	public void Logout()
	{
		Debug.Log("JALVANEXFacebook:Logout", "FB");
		
		if (!this.m_initialized) {
			Debug.LogWarning ("Calling Logout before Init", "FB");
			return;
		}
		this.CurrentUser = null;
		FacebookAndroid.logout();
		
		if( m_onChangedLoginEvent != null ){
			m_onChangedLoginEvent();
		}
	}

	// http

	private IEnumerator StartRequest(WWW www, Delegate userDelegate, InternalDelegate internalDelegate)
	{
		yield return www;
		
		// check for errors
		if (www.error == null ) {
			Debug.Log ("request finished " + www.text + " / for: " + www.url, "FB");
			var dict = JALVANEX_MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
			internalDelegate(true, dict, userDelegate);
		}
		else {
			Debug.LogWarning("request errored: " + www.error + " / for: " + www.url, "FB");
			var dict = new Dictionary<string, object>();
			#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
			dict["error"] = www.error;
			#else
			dict["error"] = www.error;
			#endif
			
			internalDelegate(false, dict, userDelegate);
		}

	}
	
	private void GraphRequest(string relativePath, HttpMethodType httpMethodType, Dictionary<string, string> args, Delegate userDelegate, InternalDelegate internalDelegate)
	{
		Debug.Log("JALVANEXFacebook:GraphRequest " + relativePath + " " + httpMethodType.ToString(), "FB");
		
		if (!this.m_initialized) {
			Debug.LogWarning("Calling GraphRequest before Init");
			return;
		}
		
		var uri = new Uri("https://graph.facebook.com");
		if (!relativePath.StartsWith("/"))
			relativePath = "/" + relativePath;
		
		relativePath = "/v2.1" + relativePath;

		Dictionary<string, string> requestArgs = null;
		
		if (httpMethodType == HttpMethodType.GET)
			requestArgs = args;
		
		if (requestArgs == null)
			requestArgs = new Dictionary<string, string>();
		
		if (!string.IsNullOrEmpty(this.m_authToken))
			requestArgs["access_token"] = this.m_authToken;
		
		if (httpMethodType == HttpMethodType.DELETE)
		{
			requestArgs["method"] = "delete";
			if (args == null)
				args = new Dictionary<string, string>();

			args["dummy"] = "b";
		}

		WWWForm wwwForm = null;
		
		if (httpMethodType == HttpMethodType.POST || httpMethodType == HttpMethodType.DELETE)
		{
			wwwForm = new WWWForm();
			if (args != null)
			{
				foreach (var d in args)
					wwwForm.AddField(d.Key, d.Value);
			}
		}
		
		var path = BuildRequestUrl(uri, relativePath, requestArgs);
		
		WWW www;
		if (wwwForm != null)
			www = new WWW(path, wwwForm);
		else
			www = new WWW(path);

		Debug.Log ("www url:" + path,"FB");
		StartCoroutine(StartRequest(www, userDelegate, internalDelegate));
	}

	private delegate void InternalDelegate(bool success, Dictionary<string, object> response, Delegate userDelegate);
	
	private void HandleApprequests(bool bSuccess, Dictionary<string, object> response, Delegate userDelegate)
	{
		if( !bSuccess ){
			Debug.LogError("Failed to retrieve aprequests. " + response.ElementsToString() );
		} else {
			if( CurrentUser == null ){
				Debug.LogWarning("no active user?!");
			} else {
				var data = response.SafeGet("data") as List<object>;
				if( data != null ){
					
					var requests = new List<AppRequest>();
					
					foreach( var d in data ){
						var dobj = d as Dictionary<string, object>;
						if( dobj != null )
						{
							AppRequest ar = new AppRequest();
							ar.id = dobj.SafeGetString("id");
							ar.fromFBID = dobj.SafeGetStringAtPath("from/id");
							ar.fromName = dobj.SafeGetStringAtPath("from/name");
							ar.data = dobj.SafeGetString("data");
							requests.Add(ar);
						}
					}
					
					CurrentUser.m_requests = requests;
					
				}
			}
		}
		
		var action = userDelegate as Action<bool>;
		if (action != null)
			action(bSuccess);
	}

	private void HandleGetLoggedInUserInfoResponse(bool success, Dictionary<string, object> response, Delegate userDelegate)
	{
		if (!this.m_initialized) {
			Debug.LogWarning("Calling HandleGetLoggedInUserInfoResponse before Init");
			return;
		}
		
		var action = userDelegate as Action<bool, UserInfo>;
		
		if (success && response.SafeGet("error") == null) {
			string name = response.SafeGetString("name");
			string id = response.SafeGetString("id");
			
			if (name.Length > 0 && id.Length > 0) {
    			var newUserInfo = new UserInfo();
		    	newUserInfo.m_name = name;
		    	newUserInfo.m_id = id;
				
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["fbname"].SetValue(name);
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["fbid"].SetValue(id);
				
				// local copy
				this.CurrentUser = newUserInfo;

				var apprequests = DictionarySafeExtensions.SafeGet<string, object>(response, "apprequests") as Dictionary<string, object>;
				if (apprequests != null) 
				{
					HandleApprequests(true, apprequests, null);
				}
				
				if( action != null )
				{
					action(true, newUserInfo);
				}
				return;
			}
		}
		
		// Fix for the missing fbname bug.
		string savedName = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["fbname"].AsString();
		string savedId = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["fbid"].AsString();
		if(!string.IsNullOrEmpty(savedName) && !string.IsNullOrEmpty(savedId))
		{
			var newUserInfo = new UserInfo();
			newUserInfo.m_name = savedName;
			newUserInfo.m_id = savedId;
			
			// local copy
			this.CurrentUser = newUserInfo;
			
			if (action != null)
			{
				action(false, newUserInfo);
			}
			
			return;
		}
		
		Logout();
		
		if (action != null)
		{
			action(false, null);
		}
	}
	
	public void GetLoggedInUserInfo(Action<bool, UserInfo> action)
	{
		Debug.Log("JALVANEXFacebook:GetLoggedinUserInfo", "FB");
		
		string path = "/me";
		
    	var parameters = new Dictionary<string, string> ();
    	parameters ["fields"] = "id,name,apprequests.fields(id,data,from)";
		GraphRequest(path, HttpMethodType.GET, parameters, action, HandleGetLoggedInUserInfoResponse);
	}
	
	void HandleGetFriendsResponse(bool success, Dictionary<string, object> response, Delegate userDelegate)
	{
		Debug.Log( "Friends Response: " + success + " / " + response.SafeGetString("error"), "FB");
		var action = userDelegate as Action<bool, List<object>>;
		
		if ( success && response.SafeGet("error") == null ) {
			
			var o = response.SafeGet("data");
			if( o != null && o is List<object> ){
				var list = o as List<object>;
				m_cachedFriends = list;
				if( JALVANEXMiscTools.IsQABuild() ){
					foreach( var t in list ){
						var d = t as Dictionary<string, object>;
						Debug.Log( "FB friend: " + d.SafeGetString( "id" )
						          + " / " + d.SafeGetString( "name" ), "FB");
					}
				}
				if( action != null ){
					action( true, this.m_cachedFriends );
				}
				
				return;
			}
		}
		
		if( action != null ){
			action(false, null);
		}
	}
	
	public void GetFriends( Action<bool, List<object>> action, bool bIgnoreCache = false)
	{
		if (!bIgnoreCache && this.m_cachedFriends != null) {
			if( action != null ){
				action( true, this.m_cachedFriends );
			}
			return;
		}
		
		string path = "/me/friends";
		
		var parameters = new Dictionary<string, string> ();
		
		GraphRequest(path, HttpMethodType.GET, parameters, action, HandleGetFriendsResponse);
	}
	
	public bool HasCachedFriends()
	{
		if( this.m_cachedFriends != null && this.m_cachedFriends.Count > 0 ){
			return true;
		} else {
			return false;
		}
	}
	
	private void GenericHandleGraphDone(bool success, Dictionary<string, object> response, Delegate userDelegate)
	{
		var action = userDelegate as Action<bool>;
		if (action != null) {
			action (success);
		}
	}
	
	// action is bool success.  Message is optional, these are ignored if set to null or an empty string
	public void PostMessageWithLinkAndLinkToImage(Action<bool> action, string message, string link, string linkName, string linkToImage, string caption)
	{		
		
		var parameters = new Dictionary<string, string> ();
		if (message != null && message.Length > 0) {
			parameters.Add ("message", message);
		}
		
		if (link != null && link.Length > 0) {
			parameters ["link"] = link;
		}
		
		if(linkName != null && linkName.Length > 0){
			parameters ["name"] = linkName;
		}
		
		if (linkToImage != null && linkToImage.Length > 0) {
			parameters ["picture"] = linkToImage;
		}
		
		if(caption != null && caption.Length > 0){
			parameters["caption"] = caption;
		}
		
		GraphRequest("me/feed", HttpMethodType.POST, parameters, action, GenericHandleGraphDone);
	}
	
	public void ShowPostMessageDialogWithOptions(Action<bool> action, Dictionary <string, string> options)
	{
		FacebookAndroid.showDialog("feed", options);
	}

	public void getScores(System.Action<string, List<object>> onComplete)
	{
		var path = m_appID + "/scores";
		
		var parameters = new Dictionary<string, string> ();
		
		parameters["fields"] = "user,score";
		
		GraphRequest(path, HttpMethodType.GET, parameters, null, (success, response, userDelegate) =>
		{
			if( success && response != null )
			{
				var obj = response;
				var user_data = obj.SafeGet("data") as List<object>;
				if( user_data != null ){
					onComplete(null, user_data);
				} else {
					onComplete(obj.SafeGetString("error"), null);
				}
			} else {
				onComplete(response.SafeGetString("error"), null);
			}
		});
	}

	public void postScore ( int score, System.Action<string> onComplete ) 
	{
		var path = "me/scores";
		
		var parameters = new Dictionary<string, string> ();
		
		parameters["score"] = score.ToString();
		
		GraphRequest(path, HttpMethodType.POST, parameters, null, (success, response, userDelegate) =>
		{
			if( success ){
				onComplete(null);
			} else {
				string error = "failed to post";
				if( response != null ){
					error = response.SafeGetString("error");
				}
				onComplete(error);
			}
		});
	}

	#endregion
}
