using DaltaZo;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Shows a server error to the player in a message popup, in place of the server loading window; an error that quits the
/// game quits once the popup is closed.
/// </summary>
public class ServerErrorHandler : Singleton<ServerErrorHandler>
{
	public void PushError(ServerError i_Error, ServerErrorEffect i_Effect, ServerResponse i_Response)
	{
		// The loading window is removed so the popup shows in its place.
		Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.ServerLoadingWindow);
		MessagePopup.LoadPopup(i_Popup => {
			LocalizationManager l_Texts = Singleton<LocalizationManager>.Instance;
			// The text key comes from the enum name, e.g. id_ServerError_Generic.
			i_Popup.SetInfoPopup(l_Texts.GetString(LocID.id_ServerError_Title), l_Texts.GetString("id_ServerError_" + i_Error));
			if (i_Effect == ServerErrorEffect.QuitGame)
			{
				// Any option that closes the popup quits.
				i_Popup.callbackEnd = i_Option => Application.Quit();
			}
		});
	}
}
