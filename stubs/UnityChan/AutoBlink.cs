// Stands in for Unity-chan's AutoBlink: the eyes blink while isActive. The blinking itself is not
// rebuilt.
using UnityEngine;

namespace UnityChan
{
    public class AutoBlink : MonoBehaviour
    {
        public bool isActive = true;
    }
}
