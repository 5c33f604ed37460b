using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuateVia.Tests
{
    /// <summary>
    /// Base of the tests that run the game in the engine stand-in: a fresh engine, data folder and
    /// game state for each test.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "quatevia-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(dataPath);
            EngineHost.Reset(dataPath);
            // Game state kept in statics, cleared so that no test sees another's.
            // (area owners: add one ClearStatic line per static that must not leak)
            ClearStatic(typeof(Game), "Exited");
            ClearStatic(typeof(Game), "Paused");
            ClearStatic(typeof(Arrow), "arrowPool");
            ClearStatic(typeof(Arrow), "arrowPoolIndex");
            ClearStatic(typeof(BalloonExploder), "explosionEffectPool");
            ClearStatic(typeof(BalloonExploder), "explosionEffectPoolIndex");
            ClearStatic(typeof(CurtainAnimation), "lastAudioPlayingTime");
            ClearStatic(typeof(Singleton<TouchHandler>), "instance");
            ClearStatic(typeof(TouchReader), "lastHandledFrame");
            ClearStatic(typeof(TouchReader), "touchCount");
            ClearStatic(typeof(QuateVia.ui.GUIHandler), "dialogs");
            ClearStatic(typeof(QuateVia.ui.GUIHandler), "ModalObject");
            ClearStatic(typeof(QuateVia.ui.GUIHandler), "ModalObjectListeners");
            ClearStatic(typeof(PlayerDataSaver), "Instance");
            ClearStatic(typeof(QuateVia.player.PlayerHandler), "currentPlayer");
            ClearStatic(typeof(QuateVia.user.UserHandler), "instance");
            ClearStatic(typeof(QuateVia.LaunchConfig), "instance");
            ClearStatic(typeof(QuateVia.scene.GameHandler), "instance");
            ClearStatic(typeof(QuateVia.levels.GameLevels), "instance");
            ClearStatic(typeof(QuateVia.sound.SoundEngine), "instance");
            ClearStatic(typeof(QuateVia.game.Logging.GameLogger), "current");
            ClearStatic(typeof(QuateVia.Loom), "current");
            ClearStatic(typeof(QuateVia.LocalSettingsManager), "instance");
            ClearStatic(typeof(QuateVia.updater.UpdaterBase), "instance");
            ClearStatic(typeof(AutoUpdater), "added");
            ClearStatic(typeof(QuateVia.levelselector.map.MapScreen), "Instance");
            ClearStatic(typeof(QuateVia.Ekapeli), "CheatsEnabled");
            ClearStatic(typeof(PlayerManager), "archivedPlayers");
            ClearStatic(typeof(QuateVia.playerselector.BasePlayerCreationForm), "newPlayer");
        }

        /// <summary>
        /// Sets a static field or auto-property's backing field of a game type back to its default.
        /// </summary>
        protected static void ClearStatic(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(name, flags) ?? type.GetField("<" + name + ">k__BackingField", flags);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
