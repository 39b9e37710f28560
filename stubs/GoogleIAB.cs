// Stand-in for the third-party Google billing plugin (Prime31.GoogleIAB), written for this project's scripts.
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        public static void init(string publicKey)
        {
            Debug.Log("[GoogleIAB] billing set up" + (string.IsNullOrEmpty(publicKey) ? " without a public key" : ""));
        }
    }
}
