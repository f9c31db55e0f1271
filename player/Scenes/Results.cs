// Part of the player (the engine's part of starting the game): the results scene (AppManager.ResultsScene) and the gauge prefabs.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The canvas in use with Gamification: title, icon, the total index, three statistics (label,
    /// value, best/average note), OK and Replay (hidden until Gamification shows it).
    /// </summary>
    public static class Results
    {
        public static void Build()
        {
            RegisterPrefabs();

            Transform canvas = Ui.Canvas(AppManager.UsePhoneVisuals ? "CanvasPhone" : "CanvasSTD");
            Gamification g = canvas.gameObject.AddComponent<Gamification>();
            g.gameTitle = Ui.Text(canvas, "GameTitle", "");
            g.gameIcon = Ui.Add<Image>(canvas, "GameIcon");
            g.totalScoreText = Ui.Text(canvas, "TotalScore", "");
            for (int i = 0; i < 3; i++)
            {
                Transform stat = Ui.Object(canvas, "Statistic" + i).transform;
                g.metric.Add(Ui.Text(stat, "Metric", ""));
                g.statistic.Add(Ui.Text(stat, "Value", ""));
                g.bestOrAverage.Add(Ui.Text(stat, "BestOrAverage", ""));
            }
            g.okBtnText = Ui.Button(canvas, "OKButton", "", g.NextButtonPressed).GetComponentInChildren<Text>();
            Button replay = Ui.Button(canvas, "ReplayButton", "", g.ReplayButtonPressed);
            g.replayBtnText = replay.GetComponentInChildren<Text>();
            g.replayButton = replay.gameObject;
            g.replayButton.SetActive(false);

            g.crtIcon = new Sprite { name = "CRTIcon" };
            g.tbtIcon = new Sprite { name = "TBTIcon" };
            g.dssIcon = new Sprite { name = "DSSIcon" };
            g.tmtIcon = new Sprite { name = "TMTIcon" };
            g.average = new AudioClip { name = "average" };
            g.better = new AudioClip { name = "better" };
            g.best = new AudioClip { name = "best" };
            // tick, played at each change of a shown figure, is the engine's blank clip: each count-up logs it.
        }

        static bool registered;

        /// <summary>
        /// Gamification/&lt;CRT|TBT|DSS|TMT&gt;_&lt;Higher|Lower&gt;_&lt;Best|Better|Neutral&gt;: a gauge with a
        /// CanvasGroup, its Clock and the images its animation moves.
        /// </summary>
        static void RegisterPrefabs()
        {
            if (registered)
                return;
            registered = true;
            foreach (string game in new[] { "CRT", "TBT", "DSS", "TMT" })
                foreach (string direction in new[] { "Higher", "Lower" })
                    foreach (string kind in new[] { "Best", "Better", "Neutral" })
                    {
                        string name = game + "_" + direction + "_" + kind;
                        GameObject gauge = Engine.CreatePrefab(name);
                        gauge.AddComponent<RectTransform>();
                        gauge.AddComponent<CanvasGroup>();
                        Ui.Add<Image>(gauge.transform, "Clock");
                        if (direction == "Higher" && kind == "Best")
                            Images(gauge.transform, "Spinner", 2);
                        else if (direction == "Higher" && kind == "Better")
                            Images(gauge.transform, "Arrow", 2);
                        else if (direction == "Lower" && kind == "Best")
                            Images(Ui.Object(gauge.transform, "Spinning").transform, "Highlight", 4);
                        else if (direction == "Lower")
                            Images(gauge.transform, "Arrow", 4);
                        Engine.RegisterPrefab("Gamification/" + name, gauge);
                    }
        }

        static void Images(Transform parent, string name, int count)
        {
            for (int i = 0; i < count; i++)
                Ui.Add<Image>(parent, name + i);
        }
    }
}
