/*
 * Shows the loading screen, then loads the level named after the chosen enum member.
 */
using UnityEngine;
namespace GameScenes {
    public static class SceneManager
    {
        public enum Scene { MainMenu, Home, Arena };

        public static void LoadScene(Scene scene){
            LoadingScreen.SetLoading (true);
            // Each enum member name must exactly match a level name.
            Application.LoadLevel(scene.ToString());
        }
    }
}
