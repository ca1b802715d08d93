// Stand-in for TextMeshPro (TMPro): TMP_InputField, holding its text, length limit and focus.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] protected int m_CharacterLimit;

        private bool m_AllowInput;
        private int m_CaretPosition;

        public string text
        {
            get => m_Text;
            // No value-changed event here, unlike TextMeshPro.
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                m_Text = v;
                if (m_CaretPosition > m_Text.Length) m_CaretPosition = m_Text.Length;
            }
        }

        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Mathf.Max(0, value); text = m_Text; } }

        public bool isFocused => m_AllowInput;

        /// <summary>
        /// Focus takes effect at once; TextMeshPro waits for its next update.
        /// </summary>
        public void ActivateInputField() { m_AllowInput = true; }
        public void DeactivateInputField(bool clearSelection = false) { m_AllowInput = false; }
        public void MoveTextEnd(bool shift) { m_CaretPosition = m_Text.Length; }
    }
}
