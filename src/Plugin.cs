/*
 * A singleton that exposes device memory figures. Its extern declarations are bound to native
 * functions linked into the app binary itself.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Plugin : SingletonBehaviour<Plugin> {

    /// <summary>
    /// The "__Internal" name makes the runtime resolve these functions from the main executable
    /// rather than from a separate library, which is how statically linked native plugins are
    /// called.
    /// </summary>
    [DllImport("__Internal")]
    private static extern double GetTotalMemory();

    [DllImport("__Internal")]
    private static extern double GetAvailableMemory();

    [DllImport("__Internal")]
    private static extern double GetFreeMemory();

    [DllImport("__Internal")]
    private static extern double GetActiveMemory();

    [DllImport("__Internal")]
    private static extern double GetInactiveMemory();

    [DllImport("__Internal")]
    private static extern double GetWireMemory();

    [DllImport("__Internal")]
    private static extern double GetResidentMemory();

    public double PluginGetTotalMemory() {
        return 0;
    }

    public double PluginGetAvailableMemory() {
        return 0;
    }

    public double PluginGetFreeMemory() {
        return 0;
    }

    public double PluginGetActiveMemory() {
        return 0;
    }

    public double PluginGetInactiveMemory() {
        return 0;
    }

    public double PluginGetWireMemory() {
        return 0;
    }

    public double PluginGetResidentMemory() {
        return 0;
    }
}
