// Stand-in for the Facebook sharing service (FBService), written for this project's scripts. It prints
// what it would share.
using UnityEngine;

public class FBService : Singleton<FBService>
{
    public void ShareTextOnFB(string text, string url)
    {
        Debug.Log("[FBService] shared on Facebook: " + text + " " + url);
    }
}
