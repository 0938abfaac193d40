// Stand-in for the DynamicBone hair-physics plug-in, not the plug-in itself: a plain component, so that a
// character has bones to switch on and off.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
