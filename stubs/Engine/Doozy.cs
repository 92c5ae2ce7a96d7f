// Stand-in for the Doozy UI Manager plug-in: views shown and hidden by id, popups cloned from
// registered prefabs, buttons and toggles. Printing stands in for drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Doozy.Runtime.UIManager.Components;

namespace Doozy.Runtime.Common
{
    internal static class Namespace
    {
    }
}

namespace Doozy.Runtime.UIManager
{
    internal static class Namespace
    {
    }
}

namespace Doozy.Runtime.UIManager.Components
{
    public class UIButton : MonoBehaviour
    {
        public TextMeshProUGUI label;
        public UnityEvent onClickEvent = new UnityEvent();
    }

    public class UIToggle : MonoBehaviour
    {
        public bool isOn { get; set; }
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public void Click()
        {
            isOn = !isOn;
            onValueChanged.Invoke(isOn);
        }
    }
}

namespace Doozy.Runtime.UIManager.Containers
{
    public class UIView : MonoBehaviour
    {
        public string viewName;
        public UnityEvent OnShowCallback = new UnityEvent();

        public static IEnumerable<UIView> GetViews(Enum id) =>
            SceneManager.roots.SelectMany(r => r.GetComponentsInChildren<UIView>(true)).Where(v => v.viewName == id.ToString());

        /// <summary>
        /// instant is ignored in this stub and views switch at once, while Doozy animates showing
        /// unless instant is set.
        /// </summary>
        public static void Show(Enum id, bool instant = false)
        {
            foreach (var view in GetViews(id).ToList())
            {
                view.gameObject.SetActive(true);
                Console.WriteLine($"view {view.viewName} shown");
                view.OnShowCallback.Invoke();
            }
        }

        public static void Hide(Enum id, bool instant = false)
        {
            foreach (var view in GetViews(id).Where(v => v.gameObject.activeSelf).ToList())
            {
                view.gameObject.SetActive(false);
                Console.WriteLine($"view {view.viewName} hidden");
            }
        }
    }

    public class UIPopup : MonoBehaviour
    {
        public static readonly Dictionary<string, UIPopup> database = new Dictionary<string, UIPopup>();

        public List<TextMeshProUGUI> Labels = new List<TextMeshProUGUI>();
        public List<UIButton> Buttons = new List<UIButton>();

        public static UIPopup Get(string popupName) => Instantiate(database[popupName], null);

        public UIPopup SetTexts(params string[] texts)
        {
            for (int i = 0; i < texts.Length && i < Labels.Count; i++) Labels[i].text = texts[i];
            return this;
        }

        public UIPopup SetEvents(params UnityEvent[] events)
        {
            for (int i = 0; i < events.Length && i < Buttons.Count; i++)
            {
                var e = events[i];
                Buttons[i].onClickEvent.AddListener(() =>
                {
                    Hide();
                    e.Invoke();
                });
            }
            return this;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            Console.WriteLine($"popup {gameObject.name} shown: " + string.Join(" | ", GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text)));
        }

        public void Hide()
        {
            Console.WriteLine($"popup {gameObject.name} hidden");
            Destroy(gameObject);
        }
    }
}
