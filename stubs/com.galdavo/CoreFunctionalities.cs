// Stand-in of the game's Android plugin com.galdavo.CoreFunctionalities (the device's functions, reached through AndroidJavaClass):
// a rate-this-app dialog, the mute switch, the movie and image pickers, fetching an image, the photo album, permissions and the
// push notification token. It answers as the device would, by UnitySendMessage to the object named at Init, at the start of the
// next frame. The device's pictures (what the pickers offer, where the album saves) are the files of the folder that the setting
// Galdavo_CoreFunctionalities/Pictures_Folder names (under the app's data folder unless rooted); an empty folder makes the pickers
// fail. The player's side is the stand-in-only state a test sets: StandInRateAnswer (the dialog's button the player taps),
// StandInMuted (the switch), StandInGrant (the permissions the player grants). The push token is this device's own, made from its
// id; its registration, asked at Init, answers a frame or two later than the other calls (the game has started by then).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Galdavo.Plugins
{
	[AndroidJavaPlugin("com.galdavo.CoreFunctionalities")]
	public class CoreFunctionalities
	{
		#region Members
		static readonly List<string> ms_Granted = new List<string>();
		static GameObject ms_Object;
		static int ms_TokenFrames;

		/// <summary>The switch of the device: muted or not.</summary>
		public static bool StandInMuted;
		/// <summary>The rate-this-app dialog on screen (its title), or null.</summary>
		public static string StandInDialog;
		#endregion

		static CoreFunctionalities() { Engine.FrameStarted += RegisterPushToken; }

		#region Stand-in only
		/// <summary>The player taps the dialog's OK (true) or Cancel button.</summary>
		public static void StandInRateAnswer(bool i_Ok)
		{
			if (StandInDialog == null) return;
			StandInDialog = null;
			Answer("RateThisAppResult", i_Ok ? "YES" : "NO");
		}

		/// <summary>The player grants that permission when asked (and it stays granted).</summary>
		public static void StandInGrant(string i_Permission) { ms_Granted.Add(i_Permission); }

		public static void StandInClear() { ms_Granted.Clear(); StandInMuted = false; StandInDialog = null; }
		#endregion

		#region Plugin
		public static void CoreFunctionalities_Init(string i_ObjectName)
		{
			ms_Object = GameObject.Find(i_ObjectName);
			ms_TokenFrames = 2;
		}

		public static void CoreFunctionalities_ShowRateThisApp(string i_Title, string i_Message, string i_OK, string i_Cancel, string i_AppID)
		{
			StandInDialog = i_Title;
		}

		public static void CoreFunctionalities_DetectMuteSwitch()
		{
			Answer("Mute_State", StandInMuted ? "true" : "false");
		}

		public static bool CoreFunctionalities_OpenMoviePicker(float i_MaxLength) { return Pick(".mp4", ".mov"); }

		public static bool CoreFunctionalities_OpenImagePicker() { return Pick(".png", ".jpg", ".jpeg"); }

		public static bool CoreFunctionalities_OpenMultiImagePicker(int i_MaxSelectCount)
		{
			List<string> l_Files = Pictures(".png", ".jpg", ".jpeg");
			if (l_Files.Count > i_MaxSelectCount) l_Files.RemoveRange(i_MaxSelectCount, l_Files.Count - i_MaxSelectCount);
			Answer("MultiPickerResult", JsonConvert.SerializeObject(new Dictionary<string, object> { { "result", l_Files.Count > 0 }, { "URLs", l_Files } }));
			return true;
		}

		/// <summary>Copies the image (a path or file URL) into the app's data folder.</summary>
		public static bool CoreFunctionalitites_FetchImage(string i_ImgURL)
		{
			string l_Source = i_ImgURL.StartsWith("file://") ? i_ImgURL.Substring(7) : i_ImgURL;
			Dictionary<string, object> l_Result = new Dictionary<string, object> { { "result", File.Exists(l_Source) }, { "srcfilename", i_ImgURL }, { "orientation", 0 } };
			if (File.Exists(l_Source))
			{
				string l_Copy = Path.Combine(Application.persistentDataPath, "fetched_" + Path.GetFileName(l_Source));
				File.Copy(l_Source, l_Copy, true);
				l_Result["filename"] = l_Copy;
			}
			Answer("ImageFetched", JsonConvert.SerializeObject(l_Result));
			return true;
		}

		public static bool CoreFunctionalitites_SaveImageToAlbum(string i_ImgFilename)
		{
			Dictionary<string, object> l_Result = new Dictionary<string, object> { { "result", File.Exists(i_ImgFilename) } };
			if (File.Exists(i_ImgFilename))
			{
				Directory.CreateDirectory(PicturesFolder);
				File.Copy(i_ImgFilename, Path.Combine(PicturesFolder, Path.GetFileName(i_ImgFilename)), true);
			}
			else
			{
				l_Result["reason"] = "No such image: " + i_ImgFilename;
			}
			Answer("SavedImageToAlbum", JsonConvert.SerializeObject(l_Result));
			return true;
		}

		/// <summary>Without the dialog, whether the permission is granted; with it, the player's answer follows.</summary>
		public static bool CoreFunctionalitites_RequestPermission(string i_Permission, bool i_OpenPermissionDialog)
		{
			bool l_Granted = ms_Granted.Contains(i_Permission);
			if (!i_OpenPermissionDialog) return l_Granted;
			Answer("Permission", JsonConvert.SerializeObject(new Dictionary<string, object> { { "name", i_Permission }, { "granted", l_Granted } }));
			return true;
		}
		#endregion

		#region Device
		static string PicturesFolder
		{
			get
			{
				string l_Folder = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "Pictures_Folder");
				return Path.Combine(Application.persistentDataPath, l_Folder);
			}
		}

		static List<string> Pictures(params string[] i_Extensions)
		{
			List<string> l_Files = new List<string>();
			if (Directory.Exists(PicturesFolder))
				foreach (string l_File in Directory.GetFiles(PicturesFolder))
					if (System.Array.IndexOf(i_Extensions, Path.GetExtension(l_File).ToLowerInvariant()) >= 0) l_Files.Add(l_File);
			l_Files.Sort();
			return l_Files;
		}

		/// <summary>The picker shows the pictures: the player picks the first; none there, it fails.</summary>
		static bool Pick(params string[] i_Extensions)
		{
			List<string> l_Files = Pictures(i_Extensions);
			if (l_Files.Count > 0) Answer("PickedResult", l_Files[0]);
			else Answer("PickerFailed", "No file to pick");
			return true;
		}

		static void Answer(string i_Method, string i_Message) { AndroidJavaPluginAttribute.UnitySendMessageNextFrame(ms_Object, i_Method, i_Message); }

		/// <summary>The device registers for push notifications: its token comes a frame after the other answers.</summary>
		static void RegisterPushToken()
		{
			if (ms_TokenFrames > 0 && --ms_TokenFrames == 0) Answer("DidRegisterPushNotification", "<" + System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).Substring(0, 16) + " push>");
		}
		#endregion
	}
}
