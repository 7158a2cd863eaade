using System;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;
using surface;
using Graphics = bririlin.unity.ui.Graphics;

namespace system.form{
    /// <summary>
    /// Language choice button of the title. It names the language pack in use; each tap switches
    /// to the next of the packs the game ships (Language.GetSystemLanguagePackFiles: title, files,
    /// code), keeps the choice, and calls back so the screen can load its text again. Drawn and
    /// handled through the static members, as LoginForm's button.
    /// </summary>
    public class LanguageForm
    {
        public const int FORMID_LANGUAGE = 912;

        const int BUTTON_W = 120;
        const int BUTTON_H = 16;

        static Action changed_;

        /// <summary>
        /// [static]ボタン描画: centred on the screen, top at y. changed runs after a switch.
        /// </summary>
        public static void DrawButton(Graphics g, Action changed, int y)
        {
            changed_ = changed;
            string[][] packs = Language.GetSystemLanguagePackFiles();
            if (packs == null || packs.Length <= 1)
            {
                return;
            }
            int x = GameView.GetInstance().GetGameWidth() / 2;
            int i = GetCurrent(packs);
            g.PushOrigin(0, 0, false);
            g.DrawString(i < 0 ? packs[0][0] : packs[i][0], x, y, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_TOP);
            GameView.AddTouch(g, FORMID_LANGUAGE, x - BUTTON_W / 2, y, BUTTON_W, BUTTON_H, 1);
            g.PopOrigin();
        }

        /// <summary>
        /// [static]ボタン用のタッチイベント: false when the touch was the button's (the caller stops).
        /// </summary>
        public static bool OnTouchEvent(TouchEvent e)
        {
            TouchComponent component = e.component;
            if (component == null || component.id != FORMID_LANGUAGE || component.value != 1)
            {
                return true;
            }
            if (e.type == 1)
            {
                string[][] packs = Language.GetSystemLanguagePackFiles();
                if (packs != null && packs.Length > 0)
                {
                    int next = (GetCurrent(packs) + 1) % packs.Length;
                    if (Language.SetLanguagePack(packs[next][1]) && changed_ != null)
                    {
                        changed_();
                    }
                }
            }
            return false;
        }

        // The pack in use, by its files; -1 when none of the shipped packs is in use.
        static int GetCurrent(string[][] packs)
        {
            string file = Language.GetLanguagePackFile();
            for (int i = 0; i < packs.Length; i++)
            {
                if (packs[i][1] == file)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
