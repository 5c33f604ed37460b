/*
 * Checks trial rules and the level text format. One test plays a level with a practice trial and
 * checks that only the real trial feeds the results and mistake counts; the other parses a content
 * line full of escapes and markers and checks item types, sound names and the model item, plus
 * lookups on the built-in levels.
 */
using System.Collections.Generic;
using System.Linq;
using QuateVia.adaptation;
using QuateVia.ingame;
using QuateVia.levels;
using QuateVia.player;
using QuateVia.scene;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests.Trial
{
    public class TrialRuleTests : TrialTest
    {
        [Fact]
        public void PracticeThenWrongThenRightAndTheLastTrialEndsTheLevel()
        {
            // The level has two trials, "a | b" and "c | d"; practiceTrials=1 makes the first a
            // practice.
            GameHandler.Instance.SelectedLevel = GameLevels.Load("[Rules]\npracticeTrials=1\ninstruction=mop\na | b\nc | d").GetLevel("Rules", true);
            Player player = PlayerHandler.CreatePlayer("Anna", Gender.girl, false);
            SelectionDemo demo = Open(SceneName.SelectionDemo, BuildSelectionDemo);
            EngineHost.Run(0.4f);
            // Items are not yet shown at 0.4 s; they appear by 0.7 s.
            Assert.Empty(demo.trialItemFactory.activeTrialObjects);
            EngineHost.Run(0.3f);
            // A wrong then right answer in the practice trial leaves no trace in the results
            // checked at the end.
            Click(Item(demo, "b"));
            Click(Item(demo, "a"));
            EngineHost.Run(1f);
            Assert.False((bool)Get(demo, "levelEnded"));
            Click(Item(demo, "d"));
            // Two wrong clicks on "d" count as one mistake, keyed by the right item "c".
            Click(Item(demo, "d"));
            Click(Item(demo, "c"));
            EngineHost.Run(1f);
            Assert.True((bool)Get(demo, "levelEnded"));
            Assert.Equal(new Dictionary<string, int> { { "c", 1 } }, (Dictionary<string, int>)Get(demo, "itemMistakes"));
            var result = player.playedLevels.Get("Rules").levelResults.Single();
            // The real trial ends with 0 correct and 1 wrong because its first answer was wrong.
            Assert.Equal(new[] { 0, 1 }, new[] { result.correct, result.wrong }.Select(n => (int)n));
        }

        [Fact]
        public void ContentLinesEscapeAndMarkTheirItems()
        {
            // Backslash escapes "|", ",", "*", "[", "]" and "\"; "[s1]" names the item's sound,
            // "*" marks a preview, and items are split on unescaped ", " and " | ".
            var trial = adaptation.Trial.Parse(@"a\|b\,c\*[s1], d\[x\]*, e\\f | g", "snd");
            System.Func<string, TrialItem> item = name => trial.Items.Single(i => i.name == name);
            Assert.Equal(ItemType.TARGET, item("a|b,c*").itemType);
            Assert.Equal("snd/s1", item("a|b,c*").presetSoundName);
            // With no bracket, the sound name falls back to the item's own name under "snd";
            // originalIndex 1 is the position of "d[x]" on the line.
            Assert.Equal(new object[] { ItemType.PREVIEW, 1, "snd/d[x]" }, new object[] { item("d[x]").itemType, item("d[x]").originalIndex, item("d[x]").presetSoundName });
            Assert.Equal(ItemType.TARGET, item(@"e\f").itemType);
            Assert.Equal(ItemType.DISTRACTOR, item("g").itemType);
            // The model item comes last and joins the right and preview items' names with "|".
            Assert.Equal(@"a|b,c*|d[x]|e\f", trial.Items.Last().name);
            Assert.Equal(ItemType.MODEL, trial.Items.Last().itemType);
            Assert.Equal(2, trial.GetInstructionCount());
            GameLevel karaoke = GameLevels.Instance.GetLevel("Testing:KaraokeDialog", false);
            Assert.Equal("Dialog", karaoke.settings.moduleParams["TrialType"]);
            // A preview's RichText joins the text and its timing list with "|".
            Assert.Equal("Hi, how are you?|0.0,0.4,0.7,1.0", karaoke.CreateTrials()[0].Items.Single(i => i.itemType == ItemType.PREVIEW).RichText);
            // A level name that does not exist gives null rather than throwing.
            Assert.Null(GameLevels.Instance.GetLevel("None", false));
        }
    }
}
