// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events), not Unity itself: only the members that
// this project calls. A text that is set is printed as "[screen] ...", the console standing in for the screen.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string _text = string.Empty;

        public string text
        {
            get => _text;
            set
            {
                _text = value;
                Player.Show(gameObject, "text: " + value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;

        public void Invoke() => _calls?.Invoke();
    }
}
