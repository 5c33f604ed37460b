using System;
using System.Threading;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests.Screens
{
    /// <summary>
    /// Builds screen objects as their scenes hold them, and starts the game on the player selector
    /// scene the test builds.
    /// </summary>
    public abstract class ScreenTest : EngineTest
    {
        protected static T Ui<T>(Component parent) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        protected static void StartGame(Action selectorScene)
        {
            EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), selectorScene);
            new GameObject("Game").AddComponent<Game>();
            EngineHost.Frame();
        }

        // Frames until done, for at most ten seconds (the game server requests run on a worker).
        protected static void RunUntil(Func<bool> done)
        {
            for (int i = 0; !done(); i++, Thread.Sleep(10))
            {
                Assert.True(i < 1000, "timed out");
                EngineHost.Frame();
            }
        }
    }
}
