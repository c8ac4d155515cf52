using UnityEngine;

/// <summary>
/// Sends a message to every live object: each of their components that has a method of that name gets it,
/// as Unity's SendMessage (no receiver needed).
/// </summary>
public static class MessageManager
{
	public static void Broadcast(string i_Message)
	{
		Send(i_Message, null);
	}

	public static void Broadcast<T>(string i_Message, T i_Value)
	{
		Send(i_Message, i_Value);
	}

	private static void Send(string i_Message, object i_Value)
	{
		foreach (GameObject l_Object in Object.FindObjectsOfType<GameObject>())
		{
			l_Object.SendMessage(i_Message, i_Value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
