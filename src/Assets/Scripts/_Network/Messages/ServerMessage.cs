/*
 * Mirror network message that wraps a single text string in servMsg.
 */
using Mirror;
using UnityEngine;

public struct ServerMessage : NetworkMessage
{
    public string servMsg;
}
