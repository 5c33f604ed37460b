/*
 * Tests the mouse input path. TouchReader turns mouse state into touches, and TouchHandler
 * raycasts them through the cameras and sends enter, over, down, up, click and drag events to the
 * EventDispatcher of the object hit. The tests also check the cursor type, drag thresholds, camera
 * priority, input blocking by dialogs and modal objects, MouseDragger2's joint-based pulling and
 * LogCallbackHandler. MakeTarget hooks every mouse event into the shared log. Log then returns and
 * clears what arrived since the last call. Mouse and Button change the input and step two frames.
 */
using System.Collections.Generic;
using System.Reflection;
using QuateVia.game;
using QuateVia.ui;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests.Input
{
    public class InputTests : EngineTest
    {
        /// <summary>
        /// Filled by the listeners added in Listen and emptied by each call to Log.
        /// </summary>
        readonly List<string> log = new List<string>();

        // Two frames: TouchHandler may update before TouchReader and then sees the touches a frame late.
        static void Step()
        {
            EngineHost.Frame();
            EngineHost.Frame();
        }

        static void Mouse(float x, float y)
        {
            EngineHost.SetMousePosition(new Vector2(x, y));
            Step();
        }

        static void Button(bool pressed)
        {
            EngineHost.SetMouseButton(0, pressed);
            Step();
        }

        static Camera MakeCamera(float depth, int mask)
        {
            Camera camera = new GameObject("camera" + depth).AddComponent<Camera>();
            camera.orthographic = true;
            camera.depth = depth;
            camera.cullingMask = mask;
            // The camera looks along +z at targets on z = 0. Judging by the dragger test, the view
            // is 72 pixels per world unit, so screen x 1000 is 5 units right of the centre at 640.
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        // A unit box at the screen's centre whose mouse events are logged as name + event.
        GameObject MakeTarget(string name, float z = 0, int layer = 0)
        {
            GameObject go = new GameObject(name);
            go.layer = layer;
            go.transform.position = new Vector3(0, 0, z);
            go.AddComponent<BoxCollider>();
            Listen<MouseEnterEvent>(go);
            Listen<MouseOverEvent>(go);
            Listen<MouseExitEvent>(go);
            Listen<MouseDownEvent>(go);
            Listen<MouseUpEvent>(go);
            Listen<MouseClickedEvent>(go);
            Listen<MouseDragStartedEvent>(go);
            Listen<MouseDragUpdateEvent>(go);
            Listen<MouseDragEndedEvent>(go);
            return go;
        }

        void Listen<T>(GameObject go) where T : MouseEvent
        {
            // The event type name is shortened, so "a" receiving MouseEnterEvent logs "aEnter".
            go.AddEventListener<T>(e => log.Add(e.target.name + typeof(T).Name.Replace("Mouse", "").Replace("Event", "")));
        }

        string Log()
        {
            string s = string.Join(" ", log);
            log.Clear();
            return s;
        }

        [Fact]
        public void TouchReaderTurnsTheMouseIntoTouches()
        {
            TouchReader reader = new GameObject("reader").AddComponent<TouchReader>();
            // The private count is read on each callback; only the first touchCount entries of the
            // array are logged.
            FieldInfo count = typeof(TouchReader).GetField("touchCount", BindingFlags.Static | BindingFlags.NonPublic);
            reader.TouchChangeObservers += touches =>
            {
                for (int i = 0; i < (int)count.GetValue(null); i++)
                {
                    log.Add(touches[i].fingerId + "" + touches[i].phase);
                }
                log.Add("|");
            };
            EngineHost.SetMousePosition(new Vector2(10, 10));
            EngineHost.Frame();
            EngineHost.SetMouseButton(0, true);
            EngineHost.Frame();
            EngineHost.Frame();
            EngineHost.SetMousePosition(new Vector2(30, 10));
            EngineHost.Frame();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
            EngineHost.Frame();
            // The hover touch is finger 0. The pressed button appears alongside it as finger 2 and
            // goes through Began, Stationary, Moved and Ended, while finger 0 keeps reporting.
            Assert.Equal("0Moved | 0Moved 2Began | 2Stationary | 2Moved | 2Ended 0Moved | 0Stationary |", Log());
        }

        [Fact]
        public void TouchHandlerSendsHoverPressAndClickToTheObjectUnderTheMouse()
        {
            // Mask -1 renders every layer.
            MakeCamera(0, -1);
            GameObject a = MakeTarget("a");
            EventDispatcher dispatcher = a.GetComponent<EventDispatcher>();
            Mouse(640, 360);
            Assert.Equal("aEnter aOver", Log());
            Assert.Equal(MouseCursorManager.CursorType.HIGHLIGHT, MouseCursorManager.cursorType);
            Button(true);
            // The press re-sends Enter and Over before Down.
            Assert.Equal("aEnter aOver aDown", Log());
            Assert.True(TouchHandler.Instance.IsPressed(dispatcher));
            // The press frame itself shows DEFAULT_CLICK; from the next, the press began inside.
            EngineHost.Frame();
            Assert.Equal(MouseCursorManager.CursorType.HIGHLIGHT_CLICK, MouseCursorManager.cursorType);
            Button(false);
            // A release inside the box gives Up and Clicked, followed by a fresh Exit and Over.
            Assert.Equal("aUp aClicked aExit aOver", Log());
            Assert.False(TouchHandler.Instance.IsPressed(dispatcher));
            // Five units out is off the unit box, so only Exit follows.
            Mouse(1000, 360);
            Assert.Equal("aExit", Log());
            Assert.Equal(MouseCursorManager.CursorType.DEFAULT, MouseCursorManager.cursorType);

            // Destroyed, it is unregistered.
            Object.Destroy(a);
            Mouse(640, 360);
            Assert.Equal("", Log());
        }

        [Fact]
        public void MouseDragger2PullsTheBodyUnderTheMouseUntilRelease()
        {
            MakeCamera(0, -1);
            // With the dragger present, a press over any rigidbody grabs it.
            new GameObject("dragger").AddComponent<MouseDragger2>();
            GameObject body = new GameObject("body");
            body.AddComponent<BoxCollider>();
            body.AddComponent<Rigidbody>().useGravity = false;
            EngineHost.SetMousePosition(new Vector2(640, 360));
            EngineHost.SetMouseButton(0, true);
            EngineHost.Frame();
            ConfigurableJoint joint = body.GetComponent<ConfigurableJoint>();
            Assert.Equal(50f, joint.xDrive.positionSpring);
            Assert.True(joint.connectedBody.isKinematic);
            Transform target = joint.connectedBody.transform;
            // The joint's kinematic target starts at the hit point on the box's front face, z =
            // -0.5, with a spring of 50.
            Assert.Equal(new Vector3(0, 0, -0.5f), target.position);
            // A second button pressed over empty space keeps the grab distance.
            EngineHost.SetMousePosition(new Vector2(1000, 360));
            EngineHost.SetMouseButton(1, true);
            Step();
            // The target follows the mouse to x = 5 and keeps the same depth.
            Assert.Equal(new Vector3(5, 0, -0.5f), target.position);
            EngineHost.Run(1.5f);
            Assert.InRange(body.transform.position.x, 4f, 6f);
            // After 1.5 seconds the spring has pulled the body near x = 5, and y stays 0 because
            // gravity is off.
            Assert.Equal(0f, body.transform.position.y);
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
            // Releasing button 0 removes both the joint and its target.
            Assert.True(body.GetComponent<ConfigurableJoint>() == null && target == null);

            // MouseDragger's handlers make its object an event target.
            Assert.NotNull(new GameObject("m").AddComponent<MouseDragger>().GetComponent<EventDispatcher>());
        }

        [Fact]
        public void LogCallbackHandlerForwardsEachMessageOnceUntilUnregistered()
        {
            Application.LogCallback callback = (message, stack, type) => log.Add(message);
            LogCallbackHandler.RegisterLogCallback(callback);
            // The callback is registered twice, yet "one" is logged only once; after a successful
            // unregister, "two" is not logged at all.
            LogCallbackHandler.RegisterLogCallback(callback);
            Debug.Log("one");
            Assert.True(LogCallbackHandler.UnregisterLogCallback(callback));
            Debug.Log("two");
            Assert.Equal("one", Log());
        }

        [Fact]
        public void DragStartsPastTheThresholdOnOneAxisAndStopsTheClick()
        {
            MakeCamera(0, -1);
            MouseEvent started = null;
            GameObject a = MakeTarget("a");
            a.AddEventListener<MouseDragStartedEvent>(e => started = e);
            Mouse(640, 360);
            Button(true);
            // Clears the enter, over and down events of the press.
            Log();
            Mouse(644.9f, 364.9f);
            // A move of 4.9 pixels on both axes (about 6.9 diagonally) starts no drag, while 5.2
            // on x alone does, so the threshold is checked per axis.
            Assert.Equal("aOver", Log());
            Mouse(645.2f, 360);
            Assert.Equal("aOver aDragStarted", Log());
            Assert.Equal(new Vector2(645.2f, 360), started.touch.position);
            // The event carries both the current touch and the touch the drag started from.
            Assert.Equal(new Vector3(640, 360), started.drag.startedTouchDrag.position);
            Mouse(660, 360);
            Assert.Equal("aOver aDragUpdate", Log());
            Button(false);
            // A release after a drag sends DragEnded and no Clicked.
            Assert.Equal("aUp aExit aDragEnded aOver", Log());
        }

        [Fact]
        public void ADragLeavingItsObjectEndsThereWithItsCameraAndReleasesThePress()
        {
            Camera camera = MakeCamera(0, -1);
            GameObject a = MakeTarget("a");
            a.GetComponent<EventDispatcher>().clickable = false;
            // "b" sits at screen x 1000, where the drag below is released.
            MakeTarget("b").transform.position = new Vector3(5, 0, 0);
            MouseEvent ended = null;
            a.AddEventListener<MouseDragEndedEvent>(e => ended = e);
            Mouse(640, 360);
            Button(true);
            Mouse(1000, 360);
            Button(false);
            // The drag end is still sent to "a", with the camera used for the hit, and a's press
            // is released.
            Assert.Same(camera, ended.camera);
            Assert.False(TouchHandler.Instance.IsPressed(a.GetComponent<EventDispatcher>()));
        }

        [Fact]
        public void TheHigherCameraDepthWinsOverANearerHit()
        {
            // The depth-1 camera sees only layer 8, so it finds only "far" at z = 5. It still wins
            // over "near", which lies closer and is seen by the depth-0 camera.
            Camera top = MakeCamera(1, 1 << 8);
            MakeCamera(0, -1);
            MouseEvent entered = null;
            MakeTarget("near");
            MakeTarget("far", 5, 8).AddEventListener<MouseEnterEvent>(e => entered = e);
            Mouse(640, 360);
            Assert.Equal("farEnter farOver", Log());
            Assert.Same(top, entered.camera);
        }

        [Fact]
        public void NothingIsSentWhileInputIsIgnored()
        {
            MakeCamera(0, -1);
            MakeTarget("a");
            GUIHandler.ShowMessageDialog("Title", "text", DialogType.OK);
            Mouse(640, 360);
            // With a dialog open, no event is sent and the cursor type is NONE.
            Assert.Equal("", Log());
            Assert.Equal(MouseCursorManager.CursorType.NONE, MouseCursorManager.cursorType);
            GUIHandler.CloseDialog();
            Mouse(641, 360);
            // Once the dialog is closed, a one-pixel move is enough to send Enter and Over again.
            Assert.Equal("aEnter aOver", Log());

            TouchHandler.Instance.enableInputs = false;
            Button(true);
            Button(false);
            // With inputs disabled, neither the press nor the release produces events.
            Assert.Equal("", Log());

            // A modal object still hears a press and release off the UI.
            new GameObject("events").AddComponent<UnityEngine.EventSystems.EventSystem>();
            GUIHandler.ModalObject = new GameObject("popup");
            GUIHandler.ModalObjectListeners += () => log.Add("modal");
            Button(true);
            Button(false);
            // The press and release together add a single "modal" entry.
            Assert.Equal("modal", Log());
        }
    }
}
