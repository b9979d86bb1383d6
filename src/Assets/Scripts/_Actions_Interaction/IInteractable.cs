/*
 * Contract for objects that respond to an interaction and receive a Mirror NetworkIdentity.
 */
using Mirror;

public interface IInteractable
{
    void OnInteract(NetworkIdentity _netID);
}
