// Tests: the clinic menu: language, terms, users, settings, main menu, screen changes and Back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    /// <summary>
    /// Each test drives a PlayerSession with text commands such as click, type, key, toggle and
    /// wait, then checks the lines that "screen" returns. Those lines have the form kind, object
    /// path and quoted text, for example button, a path and "Save and Play", so the asserts compare
    /// whole lines or their prefixes.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Path prefixes prepended to object names to build the exact screen lines the asserts
        /// expect.
        /// </summary>
        const string Menu = "MenuCanvasSTD/MainMenuScreen/";
        const string Settings = "MenuCanvasSTD/SettingsScreen/";

        /// <summary>English, the terms accepted, a new user on the settings screen.</summary>
        static void NewUser(PlayerSession player)
        {
            player.Ok("click English");
            player.Ok("click AcceptBtn");
            // The caller must still press SaveBtn to reach the main menu, because a new user
            // cannot leave the settings before saving.
            player.Ok("click AddUserBtn");
        }

        /// <summary>
        /// Reads the whole prefs file as text, so the asserts match pairs like "SelectedUser": 1 by
        /// substring and depend on that exact spacing.
        /// </summary>
        static string Prefs(string data) => File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));

        [Fact]
        public void NewUserInGermanThenReturning()
        {
            // A unique temp folder is passed as --data so a second session can reopen the same
            // data; the finally block deletes it with all its contents.
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var player = new PlayerSession("--data", data))
                {
                    player.Ok("click German");
                    List<string> terms = player.Ok("screen");
                    Assert.Contains(terms, l => l.StartsWith("text MenuCanvasSTD/FirstLaunchTandCScreen/TermsText \"Nutzungsbedingungen\\n"));
                    Assert.Contains("button MenuCanvasSTD/FirstLaunchTandCScreen/AcceptBtn \"Akzeptieren\"", terms);
                    player.Ok("click AcceptBtn");
                    player.Ok("click AddUserBtn");

                    // A new user cannot leave the settings before saving.
                    player.Ok("key Escape");
                    // The German SaveBtn text is still on screen, which shows that Escape left the
                    // new user on the settings.
                    Assert.Contains("button " + Settings + "SaveBtn \"Speichern und spielen\"", player.Ok("screen"));
                    player.Ok("type Age 42");
                    player.Ok("click ReportTabBtn");
                    // The code has 14 characters; the main menu button below shows only its first
                    // ten, ABCDEFGHIJ, and StartsWith allows any text after the closing quote.
                    player.Ok("type PatientCode ABCDEFGHIJKLMN");
                    player.Ok("click SaveBtn");
                    List<string> menu = player.Ok("screen");
                    Assert.Contains(menu, l => l.StartsWith("button " + Menu + "UserBtn \"ABCDEFGHIJ\""));
                    Assert.Contains(menu, l => l.StartsWith("button " + Menu + "BeginTestBtn \"Test beginnen\""));
                }
                // Checked after the first session is disposed, so the values are the ones written
                // to disk by that run: terms accepted and user 1 selected.
                Assert.Contains("\"AcceptedT&Cs\": 1", Prefs(data));
                Assert.Contains("\"SelectedUser\": 1", Prefs(data));
                // Each user's data lives in a folder named by its number, here 1, which matches
                // SelectedUser.
                UserStorage user = AbstractStorage.Load<UserStorage>(Path.Combine(data, "1", "userdata.thinc"));
                Assert.Equal("ABCDEFGHIJKLMN", user.patientCode);
                Assert.Equal(42, user.age);

                // Returning: no terms; the user is listed by code and keeps the details.
                using (var player = new PlayerSession("--data", data))
                {
                    player.Ok("click English");
                    // After the language choice a returning user goes straight to user selection,
                    // with no terms screen, and the full 14-character code is shown on the select
                    // button.
                    Assert.Contains("button MenuCanvasSTD/UserSelectScreen/Users/User1/SelectBtn \"ABCDEFGHIJKLMN\"", player.Ok("screen"));
                    player.Ok("click User1/SelectBtn");
                    MenuReady(player);
                    player.Ok("click SettingsBtn");
                    Assert.Contains("input " + Settings + "UserDetailsTab/Age \"42\"", player.Ok("screen"));
                    player.Ok("key Escape");
                    Assert.Contains(player.Ok("screen"), l => l.StartsWith("button " + Menu + "UserBtn "));
                    // Escape on the main menu quits.
                    player.Ok("key Escape");
                    // Once Escape has quit the player, any further command throws, and Quit then
                    // reports exit code 0.
                    Assert.ThrowsAny<Exception>(() => player.Send("screen"));
                    Assert.Equal(0, player.Quit());
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void ArabicIsShapedRightToLeftAndFallsBackToEnglish()
        {
            using (var player = new PlayerSession())
            {
                player.Ok("click Arabic");
                // موافق (accept): its letters joined, in presentation forms, last letter first.
                Assert.Contains("button MenuCanvasSTD/FirstLaunchTandCScreen/AcceptBtn \"\uFED6\uFED3\uFE8D\uFEEE\uFEE3\"", player.Ok("screen"));
                player.Ok("click AcceptBtn");
                player.Ok("click AddUserBtn");
                List<string> settings = player.Ok("screen");
                // The settings show the English texts even though Arabic was picked.
                Assert.Contains("text " + Settings + "Title \"Preferences\"", settings);
                Assert.Contains("button " + Settings + "SaveBtn \"Save and Play\"", settings);
            }
        }

        [Fact]
        public void UsersHaveTheirOwnFoldersAndCanBeDeleted()
        {
            using (var player = new PlayerSession())
            {
                NewUser(player);
                player.Ok("click ReportTabBtn");
                player.Ok("type PatientCode P1");
                player.Ok("click SaveBtn");
                MenuReady(player);
                player.Ok("click SelectUserBtn");
                player.Ok("click AddUserBtn");
                Assert.Contains("button " + Settings + "SaveBtn \"Save and Play\"", player.Ok("screen"));
                // Adding a second user selects it at once and creates its folder 2/Sessions before
                // anything is saved.
                Assert.Contains("\"SelectedUser\": 2", Prefs(player.DataPath));
                Assert.True(Directory.Exists(Path.Combine(player.DataPath, "2", "Sessions")));

                player.Ok("click SaveBtn");
                MenuReady(player);
                player.Ok("click SelectUserBtn");
                // Opens the confirmation popup for user 2; nothing is deleted until the popup's
                // own DeleteBtn is clicked.
                player.Ok("click User2/DeleteBtn");
                Assert.Contains("text MenuCanvasSTD/UserSelectScreen/DeleteUserPopup/Text \"Delete this user and all their data? This cannot be undone.\"", player.Ok("screen"));
                player.Ok("click DeleteUserPopup/DeleteBtn");
                // Keeps only the rows of the user list, so the assert sees exactly the two buttons
                // of the one remaining user, P1.
                List<string> users = player.Ok("screen").Where(l => l.Contains("/Users/")).ToList();
                Assert.Equal(new[] { "button MenuCanvasSTD/UserSelectScreen/Users/User1/SelectBtn \"P1\"",
                    "button MenuCanvasSTD/UserSelectScreen/Users/User1/DeleteBtn \"Delete User\"" }, users);
                // Deleting a user removes its whole numbered folder, not just its entry in the
                // list.
                Assert.False(Directory.Exists(Path.Combine(player.DataPath, "2")));
                // The selected user is gone: Back has no main menu to go to, and quits.
                player.Ok("key Escape");
                Assert.ThrowsAny<Exception>(() => player.Send("screen"));
                Assert.Equal(0, player.Quit());
            }
        }

        [Fact]
        public void SettingsAreSavedAndAllDataCleared()
        {
            using (var player = new PlayerSession())
            {
                NewUser(player);
                player.Ok("click SaveBtn");
                MenuReady(player);
                player.Ok("click SettingsBtn");
                // Only Male and DataPermission are toggled, so leftHanded keeps its default of
                // false in the check below.
                player.Ok("toggle Male");
                player.Ok("type Notes \"first visit\"");
                player.Ok("click DataTabBtn");
                player.Ok("toggle DataPermission");
                player.Ok("click SaveBtn");
                // Saving from the main menu's settings stays on the settings screen and shows the
                // Saved text.
                Assert.Contains("text " + Settings + "SavedText \"Saved\"", player.Ok("screen"));
                string file = Path.Combine(player.DataPath, "1", "userdata.thinc");
                UserStorage user = AbstractStorage.Load<UserStorage>(file);
                Assert.True(user.male && user.dataCollection && !user.leftHanded);
                Assert.Equal("first visit", user.notes);

                player.Ok("click ClearAllDataBtn");
                player.Ok("click ClearAllDataPopup/ClearBtn");
                // Clearing all data removes the stored user file on disk right away.
                Assert.False(File.Exists(file));
                // The user starts again as a new user: Escape stays on the settings.
                player.Ok("key Escape");
                List<string> settings = player.Ok("screen");
                Assert.Contains("button " + Settings + "SaveBtn \"Save and Play\"", settings);
                // Notes is back to empty, so none of the cleared user's details are shown on the
                // reset form.
                Assert.Contains("input " + Settings + "UserDetailsTab/Notes \"\"", settings);
            }
        }

        [Fact]
        public void MainMenuLeadsToTheOtherScreens()
        {
            using (var player = new PlayerSession())
            {
                NewUser(player);
                player.Ok("click SaveBtn");
                MenuReady(player);
                // No patient code was entered, so the main menu button falls back to the name
                // User.
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("button " + Menu + "UserBtn \"User\""));

                // Every screen change plays the transition sound two frames later.
                player.Ok("click TandCBtn");
                // The wait returns the log lines written in that time, so the transition sound
                // must be logged within 0.1 seconds.
                Assert.Contains("log: Audio Transition", player.Ok("wait 0.1"));
                List<string> terms = player.Ok("screen");
                Assert.Contains(terms, l => l.StartsWith("text MenuCanvasSTD/TandCScreen/TermsText \"Terms and Conditions\\n"));
                player.Ok("click TandCScreen/BackBtn");

                MenuReady(player);
                player.Ok("click AboutThincBtn");
                // A click returns its log lines; each link logs an OpenURL line with its address
                // rather than opening a browser.
                Assert.Contains("log: OpenURL www.sponsor.example", player.Ok("click SponsorLink"));
                Assert.Contains("log: OpenURL www.developer-studio.example", player.Ok("click DeveloperLink"));
                player.Ok("key Escape");

                MenuReady(player);
                player.Ok("click CRT");
                // The CRT button leads to InstructionsScene first, not straight into the game
                // scene.
                Assert.Contains("scene InstructionsScene", player.Ok("screen"));
            }
        }
    }
}
