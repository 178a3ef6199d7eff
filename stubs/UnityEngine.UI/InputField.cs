// Stand-in for Unity's UI (UnityEngine.UI): InputField. Not the real engine; plain and small.
// There is no typing: text is set by code, and onEndEdit is raised by whoever ends the edit (e.g. a test).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;
        private int m_CharacterLimit;

        // As Unity's SetText: null becomes empty, and a text longer than a positive characterLimit is cut to it.
        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                m_Text = (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) ? value.Substring(0, m_CharacterLimit) : value;
            }
        }

        // 0 means no limit; negative values become 0. Setting it does not cut the current text, as Unity.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
