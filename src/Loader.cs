/*
 * Loads scenes by the enum member's name, so each scene must be named exactly like its member; for
 * example, Scene.Room loads "Room".
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Loader
    {
        public enum Scene
        {
            Start,
            Loading,
            Lobby,
            Room,
            Game,
            Final
        }

        private static Scene targetScene;
        public static void Load(Scene targetScene)
        {
            Loader.targetScene = targetScene;
            SceneManager.LoadScene(targetScene.ToString());
        }

        public static void LoadNetwork(Scene targetScene)
        {
            // Netcode's scene manager moves connected clients along; targetScene is not updated
            // here.
            NetworkManager.Singleton.SceneManager.LoadScene(targetScene.ToString(), LoadSceneMode.Single);
        }
        /// <summary>
        /// Before any Load call, this loads Start, the enum's default.
        /// </summary>
        public static void LoaderCallback()
        {
            SceneManager.LoadScene(targetScene.ToString());
        }
    }
