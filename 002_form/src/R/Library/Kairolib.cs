using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using Assets.Scripts.data;
using UnityEngine;
using bririlin.common.cfg;

namespace R.Library
{
    /// <summary>
    /// リソースをここに登録してください
    /// </summary>
    public static class Kairolib
    {
        /// <summary>言語ボタン</summary>
        public const int BUTTON_LANGUAGE = 0;
        /// <summary>(通信)背景</summary>
        public const int CONNECTING_BG = 1;
        /// <summary>(通信)くるくる</summary>
        public const int CONNECTING_ANIM = 2;
        /// <summary>フキダシ</summary>
        public const int BALLOON = 3;
        /// <summary>通信ボタン</summary>
        public const int BUTTON_CANCEL = 4;
        /// <summary>全国ランキング</summary>
        public const int RANKING = 5;
        /// <summary>連携</summary>
        public const int LINKED = 6;
        /// <summary>未連携</summary>
        public const int UNLINKED = 7;

        /// <summary>言語ボタン</summary>
        public static Seb ButtonLanguage { get { return resource.seb[BUTTON_LANGUAGE]; } }
        /// <summary>(通信)背景</summary>
        public static Seb ConnectingBg { get { return resource.seb[CONNECTING_BG]; } }
        /// <summary>(通信)くるくる</summary>
        public static Seb ConnectingAnim { get { return resource.seb[CONNECTING_ANIM]; } }
        /// <summary>フキダシ</summary>
        public static Seb Balloon { get { return resource.seb[BALLOON]; } }
        /// <summary>通信ボタン</summary>
        public static Seb ButtonCancel { get { return resource.seb[BUTTON_CANCEL]; } }
        /// <summary>全国ランキング</summary>
        public static Seb Ranking { get { return resource.seb[RANKING]; } }
        /// <summary>連携</summary>
        public static Seb Linked { get { return resource.seb[LINKED]; } }
        /// <summary>未連携</summary>
        public static Seb Unlinked { get { return resource.seb[UNLINKED]; } }

        /// <summary>Seb(ゲームオブジェクト)を取得します</summary>
        public static Seb[] seb { get { return resource.seb; } }
        /// <summary>Image(スプライト)を取得します</summary>
        public static Image[] img { get { return resource.img; } }
        /// <summary>Sound(音声)を取得します</summary>
        public static SoundBase[] sound { get { return resource.sound; } }

        /// <summary>リソースマネージャー</summary>
        public static ResourceManager resource { get; set; }
    }
}
