// Temporary (NBack helper's development only; removed before the report).
using UnityEngine;
namespace Player.Scenes
{
    public static class ZzNBackDev
    {
        public static void Build()
        {
            Strings.currentLanguage = System.Environment.GetEnvironmentVariable("NBLANG") ?? "English";
            Engine.Frame += () => {
                var q = GameObject.Find("QMark");
                var h = GameObject.Find("HungarianExtra");
                if (Time.frameCount % 30 == 0) Debug.Log("DEV " + Strings.currentLanguage + " qmark " + (q == null ? "null" : q.transform.localPosition.ToString()) + " hu " + (h == null ? "null" : h.transform.position.ToString()));
            };
            AppManager.Instance.FreeplayGameSelected("NBack");
        }
    }
}
