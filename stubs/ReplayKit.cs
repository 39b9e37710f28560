// Stand-in for the iOS screen-recording plugin (IOSReplayKit.ReplayKit), written for this project's
// scripts. Recording is not available on this platform.
using System;
using UnityEngine;

namespace IOSReplayKit
{
    public static class ReplayKit
    {
        public static event Action onFailedToStartRecording;
        public static event Action onChangeAvalibility;

        public static bool isAvalible { get { return false; } }
        public static bool isRecording { get { return false; } }
        public static bool isPreviewAvalible { get { return false; } }

        public static void Initialize()
        {
            Debug.Log("[ReplayKit] not available on this platform");
        }

        public static void DisplayShareWindow()
        {
            Debug.Log("[ReplayKit] nothing recorded to share");
        }
    }
}
