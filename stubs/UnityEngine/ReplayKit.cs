// Stands in for UnityEngine.Apple.ReplayKit.ReplayKit (iOS screen recording): not supported here, calls only log.
namespace UnityEngine.Apple.ReplayKit
{
    public static class ReplayKit
    {
        public static bool IsSupported() { return false; }
        public static bool StartRecording() { Debug.Log("ReplayKit.StartRecording: not supported"); return false; }
        public static bool StopRecording() { Debug.Log("ReplayKit.StopRecording: not supported"); return false; }
        public static bool Discard() { Debug.Log("ReplayKit.Discard: not supported"); return false; }
        public static bool Preview() { Debug.Log("ReplayKit.Preview: not supported"); return false; }
    }
}
