using UnityEngine;

/// <summary>
/// The replay camera of the home; its audioSource carries the voice of the greet being replayed.
/// </summary>
public class MyHomeRePlayCam : MonoBehaviour
{
    public AudioSource audioSource;
}
