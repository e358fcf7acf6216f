// Stands in for the Google Play Games sign-in and achievements panel; there is no platform service to register with.
using UnityEngine;

public class GPGSPanel : MonoBehaviour
{
    public void Register()
    {
    }
}
