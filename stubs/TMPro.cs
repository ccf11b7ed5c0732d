// Stand-in for TextMeshPro's TMPro (TMP_Text, TMP_InputField, TMP_Dropdown): texts, fields and drop-downs
// hold what the scripts and the player's set put in them; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        /// <summary>
        /// Setting value here raises no change event, unlike TMP_Dropdown.
        /// </summary>
        public int value;
        public List<OptionData> options = new List<OptionData>();

        // Unityと同じく、選択を0に戻す
        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        public void SetValueWithoutNotify(int input) => value = input;
        public void AddOptions(List<string> names) => options.AddRange(names.Select(n => new OptionData { text = n }));
    }
}
