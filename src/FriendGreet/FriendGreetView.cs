/*
 * Holds the greet scene's UI: a count badge, a close button and a no-more-greets panel, all found
 * by fixed child paths in Awake. FriendGreetComponent sets handleCloseCallBack and calls InitView
 * to wire the button and hide both panels. It then drives the badge and the panel through the
 * setters.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace FriendGreet
{
    public class FriendGreetView : MonoBehaviour
    {
        private GameObject _bgGreetCountGo;
        private Text _txtGreetCount;
        private Button _btnClose;
        private GameObject _noMoreGreetGo;

        public Action handleCloseCallBack;

        private void Awake()
        {
            _bgGreetCountGo = transform.FindComponent<Transform>("TopView/Border").gameObject;
            _txtGreetCount = transform.FindComponent<Text>("TopView/Border/TxtGreetCount");
            _btnClose = transform.FindComponent<Button>("TopView/BtnClose");
            _noMoreGreetGo = transform.FindComponent<Transform>("NoGreetView").gameObject;
        }

        private void Start()
        {

        }

        public void InitView()
        {
            _btnClose.onClick.AddListener(OnBtnCloseClick);

            // Both panels start hidden; the component then shows the badge if any greets exist.
            SetBgGreetCountActive(false);
            SetNoMoreGreetActive(false);
        }

        private void OnBtnCloseClick()
        {
            // With no callback set, a click does nothing.
            if (handleCloseCallBack != null)
            {
                handleCloseCallBack();
            }
        }

        public void SetNoMoreGreetActive(bool isActive)
        {
            _noMoreGreetGo.SetActive(isActive);
        }

        public void UpdateGreetCount(int greetCount)
        {
            _txtGreetCount.text = greetCount.ToString();
        }

        public void SetBgGreetCountActive(bool isActive)
        {
            _bgGreetCountGo.SetActive(isActive);
        }
    }
}
