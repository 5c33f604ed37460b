/*
 * Tests UI effects using helpers from FxScene: curtains that move over time and jump when their
 * state is set, stars shown in turn with a dissolve and coin count, tutorial buttons that wait for
 * a prerequisite and a tutorial pointer, font cycling and resizing for TextMeshPro, and the
 * TextRenderer sizing, placing and wrapping calls.
 */
using System.Linq;
using QuateVia.player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static QuateVia.Tests.Effects.FxScene;
using State = CurtainAnimation.CurtainState;

namespace QuateVia.Tests.Ui
{
    public class UiEffectTests : EngineTest
    {
        /// <summary>
        /// With a transition of 10 on x and speed 5, a full move takes about 2 s: the checks find
        /// it still moving at 1.9 s and done at 2.1 s.
        /// </summary>
        private static CurtainAnimation Curtain(AudioClip sound)
        {
            var curtain = new GameObject("Curtain").AddComponent<CurtainAnimation>();
            curtain.transition = new Vector3(10, 0, 0);
            curtain.speed = 5;
            curtain.sound = sound;
            return curtain;
        }

        [Fact]
        public void CurtainsMoveWithOneSoundAndJumpWhenTheStateIsSet()
        {
            AudioClip sound = Clip("curtain");
            CurtainAnimation left = Curtain(sound), right = Curtain(sound);
            EngineHost.Run(0.1f);
            left.StartCoroutine(left.Open());
            right.StartCoroutine(right.Open());
            // Two curtains sharing one clip play it only once.
            Assert.Equal(1, Playing(sound));
            EngineHost.Run(1.9f);
            // State still reads CLOSED while the opening move runs; it changes only when the move
            // ends.
            Assert.True(left.IsAnimating && left.State == State.CLOSED);
            EngineHost.Run(0.2f);
            Assert.True(right.State == State.OPEN && right.transform.localPosition.x == 10);
            right.StartCoroutine(right.Close());
            EngineHost.Run(2.1f);
            Assert.True(right.State == State.CLOSED && right.transform.localPosition.x == 0);

            // Aborted mid-move: the curtain jumps, and the ended move does not set its state.
            right.StartCoroutine(right.Open());
            EngineHost.Run(1f);
            Assert.InRange(right.transform.localPosition.x, 1f, 9f);
            // Setting State stops the move and puts the curtain at that state's end position at
            // once.
            right.State = State.OPEN;
            Assert.True(!right.IsAnimating && right.transform.localPosition.x == 10);
            right.State = State.CLOSED;
            // After the later set to CLOSED, the aborted opening never sets OPEN.
            EngineHost.Run(2f);
            Assert.True(right.State == State.CLOSED && right.transform.localPosition.x == 0);
        }

        [Fact]
        public void StarsShowOneByOneAndTheRestDissolve()
        {
            var go = new GameObject("Stars");
            var audio = go.AddComponent<AudioSource>();
            audio.clip = Clip("star");
            var anim = go.AddComponent<StarsAnim>();
            anim.stars = Enumerable.Range(0, 3).Select(i => Add<MeshRenderer>(go, "Star").gameObject).ToArray();
            Animation[] shown = anim.stars.Select(s => s.AddComponent<Animation>()).ToArray();
            anim.dissolveStarMat = new Material((Shader)null);
            anim.coinCount = Add<TextMeshPro>(go, "Coins");
            anim.coinCount.gameObject.SetActive(false);
            EngineHost.Run(0.55f);
            // By 0.55 s the third star is dissolving while only the first star's animation plays.
            Assert.True(anim.stars[2].GetComponent<Dissolve>() != null && shown[0].isPlaying && !shown[1].isPlaying);
            EngineHost.Run(0.5f);
            Assert.True(audio.isPlaying && audio.pitch == 1f && shown[1].isPlaying);
            EngineHost.Run(0.5f);
            // Pitch goes from 1 to 1.1 by the next star, and _SliceAmount is mid-dissolve at about
            // 0.5.
            Assert.Equal(1.1f, audio.pitch, 0.001);
            Assert.InRange(anim.dissolveStarMat.GetFloat("_SliceAmount"), 0.4f, 0.6f);
            EngineHost.Run(1.1f);
            // The Dissolve component is removed once the dissolve finishes.
            Assert.Null(anim.stars[2].GetComponent<Dissolve>());
            anim.GiveCoins(30);
            Assert.True(anim.coinCount.text == "30" && anim.coinCount.gameObject.activeSelf);
        }

        /// <summary>
        /// Built inactive so key, prereqKey and the prefabs are set before TutorialButton wakes.
        /// </summary>
        private static GameObject Tutorial(TutorialKey key, TutorialKey prereq, out Button button)
        {
            var go = new GameObject(key.ToString());
            go.SetActive(false);
            button = Add<Button>(go, "Button");
            var tutorial = go.AddComponent<TutorialButton>();
            Set(tutorial, "key", key);
            Set(tutorial, "prereqKey", prereq);
            // The hand prefab is instantiated under the button object as "Hand(Clone)".
            Set(tutorial, "tutorialObjectPrefabs", new[] { EngineHost.MakePrefab(new GameObject("Hand")) });
            go.SetActive(true);
            return go;
        }

        private static bool Done(TutorialKey key)
        {
            return PlayerHandler.CurrentPlayer.progress.ListContains(ProgressID.playerTutorial, key);
        }

        [Fact]
        public void TutorialShowsWhenClickableAndUnlockedUntilClicked()
        {
            PlayerDataSaver.CreateInstance();
            PlayerHandler.CurrentPlayer = new Player(-1);
            GameObject first = Tutorial(TutorialKey.LevelSelector, TutorialKey.None, out Button button);
            GameObject second = Tutorial(TutorialKey.Avatar, TutorialKey.LevelSelector, out Button secondButton);
            EngineHost.Frame();
            GameObject hand = first.transform.Find("Hand(Clone)").gameObject;
            button.interactable = false;
            EngineHost.Frame();
            // The hand hides while its button cannot be clicked.
            Assert.False(hand.activeSelf);
            button.interactable = true;
            EngineHost.Frame();
            // The second waits for the first.
            Assert.True(hand.activeSelf && second.transform.Find("Hand(Clone)") == null);
            // Clicking the second button before its prerequisite is done records nothing, as the
            // Done checks show.
            secondButton.onClick.Invoke();
            button.onClick.Invoke();
            EngineHost.Frame();
            // Clicking the first button destroys its hand, removes the TutorialButton and records
            // the key.
            Assert.True(hand == null && first.GetComponent<TutorialButton>() == null);
            Assert.True(Done(TutorialKey.LevelSelector) && !Done(TutorialKey.Avatar));
            Assert.True(second.transform.Find("Hand(Clone)").gameObject.activeSelf);
            first = Tutorial(TutorialKey.LevelSelector, TutorialKey.None, out button);
            EngineHost.Frame();
            // A button for a key already done removes its TutorialButton at once and adds no hand,
            // so only the Button child remains.
            Assert.True(first.GetComponent<TutorialButton>() == null && first.transform.childCount == 1);

            var selection = new GameObject("Selection").AddComponent<TutorialSelection>();
            selection.target = new GameObject("Target").transform;
            selection.target.position = new Vector3(3, 4, 0);
            // With moveTime 1, the pointer stays hidden at 0.5 s and is shown with the selection
            // on the target at 1.1 s.
            selection.moveTime = 1;
            selection.pointer = Child(selection.target.gameObject, "Pointer");
            selection.pointer.SetActive(false);
            EngineHost.Run(0.5f);
            Assert.False(selection.pointer.activeSelf);
            EngineHost.Run(0.6f);
            Assert.True(selection.pointer.activeSelf && selection.transform.position == selection.target.position);
        }

        [Fact]
        public void FontsChangeInTurnAndTextsTakeTheSmallestSize()
        {
            var go = new GameObject("Texts");
            TextMeshPro[] texts = { Add<TextMeshPro>(go, "A"), Add<TextMeshPro>(go, "B") };
            texts[0].fontSize = 20;
            var change = go.AddComponent<FontChange>();
            var plain = ScriptableObject.CreateInstance<TMP_FontAsset>();
            plain.material = new Material((Shader)null);
            var holder = new FontChange.TMProHolder { font = ScriptableObject.CreateInstance<TMP_FontAsset>(), material = new Material(plain.material) };
            change.texts = texts;
            change.fonts = new[] { holder, new FontChange.TMProHolder { font = plain } };
            // Each call moves to the next font and wraps after the last: holder, plain, then
            // holder again.
            change.ChangeFont();
            Assert.True(texts.All(t => t.font == holder.font && t.fontMaterial == holder.material));
            change.ChangeFont();
            // A holder without a material leaves the text using its font's own material.
            Assert.True(texts.All(t => t.font == plain && t.fontMaterial == plain.material));
            change.ChangeFont();
            Assert.True(texts.All(t => t.font == holder.font));
            go.AddComponent<TMPResize>().Resize();
            // Both texts end at 20, the size of the smaller text.
            Assert.True(texts.All(t => t.fontSize == 20));
        }

        [Fact]
        public void TextRendererFitsPlacesAndWrapsText()
        {
            EngineHost.SetScreenSize(600, 600);
            float five = TextRenderer.GetTextSize(1, new[] { "ab", "abcde" }, null);
            // Size depends on the longest line: 5 characters give twice the size of 10.
            Assert.Equal(five, 2 * TextRenderer.GetTextSize(1, new[] { "abcdeabcde" }, null), 0.0001);
            var card = new GameObject("Card");
            card.AddComponent<MeshRenderer>();
            card.transform.localScale = new Vector3(4, 2, 1);
            var mesh = Add<TextMesh>(card, "Text");
            mesh.gameObject.AddComponent<MeshRenderer>();
            TextRenderer.DrawTextCentered(card, "hi", Color.red, 0.5f, null, 1f, 0.5f);
            Assert.True(mesh.text == "hi" && mesh.color == Color.red && mesh.font.name == "LiberationSans-Bold");
            Assert.Equal(new Vector3(2, 0, 0), mesh.transform.position);
            TextRenderer.ResetText(card);
            Assert.Equal("", mesh.text);
            var tmp = Add<TextMeshPro>(new GameObject("Label"), "Text");
            // SetText finds the TextMeshPro on a child and returns that child's object.
            Assert.Same(tmp.gameObject, TextRenderer.SetText(tmp.transform.parent.gameObject, "word"));
            Assert.Equal("word", tmp.text);

            // Font size 100: the stand-in makes a character 60 pixels wide, 0.6 units at size 1.
            var area = new GameObject("Area");
            TextRenderer.SetTextArea(area, "one two three\nfour five", Color.black, 1f, null, 0, 0, 5);
            // The given newline is kept, and "three" wraps onto its own line.
            Assert.Equal("one two\nthree\nfour five", area.GetComponentInChildren<TextMesh>().text);
        }
    }
}
