// Part of the player (the engine's part of starting the game): the partner variant's intro scene, AndMeIntro.
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// What MenuManager.Start looks up: MenuCanvas with its one screen, MainScreen, whose begin
    /// button calls AndMeIntroController.BeginTest.
    /// </summary>
    public static class AndMeIntro
    {
        public static void Build()
        {
            Transform screen = Ui.Screen(Ui.Canvas("MenuCanvas"), "MainScreen");
            AndMeIntroController c = screen.gameObject.AddComponent<AndMeIntroController>();
            Ui.Button(screen, "BeginTestButton", "Begin Test", c.BeginTest);

            Ui.Object(null, "MenuManager").AddComponent<MenuManager>();
        }
    }
}
