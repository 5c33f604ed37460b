using QuateVia.ingame;
using QuateVia.levels;
using QuateVia.levelselector.map;
using QuateVia.player;
using QuateVia.scene;
using UnityEngine;

namespace QuateVia.Tests.Cards
{
    /// <summary>
    /// Cards as the game holds them: a card object with its behaviour, used through its button's action,
    /// on the map (with the avatar) or in a trial game.
    /// </summary>
    public abstract class CardTest : Trial.TrialTest
    {
        protected static T NewCard<T>() where T : BaseCardBehaviour
        {
            return new GameObject("Card").AddComponent<T>();
        }

        /// <summary>
        /// Opens the map with the avatar and its head; a new player is the current one.
        /// </summary>
        protected static Transform OpenMap()
        {
            Transform head = null;
            EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), () => { });
            EngineHost.RegisterScene(SceneName.LevelSelector.ToString(), () =>
            {
                MapScreen map = new GameObject("Map").AddComponent<MapScreen>();
                map.avatar = new GameObject("Avatar").transform;
                head = new GameObject("Head").transform;
                head.SetParent(map.avatar, false);
            });
            new GameObject("Game").AddComponent<Game>();
            EngineHost.Frame();
            Game.Instance.ActivateModule(SceneName.LevelSelector);
            EngineHost.Frame();
            PlayerHandler.CurrentPlayer = new QuateVia.player.Player(-1);
            return head;
        }

        /// <summary>
        /// Opens SelectionDemo playing a level of these content lines.
        /// </summary>
        protected SelectionDemo Play(params string[] lines)
        {
            GameLevel level = new GameLevel("Cards");
            foreach (string line in lines)
            {
                level.AddContentRawData(line);
            }
            GameHandler.Instance.SelectedLevel = level;
            SelectionDemo demo = Open(SceneName.SelectionDemo, BuildSelectionDemo);
            EngineHost.Run(0.5f);
            return demo;
        }
    }
}
