// Stand-in for the Unity engine: SceneManager and Scene; scenes are the builders registered with Engine.RegisterScene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Holds only the name; Unity's Scene also has buildIndex.
        /// </summary>
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName; } }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.Roots)
                if (!go.dontDestroy)
                    list.Add(go);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
    }
}
