using Solvenex;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        /// <summary>A yes/no question: its text and the two answers, each with the marker shown when it is chosen.</summary>
        static SameKeyTips YesNo(SameKeyTips tips)
        {
            Text("tips_str", tips.transform);
            foreach (string answer in new[] { "no_text", "yes_text" })
                Text("Text", Obj(answer, tips.transform, typeof(Image)).transform);
            tips.gameObject.SetActive(false);
            return tips;
        }
    }
}
