/*
 * Builds screen components, starts the game and drives frames for screen tests. Ui gives each
 * public field of an engine component type a new child object under the component. StartGame
 * registers the caller's PlayerSelector builder before Game is created, and then runs one frame.
 * RunUntil runs frames until a condition holds, and fails the test if it never does.
 */
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests.Screens
{
    // Screens built as scenes hold them (inactive, then woken); tests call what their buttons call.
    public abstract class ScreenTest : EngineTest
    {
        // A new T under the parent; its fields of engine types get new children (a button for an object).
        protected static T Ui<T>(Component parent) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(parent ? parent.transform : null, false);
            T component = go.AddComponent<T>();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                // A GameObject field gets a child with a Button, and the field holds that child's
                // GameObject.
                Type type = field.FieldType == typeof(GameObject) ? typeof(Button) : field.FieldType;
                // Only fields whose type comes from another assembly than the field's class, such
                // as engine types, get a child. For example, a Text field named label gets a child
                // called "label" with a Text.
                if (field.DeclaringType.Assembly != type.Assembly && type.IsSubclassOf(typeof(Component)) && !type.IsAbstract)
                {
                    Component child = new GameObject(field.Name, typeof(RectTransform), type).GetComponent(type);
                    child.transform.SetParent(go.transform, false);
                    field.SetValue(component, type == field.FieldType ? child : (object)child.gameObject);
                }
            }
            return component;
        }

        protected static void StartGame(Action selectorScene)
        {
            EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), selectorScene);
            new GameObject("Game").AddComponent<Game>();
            EngineHost.Frame();
        }

        protected static void RunUntil(Func<bool> done)
        {
            // The loop sleeps 10 ms between frames. The assert fails on the 1001st check, after
            // 1000 frames.
            for (int i = 0; !done(); i++, Thread.Sleep(10))
            {
                Assert.True(i < 1000);
                EngineHost.Frame();
            }
        }
    }
}
