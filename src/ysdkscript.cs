/*
 * Holds a static reference to itself, kept across scene loads, so other classes can run coroutines
 * and Android calls through ins. Each Android call looks up the Unity activity through JNI and
 * posts the named Java method onto its UI thread with runOnUiThread.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ysdkscript : MonoBehaviour
{
    public static ysdkscript ins;

	private void ysdkloginsuc(string str){
		Debug.Log("ysdk登陆成功！！！");
	}

	public void initysdk(){

        // Skipped when the realName constant is 0, matching the gate in realNameATT.
        if(DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.realName==0){
            return;  
        }

		AndroidJavaClass jc = new AndroidJavaClass("com.cyvonia.fkdzw.UnityPlayerActivity"); 
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("activity"); 

		AndroidJavaRunnable runnable = delegate ()
		{
			 currentActivity.Call("YSDKApiinit");
		};

		currentActivity.Call("runOnUiThread", runnable);

	}
	
	public void exitapp(){
		Application.Quit();
	}

	/// <summary>
	/// Posts showToast with the text; it works only on Android, where the activity class exists.
	/// </summary>
	public void showMessage(string tex){
		AndroidJavaClass jc = new AndroidJavaClass("com.cyvonia.fkdzw.UnityPlayerActivity"); 
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("activity"); 

		AndroidJavaRunnable runnable = delegate ()
		{
			 currentActivity.Call("showToast",tex);
		};

		currentActivity.Call("runOnUiThread", runnable);

		}

	private void Awake() {
     
    	// ins is set here, so this must run before any timecounter or realNameATT uses it.
    	DontDestroyOnLoad(this.gameObject);
		ins=this;
	}

	void Start(){
		Debug.Log("初b始化！！！！！！！！！！！");
	}


}
