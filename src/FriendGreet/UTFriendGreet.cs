/*
 * Forwards a button press to the assigned FriendGreetComponent, replaying its current greet
 * through the same path as a native replay request.
 */
using UnityEngine;

namespace FriendGreet
{
    public class UTFriendGreet : MonoBehaviour
    {
        public FriendGreetComponent friendGreet;


        private void Start()
        {

        }

        private void Update()
        {

        }

        public void OnBtnReplayGreet()
        {
            friendGreet.NativeReplayGreet();
        }
    }
}
