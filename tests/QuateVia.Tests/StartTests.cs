/*
 * Checks Game startup: adding Game to an object creates PlayerDataSaver and a local user at once,
 * but loads the first scene, PlayerSelector, only on the next frame. ActivateModule then loads
 * LevelSelector on the following frame, destroying the previous scene's objects while the
 * persistent object and the Game instance survive, and EngineHost.Quit sets Game.Exited.
 */
using System.Collections.Generic;
using QuateVia.user;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void GameComesUpKeepsItsObjectAndActivatesModules()
        {
            var opened = new List<string>();
            foreach (SceneName scene in new[] { SceneName.PlayerSelector, SceneName.LevelSelector })
            {
                // Since C# 5 the foreach variable is fresh on each pass, so each builder records
                // its own scene name; each builder also leaves a marker object for
                // GameObject.Find.
                EngineHost.RegisterScene(scene.ToString(), () =>
                {
                    opened.Add(scene.ToString());
                    new GameObject(scene + " object");
                });
            }
            new GameObject("First scene").AddComponent<Game>();
            Assert.NotNull(PlayerDataSaver.Instance);
            Assert.True(UserHandler.Instance.CurrentUser.isLocal);
            // Nothing is opened during AddComponent; the first scene load waits for a frame.
            Assert.Empty(opened);

            EngineHost.Frame();
            Assert.Equal(new[] { "PlayerSelector" }, opened);
            GameObject persistent = Game.PersistentObject;

            Game.Instance.ActivateModule(SceneName.LevelSelector);
            EngineHost.Frame();
            Assert.Equal(new[] { "PlayerSelector", "LevelSelector" }, opened);
            Assert.True(persistent != null && Game.Instance != null);
            // The PlayerSelector marker is gone after the switch, so module changes replace the
            // old scene's objects.
            Assert.Null(GameObject.Find("PlayerSelector object"));
            Assert.NotNull(GameObject.Find("LevelSelector object"));

            EngineHost.Quit();
            Assert.True(Game.Exited);
        }
    }
}
