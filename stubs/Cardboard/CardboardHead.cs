// Stands in for the Google Cardboard SDK's CardboardHead: its transform is the user's head, which
// the player turns as a headset's sensors would.
using UnityEngine;

public class CardboardHead : MonoBehaviour
{
}
