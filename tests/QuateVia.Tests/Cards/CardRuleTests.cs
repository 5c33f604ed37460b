/*
 * Checks three limits on card use: a second level card is refused while one is pending, a
 * distractor-disabling card counts only trials that show a distractor, and an avatar scaler is
 * refused while its scaling runs. Each test creates cards with NewCard, uses them through the card
 * button and moves the engine on by frames or seconds between asserts.
 */
using System;
using QuateVia.avatar;
using QuateVia.ingame;
using QuateVia.levelselector.map;
using QuateVia.scene;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests.Cards
{
    public class CardRuleTests : CardTest
    {
        [Fact]
        public void OnlyOneLevelCardCanBePending()
        {
            OpenMap();
            NewCard<HeadStartCardBehaviour>().Card.OnCardButtonClicked();
            // The first click leaves its action pending in GameHandler, and the refused second
            // card must not replace it.
            Action pending = GameHandler.Instance.ActiveLevelCardAction;
            HeadStartCardBehaviour second = NewCard<HeadStartCardBehaviour>();
            Assert.False(second.CanUse());
            second.Card.OnCardButtonClicked();
            EngineHost.Frame();
            Assert.Same(pending, GameHandler.Instance.ActiveLevelCardAction);
            // A used card is destroyed a frame later, but this refused card still exists.
            Assert.True(second != null);
        }

        [Fact]
        public void DisabledDistractorsCountOnlyTrialsThatHadOne()
        {
            SelectionDemo demo = Play("top[mop]", "hop[mop] | map", "top[mop] | map");
            DisableDistractorsCardBehaviour card = NewCard<DisableDistractorsCardBehaviour>();
            // One counted trial. The card stays through the first trial, which has no distractor,
            // and is gone after the second.
            card.durationInTrials = 1;
            card.disableDelay = 0.2f;
            EngineHost.Frame();
            card.Card.OnCardButtonClicked();
            Click(Item(demo, "top"));
            EngineHost.Run(1f);
            // The first trial had no distractor: the card goes on into the second
            Assert.True(card.Card.InUse);
            Assert.Equal(BaseTrialObject.TrialItemState.DISABLED, Item(demo, "map").ItemState);
            Click(Item(demo, "hop"));
            EngineHost.Run(1f);
            Assert.True(card == null);
            Assert.Equal(BaseTrialObject.TrialItemState.ENABLED, Item(demo, "map").ItemState);
        }

        [Fact]
        public void AvatarScalerRefusesASecondUseWhileActive()
        {
            OpenMap();
            AvatarScalerCardBehaviour first = NewCard<AvatarScalerCardBehaviour>(), second = NewCard<AvatarScalerCardBehaviour>();
            first.durationInMinutes = 0;
            first.Card.OnCardButtonClicked();
            Assert.False(second.CanUse());
            second.Card.OnCardButtonClicked();
            // Game holds a single scaler, so the refused click added none.
            Assert.Single(Game.Instance.GetComponents<TimedAvatarScaler>());
            EngineHost.Run(3.5f);
            // With zero minutes set, 3.5 seconds is enough for the first scaling to end.
            Assert.True(second.CanUse());
        }
    }
}
