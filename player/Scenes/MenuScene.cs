// Part of the player (the engine's part of starting the game): the clinic menu scene, MenuScene.
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// What MenuManager.Start looks up: both layouts (STD and Phone; it destroys the unused one),
    /// the report generators, the graph cameras, the objects tagged Graphs and the ten screens.
    /// </summary>
    public static class MenuScene
    {
        public static readonly string[] ScreenNames =
        {
            "MainMenuScreen", "HistoryScreen", "AdvancedDataScreen", "AboutThincScreen", "AboutThisToolScreen",
            "SettingsScreen", "TandCScreen", "FirstLaunchTandCScreen", "LanguageSelectScreen", "UserSelectScreen",
        };

        public static void Build()
        {
            Ui.Camera("Main Camera", "MainCamera");
            Ui.Object(null, "RingSTD");
            Ui.Object(null, "Graphs", "Graphs");

            foreach (string layout in new[] { "STD", "Phone" })
            {
                Ui.Camera("LineGraphCamera" + layout);
                Ui.Camera("SnapshotGraphCamera" + layout);

                GameObject reports = Ui.Object(null, "ReportGenerator" + layout);
                reports.AddComponent<ReportGenerator>();
                reports.AddComponent<EmailReport>();

                Transform canvas = Ui.Canvas("MenuCanvas" + layout);
                foreach (string name in ScreenNames)
                {
                    Transform screen = Ui.Screen(canvas, name);
                    if (name == "LanguageSelectScreen")
                        LanguageSelect(screen);
                }
            }

            Ui.Object(null, "MenuManager").AddComponent<MenuManager>();
        }

        /// <summary>One button per language, labelled in that language, calling SelectLanguage with the name the code uses.</summary>
        public static void LanguageSelect(Transform screen)
        {
            LanguageSelectController c = screen.gameObject.AddComponent<LanguageSelectController>();
            c.english = Language(c, screen, "English", "English", "English");
            c.german = Language(c, screen, "German", "German", "Deutsch");
            c.french = Language(c, screen, "French", "French", "Français");
            c.italian = Language(c, screen, "Italian", "Italian", "Italiano");
            c.spanishSpain = Language(c, screen, "SpanishSpain", "Spanish(Spain)", "Español (España)");
            c.spanishMexico = Language(c, screen, "SpanishMexico", "Spanish(Mexico)", "Español (México)");
            c.portugueseBrazil = Language(c, screen, "PortugueseBrazil", "Portuguese(Brazil)", "Português (Brasil)");
            c.korean = Language(c, screen, "Korean", "Korean", "한국어");
            c.chinese = Language(c, screen, "Chinese", "Chinese", "中文");
            c.dutch = Language(c, screen, "Dutch", "Dutch", "Nederlands");
            c.danish = Language(c, screen, "Danish", "Danish", "Dansk");
            c.polish = Language(c, screen, "Polish", "Polish", "Polski");
            c.japanese = Language(c, screen, "Japanese", "Japanese", "日本語");
            c.arabic = Language(c, screen, "Arabic", "Arabic", "العربية");
            c.hungarian = Language(c, screen, "Hungarian", "Hungarian", "Magyar");
        }

        static GameObject Language(LanguageSelectController c, Transform screen, string name, string language, string label)
        {
            return Ui.Button(screen, name, label, () => c.SelectLanguage(language)).gameObject;
        }
    }
}
