using System;
using UnityEngine;

namespace Jalnetro.Resources
{
    /// <summary>
    /// On a greet's prefab: one entry per character slot; a character's index picks its entry.
    /// </summary>
    public class Scenario : MonoBehaviour
    {
        public ScenarioAnimation[] animations;
    }

    [Serializable]
    public class ScenarioAnimation
    {
        public AnimationClip bodyClip;
        public AnimationClip[] eyeAnimations;
    }
}
