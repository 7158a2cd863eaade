/*
 * Runs components and forms on the engine's simulated frame loop and checks what they log, the
 * order of form lifecycle calls, touch events reaching a surface, and the text drawn into a frame.
 * Each test resets global engine state first. Start builds a main camera, a Manager and an App
 * component that forwards every update and draw to the shared static App.Forms. After that, pushed
 * forms run each time Engine.Step advances a frame. Forms record their lifecycle calls in order,
 * so tests can compare exact sequences.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using Graphics = bririlin.unity.ui.Graphics;

namespace Program.Tests
{
    /// <summary>
    /// Every test here touches static engine state, so the shared "engine" collection keeps them
    /// from running in parallel.
    /// </summary>
    [Collection("engine")]
    public class UiFrameworkTests
    {
        [Fact]
        public void Test_script_copies_the_array_and_logs_the_untouched_original()
        {
            Engine.Reset();
            var lines = new List<string>();
            Debug.Logged += lines.Add;
            try
            {
                new GameObject("test").AddComponent<test>();
                Engine.Step(0.05f);
            }
            finally
            {
                // The handler is removed in finally so that a failing step cannot leave lines.Add
                // attached to the static event for later tests.
                Debug.Logged -= lines.Add;
            }
            // The exact logged line, including its "Warning: " prefix, must appear after the
            // single frame.
            Assert.Contains("Warning: iArr的值为2", lines);
        }

        // The tests below drive the framework (forms, touch, text layout) on the engine's frame
        // loop.
        class Manager : FormManagerBase { }

        class App : IApplication
        {
            /// <summary>
            /// The manager is static because the engine constructs App through AddComponent. Start
            /// therefore sets it before adding the component, and the constructor then calls
            /// Init(this).
            /// </summary>
            public static FormManagerBase Forms;
            public override FormManagerBase GetFormManager() => Forms;
            public App() { Init(this); }
            protected override void OnUpdate() => Forms.Execute();
            protected override void OnDraw() => Forms.OnDraw();
        }

        class CountForm : FormBase
        {
            /// <summary>
            /// Each lifecycle override appends its name here, keeping the order in which the
            /// manager called it.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Setting this to false makes Init report failure, which the manager answers by not
            /// keeping the form.
            /// </summary>
            public bool InitResult = true;
            public string Text;
            public CountForm(int id, string text = null) : base(id) { Text = text; }
            public override bool Init() { Calls.Add("Init"); return InitResult; }
            public override bool Update() { Calls.Add("Update"); return true; }
            public override void Draw(Graphics g) { Calls.Add("Draw"); if (Text != null) g.DrawString(Text, 10, 10); }
            public override bool Resume() { Calls.Add("Resume"); return true; }
            public override bool Finish() { Calls.Add("Finish"); return true; }
        }

        static Manager Start()
        {
            Engine.Reset();
            cfg.MyConfig.UNITY_EDITOR = true;
            // The camera is tagged so it can be found as the main camera.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<UnityEngine.Camera>();
            var m = new Manager();
            App.Forms = m;
            new GameObject("app").AddComponent<App>();
            return m;
        }

        [Fact]
        public void Pushed_form_is_updated_and_drawn_every_frame_and_its_text_reaches_the_frame()
        {
            var m = Start();
            var form = new CountForm(1, "lap 3/5");
            Assert.True(m.Push(form));
            for (int i = 0; i < 3; i++) Engine.Step(0.05f);

            // Init runs once, at the push, and each of the three frames then adds one Update
            // followed by one Draw.
            Assert.Equal(new[] { "Init", "Update", "Draw", "Update", "Draw", "Update", "Draw" }, form.Calls);
            Assert.Contains("lap 3/5", Engine.FrameText);
        }

        [Fact]
        public void Only_the_top_form_updates_and_popping_it_resumes_the_one_below()
        {
            var m = Start();
            var under = new CountForm(1);
            var top = new CountForm(2);
            m.Push(under);
            m.Push(top);
            Engine.Step(0.05f);
            // The covered form is drawn but never updated, because only the top form receives
            // Update.
            Assert.Equal(new[] { "Init", "Draw" }, under.Calls);

            Assert.True(top.Pop());
            Assert.Equal("Finish", top.Calls[^1]);
            // Popping finishes the top form first and then resumes the form below it, which
            // becomes the top again.
            Assert.Equal("Resume", under.Calls[^1]);
            Assert.Same(under, m.GetTopForm());
        }

        [Fact]
        public void Form_whose_Init_fails_is_not_kept_and_a_form_change_finishes_every_form()
        {
            var m = Start();
            var bad = new CountForm(1) { InitResult = false };
            // A failed Init makes Push return false and leaves the stack empty.
            Assert.False(m.Push(bad));
            Assert.Equal(0, m.GetFormsNum());

            var a = new CountForm(1);
            var b = new CountForm(2);
            m.Push(a);
            m.Push(b);
            var next = new CountForm(3);
            // Replacing the current form finishes both stacked forms and leaves only the new one
            // alive.
            m.ChangeCurrentForm(next, false);
            Assert.Equal("Finish", a.Calls[^1]);
            Assert.Equal("Finish", b.Calls[^1]);
            Assert.Equal(1, m.GetFormsNum());
            Assert.False(a.IsAlive());
            Assert.True(next.IsAlive());
        }

        class Pad : SurfaceBase
        {
            public readonly List<int> Events = new List<int>();
            /// <summary>
            /// The pad covers 640 by 960 from the origin, at a scale ratio of 100.
            /// </summary>
            public Pad() { SetLocation(0, 0); SetSize(640, 960); SetScaleRatio(100); }
            /// <summary>
            /// Only events on component id 3, the id ButtonForm registers, are recorded.
            /// </summary>
            protected override void OnTouchEvent(TouchEvent evt) { if (evt.component != null && evt.component.id == 3) Events.Add(evt.type); }
            public override void Draw(Graphics g) { }
            public override bool IsGameSurface() => true;
            public override void RotateClear() { }
        }

        class Surfaces : SurfaceManagerBase
        {
            public Surfaces(SurfaceBase s) { surfaceList_.Add(s); }
        }

        class ButtonForm : FormBase
        {
            public Pad Pad;
            public ButtonForm(Pad pad) : base(4) { Pad = pad; }
            /// <summary>
            /// A full-screen touch area with id 3 is registered again on every draw.
            /// </summary>
            public override void Draw(Graphics g) { Pad.AddTouchComponent(3, 0, 0, Screen.width, Screen.height, 0, null); }
        }

        [Fact]
        public void A_tap_on_a_forms_touch_area_comes_to_the_surface_as_press_and_click()
        {
            var m = Start();
            var pad = new Pad();
            m.Push(new ButtonForm(pad));
            Canvas.GetInstance().SetSurfaceManager(new Surfaces(pad));
            for (int i = 0; i < 12; i++) Engine.Step(0.05f);
            // The centre of the screen always lies inside the full-screen area. The release comes
            // on a later frame, and two further steps let the click arrive.
            Input.MouseDown(Screen.width / 2, Screen.height / 2);
            Engine.Step(0.05f);
            Input.MouseUp();
            Engine.Step(0.05f);
            Engine.Step(0.05f);

            Assert.Contains(TouchEvent.DOWN, pad.Events);
            Assert.Contains(TouchEvent.CLICK, pad.Events);
            // The press must be recorded before the click.
            Assert.True(pad.Events.IndexOf(TouchEvent.DOWN) < pad.Events.IndexOf(TouchEvent.CLICK));
        }

        [Fact]
        public void Marked_up_text_is_drawn_in_runs_and_lines()
        {
            var m = Start();
            var form = new MarkupForm();
            m.Push(form);
            Engine.Step(0.05f);
            Assert.Contains("red car", Engine.FrameText);
            Assert.Contains("next", Engine.FrameText);
            // No drawn run contains "<", so the markup tags are consumed rather than drawn as
            // text.
            Assert.DoesNotContain(Engine.FrameText, t => t.Contains("<"));
        }

        class MarkupForm : FormBase
        {
            public MarkupForm() : base(9) { }
            /// <summary>
            /// The colour tag wraps "red" and the br tag starts a second line, so "next" is drawn
            /// on its own line.
            /// </summary>
            public override void Draw(Graphics g) => TextLayout.Draw(g, "<co=255,0,0>red</co> car<br>next", 0, 0, 200, 40, Graphics.GetColorOfRGB(0, 0, 0));
        }
    }
}
