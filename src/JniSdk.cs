/*
 * Calls a static Java class over JNI on Android for device logs, toasts, video readiness, ad
 * placements and analytics events. Most calls share one cached class handle and catch their own
 * failures, reporting them through Debug.Log instead of throwing. Every ad request goes through
 * CallPosAds as a placement key plus the caller's parameter. The remaining helpers work only on
 * the Unity scene: they build hierarchy paths, set a UI Text found by child path and deactivate a
 * child.
 */
using System;
using UnityEngine;
using System.Text;
using UnityEngine.UI;

public class JniSdk
{
	/// <summary>
	/// Created on the first Android call and reused afterwards; stays null on every other platform.
	/// </summary>
	private static AndroidJavaClass androidClass;

	/// <summary>
	/// Attaches the calling thread to the JVM before each use; returns null off Android, so a
	/// caller's CallStatic throws and its catch block logs the failure.
	/// </summary>
	private static AndroidJavaClass getAndroidJavaClass(){
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJNI.AttachCurrentThread ();
			if(androidClass == null){
				androidClass = new AndroidJavaClass ("com.eldario.infa.u2jgame");
			}
			return androidClass;

		}
		return null;
	}

	/// <summary>
	/// 打印log
	/// </summary>
	/// <param name="log"></param>
	public static  void Log (string log){
		try {
			object[] sendData = new object[1]{ log };
			getAndroidJavaClass().CallStatic ("log", sendData);
		} catch (Exception e) {
			Debug.Log ("Error when com.eldario.infa.u2jgame  " +"log:" +  e.Message);
		}
	}

	/// <summary>
	/// Joins each argument's ToString with no separator, e.g. ("a", 1) sends "a1"; a null element
	/// throws inside the try and is only logged.
	/// </summary>
	public static  void Log (params object[] args){
		try {
			StringBuilder stringBuilder = new StringBuilder ();
			foreach (var t in args) {
				stringBuilder.Append (t.ToString());
			}
			object[] sendData = new object[1]{ stringBuilder.ToString() };
			getAndroidJavaClass().CallStatic ("log", sendData);
		} catch (Exception e) {
			Debug.Log ("Error when com.eldario.infa.u2jgame  " +"log:" +  e.Message);
		}
	}

	public static  bool isVideoReady(string param){
		try {
			object[] sendData = new object[1]{ param };
			// Returns the Java side's answer; any failure, including a missing class off Android,
			// falls through to false.
			return getAndroidJavaClass().CallStatic<bool>("isVideoReady", sendData);
		} catch (Exception e) {
			Debug.Log ("Error when com.eldario.infa.u2jgame " +
				"isVideoReady:" +  e.Message);
		}
		return false;
	}

	/// <summary>
	/// 显示广告位广告
	/// </summary>
	public static void CallPosAds(params object[] args){
		// The array becomes the Java method's argument list: the first element is the placement
		// key and the rest are forwarded unchanged.
		try {
			getAndroidJavaClass().CallStatic ("showPosAds", args);
		} catch (Exception e) {
			Debug.Log ("Error when com.eldario.infa.u2jgame " +"showPosAds:" +  e.Message);
		}
	}

	/// <summary>
	/// Each wrapper pairs a fixed placement key with the caller's parameter, e.g. ShowVideo("x")
	/// sends {"videocollect", "x"} to showPosAds.
	/// </summary>
	public static  void ShowBanner(string param){
		CallPosAds(new object[]{"banneringame",param});
	}

	/// <summary>
	/// Goes through the placement route, whereas CallHideBanner calls the separate no-argument
	/// hideBanner method.
	/// </summary>
	public static  void HideBanner(string param){
		CallPosAds(new object[]{"HideBanner",param});
	}

	public static  void ShowVideo(string param){
		CallPosAds(new object[]{"videocollect",param});
	}

	public static  void ShowInterstitialAD(string param){
		CallPosAds(new object[]{"intervalmain",param});
	}

	public static  void ShowInterstitialAD2(string param){
		CallPosAds(new object[]{"intervalmainmenu2",param});
	}

	public static  void ShowInterstitialAD3(string param){
		CallPosAds(new object[]{"intervalmainmenu3",param});
	}

	public static  void ShowNativeAd(string param){
		CallPosAds(new object[]{"interval_native_ad",param});
	}


	public static  void CallHideBanner(){
		try {
			object[] sendData = new object[]{};
			getAndroidJavaClass().CallStatic ("hideBanner", sendData);
		} catch (Exception e) {
			Debug.Log ("Error when com.eldario.infa.u2jgame " +"showPosAds:" +  e.Message);
		}
	}

	public static void CallTD(string func, string p1, string p2) {
		try {
			// Logging comes first, so a call that is skipped still shows up in the device log.
			Log(string.Format("func:{0} p1:{1} p2:{2}", func, p1, p2));
			if (string.IsNullOrEmpty(p1)) {
				return;
			}
			object[] args = new object[] { func, p1, p2 };
			getAndroidJavaClass().CallStatic("callTD", args);
		} catch (Exception e) {
			Debug.Log("Error when com.eldario.infa.u2jgame callTD:" + e.Message);
		}
	}

	/// <summary>
	/// 获取gameObject路径
	/// </summary>
	/// <returns>The game object path.</returns>
	/// <param name="obj">Object.</param>
	public static string GetGameObjectPath (GameObject obj){
		// Walks up to the scene root, adding each name to the front, e.g. Canvas > Panel > Title
		// gives "/Canvas/Panel/Title".
		string path = "/" + obj.name;  
		while(obj.transform.parent != null) {  
			obj = obj.transform.parent.gameObject;  
			path = "/" + obj.name + path;   
		}  
		return path;   
	}
	/// <summary>
	/// 获取gameObject路径 rootobj为最后目标
	/// </summary>
	/// <returns>The game object path.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="rootobj">Root      obj</param>
	public static string GetGameObjectPathLite (GameObject obj,GameObject rootobj){
		string path = "/" + obj.name;  
		// Stops once the parent is rootobj, so the root's own name is left out: with rootobj
		// Canvas, Title gives "/Panel/Title". rootobj must be an ancestor of obj.
		while(obj.transform.parent != rootobj.transform) {  
			obj = obj.transform.parent.gameObject;  
			path = "/" + obj.name + path;   
		}  
		return path;   
	}

	/// <summary>
	/// 修改UILabel文本值
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="value">Value.</param>
	public static void ModifyUILabelText (Transform root,string path,string value){
		try {
			if (root == null) {
				return;
			}
			// Find resolves a slash-separated path among the descendants of root.
			Transform transform = root.Find (path);
			if (transform != null) {
				Log(new object[] {"tranform  found path: ",path,", value is:", value});
				// Only a UI Text on that exact object is changed; a missing object or component is
				// just logged.
				Text label = transform.GetComponent<Text> ();
				if (label != null) {
					label.text = value;
				} else {
					Log (new object[] {"transform.gameObject.GetComponent<UILabel> is null   path: ",path,", value is:", value});
				}
			} else {
				Log (new object[] {"ModifyUILabelText not found",root.name,", path",path,", value is:", value});
			}
		} catch (Exception E) {
			Log (new object[] {"!!!!error, path",path,", value is:", value, ", msg:" + E.Message});
		}
	}

	/// <summary>
	/// 隐藏对象上路径的对象
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="path">Path.</param>
	public static void HideObj(Transform root,string path){
		// Does nothing when the path matches nothing; root must not be null.
		Transform target = root.Find (path);
		if (target != null) {
			target.gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// toast 提示
	/// </summary>
	/// <param name="message">Message.</param>
	public static  void showText(string message ){
		object[] sendData = new object[] {message};
		getAndroidJavaClass().CallStatic ("toast", sendData);
	}
}
