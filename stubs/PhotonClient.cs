// Stand-in for the multiplayer client (PhotonClient) of a third-party networking service, written for
// this project's scripts. Never connected; it prints what it would do.
using UnityEngine;

public class PhotonClient : Singleton<PhotonClient>
{
    public int MPBetAmount;
    public string APlayerID;
    public string APlayerFBPUrl;
    public string APlayerName;

    public void DisconnectFromServer(bool leaveRoom, bool notify)
    {
        Debug.Log("[PhotonClient] disconnected from the server");
    }
}
