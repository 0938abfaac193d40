using UnityEngine;

namespace MyHome
{
    /// <summary>
    /// Marks the texture that the home renders into; nothing of it is called here.
    /// </summary>
    public class RenderNeedTexture : MonoBehaviour
    {
    }
}
