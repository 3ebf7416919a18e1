// Stands in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TMP_InputField.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        /// <summary>
        /// A plain field here; in TextMesh Pro it is a property whose setter marks the text for
        /// redraw.
        /// </summary>
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public int characterLimit;
        [SerializeField] private string m_Text = "";
        public string text
        {
            get => m_Text ?? "";
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
