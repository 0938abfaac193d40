using UnityEngine;

/// <summary>
/// 菊花: the loading spinner shown until the scene is ready.
/// </summary>
public class LoadingView : MonoBehaviour
{
    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
