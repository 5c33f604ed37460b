/*
 * Uses each card type once and checks its effect. A head-start card answers the first words of the
 * next level, and a colour card unlocks a clothes colour and shows its effect. A coins card adds
 * coins by its curve, a distractor card fades a distractor for a set number of trials, and an
 * avatar scaler grows the head for a while. Map tests start with OpenMap, which makes player -1
 * current. Trial tests start with Play, which loads the given content lines into a SelectionDemo.
 */
using System.Linq;
using QuateVia.avatar;
using QuateVia.ingame;
using QuateVia.levelselector.map;
using QuateVia.player;
using QuateVia.scene;
using QuateVia.sound;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests.Cards
{
    public class CardUseTests : CardTest
    {
        [Fact]
        public void LevelCardAnswersTheFirstWordsOfTheNextLevel()
        {
            OpenMap();
            HeadStartCardBehaviour card = NewCard<HeadStartCardBehaviour>();
            // With one head-start word, the card answers the first trial, so the single click on
            // "hop" in the second trial finishes the two-trial level.
            card.headStartWords = 1;
            card.Card.OnCardButtonClicked();
            Assert.NotNull(GameHandler.Instance.ActiveLevelCardAction);
            EngineHost.Frame();
            // The used card is destroyed after one frame, but its action stays pending in
            // GameHandler until a level starts.
            Assert.True(card == null);

            SelectionDemo demo = Play("top[mop] | map", "hop[mop] | map");
            EngineHost.Run(1f);
            // Starting the level consumes the pending action.
            Assert.Null(GameHandler.Instance.ActiveLevelCardAction);
            Click(Item(demo, "hop"));
            EngineHost.Run(1f);
            Assert.True((bool)Get(demo, "levelEnded"));
        }

        [Fact]
        public void ColourCardUnlocksTheClothesColourWithItsEffect()
        {
            OpenMap();
            GameObject effect = new GameObject("Effect", typeof(RectTransform));
            effect.AddComponent<ColorUnlockEffectUGUI>().colorImage = effect.AddComponent<Image>();
            ClothesColorUnlock card = NewCard<ClothesColorUnlock>();
            // This card acts without a button click: one frame after setup, the effect shows the
            // card's icon colour and the id "red" is recorded.
            card.Card.prefabID = "red";
            card.GetComponent<CardIconColor>().iconColor = Color.red;
            card.unlockEffectPrefab = EngineHost.MakePrefab(effect);
            EngineHost.Frame();
            ColorUnlockEffectUGUI shown = Object.FindObjectOfType<ColorUnlockEffectUGUI>();
            Assert.Equal(Color.red, shown.Color);
            // The save is written first so that LoadFromFile(-1) reads the player OpenMap made
            // current.
            PlayerDataSaver.Instance.SaveToDisk();
            Assert.True(PlayerProgress.LoadFromFile(-1).ListContains(ProgressID.unlockedClothesColors, "red"));
            EngineHost.Run(2.5f);
            // The effect removes itself within 2.5 seconds, while the card itself stays.
            Assert.True(shown == null);
            Assert.True(card != null);
        }

        [Fact]
        public void CoinsCardAddsCoinsByItsCurve()
        {
            OpenMap();
            CoinsCard card = NewCard<CoinsCard>();
            // Both keys hold 0.5 with flat tangents, so every point on the curve is 0.5.
            card.distributionCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));
            card.Card.OnCardButtonClicked();
            // 5 + 0.5 * 95 = 52, in the shop's steps of 5
            Assert.Equal(50, PlayerHandler.CurrentPlayer.progress.coinCount);
        }

        [Fact]
        public void DisableDistractorsFadesADistractorUntilItExpires()
        {
            // The first line lists two items after the bar, and exactly one item ends up disabled.
            SelectionDemo demo = Play("top[mop] | map, hop", "top[mop] | map");
            DisableDistractorsCardBehaviour card = NewCard<DisableDistractorsCardBehaviour>();
            card.durationInTrials = 1;
            EngineHost.Frame();
            card.Card.OnCardButtonClicked();
            EngineHost.Run(2f);
            BaseTrialObject[] faded = demo.trialItemFactory.activeTrialObjects.Where(o => o.ItemState == BaseTrialObject.TrialItemState.DISABLED).ToArray();
            // After two seconds the disabled item has faded to alpha 0.
            Assert.Equal(0f, faded.Single().GetComponent<CanvasGroup>().alpha);
            Click(Item(demo, "top"));
            EngineHost.Run(1f);
            Assert.True(card == null);
        }

        [Fact]
        public void AvatarScalerGrowsTheHeadForAWhile()
        {
            Transform head = OpenMap();
            AvatarScalerCardBehaviour card = NewCard<AvatarScalerCardBehaviour>();
            card.targetBodyPart = AvatarBodyPart.Head;
            // 0.05 minutes is 3 seconds. With a 1-second transition, the head is at double scale
            // at 2 seconds and back to one by 5.5 seconds, and by then the scaler component has
            // been removed from Game.
            card.durationInMinutes = 0.05f;
            card.transitionDuration = 1;
            card.growSound = Resources.Load<AudioClip>("sound/click");
            card.Card.OnCardButtonClicked();
            // The grow sound starts on one of SoundEngine's sources at the moment of use.
            Assert.Contains(SoundEngine.Instance.GetComponents<AudioSource>(), s => s.clip == card.growSound && s.isPlaying);
            EngineHost.Run(2f);
            Assert.Equal(new Vector3(2, 2, 2), head.localScale);
            EngineHost.Run(3.5f);
            Assert.Equal(Vector3.one, head.localScale);
            Assert.True(Game.Instance.GetComponent<TimedAvatarScaler>() == null);
        }
    }
}
