/*
 * Player chat component whose two target RPCs run only on the owning client and log the message.
 */
using Mirror;
using UnityEngine;

public class ChatBehaviour : NetworkBehaviour
{
    [Header("Chat")]
    public bool _focusedInChat = false;

    [TargetRpc]
    public void Target_RecieveMessage(string _message) => Debug.Log(_message);

    [TargetRpc]
    public void Target_GameLogicMessage(string _message) => Debug.Log(_message);
}
