/*
 * Component added to each assembled body: its greet slot, sex and animation player, plus a switch
 * for its DynamicBone physics.
 */
using UnityEngine;

namespace Jalnetro.Characters
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// The character's slot in a greet's Scenario.
        /// </summary>
        public int index;
        public CharacterSex CharacterSex;
        public AnimationPlayer animationPlayer;

        public void SetDynamicBoneEnable(bool isEnable)
        {
            // Skips bones on inactive descendants, since GetComponentsInChildren leaves those out.
            foreach (DynamicBone dynamicBone in GetComponentsInChildren<DynamicBone>())
            {
                dynamicBone.enabled = isEnable;
            }
        }
    }
}
