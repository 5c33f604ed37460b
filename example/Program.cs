using System;
using System.Linq;
using System.Reflection;
using QuateVia;
using QuateVia.ingame;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Starts QuateVia in the engine stand-in and does the engine's part: builds the first scene with
/// Game, builds the scenes the game opens, runs frames, clicks as a person would and prints what
/// happens. It opens the SelectionDemo module's test level and plays it to its end.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();
        EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), () => { });
        EngineHost.RegisterScene(SceneName.SelectionDemo.ToString(), BuildSelectionDemo);

        new GameObject("Game").AddComponent<Game>();
        EngineHost.Frame();
        Console.WriteLine("Opened " + SceneManager.GetActiveScene().name);

        Player player = PlayerHandler.CreatePlayer("Example", Gender.girl, false);
        Console.WriteLine("New player " + player.playerName + " (" + player.playerID + ")");

        Game.Instance.ActivateModule(SceneName.SelectionDemo);
        EngineHost.Frame();
        Console.WriteLine("Opened " + SceneManager.GetActiveScene().name);
        SelectionDemo demo = UnityEngine.Object.FindObjectOfType<SelectionDemo>();

        string target = null;
        var clicked = new System.Collections.Generic.HashSet<BaseTrialObject>();
        demo.itemBehaviour.itemEvents.TrialSelectedEvent += (answer, correct) =>
            Console.WriteLine("Trial: target " + target + ", answer " + answer + ", " + (correct ? "right" : "wrong"));

        // Each trial: each distractor once, then the target, once the items can be clicked.
        for (float time = 0; time < 30 && player.playedLevels.Get("SelectionDemo") == null; time += 0.1f)
        {
            EngineHost.Run(0.1f);
            var items = demo.trialItemFactory.activeTrialObjects.Where(o => o.Clickable && !demo.trialBehaviour.trialAnimPlaying).ToList();
            if (items.Count > 0)
            {
                target = items.First(o => o.Item.isTarget).Item.loggingName;
                BaseTrialObject item = items.FirstOrDefault(o => !o.Item.isTarget && !clicked.Contains(o)) ?? items.First(o => o.Item.isTarget);
                clicked.Add(item);
                Click(item);
            }
        }

        var result = player.playedLevels.Get("SelectionDemo").levelResults.Last();
        Console.WriteLine("Level SelectionDemo ended: " + result.correct + " right, " + result.wrong + " wrong trials");
        EngineHost.Quit();
    }

    private static void Click(Component item)
    {
        EngineHost.SetMousePosition(item.transform.position);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Frame();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    /// <summary>
    /// The SelectionDemo scene: an event system, a canvas, the module with its item factory and
    /// the item prefab, a button with a text.
    /// </summary>
    private static void BuildSelectionDemo()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        RectTransform canvas = Ui("Canvas", null, 640, 360, 1280, 720);
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.SetActive(false);

        RectTransform item = Ui("Item", null, 0, 0, 100, 40);
        Button button = item.gameObject.AddComponent<Button>();
        button.targetGraphic = item.gameObject.AddComponent<Image>();
        UITrialObject itemPrefab = item.gameObject.AddComponent<UITrialObject>();
        itemPrefab.selectable = button;
        itemPrefab.text = Ui("Text", item, 0, 0, 100, 40).gameObject.AddComponent<TextMeshProUGUI>();
        EngineHost.MakePrefab(item.gameObject);

        RectTransform holder = Ui("Items", canvas, 0, 0, 800, 100);
        holder.gameObject.AddComponent<FlowLayoutGroup>();
        UIItemFactory factory = Ui("Factory", canvas, 0, 0, 0, 0).gameObject.AddComponent<UIItemFactory>();
        factory.gameObject.AddComponent<BaseTrialBehaviour>();
        factory.gameObject.AddComponent<BaseItemBehaviour>();
        SetField(factory, "itemPrefab", itemPrefab);
        SetField(factory, "activeTrialItemsHolder", holder);
        SelectionDemo demo = Ui("SelectionDemo", canvas, 0, 0, 0, 0).gameObject.AddComponent<SelectionDemo>();
        demo.trialItemFactory = factory;
        canvas.gameObject.SetActive(true);
    }

    private static RectTransform Ui(string name, Transform parent, float x, float y, float w, float h)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(w, h);
        return rect;
    }

    /// <summary>
    /// Sets a serialized field, as the engine does when it loads a scene.
    /// </summary>
    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
