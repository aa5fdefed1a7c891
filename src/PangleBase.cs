/*
 * Abstract base holding the SDK initialization delegate types and the SDK version string.
 */
using UnityEngine;

public abstract class PangleBase
{
    public delegate void InitializeSDK(PangleInitializeCallBack callback);
    public delegate void PangleInitializeCallBack(bool success, string message);

    protected PangleBase() { }

    public const string PangleSdkVersion = "4.3.0.1";
}
