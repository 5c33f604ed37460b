using UnityEngine;
using UnityEngine.SceneManagement;
using QuateVia.user;

namespace QuateVia
{
    /// <summary>
    /// The game's start, held by the first scene: keeps the persistent object, sets up what every
    /// module needs and activates modules by their scene.
    /// </summary>
    public class Game : MonoBehaviour
    {
        private static GameObject persistentObject;

        public static Game Instance { get; private set; }

        /// <summary>
        /// True once the application quits.
        /// </summary>
        public static bool Exited { get; private set; }

        public static bool Paused { get; set; }

        public static bool IsDebugBuild
        {
            get { return Debug.isDebugBuild; }
        }

        /// <summary>
        /// The object kept across scenes, made on first use.
        /// </summary>
        public static GameObject PersistentObject
        {
            get
            {
                if (persistentObject == null)
                {
                    persistentObject = new GameObject("Persistent");
                    DontDestroyOnLoad(persistentObject);
                }
                return persistentObject;
            }
        }

        public static bool PersistentObjectExists()
        {
            return persistentObject != null;
        }

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            Exited = false;
            DontDestroyOnLoad(gameObject);
            if (persistentObject == null)
            {
                persistentObject = gameObject;
            }
            PlayerDataSaver.CreateInstance();
            UserHandler.Instance.LoadUser();
            ActivateModule(SceneName.PlayerSelector);
        }

        public void ActivateModule(SceneName scene)
        {
            SceneManager.LoadScene(scene.ToString());
        }

        private void OnApplicationQuit()
        {
            Exited = true;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
