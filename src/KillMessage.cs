using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the kill feed: who killed whom. The row prefab itself tells the kind of kill.
/// </summary>
public class KillMessage : MonoBehaviour
{
	public enum KillMessageType
	{
		Regular,
		MyFrag,
		MeFragged
	}

	public Text killerText;
	public Text killedText;

	public void Initialize(string killer, string killed, NetworkMsgVisualizer.SenderType senderType)
	{
		killerText.text = killer;
		killedText.text = killed;
	}
}
