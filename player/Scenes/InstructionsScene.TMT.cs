// Part of the player (the engine's part of starting the game): the TMT tutorial pages of the InstructionsScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static partial class InstructionsScene
    {
        static readonly string[] TmtLetters = { "A", "B", "C", "D", "E", "F", "G", "H", "I" };

        /// <summary>
        /// Five pages with the manager's TMT texts (Touch and KBM variants side by side). Pages one to
        /// four show the start of a trail (A 1 B 2 C), the last page the whole trail; TMTTutorialSetup
        /// relabels the letters, and the numbers of the last page, for the language.
        /// </summary>
        static partial void FillTutorialTMT(GameObject screen, List<GameObject> pages)
        {
            InstructionsManager m = screen.transform.parent.GetComponent<InstructionsManager>();
            TMTTutorialSetup setup = screen.AddComponent<TMTTutorialSetup>();
            List<Text>[] letters = { setup.a, setup.b, setup.c, setup.d, setup.e, setup.f, setup.g, setup.h, setup.i };
            List<Text>[] numbers = { setup.one, setup.two, setup.three, setup.four, setup.five, setup.six, setup.seven, setup.eight, setup.nine };

            Transform page = TmtPage(screen, pages, "Page1", 3, letters, null);
            m.TMT1Touch = Ui.Text(page, "TMT1Touch", "");
            m.TMT1KBM = Ui.Text(page, "TMT1KBM", "");

            page = TmtPage(screen, pages, "Page2", 3, letters, null);
            m.TMT2Touch = Ui.Text(page, "TMT2Touch", "");
            m.TMT2KBM = Ui.Text(page, "TMT2KBM", "");

            page = TmtPage(screen, pages, "Page3", 3, letters, null);
            m.TMT3 = Ui.Text(page, "TMT3", "");

            page = TmtPage(screen, pages, "Page4", 3, letters, null);
            m.TMT4Touch = Ui.Text(page, "TMT4Touch", "");
            m.TMT4KBM = Ui.Text(page, "TMT4KBM", "");

            page = TmtPage(screen, pages, "Page5", 9, letters, numbers);
            m.TMT5Touch = Ui.Text(page, "TMT5Touch", "");
            m.TMT5KBM = Ui.Text(page, "TMT5KBM", "");
        }

        /// <summary>A page with a trail of node labels: A 1 B 2 … up to the given letter (the last number left out).</summary>
        static Transform TmtPage(GameObject screen, List<GameObject> pages, string name, int letterCount,
            List<Text>[] letters, List<Text>[] numbers)
        {
            GameObject page = Ui.Object(screen.transform, name);
            pages.Add(page);
            Transform trail = Ui.Object(page.transform, "Trail").transform;
            for (int i = 0; i < letterCount; i++)
            {
                letters[i].Add(Ui.Text(trail, TmtLetters[i], TmtLetters[i]));
                if (i == letterCount - 1 && numbers == null)
                    break;
                Text number = Ui.Text(trail, (i + 1).ToString(), (i + 1).ToString());
                if (numbers != null)
                    numbers[i].Add(number);
            }
            return page.transform;
        }
    }
}
