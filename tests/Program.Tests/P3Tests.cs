using System;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The screens as FormManager runs them: the title's choices, a dialog over the grounds and a
    /// race started from the grounds.
    /// </summary>
    [Collection("engine")]
    public class P3Tests
    {
        const float Dt = 0.05f;

        /// <summary>Starts the application as the player does and runs frames until the title is up.</summary>
        static form.FormManager StartApp()
        {
            Engine.Reset();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Main").AddComponent<main.Main>();
            form.FormManager fm = form.FormManager.GetInstance();
            RunUntil(() => fm.GetTopForm() is form.TitleForm, 200);
            return fm;
        }

        static void RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Engine.Step(Dt);
            Assert.True(done());
        }

        /// <summary>Closes the dialog that stands over owner with the given answer.</summary>
        static void Answer(form.MyFormBase owner, form.SubForm dialog, int result)
        {
            owner.dialog_ = dialog;
            dialog.result_ = result;
            dialog.Pop();
        }

        [Fact]
        public void Title_team_made_in_the_new_game_dialog_opens_the_grounds()
        {
            form.FormManager fm = StartApp();
            var title = (form.TitleForm)fm.GetTopForm();
            var make = new form.SubForm(form.SubForm.TYPE_MAKE_TEAM);
            make.text_ = "Rennteam";
            make.owner_ = new game.Owner();
            make.human_ = new game.Human(1, 1000);
            title.Push(make);
            Answer(title, make, 1);

            RunUntil(() => fm.GetTopForm() is form.GameForm, 400);
            Assert.True(title.isNewGame_);
        }

        [Fact]
        public void Title_refused_new_game_stays_on_the_title()
        {
            form.FormManager fm = StartApp();
            var title = (form.TitleForm)fm.GetTopForm();
            var make = new form.SubForm(form.SubForm.TYPE_MAKE_TEAM);
            title.Push(make);
            Answer(title, make, 0);

            for (int i = 0; i < 50; i++) Engine.Step(Dt);
            Assert.IsType<form.TitleForm>(fm.GetTopForm());
            Assert.False(title.isNewGame_);
        }

        [Fact]
        public void Grounds_race_dialog_yes_travels_and_the_race_runs_to_its_result()
        {
            form.FormManager fm = StartApp();
            var title = (form.TitleForm)fm.GetTopForm();
            var make = new form.SubForm(form.SubForm.TYPE_MAKE_TEAM);
            make.owner_ = new game.Owner();
            make.human_ = new game.Human(1, 1000);
            title.Push(make);
            Answer(title, make, 1);
            RunUntil(() => fm.GetTopForm() is form.GameForm, 400);

            main.AppData apdat = main.AppData.GetInstance();
            form.GameForm grounds = apdat.frmGame_;
            apdat.save_.ints[24] = 0;
            form.SubForm ask = form.SubForm.MakeDialog("race?", form.SubForm.BUTTONSTR_HAI_IIE);
            ask.dialogId_ = 100;
            grounds.Push(ask);
            Answer(grounds, ask, 1);
            Engine.Step(Dt);
            Assert.Equal(3, grounds.state_);

            // The trip fades out after 150 frames and the race form takes over.
            RunUntil(() => fm.GetTopForm() is form.RaceForm, 400);
            // The race ends in the result pages and returns to the grounds.
            RunUntil(() => fm.GetTopForm() is form.GameForm && grounds.backRace_, 20000);
        }
    }
}
