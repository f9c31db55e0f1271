// TEMPORARY (issue 7 helper, removed before the report): free play of TMT without the menu.
namespace Player.Scenes
{
    public static class ZzTmtDev
    {
        public static void Build() { if (System.Environment.GetEnvironmentVariable("TMTLANG") != null) Strings.currentLanguage = System.Environment.GetEnvironmentVariable("TMTLANG"); AppManager.Instance.FreeplayGameSelected("TMT"); }
    }
}
