/*
 * Tests the xMonoBehaviour helpers and the xAction, xActionParam, xActionObject and scene
 * components by stepping the engine loop by hand with Engine.Frame, RunFrames, RunFor and
 * RunUntil. Probe is the target that steps call; its members count calls or keep their arguments
 * so the asserts can read them back. Scene builds actions and steps. Each test starts with
 * Scene.Fresh, because the registry, the input switch, the editor flag and the platform are static
 * and some tests change them. Actions are set up while their object is inactive, so lifecycle
 * events only fire once they are configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaVik;
using UnityEngine;
using Xunit;

namespace AlsaVik.Tests
{
    /// <summary>
    /// Supplies a value for Enum parameters and for the Equal overload that compares Enum values.
    /// </summary>
    public enum Mood { Calm, Angry }

    /// <summary>
    /// Target component for steps and field access; each member records its call in a field that
    /// the asserts read.
    /// </summary>
    public class Probe : xMonoBehaviour
    {
        public int Score = 3;
        public string Label = "a";
        public bool Ready;
        public int Hits;
        public object[] Taken;

        public void Hit() { Hits++; }
        public bool IsReady() { return Ready; }
        public int Twice(int Value) { return Value * 2; }
        public void Keep(int Value) { Score = Value; }
        /// <summary>
        /// One parameter of every kind a step can carry; the arguments are stored in call order, so
        /// one array comparison checks that each slot kept its type and value.
        /// </summary>
        public void Take(bool B, sbyte S, long L, double D, string Text, Enum E, Color C, Rect R, Vector2 V2, Vector3 V3, Vector4 V4, Bounds Bo, AnimationCurve Curve, GameObject Go)
        {
            Taken = new object[] { B, S, L, D, Text, E, C, R, V2, V3, V4, Bo, Curve, Go };
        }
        /// <summary>
        /// Writes one line at each log level; the log test checks which of them reach the console
        /// and LogList, depending on xDebug.IsOutLog.
        /// </summary>
        public void Speak() { Log("hi", 1); Warning("careful"); Error("bad"); }
    }

    /// <summary>
    /// Sits between two Probes on one object, so a ComponentNameIndex of 1 has to skip it to reach
    /// the second Probe.
    /// </summary>
    public class Other : MonoBehaviour { }

    static class Scene
    {
        /// <summary>
        /// Engine.Reset runs first, then the switches that other tests turn off (input, editor
        /// mode, platform) are put back to their defaults.
        /// </summary>
        public static void Fresh()
        {
            Engine.Reset();
            xActionObject.ActiveInput = true;
            Application.isEditor = true;
            Application.platform = RuntimePlatform.LinuxEditor;
        }

        /// <summary>
        /// Member takes the form "Component/Member/(types)", so the component name is the text
        /// before the first slash, e.g. "Probe/Twice/(Int32)" gives "Probe". Initialize must come
        /// before the indexer writes, because it sizes the value slots from the member's signature;
        /// argument i then fills slot i.
        /// </summary>
        public static xActionParam Step(GameObject Target, string Member, params object[] Args)
        {
            xActionParam Param = new xActionParam { Target = Target, ComponentName = Member.Split('/')[0], MemberName = Member };
            Param.Initialize();
            for (int i = 0; i < Args.Length; i++) Param[i] = Args[i];
            return Param;
        }

        /// <summary>An action of the given type, set up before it wakes, with the steps given.</summary>
        public static xAction Action(xAction.eType Type, params xActionParam[] Steps)
        {
            // Inactive until the end, so Type, Cycle and Params are in place before the action's
            // Awake and OnEnable run.
            GameObject Go = new GameObject(Type.ToString());
            Go.SetActive(false);
            xAction Action = Go.AddComponent<xAction>();
            Action.Type = Type;
            // The timer test relies on this period: 0.35 s of running adds about three hits to the
            // three already counted, hence its range of 5 to 7.
            Action.Cycle = 0.1f;
            Action.Params.AddRange(Steps);
            // Activating last fires the action's awake and enable events with its full
            // configuration.
            Go.SetActive(true);
            return Action;
        }
    }

    public class MonoBehaviourTests
    {
        [Fact]
        public void FieldsByNameLogLinesAndChildren()
        {
            Scene.Fresh();
            GameObject Parent = new GameObject("Parent");
            Parent.layer = 5;
            Parent.transform.position = new Vector3(1, 2, 3);
            // The child is expected to take the parent's layer and world position as well as the
            // given name.
            Probe Probe = xMonoBehaviour.CreateChild<Probe>(Parent, "Child");
            Assert.Same(Parent.transform, Probe.transform.parent);
            Assert.Equal("Child", Probe.name);
            Assert.Equal(5, Probe.gameObject.layer);
            Assert.Equal(new Vector3(1, 2, 3), Probe.transform.position);

            // The indexer and SetValue go by field name; writing 12 into the string Label leaves
            // "b", GetValueString returns text, and an unknown name reads as null.
            Assert.Equal(3, Probe["Score"]);
            Probe["Score"] = 4;
            Probe.SetValue("Label", "b");
            Probe.SetValue("Label", 12);
            Assert.Equal("b", Probe.GetValue("Label"));
            Assert.Equal("4", Probe.GetValueString("Score"));
            Assert.Null(Probe.GetValue("Missing"));

            xMonoBehaviour.LogList.Clear();
            // With IsOutLog off, only warnings and errors reach the console and nothing is added
            // to LogList.
            string Quiet = Capture.Console(Probe.Speak);
            Assert.Empty(xMonoBehaviour.LogList);
            Assert.Contains("[Child] [Probe] [Speak] careful", Quiet);
            Assert.Contains("[Child] [Probe] [Speak] bad", Quiet);
            Assert.DoesNotContain("hi,1", Quiet);
            // With IsOutLog on, all three lines are kept in order, each prefixed by object,
            // component and method names, and the arguments are joined by commas: ("hi", 1)
            // becomes "hi,1". Resetting in finally keeps the static flag from leaking into other
            // tests.
            xDebug.IsOutLog = true;
            try { Capture.Console(Probe.Speak); }
            finally { xDebug.IsOutLog = false; }
            Assert.Equal(new[] { "[Child] [Probe] [Speak] hi,1", "[Child] [Probe] [Speak] careful", "[Child] [Probe] [Speak] bad" }, xMonoBehaviour.LogList);

            // The prefab overload clones field values and children: Score 9 and the "Sub" child
            // carry over, the component is a new instance, and the copy sits at the parent's world
            // position (1,2,3), not the prefab's local (7,7,7). Without a name, the clone keeps
            // the prefab's name.
            GameObject Prefab = new GameObject("Prefab", typeof(Probe));
            Prefab.GetComponent<Probe>().Score = 9;
            new GameObject("Sub").transform.parent = Prefab.transform;
            Prefab.transform.localPosition = new Vector3(7, 7, 7);
            Probe Copy = xMonoBehaviour.CreateChild<Probe>(Parent, Prefab, "Copy");
            Assert.Equal("Copy", Copy.name);
            Assert.Equal(9, Copy.Score);
            Assert.NotSame(Prefab.GetComponent<Probe>(), Copy);
            Assert.Equal(new Vector3(1, 2, 3), Copy.transform.position);
            Assert.NotNull(Copy.transform.FindChild("Sub"));
            Assert.Equal("Prefab", xMonoBehaviour.CreateChild(Parent, Prefab).name);
        }
    }

    public class ActionTests
    {
        [Fact]
        public void ActionsFireOnTheirLifecycleEvents()
        {
            Scene.Fresh();
            Probe Probe = new GameObject("Target").AddComponent<Probe>();
            // Count trace: creating the actions fires OnAwake and OnEnable (2), and the OnEnable
            // action is then found disabled. The first frame runs Start (3), deactivating fires
            // OnDisable (4), Destroy only takes effect at the next frame (4, then 5), and
            // re-enabling the OnEnable action fires it again (6).
            xAction.eType[] Types = { xAction.eType.OnAwake, xAction.eType.OnStart, xAction.eType.OnEnable, xAction.eType.OnDisable, xAction.eType.OnDestroy };
            Dictionary<xAction.eType, xAction> Actions = Types.ToDictionary(t => t, t => Scene.Action(t, Scene.Step(Probe.gameObject, "Probe/Hit/(null)")));
            Assert.Equal(2, Probe.Hits);
            Assert.False(Actions[xAction.eType.OnEnable].enabled);
            Engine.Frame();
            Assert.Equal(3, Probe.Hits);
            Actions[xAction.eType.OnDisable].gameObject.SetActive(false);
            Assert.Equal(4, Probe.Hits);
            UnityEngine.Object.Destroy(Actions[xAction.eType.OnDestroy].gameObject);
            Assert.Equal(4, Probe.Hits);
            Engine.Frame();
            Assert.Equal(5, Probe.Hits);
            Actions[xAction.eType.OnEnable].enabled = true;
            Assert.Equal(6, Probe.Hits);
        }

        [Fact]
        public void InputAndTimerActions()
        {
            Scene.Fresh();
            Probe Probe = new GameObject("Target").AddComponent<Probe>();
            xAction Click = Scene.Action(xAction.eType.OnClick, Scene.Step(Probe.gameObject, "Probe/Hit/(null)"));
            // An OnClick action ignores OnSelect, so only one hit is counted; the OnSelect and
            // OnHover actions each answer their own message.
            Click.SendMessage("OnClick");
            Click.SendMessage("OnSelect");
            Assert.Equal(1, Probe.Hits);
            Scene.Action(xAction.eType.OnSelect, Scene.Step(Probe.gameObject, "Probe/Hit/(null)")).SendMessage("OnSelect");
            Scene.Action(xAction.eType.OnHover, Scene.Step(Probe.gameObject, "Probe/Hit/(null)")).SendMessage("OnHover");
            Assert.Equal(3, Probe.Hits);
            // With ActiveInput off, clicks are ignored.
            xActionObject.ActiveInput = false;
            Click.SendMessage("OnClick");
            Assert.Equal(3, Probe.Hits);

            // Disabling the timer must stop further ticks, so the count holds over the next 0.25
            // s.
            xAction Timer = Scene.Action(xAction.eType.OnTimer, Scene.Step(Probe.gameObject, "Probe/Hit/(null)"));
            Engine.RunFor(0.35f);
            Assert.InRange(Probe.Hits, 5, 7);
            Timer.enabled = false;
            int Hits = Probe.Hits;
            Engine.RunFor(0.25f);
            Assert.Equal(Hits, Probe.Hits);
        }

        [Fact]
        public void StepsCallSetDelayLinkConditionAndFinish()
        {
            Scene.Fresh();
            // The components are Probe, Other and Probe; unless ComponentNameIndex is set, steps
            // reach the first Probe.
            GameObject Target = new GameObject("Target", typeof(Probe), typeof(Other), typeof(Probe));
            Probe First = Target.GetComponents<Probe>()[0], Second = Target.GetComponents<Probe>()[1];

            AnimationCurve Curve = new AnimationCurve();
            xActionParam Take = Scene.Step(Target, "Probe/Take/(Boolean,SByte,Int64,Double,String,Enum,Color,Rect,Vector2,Vector3,Vector4,Bounds,AnimationCurve,GameObject)",
                true, (sbyte)-3, 5L, 2.5, "text", Mood.Angry, new Color(1, 0, 0), new Rect(1, 2, 3, 4), new Vector2(1, 2), new Vector3(1, 2, 3), new Vector4(1, 2, 3, 4), new Bounds(Vector3.one, Vector3.one), Curve, Target);
            xActionParam Field = Scene.Step(Target, "Probe/Label", "set");
            xActionParam Twice = Scene.Step(Target, "Probe/Twice/(Int32)", 21);
            xActionParam Keep = Scene.Step(Target, "Probe/Keep/(Int32)", 0);
            // Slot 0 of Keep takes the result of step 2 (Twice, counting Take as 0), so Keep
            // receives Twice(21) = 42 instead of its own 0.
            Keep.Link[0] = 2;
            xActionParam Ready = Scene.Step(Target, "Probe/IsReady/(null)");
            xActionParam Guarded = Scene.Step(Target, "Probe/Hit/(null)");
            // Runs only when step 4 (IsReady) returns true. The first click is skipped, and the
            // second, sent after Ready is set, hits once.
            Guarded.Condition = 4;
            xActionParam Off = Scene.Step(Target, "Probe/Hit/(null)");
            // An inactive step is never run, so First.Hits stays at 1.
            Off.Active = false;
            xActionParam Later = Scene.Step(Target, "Probe/Hit/(null)");
            // Later and its copy target the second Probe after a 0.2 s delay, so Second has no
            // hits right after the clicks and four after 0.3 s (two steps times two clicks).
            // Finish then runs Keep(77) on the first Probe.
            Later.ComponentNameIndex = 1;
            Later.Delay = 0.2f;
            xAction Finish = Scene.Action(xAction.eType.OnClick, Scene.Step(Target, "Probe/Keep/(Int32)", 77));
            Later.Finish = Finish;

            // List order sets the indexes that Link and Condition refer to.
            xAction Action = Scene.Action(xAction.eType.OnClick, Take, Field, Twice, Keep, Ready, Guarded, Off, Later, new xActionParam(Later));
            Action.SendMessage("OnClick");
            First.Ready = true;
            Action.SendMessage("OnClick");
            Assert.Equal(new object[] { true, (sbyte)-3, 5L, 2.5, "text", Mood.Angry, new Color(1, 0, 0), new Rect(1, 2, 3, 4), new Vector2(1, 2), new Vector3(1, 2, 3), new Vector4(1, 2, 3, 4), new Bounds(Vector3.one, Vector3.one), Curve, Target }, First.Taken);
            Assert.Equal("set", First.Label);
            Assert.Equal(42, First.Score);
            Assert.Equal(1, First.Hits);
            Assert.Equal(0, Second.Hits);

            Engine.RunFor(0.3f);
            Assert.Equal(1, First.Hits);
            Assert.Equal(4, Second.Hits);
            Assert.Equal(77, First.Score);
        }

        [Fact]
        public void MemberListingSlotsAndParams()
        {
            Scene.Fresh();
            GameObject Target = new GameObject("Target", typeof(Probe));
            xActionParam Param = new xActionParam { Target = Target, ComponentName = "Probe" };
            // Names use the "Component/Member/(types)" form, include members inherited from
            // xMonoBehaviour, leave out Unity message methods, and come sorted; without a Target
            // the list is null.
            List<string> Names = Param.GetMemberInfos().Select(m => m.Name).ToList();
            Assert.Contains("Probe/Twice/(Int32)", Names);
            Assert.Contains("Probe/Hit/(null)", Names);
            Assert.Contains("Probe/Score", Names);
            Assert.Contains("xMonoBehaviour/GetValueString/(String)", Names);
            Assert.DoesNotContain(Names, n => n.Contains("/Start/") || n.Contains("/Awake/") || n.Contains("/Update/"));
            Assert.Equal(Names.OrderBy(n => n), Names);
            Assert.Null(new xActionParam().GetMemberInfos());

            Param.MemberName = "Probe/Take/(Boolean,SByte,Int64,Double,String,Enum,Color,Rect,Vector2,Vector3,Vector4,Bounds,AnimationCurve,GameObject)";
            Param.Initialize();
            // A method gets one slot per parameter: 14 objects, 14 Int32 entries, all links -1
            // (unlinked), and string slots null until written.
            Assert.Equal(14, Param.Objects.Length);
            Assert.All(Param.Link, l => Assert.Equal(-1, l));
            Assert.Equal(14, Param.Int32s.Length);
            Assert.Null(Param.Strings[4]);
            // SetParam and the indexer write typed values; GetParams returns the Int64 slot as
            // long, and an index past the last slot reads as null.
            Param.SetParam(1, (sbyte)-2);
            Param[3] = 1.5;
            Assert.Equal((sbyte)-2, Param.GetParam(1));
            Assert.Equal(1.5, Param[3]);
            Assert.IsType<long>(Param.GetParams()[2]);
            Assert.Null(Param.GetParam(14));
            // A field member takes a single value slot, so index 1 is already past the end.
            Param.MemberName = "Probe/Score";
            Param.Initialize();
            Assert.Equal(1, Param.Int32s.Length);
            Assert.Null(Param.Booleans);
            Assert.Null(Param.GetParam(1));
            // The copy constructor gives the copy its own arrays.
            xActionParam Copy = new xActionParam(Param);
            Assert.NotSame(Param.Int32s, Copy.Int32s);
            Assert.Equal(Param.MemberName, Copy.MemberName);
        }
    }

    public class ActionObjectTests
    {
        [Fact]
        public void RegistryPrefsLevelsAndItems()
        {
            Scene.Fresh();
            xActionObject Menu = new GameObject("Menu").AddComponent<xActionObject>();
            // Registering by object name lets lookups by name return the object or a component on
            // it; an unknown name gives null.
            Assert.Same(Menu.gameObject, xActionObject.GetActionObject("Menu"));
            Assert.Same(Menu, xActionObject.GetActionComponent<xActionObject>("Menu"));
            Assert.Null(xActionObject.GetActionComponent<xActionObject>("Nobody"));

            Assert.True(Menu.Equal(3, 3) && Menu.Equal("a", "a") && Menu.Equal(new Vector3(1, 2, 3), new Vector3(1, 2, 3)) && Menu.Equal((Enum)Mood.Calm, Mood.Calm));
            Assert.False(Menu.Equal(1.5f, 2.5f) || Menu.Equal(2UL, 3UL) || Menu.Equal(new Color(1, 1, 1), new Color(0, 0, 0)));

            Menu.SaveLocalString("name", "hero");
            Menu.SaveLocalInt("level", 4);
            Menu.SaveLocalFloat("speed", 1.5f);
            Assert.Equal("hero", Menu.LoadLocalString("name"));
            Assert.Equal(4, Menu.LoadLocalInt("level"));
            Assert.Equal(1.5f, Menu.LoadLocalFloat("speed"));
            // A key that was never saved reads back as an empty string.
            Assert.Equal("", Menu.LoadLocalString("never saved"));

            xAction Yes = Scene.Action(xAction.eType.OnClick), No = Scene.Action(xAction.eType.OnClick);
            // Whichever of Yes or No matches the comparison is activated and enabled, and the
            // other is deactivated.
            Menu.IsLocalData("name", "hero", Yes, No);
            Assert.True(Yes.gameObject.activeSelf && Yes.enabled);
            Assert.False(No.gameObject.activeSelf);
            Menu.IsLocalData("name", "villain", Yes, No);
            Assert.False(Yes.gameObject.activeSelf);
            Assert.True(No.gameObject.activeSelf && No.enabled);

            GameObject Item = new GameObject("Item", typeof(Probe));
            // Each AddItem clones Item under Menu, so three children exist; RemoveItem removes
            // every child named "Item" and leaves only "Other".
            Menu.AddItem(Item);
            Menu.AddItem(Item, "Other");
            Menu.AddItem(Item);
            Assert.Equal(3, Menu.transform.childCount);
            Menu.RemoveItem("Item");
            Assert.Equal("Other", Menu.transform.GetChild(0).name);
            Assert.Equal(1, Menu.transform.childCount);
            Menu.RemoveItems();
            Assert.Equal(0, Menu.transform.childCount);

            Menu.OpenURL("http://127.0.0.1/help");
            Menu.Quit();
            Assert.Equal("http://127.0.0.1/help", Application.openedURL);
            Assert.True(Application.quitRequested);
            // The level load happens on the next frame; it destroys Menu and takes it out of the
            // name registry.
            Menu.LoadLevel("Town");
            Engine.Frame();
            Assert.Equal("Town", Application.loadedLevelName);
            Assert.True(Menu == null);
            Assert.Null(xActionObject.GetActionObject("Menu"));
        }

        [Fact]
        public void TriggerSendsClicksThatHitItsCollider()
        {
            Scene.Fresh();
            // The camera is at the origin and the button's collider at depth 10, so a click at
            // screen point (640, 360) hits it and (100, 100) misses.
            new GameObject("Camera", typeof(Camera));
            GameObject Button = new GameObject("Button", typeof(Collider), typeof(xActionTrigger));
            Button.transform.position = new Vector3(0, 0, 10);
            Probe Probe = new GameObject("Target").AddComponent<Probe>();
            xAction Action = Button.AddComponent<xAction>();
            Action.Params.Add(Scene.Step(Probe.gameObject, "Probe/Hit/(null)"));

            // Two frames pass between press and release; the asserts expect one hit per click on
            // the collider, and none once ActiveInput is off.
            Action<Vector3> Click = Position => { Input.MoveMouse(Position); Input.PressMouse(); Engine.RunFrames(2); Input.ReleaseMouse(); };
            Click(new Vector3(640, 360, 0));
            Assert.Equal(1, Probe.Hits);
            Click(new Vector3(100, 100, 0));
            xActionObject.ActiveInput = false;
            Click(new Vector3(640, 360, 0));
            Assert.Equal(1, Probe.Hits);
        }

        [Fact]
        public void DragMovesTheCameraUnlessOverTheGUI()
        {
            Scene.Fresh();
            GameObject Eye = new GameObject("Eye", typeof(Camera));
            GameObject Gui = new GameObject("Gui", typeof(Camera));
            // The GUI camera sees only layer 5, which is the button's layer; the ground is on
            // layer 8, the mask given to the drag.
            Gui.GetComponent<Camera>().cullingMask = 1 << 5;
            GameObject Ground = new GameObject("Ground", typeof(Collider));
            Ground.layer = 8;
            Ground.transform.position = new Vector3(0, 0, 100);
            Ground.GetComponent<Collider>().size = new Vector3(100000, 100000, 1);
            GameObject Button = new GameObject("Button", typeof(Collider));
            Button.layer = 5;
            Button.transform.position = new Vector3(500, 0, 10);
            Button.GetComponent<Collider>().size = new Vector3(50, 50, 1);
            xDragCamera Drag = Eye.AddComponent<xDragCamera>();
            Drag.DragCamera = Eye.GetComponent<Camera>();
            Drag.GUICamera = Gui.GetComponent<Camera>();
            Drag.GroundLayerMask = 1 << 8;
            Engine.Frame();
            Action<Vector3, Vector3> Swipe = (From, To) => { Input.MoveMouse(From); Input.PressMouse(); Engine.Frame(); Input.MoveMouse(To); Engine.Frame(); Input.ReleaseMouse(); };

            // Moving the mouse by (+100, -30) pixels moves the camera the opposite way, by (-100,
            // +30). The target lies on the ground collider's near face: its centre at z 100 minus
            // half its depth of 1 gives 99.5.
            Swipe(new Vector3(640, 360, 0), new Vector3(740, 330, 0));
            Assert.Equal(new Vector3(-100, 30, 0), Eye.transform.position);
            Assert.Equal(new Vector3(-100, 30, 99.5f), Drag.CameraTargetPos);

            // This swipe starts at the button's screen position (640 + 500 = 1140), which the GUI
            // camera sees, so the camera stays put.
            Swipe(new Vector3(1140, 360, 0), new Vector3(1160, 380, 0));
            Assert.Equal(new Vector3(-100, 30, 0), Eye.transform.position);

            // With no GUI camera the main camera stands in, and the ground it sees is no GUI.
            Drag.enabled = false;
            Eye.AddComponent<xDragCamera>().GroundLayerMask = 1 << 8;
            Engine.Frame();
            Swipe(new Vector3(640, 360, 0), new Vector3(740, 330, 0));
            // The drag adds the same offset again: (-100, 30) becomes (-200, 60).
            Assert.Equal(new Vector3(-200, 60, 0), Eye.transform.position);
        }
    }

    public class SceneComponentTests
    {
        [Fact]
        public void AutoDestroyAndSplashesKeepTheirTime()
        {
            Scene.Fresh();
            // The spark should be gone after 0.15 s. The splash adds xDontDestroy and loads level
            // 1 on the first frame, which destroys Level but not the splash; the splash is only
            // gone between 0.15 and 0.4 s.
            xAutoDestroy Auto = new GameObject("Spark").AddComponent<xAutoDestroy>();
            Auto.LifeTime = 0.1f;
            GameObject Level = new GameObject("Level");
            xGUISplash Splash = new GameObject("Splash").AddComponent<xGUISplash>();
            Splash.DelayTime = 0.3f;
            Assert.NotNull(Splash.GetComponent<xDontDestroy>());
            Engine.Frame();
            Assert.True(Level == null);
            Assert.Equal(1, Application.loadedLevel);
            Assert.False(Splash == null);
            Engine.RunFor(0.15f);
            Assert.True(Auto == null);
            Assert.False(Splash == null);
            Engine.RunFor(0.25f);
            Assert.True(Splash == null);
        }

        /// <summary>
        /// Configured while inactive so ScaleType and BGImages are set before the component wakes;
        /// returns null when no GUITexture is created.
        /// </summary>
        static GUITexture SplashScreen(xSplashScreen.eScaleType Type, params Texture2D[] Images)
        {
            GameObject Go = new GameObject("SplashScreen");
            Go.SetActive(false);
            xSplashScreen Screen = Go.AddComponent<xSplashScreen>();
            Screen.ScaleType = Type;
            Screen.BGImages = Images;
            Go.SetActive(true);
            return Go.GetComponent<GUITexture>();
        }

        [Fact]
        public void SplashScreenScalesItsImage()
        {
            Scene.Fresh();
            Texture2D Image = new Texture2D(1024, 512);
            // The asserts imply a 1280x720 screen. Center keeps the image's size, ScaleToFit
            // scales up until one side meets the screen (1024x512 gives 1280x640, 512x512 gives
            // 720x720), and ScaleToFill stretches to 1280x720. Each inset is centred by offsetting
            // by half the size.
            Assert.Equal(new Rect(-512, -256, 1024, 512), SplashScreen(xSplashScreen.eScaleType.Center, Image).pixelInset);
            Assert.Equal(new Rect(-640, -320, 1280, 640), SplashScreen(xSplashScreen.eScaleType.ScaleToFit, Image).pixelInset);
            Assert.Equal(new Rect(-360, -360, 720, 720), SplashScreen(xSplashScreen.eScaleType.ScaleToFit, new Texture2D(512, 512)).pixelInset);
            GUITexture Fill = SplashScreen(xSplashScreen.eScaleType.ScaleToFill, Image);
            Assert.Equal(new Rect(-640, -360, 1280, 720), Fill.pixelInset);
            Assert.Same(Image, Fill.texture);
            xSplashScreen.Instance.Close();
            Engine.Frame();
            Assert.True(Fill == null);
            // With no images, a message containing "BGImages == 0" is logged and no GUITexture is
            // made.
            Assert.Contains("BGImages == 0", Capture.Console(() => Assert.Null(SplashScreen(xSplashScreen.eScaleType.Center))));
        }

        [Fact]
        public void RenderQueueModifiersUseOwnMaterials()
        {
            Scene.Fresh();
            Material Shared = new Material();
            GameObject One = new GameObject("One", typeof(Renderer));
            One.GetComponent<Renderer>().sharedMaterial = Shared;
            One.AddComponent<xRenderQueueModifier>().RenderQueue = 3000;
            GameObject Many = new GameObject("Many", typeof(xRenderQueueModifiers));
            for (int i = 0; i < 2; i++)
            {
                GameObject Child = new GameObject("Child" + i, typeof(Renderer));
                Child.GetComponent<Renderer>().sharedMaterial = Shared;
                Child.transform.parent = Many.transform;
            }
            Many.GetComponent<xRenderQueueModifiers>().RenderQueue = 4000;
            Engine.Frame();
            // Each modified renderer gets its own material instance, so the shared material keeps
            // 2000 while the instances take 3000 and 4000, and the two children do not share one.
            Material Own = One.GetComponent<Renderer>().material;
            Material[] Children = Many.GetComponentsInChildren<Renderer>().Select(r => r.material).ToArray();
            Assert.Equal(2000, Shared.renderQueue);
            Assert.Equal(3000, Own.renderQueue);
            Assert.Equal(new[] { 4000, 4000 }, Children.Select(m => m.renderQueue));
            Assert.NotSame(Children[0], Children[1]);
            UnityEngine.Object.Destroy(One);
            UnityEngine.Object.Destroy(Many);
            Engine.Frame();
            // Destroying the objects destroys their instance materials but not the shared one.
            Assert.True(Own == null && Children[0] == null && Children[1] == null);
            Assert.False(Shared == null);
        }

        [Fact]
        public void FlickerEvaluatesItsCurveEachFrame()
        {
            Scene.Fresh();
            xGUIFlicker Flicker = new GameObject("Flicker").AddComponent<xGUIFlicker>();
            // Without a curve, the first frame logs a NullReferenceException; with one set, three
            // frames log nothing.
            Assert.Contains("NullReferenceException", Capture.Console(Engine.Frame));
            Flicker.Animation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1), new Keyframe(2, 0));
            Assert.Equal("", Capture.Console(() => Engine.RunFrames(3)));
        }

        [Fact]
        public void AssetCacheCountsReferencesAndDropsIdleEntries()
        {
            Scene.Fresh();
            new GameObject("Cache").AddComponent<xAssetCache>();
            Texture2D Asset = new Texture2D(2, 2);
            // A second Add under the same key raises the count to 2 and keeps the first asset.
            xAssetCache.Instance.Add("a", Asset);
            xAssetCache.Instance.Add("a", new Texture2D(4, 4));
            Assert.Equal(2, xAssetCache.Instance.Get("a").RefCount);
            Assert.Same(Asset, xAssetCache.Instance.Get("a").Asset);
            xAssetCache.Instance.Remove("a");
            // Removes drop the count to 0; removing an unknown key is ignored.
            xAssetCache.Instance.Remove("a");
            xAssetCache.Instance.Remove("unknown");
            Assert.Equal(0, xAssetCache.Instance.Get("a").RefCount);
            // An entry with no references survives 9.5 s of idling but is gone, and its asset
            // destroyed, by 10.2 s.
            Engine.RunFor(9.5f);
            Assert.NotNull(xAssetCache.Instance.Get("a"));
            Engine.RunFor(0.7f);
            Assert.Null(xAssetCache.Instance.Get("a"));
            Assert.True(Asset == null);
        }
    }

    public class AndroidTests
    {
        public class Connector : xAndroidConnector
        {
            public List<string> Unasked = new List<string>();
            /// <summary>
            /// Records sends and receipts that have no callback waiting, as "key:param,param".
            /// </summary>
            protected override void OnAndroid(string Key, params string[] Params) { Unasked.Add(Key + ":" + string.Join(",", Params)); }
        }

        [Fact]
        public void EditorLoopsBackAndDeviceGetsTheCall()
        {
            Scene.Fresh();
            Connector Android = new GameObject("x").AddComponent<Connector>();
            // The connector renames its object to "AndroidConnector".
            Assert.Equal("AndroidConnector", Android.name);
            string[] Answer = null;
            // In the editor, Send returns the parameters straight to the callback; with no
            // callback the message goes to OnAndroid. OnRecv splits the key from the parameters at
            // "¡".
            Android.Send("login", Params => Answer = Params, "id", "pw");
            Assert.Equal(new[] { "id", "pw" }, Answer);
            Android.Send("push", null, "hello");
            Assert.Equal("push:hello", Assert.Single(Android.Unasked));
            Android.OnRecv("login¡again");
            Assert.Equal(new[] { "push:hello", "login:again" }, Android.Unasked);

            // Off the editor, Send calls into Java and the callback waits for OnRecv, so Answer
            // keeps its earlier value.
            Application.isEditor = false;
            AndroidJavaObject.Calls.Clear();
            Android.Send("buy", Params => Answer = Params, "gem");
            Assert.Equal(new[] { "com.unity3d.player.UnityPlayer.currentActivity.OnUnity(buy,gem)" }, AndroidJavaObject.Calls);
            Assert.Equal(new[] { "id", "pw" }, Answer);
            // A callback that asks again with its own key is answered by the next reply.
            Android.Send("poll", Params => Android.Send("poll", Again => Answer = Again));
            // "wait" answers the first callback, which registers the second; "done" then answers
            // that one.
            Android.OnRecv("poll¡wait");
            Android.OnRecv("poll¡done");
            Assert.Equal(new[] { "done" }, Answer);
            Application.isEditor = true;
        }
    }
}
