// Part of the player (the engine's part of starting the game): the AppEntry scene.
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// The AppManager object with its Strings table; AppManager's Start loads the variant's menu.
    /// </summary>
    public static class AppEntry
    {
        public static void Build()
        {
            GameObject go = Ui.Object(null, "AppManager");
            AppManager appManager = go.AddComponent<AppManager>();
            Strings strings = go.AddComponent<Strings>();
            appManager.transitionSound = new AudioClip { name = "Transition" };

            // Resources/Strings: one "key<TAB>value" a line, keys like English_Save.
            TextAsset table = Resources.Load<TextAsset>("Strings");
            if (table != null)
            {
                foreach (string line in table.text.Split('\n'))
                {
                    int tab = line.IndexOf('\t');
                    if (tab <= 0)
                        continue;
                    strings.keys.Add(line.Substring(0, tab));
                    strings.values.Add(line.Substring(tab + 1).TrimEnd('\r'));
                }
            }

            if (Program.StartScene != null)
                appManager.menuScene = Program.StartScene;
            else if (Program.Variant == "research")
                appManager.menuScene = "RadarMenu";
            else if (Program.Variant == "partner")
                appManager.menuScene = "AndMeIntro";
            else
                appManager.menuScene = "MenuScene";
        }
    }
}
