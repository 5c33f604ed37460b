/*
 * Plays trial modules from start to end. Each test builds a scene with the TrialTest helpers,
 * opens it through Open, then drives it with frames, clicks and drags, and reads private fields
 * such as levelEnded through reflection. SelectionDemo scenes come from BuildSelectionDemo, the
 * karaoke test builds its own panels and two factories inline, and the sentence-forming tests
 * share BuildSentenceForming, which leaves the panel and forward button in fields. The last test
 * follows a finished level into the player's results, mini-logs and timing data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuateVia.GraphoTools.serialization;
using QuateVia.ingame;
using QuateVia.ingame.karaoke;
using QuateVia.ingame.sentenceforming;
using QuateVia.levels;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using QuateVia.scene;
using QuateVia.sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace QuateVia.Tests.Trial
{
    public class TrialGameTests : TrialTest
    {
        [Fact]
        public void SelectionDemoPlaysItsTestLevel()
        {
            SelectionDemo demo = Open(SceneName.SelectionDemo, BuildSelectionDemo);
            EngineHost.Run(0.5f);
            // Checks that a SoundEngine audio source holds a clip named "mop", not that it is
            // playing.
            Assert.Contains(SoundEngine.Instance.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "mop");
            Click(Item(demo, "map"));
            // After "map" both items stay active; only "top" ends the level, and only after the
            // feedback time passes.
            Assert.Equal(2, demo.trialItemFactory.activeTrialObjects.Count);
            Click(Item(demo, "top"));
            Assert.False((bool)Get(demo, "levelEnded"));
            EngineHost.Run(1f);
            Assert.Empty(demo.trialItemFactory.activeTrialObjects);
            Assert.True((bool)Get(demo, "levelEnded"));
        }

        [Fact]
        public void KaraokeLightsTheNarratedWordsThenShowsTheDialog()
        {
            LaunchConfig.Instance.gameID = GameID.KARAOKE_DIALOG;
            TMP_Text text = null, dialogue = null;
            GameObject panel = null, dialog = null;
            Karaoke karaoke = Open(SceneName.Karaoke, () =>
            {
                var module = Add<Karaoke>("Karaoke", null);
                panel = Ui("TrialPanel", null).gameObject;
                // The panel and dialog start inactive, so their first activation marks when the
                // module shows them.
                panel.SetActive(false);
                dialog = Ui("Dialog", null, 0, 0, 800, 300).gameObject;
                dialog.SetActive(false);
                GameObject image = Ui("Images", null).gameObject;
                Set(module, "trialText", text = Add<TextMeshProUGUI>("Text", panel.transform));
                Set(module, "dialogueText", dialogue = Add<TextMeshProUGUI>("Dialogue", dialog.transform, 0, 100));
                Set(module, "imageText", Add<TextMeshProUGUI>("ImageText", image.transform));
                Set(module, "trialPanel", panel);
                Set(module, "dialogContainer", dialog);
                Set(module, "imageSelection", image);
                foreach (string factory in new[] { "dialogTrials", "imageTrials" })
                {
                    // Dialog answers go into an Answers holder inside the dialog; image trials use
                    // the image object itself as the holder.
                    Transform holder = factory == "dialogTrials" ? Ui("Answers", dialog.transform, 0, -50, 800, 100) : image.transform;
                    var trials = Factory<UIItemFactory, BaseTrialBehaviour, BaseItemBehaviour>(factory, holder, ItemPrefab<UITrialObject, Button>());
                    trials.gameObject.SetActive(false);
                    Set(module, factory, trials);
                }
                return module;
            });
            float shown = -1, started = -1;
            var lit = new List<int>();
            var at = new List<float>();
            // Runs until the dialog appears, capped at 300 frames so a module that never opens it
            // ends the loop.
            for (int frame = 0; frame < 300 && !dialog.activeSelf; frame++)
            {
                EngineHost.Frame();
                if (!panel.activeSelf)
                {
                    continue;
                }
                // Keeps the time of the first frame with the panel shown.
                shown = shown < 0 ? Time.time : shown;
                TMP_TextInfo info = text.textInfo;
                // A word counts as lit when the red channel of its first character's vertex color
                // is 0; only the first four words are checked, so a lit word 1 gives now = [1].
                int[] now = Enumerable.Range(0, 4).Where(w => info.meshInfo[0].colors32[info.characterInfo[info.wordInfo[w].firstCharacterIndex].vertexIndex].r == 0).ToArray();
                started = started < 0 && now.Length > 0 ? Time.time : started;
                // Single throws if two words are lit at once, so the test also requires one lit
                // word at a time; a word is added only when it differs from the last one recorded.
                if (now.Length > 0 && (lit.Count == 0 || lit.Last() != now.Single()))
                {
                    lit.Add(now.Single());
                    at.Add(Time.time);
                }
            }
            Assert.Equal(new[] { 0, 1, 2, 3 }, lit);
            // Lighting starts 0.45 to 0.6 s after the panel appears, and word 1 follows word 0
            // after 0.35 to 0.5 s.
            Assert.InRange(started - shown, 0.45f, 0.6f);
            Assert.InRange(at[1] - at[0], 0.35f, 0.5f);
            Assert.False(panel.activeSelf);
            Assert.Equal("Fine, thanks.", dialogue.text);
            // The answer item is named by its text, the same string the dialogue shows.
            Click(Item(karaoke, "Fine, thanks."));
            EngineHost.Run(1f);
            Assert.True((bool)Get(karaoke, "levelEnded"));
        }

        /// <summary>
        /// Set by BuildSentenceForming and read by the sentence tests.
        /// </summary>
        SentencePanel panel;
        GameObject forward;

        SentenceForming BuildSentenceForming()
        {
            var m = Add<SentenceForming>("SentenceForming", null);
            panel = Add<SentencePanel>("Panel", null, 0, 0, 1000, 600);
            panel.sentenceLayout = Add<FlowLayoutGroup>("Sentence", panel.transform, 0, 100, 900, 60);
            panel.cloneObj = Add<DraggableClone>("Clone", panel.transform);
            panel.cloneObj.gameObject.SetActive(false);
            Set(panel.cloneObj, "text", Add<TextMeshProUGUI>("Text", panel.cloneObj.transform));
            // An empty array means the panel has no thought bubbles to show.
            Set(panel, "thoughtBubbles", new GameObject[0]);
            Set(panel, "speechBubbleArrow", Ui("Arrow", panel.transform).gameObject);
            Set(panel, "whooshSource", panel.gameObject.AddComponent<AudioSource>());
            var holder = Add<WordPosition>("Holder", null);
            // Centers the word slots of the holder, which becomes the prefab for each word
            // position.
            holder.gameObject.AddComponent<FlowLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
            Set(holder, "tempHolderImage", Add<Image>("Empty", holder.transform));
            var factory = Factory<SentenceItemFactory, SentenceTrialBehaviour, SentenceItemBehaviour>("Words", Ui("Pool", panel.transform, 0, -100, 900, 100), ItemPrefab<SentenceTrialObject, DraggableText>());
            factory.sentencePanel = panel;
            // With a null parent, Ui places the pool under the scene canvas.
            factory.wordHoldersPool = Ui("HolderPool", null);
            Set(factory, "wordHolderPrefab", EngineHost.MakePrefab(holder.gameObject));
            Set(factory.GetComponent<SentenceTrialBehaviour>(), "sentencePanel", panel);
            var button = Add<Button>("Forward", null, 500, -300);
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            // The forward button runs ApplySentence, the step that checks the words now placed.
            button.onClick.AddListener(m.ApplySentence);
            Set(m, "forwardButton", forward = button.gameObject);
            Set(m, "sentencePanel", panel);
            m.trialItemFactory = factory;
            return m;
        }

        [Fact]
        public void SentenceFormingPutsTappedAndDraggedWordsIntoTheSentence()
        {
            SentenceForming module = Open(SceneName.SentenceForming, BuildSentenceForming);
            // Joins the holders' item names with "|" and uses "" for an empty holder, so six
            // holders with the first empty read "|charmant|...".
            System.Func<string> sentence = () => string.Join("|", panel.wordHolders.Select(h => h.CurrentText == null ? "" : h.CurrentText.Item.name));
            EngineHost.Run(2f);
            // Before any input, the first trial shows its whole sentence in a single holder.
            Assert.Equal("j'ai dit non !", sentence());
            Click(forward.transform);
            EngineHost.Run(1.5f);
            Assert.False(forward.activeSelf);
            Click(Item(module, "dans ma valise, il y a une trousse et une brosse à cheveux"));
            Click(forward.transform);
            EngineHost.Run(1.5f);
            foreach (string word in new[] { "le prince", "part", "sur", "son cheval", "par", "le prince" })
            {
                Click(Item(module, word));
            }
            // Tapping "le prince" a second time took it back out of holder 0; "charmant" was never
            // tapped, so the trial supplies it.
            Assert.Equal("|charmant|part|sur|son cheval|par", sentence());
            Assert.Equal(sentence(), panel.GetCurrentLoggingSentence());
            Click(Item(module, "le prince"));
            // Dropping "sur" on holder 2 swaps it with "part", which moves to the slot "sur" left.
            Drag(Item(module, "sur"), panel.wordHolders[2]);
            Assert.Equal("le prince|charmant|sur|part|son cheval|par", sentence());
            // With every holder taken, a word dropped on the panel stays in the pool.
            Drag(Item(module, "tsur"), panel);
            Assert.False(panel.cloneObj.gameObject.activeSelf);
            // A second swap restores the right order for every word except the last.
            Drag(Item(module, "part"), panel.wordHolders[2]);
            Click(forward.transform);
            // After forward, the wrong "par" gets a red disabled color, and the right "part" does
            // not.
            Assert.Equal(Color.red, ((SentenceTrialObject)Item(module, "par")).draggableText.colors.disabledColor);
            Assert.NotEqual(Color.red, ((SentenceTrialObject)Item(module, "part")).draggableText.colors.disabledColor);
            EngineHost.Run(1.2f);
            // The wrong last word leaves its holder after the feedback time.
            Assert.Equal("le prince|charmant|part|sur|son cheval|", sentence());
            // Mistakes are counted under the correct sentence, joined with "|".
            Assert.Equal(1, ((Dictionary<string, int>)Get(module, "itemMistakes"))["le prince|charmant|part|sur|son cheval|brun"]);
            Drag(Item(module, "brun"), panel.wordHolders[5]);
            Click(forward.transform);
            EngineHost.Run(1f);
            Assert.True((bool)Get(module, "levelEnded"));
        }

        [Fact]
        public void ARightWordWithTagsStaysInItsHolder()
        {
            // In the level text, items before " | " are right words and the one after it is a
            // distractor, so "<b>Le</b>" must be matched with its tags intact.
            GameHandler.Instance.SelectedLevel = GameLevels.Load("[Tags]\ninstruction=mop\n<b>Le</b>, chat | par").GetLevel("Tags", true);
            SentenceForming module = Open(SceneName.SentenceForming, BuildSentenceForming);
            EngineHost.Run(2f);
            Click(Item(module, "<b>Le</b>"));
            Click(Item(module, "par"));
            Click(forward.transform);
            EngineHost.Run(1.2f);
            // Although "par" was wrong, the right tagged word stays in its holder after feedback.
            Assert.Same(Item(module, "<b>Le</b>"), panel.wordHolders[0].CurrentText);
        }

        [Fact]
        public void LevelEndGoesIntoThePlayersData()
        {
            int used = 0;
            Player player = PlayerHandler.CreatePlayer("Anna", Gender.girl, false);
            // The card action runs once when the level starts and is then cleared.
            GameHandler.Instance.ActiveLevelCardAction = () => used++;
            SelectionDemo demo = Open(SceneName.SelectionDemo, BuildSelectionDemo);
            EngineHost.Run(0.5f);
            Assert.Equal(1, used);
            Assert.Null(GameHandler.Instance.ActiveLevelCardAction);
            Click(Item(demo, "top"));
            EngineHost.Run(1f);
            var result = player.playedLevels.Get("SelectionDemo").levelResults.Single();
            // One click on the right item gives 1 correct and 0 wrong.
            Assert.Equal(new[] { 1, 0 }, new[] { result.correct, result.wrong }.Select(n => (int)n));
            var files = new HashSet<FileInfo>();
            player.miniLogs.GetUnsynchedMiniLogFiles(files);
            // The unsynced mini-log file holds an archive with exactly one log for this level.
            ProtoMiniLog log = ProtoSerializer.DeserializeProtoObject<ProtoMiniLogArchive>(File.ReadAllBytes(files.Single().FullName)).miniLogs.Single();
            Assert.Equal("SelectionDemo", log.levelName);
            Assert.Equal("top", log.trials.Single().answer);
            Assert.True(log.trials[0].answerWasCorrect);
            // Level time is at least 300 ms and at least 100 ms below total game time.
            Assert.InRange(player.analysisData.TotalLevelTimeMS, 300, player.analysisData.TotalGameTimeMS - 100);
        }
    }
}
