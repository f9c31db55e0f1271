// Part of the player (the engine's part of starting the game): the NBack tutorial pages of the InstructionsScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static partial class InstructionsScene
    {
        /// <summary>
        /// Five pages with the manager's TBT texts (Touch and KBM variants side by side on the third),
        /// the extra rect NBackTutorialScript keeps only in Hungarian and the fifth page's question
        /// mark it moves in Arabic.
        /// </summary>
        static partial void FillTutorialNBack(GameObject screen, List<GameObject> pages)
        {
            InstructionsManager m = screen.transform.parent.GetComponent<InstructionsManager>();

            GameObject page = Ui.Object(screen.transform, "Page1");
            m.TBT1 = Ui.Text(page.transform, "TBT1", "");
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page2");
            m.TBT2 = Ui.Text(page.transform, "TBT2", "");
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page3");
            m.TBT3Touch = Ui.Text(page.transform, "TBT3Touch", "");
            m.TBT3KBM = Ui.Text(page.transform, "TBT3KBM", "");
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page4");
            m.TBT4A = Ui.Text(page.transform, "TBT4A", "");
            m.TBT4B = Ui.Text(page.transform, "TBT4B", "");
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page5");
            m.TBT5A = Ui.Text(page.transform, "TBT5A", "");
            m.TBT5B = Ui.Text(page.transform, "TBT5B", "");
            Text qMark = Ui.Text(page.transform, "QMark", "?");
            qMark.rectTransform.localPosition = new Vector3(60f, -150f, 0f);
            Text hungarianExtra = Ui.Text(page.transform, "HungarianExtra", "");
            pages.Add(page);

            NBackTutorialScript script = screen.AddComponent<NBackTutorialScript>();
            script.hungarianExtraRectTransform = hungarianExtra.rectTransform;
            script.stageFiveQMark = qMark.rectTransform;
        }
    }
}
