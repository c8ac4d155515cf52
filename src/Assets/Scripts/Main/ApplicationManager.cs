using UnityEngine;
using RenneVan;
using DaltaZo;
using System;
using UnityEngine.UI;

public class ApplicationManager : Singleton<ApplicationManager>
{
	public WindowID.ID m_StartupWindowID;
	[HideInInspector]
	public SceneID.ID m_CurrentSceneID;
    [Tooltip("This number must be incremented to force the update of the app online. A similar number must also be incremented on the server to match this one")]
	public int m_AppVersion = 1;

    public string m_GameSecretKey = string.Empty;

    private static string mso_AndroidPath = string.Empty;    

	public override void Awake()
	{
        Singleton<ApplicationManager>.m_DontDestroyOnLoad = true;

        base.Awake();

        Application.targetFrameRate = ApplicationSettings.GetTargetFrameRate();

#if UNITY_ANDROID
        AndroidJavaClass l_Class = new AndroidJavaClass("com.galdavo.MainActivity");
        AndroidJavaObject l_Instance = l_Class.CallStatic<AndroidJavaObject>("GetInstance");
        l_Instance.Call("EnableLogging", false);
        l_Instance.Dispose();
        l_Class.Dispose();
#endif
        // AOT Nullable Load 
        Newtonsoft.Json.Utilities.AotHelper.EnsureList<double?>();
        Newtonsoft.Json.Utilities.AotHelper.EnsureList<long?>();
    }

	public void	Start()	
	{			
		if (!String.IsNullOrEmpty(m_GameSecretKey))
		{			
			ValnorexSecurity.SetGameSecretKey(m_GameSecretKey);			
		}
	
		Singleton<WindowManager>.Instance.AddWindow(m_StartupWindowID);

		QualityManager.SetQuality ();
	}	

	public void		StopMusicExept(AudioID_Global _id)
	{
		if (Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mus_park) && _id != AudioID_Global.mus_park)
			Singleton<AudioManager>.Instance.Stop(AudioID_Global.mus_park);
		if (Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mus_nurturing) && _id != AudioID_Global.mus_nurturing)
			Singleton<AudioManager>.Instance.Stop(AudioID_Global.mus_nurturing);
		if (Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mus_tropical_stage) && _id != AudioID_Global.mus_tropical_stage)
			Singleton<AudioManager>.Instance.Stop(AudioID_Global.mus_tropical_stage);
	}

	public void		LoadLevel(SceneID.ID i_NewLevel)
	{
	    m_CurrentSceneID = i_NewLevel;
	}

	private void	ApplicationDidReceiveMemoryWarning()
	{
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
	}

# region Android
	public static	string GetApplicationPersistentDirectory()
	{
		if (String.IsNullOrEmpty(mso_AndroidPath))
		{
            using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.galdavo.MainActivity"))
            {
                mso_AndroidPath = pluginClass.CallStatic<string>("GetApplicationPersistentDirectory");
                if (String.IsNullOrEmpty(mso_AndroidPath))
                {
                    mso_AndroidPath = Application.persistentDataPath + "/";
                }
            }
        }

        return mso_AndroidPath;
	}
#endregion
}
