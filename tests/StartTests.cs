// Tests: starting the player.
using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void ClinicStartsOnTheLanguageScreen()
        {
            using (var player = new PlayerSession())
            {
                var screen = player.Ok("screen");
                Assert.Contains("scene MenuScene", screen);
                // The trailing space and quote in the prefix require each language name to be
                // followed directly by its label, so a name cannot match as the start of a longer
                // one.
                foreach (string language in new[] { "English", "German", "French", "Italian", "SpanishSpain", "SpanishMexico",
                    "PortugueseBrazil", "Korean", "Chinese", "Dutch", "Danish", "Polish", "Japanese", "Arabic", "Hungarian" })
                    Assert.Contains(screen, line => line.StartsWith("button MenuCanvasSTD/LanguageSelectScreen/" + language + " \""));
                // German's button shows its label in German, Deutsch.
                Assert.Contains("button MenuCanvasSTD/LanguageSelectScreen/German \"Deutsch\"", screen);
                // Quit must end the player with exit code 0.
                Assert.Equal(0, player.Quit());
            }
        }
    }
}
