// Stand-in for the third-party native share service (ShareManager, GShareType), written for this
// project's scripts. It prints what it would share.
using UnityEngine;

public enum GShareType { FB_TW_S }

public class ShareManager
{
    static ShareManager instance;

    public static ShareManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ShareManager();
            }
            return instance;
        }
    }

    public void Share(int score)
    {
        Debug.Log("[ShareManager] score shared: " + score);
    }

    public void Share(GShareType type)
    {
        Debug.Log("[ShareManager] game shared (" + type + ")");
    }
}
