// Stand-in for the Facebook Android plugin's event manager: the game only adds it to an object; it receives nothing.
using UnityEngine;

public class FacebookAndroidManager : MonoBehaviour
{
}
