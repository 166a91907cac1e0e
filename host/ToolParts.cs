using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The frame-rate counter of the menu and game scenes (FPS: it shows the rate and steps the quality level), and
    /// the unlock panels' page dots (MultiPageIndicator). The developer tools (benchmark, debug canvas, test cameras
    /// and the like) are in no scene: nothing in the program places or calls them.
    /// </summary>
    public static class ToolParts
    {
        /// <summary>The marks the dots show (blank art): the current page's dot and the others.</summary>
        const string kSelectedDot = "*";
        const string kDot = "o";

        static GameObject msDot, msSelectedDot;

        /// <summary>The counter: FPS with the GUIText it writes to.</summary>
        public static void AddFpsCounter()
        {
            Make.Object("FPS", null, typeof(GUIText), typeof(FPS));
        }

        /// <summary>A row of page dots under the unlock panel (UnlockPanel makes one dot per page).</summary>
        public static MultiPageIndicator NewPageDots(Transform panel)
        {
            if (msDot == null)
            {
                EngineHost.BuildAssets(() =>
                {
                    msDot = NewDot("PageDot", kDot);
                    msSelectedDot = NewDot("CurrentPageDot", kSelectedDot);
                });
            }
            return Make.Ui("PageDots", panel, typeof(MultiPageIndicator)).GetComponent<MultiPageIndicator>()
                .Set("selectedPrefab", msSelectedDot)
                .Set("unselectedPrefab", msDot);
        }

        static GameObject NewDot(string name, string mark)
        {
            GameObject dot = Make.Ui(name, null, typeof(Image));
            Make.Ui("Mark", dot.transform, typeof(Text)).GetComponent<Text>().Set("m_Text", mark);
            return dot;
        }
    }
}
