// Stand-in for the SALSA lip-sync plug-in (CrazyMinnow.SALSA), not the plug-in itself: no lip sync is computed.
// Salsa3D keeps its clip and whether it plays, and says so on the console; CM_SalsaSync is a plain component that
// the game switches on and off.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class Salsa3D : MonoBehaviour
    {
        public AudioClip audioClip;
        public bool isPlaying;

        public void SetAudioClip(AudioClip clip)
        {
            audioClip = clip;
            Debug.LogFormat("Salsa3D::SetAudioClip {0}", clip ? clip.name : "none");
        }

        public void Play()
        {
            isPlaying = true;
            Debug.LogFormat("Salsa3D::Play {0}", audioClip ? audioClip.name : "none");
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.LogFormat("Salsa3D::Stop");
        }
    }
}

namespace CrazyMinnow.SALSA.Sync
{
    public class CM_SalsaSync : MonoBehaviour
    {
    }
}
