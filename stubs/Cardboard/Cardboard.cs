// Stands in for the Google Cardboard SDK's Cardboard: the scene's instance and its VR mode flag.
// Side-by-side rendering is not rebuilt.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
    public static Cardboard SDK { get; private set; }

    public static Cardboard Controller { get { return SDK; } }

    public bool VRModeEnabled;

    public CardboardHead Head;

    void Awake()
    {
        SDK = this;
    }

    public override string ToString() { return "VR mode " + (VRModeEnabled ? "on" : "off"); }
}
