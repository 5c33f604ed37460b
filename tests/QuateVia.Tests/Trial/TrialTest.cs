/*
 * Base class for trial module tests. Open registers an empty PlayerSelector scene and a scene that
 * builds an event system, a canvas and the module, then starts Game and switches to that module
 * over two frames. Ui and Add create rect objects under the canvas by default; Set and Get reach
 * private fields through reflection; ItemPrefab and Factory assemble the item prefab and item
 * factory a module needs. Click and Drag feed mouse positions and button states to EngineHost
 * frame by frame, and Item finds an active trial object by name for them.
 */
using System;
using System.Linq;
using System.Reflection;
using QuateVia.ingame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace QuateVia.Tests.Trial
{
    /// <summary>
    /// Starts the game and opens a trial module in a scene built as the engine's scene would hold it.
    /// </summary>
    public abstract class TrialTest : EngineTest
    {
        /// <summary>
        /// Set inside Open's scene builder and used by Ui as the default parent; before that it is
        /// null, so the canvas object itself is created at the root.
        /// </summary>
        private Transform canvas;

        protected T Open<T>(SceneName scene, Func<T> build) where T : BaseTrialGame
        {
            T module = null;
            // Game opens PlayerSelector first, so an empty builder stands in for that scene here.
            EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), () => { });
            EngineHost.RegisterScene(scene.ToString(), () =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                canvas = Ui("Canvas", null, 640, 360, 1280, 720);
                canvas.gameObject.AddComponent<Canvas>();
                canvas.gameObject.SetActive(false);
                module = build();
                canvas.gameObject.SetActive(true);
            });
            new GameObject("Game").AddComponent<Game>();
            EngineHost.Frame();
            Game.Instance.ActivateModule(scene);
            // The first frame loads PlayerSelector; after ActivateModule a second frame runs the
            // builder, which sets module, so module stays null if the scene never loads.
            EngineHost.Frame();
            return module;
        }

        /// <summary>
        /// A UI object, in the canvas by default (inactive, so no Awake, while the scene is built).
        /// </summary>
        protected RectTransform Ui(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent ?? canvas, false);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(w, h);
            return rect;
        }

        protected T Add<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40) where T : Component
        {
            return Ui(name, parent, x, y, w, h).gameObject.AddComponent<T>();
        }

        private static FieldInfo Field(object target, string name)
        {
            FieldInfo field = null;
            // Walks up the base types until a type declares the field; if no type does, type
            // becomes null and GetField throws a NullReferenceException.
            for (Type type = target.GetType(); field == null; type = type.BaseType)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return field;
        }

        protected static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        protected static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        /// <summary>
        /// The item prefab: a selectable of type S with an image and a text.
        /// </summary>
        protected T ItemPrefab<T, S>() where T : UITrialObject where S : Selectable
        {
            var item = Ui("Item", null);
            var selectable = item.gameObject.AddComponent<S>();
            selectable.targetGraphic = item.gameObject.AddComponent<Image>();
            var trialObject = item.gameObject.AddComponent<T>();
            trialObject.selectable = selectable;
            trialObject.text = Add<TextMeshProUGUI>("Text", item);
            // Returns the component on the prefab, which the factory clones for each item.
            return EngineHost.MakePrefab(item.gameObject).GetComponent<T>();
        }

        protected F Factory<F, B, I>(string name, Transform items, UITrialObject prefab) where F : UIItemFactory where B : BaseTrialBehaviour where I : BaseItemBehaviour
        {
            var factory = Add<F>(name, null);
            factory.gameObject.AddComponent<B>();
            factory.gameObject.AddComponent<I>();
            Set(factory, "itemPrefab", prefab);
            Set(factory, "activeTrialItemsHolder", items);
            // The layout group places the items, so each gets its own position for Click to aim
            // at.
            items.gameObject.AddComponent<FlowLayoutGroup>();
            return factory;
        }

        protected SelectionDemo BuildSelectionDemo()
        {
            var module = Add<SelectionDemo>("SelectionDemo", null);
            module.trialItemFactory = Factory<UIItemFactory, BaseTrialBehaviour, BaseItemBehaviour>("Items", Ui("Holder", canvas, 0, 0, 800, 100), ItemPrefab<UITrialObject, Button>());
            return module;
        }

        protected static BaseTrialObject Item(BaseTrialGame module, string name)
        {
            // First throws InvalidOperationException if no active item has that name.
            return module.trialItemFactory.activeTrialObjects.First(o => o.Item.name == name);
        }

        protected static void Click(Component target)
        {
            // One frame passes before the target's position is read, then press and release each
            // get a frame, and a final frame lets handlers finish.
            EngineHost.Frame();
            EngineHost.SetMousePosition(target.transform.position);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Frame();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
            EngineHost.Frame();
        }

        protected static void Drag(Component from, Component to)
        {
            // Only x and y are kept, so the mouse follows the objects' screen-plane position.
            Vector2 start = from.transform.position, end = to.transform.position;
            EngineHost.SetMousePosition(start);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Frame();
            // Moves halfway, then to the end, with a frame for each step; from (0, 0) to (100, 0)
            // the mouse goes to (50, 0), then to (100, 0).
            foreach (float f in new[] { 0.5f, 1f })
            {
                EngineHost.SetMousePosition(start + (end - start) * f);
                EngineHost.Frame();
            }
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
            EngineHost.Frame();
        }
    }
}
