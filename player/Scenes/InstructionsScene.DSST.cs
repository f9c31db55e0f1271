// Part of the player (the engine's part of starting the game): the DSST tutorial of the InstructionsScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static partial class InstructionsScene
    {
        /// <summary>
        /// One page: the introduction (DSS1) and DSSTutorialScript's two step overlays, the coding
        /// (DSS2Touch/KBM) and the timing (DSS3A, DSS3BKBM), with its step button, whose first child
        /// is the label the script writes; past the last step it loads DSST.
        /// </summary>
        static partial void FillTutorialDSST(GameObject screen, List<GameObject> pages)
        {
            InstructionsManager m = screen.transform.parent.GetComponent<InstructionsManager>();
            GameObject page = Ui.Object(screen.transform, "Page1");
            pages.Add(page);
            m.DSS1 = Ui.Text(page.transform, "DSS1", "");

            GameObject step1 = Ui.Object(page.transform, "Step1");
            m.DSS2Touch = Ui.Text(step1.transform, "DSS2Touch", "");
            m.DSS2KBM = Ui.Text(step1.transform, "DSS2KBM", "");

            GameObject step2 = Ui.Object(page.transform, "Step2");
            m.DSS3A = Ui.Text(step2.transform, "DSS3A", "");
            m.DSS3BKBM = Ui.Text(step2.transform, "DSS3BKBM", "");

            DSSTutorialScript script = page.AddComponent<DSSTutorialScript>();
            script.StepOverlays = new[] { step1, step2 };
            script.NextButtonLabel = Ui.Button(page.transform, "NextStepButton", "Next Step", script.NextStep).gameObject;
        }
    }
}
