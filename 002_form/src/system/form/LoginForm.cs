/*
 * Drives the account link button and the browser pages behind it. DrawButton and OnTouchEvent are
 * static. A tap creates a temporary LoginForm and starts CheckOpenPage on Main, which asks the
 * server for the stored user object id and then runs OpenMyPage or OpenLoginPage. A hold of more
 * than 5000 ms clears the stored id and opens the login page. Those coroutines send the id, the
 * PID and the friend id to the server, stop with an error dialog on any empty reply, and otherwise
 * open a URL built from the replies. The id and the local key live in PlayerPrefs under USR_OBJ_ID
 * and KEY.
 */
using System;
using System.Collections;
using bririlin.unity.ui;
using java.lang;
using main;
using bririlin.common.cfg;
using bririlin.unity.util;
using cfg;
using form;
using surface;
using static R.Library.Kairolib;
using UnityEngine;
using java.net;
using bririlin.unity.surface;
using Graphics = bririlin.unity.ui.Graphics;
using Canvas = bririlin.unity.ui.Canvas;

namespace system.form{
    public class LoginForm : MyFormBase
    {
        public const int FORMID_LOGIN = 911;

        public const int TYPE_MYPAGE = 0;
        public const int TYPE_LOGIN = 1;

        const int FILL_MARGIN_W = 4;
        const int FILL_MARGIN_H = 1;

        /// <summary>
        /// Selector sent as the second parameter of each getEncKeyOpenSSL.php call: 0 goes with the
        /// PID, 3 with the user object id and 4 with the friend id.
        /// </summary>
        public const string ENC_KEY_0 = "0";
        public const string ENC_KEY_1 = "1";
        public const string ENC_KEY_2 = "2";
        public const string ENC_KEY_3 = "3";
        public const string ENC_KEY_4 = "4";

        /// <summary>
        /// Codes appended to the server error dialog so each failing step can be told apart. E101
        /// and E102 mark the PID step in OpenLoginPage and OpenMyPage, E111 the user object id
        /// step, and E121 and E122 the friend id step in each.
        /// </summary>
        public const string ENC_PID_ERR_01 = "E101";
        public const string ENC_PID_ERR_02 = "E102";
        public const string ENC_USRID_ERR_01 = "E111";
        public const string ENC_FRIID_ERR_01 = "E121";
        public const string ENC_FRIID_ERR_02 = "E122";

        static string msg_ = string.Empty;

        internal IApplication app_;
        internal Main main_;
        internal FormManager formMan_;
        // ■■■■■ 変数 ■■■■■
        private string[] selectButtons_ = new string[] { "マイページ", "再ログイン" };
        private int select_;

        // [ロングタッチ初期化用]
        static long touchBegin_ = 0;

        /// <summary>
        /// Set to true just before a login or my page URL is opened, and back to false when
        /// GetUsrObjIdFromSrv finishes. Read through isOpenLoginPage.
        /// </summary>
        static bool flgLogin = false;

        // ■■■■■ メソッド ■■■■■
        // コンストラクタ
        public LoginForm()
            :
            base(FORMID_LOGIN)
        {

            // touchBegin_ is static, so creating any LoginForm clears a pending hold timestamp,
            // including the temporary forms OnTouchEvent creates.
            app_ = IApplication.GetCurrentApp();
            main_ = Main.GetInstance();
            formMan_ = FormManager.GetInstance();
            touchBegin_ = 0;
        }

        // 文字列化
        public override string ToString()
        {
            return "LoginForm";
        }

        public override bool Init()
        {

            base.Init();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            return true;
        }

        public override void Draw(Graphics g)
        {
        }

        public override bool Update()
        {

            return true;
        }

        /// <summary>
        /// [static]ボタン描画
        /// </summary>
        /// <param name="g">描画オブジェクト</param>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        /// <returns>void</returns>
        public static void DrawButton(Graphics g, int x, int y)
        {
            // Draws at origin 0, 0 with a 0.5 scale, picking the Linked or Unlinked sprite by
            // IsLogined. While the button is touched, a blend mode and an extra 1.1 scale are
            // pushed first and popped last, so the pushes and pops stay nested.
            GameView gameView = GameView.GetInstance();

            g.PushOrigin(0, 0, false);

            int id = 1;

            // ボタン押下時判定
            bool isEnter = gameView.CheckTouch((int) MyTouch.Type.LOGIN_BUTTON, id);

            int[] rectButton = Linked.GetSprite(0, 0);

            if (isEnter)
            {
                g.PushBlendMode(1, 255, 255, 255, 128);
                 g.PushMatrix(Matrix.ScaleTemporary(1.1f, 1.1f, 0, 0));
            }

            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));

            if (IsLogined())
            {
                Linked.Draw(g, x, y);
            }
            else
            {
                Unlinked.Draw(g, x, y);
            }

            g.PopMatrix();

            // After the pops, the touch area is registered with the sprite's offsets and size
            // halved to match the 0.5 scale. For example, a rect[4] of 200 gives an area 100 wide.
            if (isEnter)
            {
                g.PopMatrix();
                g.PopBlendMode();
            }

            // ボタン押下判定用
            GameView.AddTouch(g, (int) MyTouch.Type.LOGIN_BUTTON, x + rectButton[6] / 2, y + rectButton[7] / 2, rectButton[4] / 2, rectButton[5] / 2, id);

            g.PopOrigin();
        }

        /// <summary>
        /// [static]リンクボタン用のタッチイベント
        /// </summary>
        /// <param name="e">タッチイベント</param>
        /// <returns>真偽</returns>
        public static bool OnTouchEvent(TouchEvent e)
        {
            // Handles only the login button component with value 1, the id DrawButton registers.
            // It returns false for each of that button's cases except a completed reset, and true
            // for any other component.
            TouchComponent component = e.component;
            if (component.id == (int) MyTouch.Type.LOGIN_BUTTON && component.value == 1)
            {
                switch (e.type)
                {
                    case 0:
                         touchBegin_ = JSystem.CurrentTimeMillis();

                    return false;

                    // A temporary LoginForm supplies the instance fields the coroutine needs; Main
                    // runs the coroutine, because the form is not pushed here.
                    case 1:
                        // ログインフォーム
                        LoginForm dummy = new LoginForm();

                        // サーバーにusrObjIdを取得しに行く
                        // ①usrObjId取得されていたら、サーバー側でマイページの認証を行い、マイページを参照する
                        Main.GetInstance().StartCoroutine(dummy.CheckOpenPage());

                    return false;

                    // [長押し]
                    case 13:
                    // Resets only when case 0 has left a timestamp and more than 5000 ms have
                    // passed. touchBegin_ goes back to 0, so one hold triggers one reset. Clearing
                    // USR_OBJ_ID makes IsLogined false.
                    if (touchBegin_ > 0 && JSystem.CurrentTimeMillis() - touchBegin_ > 5000)
                    {
                        touchBegin_ = 0;

                        // アカウント連携IDのキー削除
                        PlayerPrefs.SetString("USR_OBJ_ID", string.Empty);

                        Log.Info("アカウント連携をリセットしました");

                        // ログインフォーム
                        LoginForm dummy3 = new LoginForm();

                        Main.GetInstance().StartCoroutine(dummy3.OpenLoginPage());


                        return true;
                    }
                    break;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// マイページを開くページチェック処理［ログイン前］
        /// </summary>
        /// <returns></returns>
        public IEnumerator CheckOpenPage()
        {
            // [エンコードキー]
            string enckey = GetKey();

            // サーバーにusrObjIdを取得しに行く
            yield return main_.StartCoroutine(GetUsrObjIdFromSrv(enckey));

            // [ログインチェック]
            // usrObjIdを取得できている場合
            if (IsLogined())
            {
                // マイページを展開
                main_.StartCoroutine(OpenMyPage());
            }
            else
            {            
                // Runs after GetUsrObjIdFromSrv has finished, so IsLogined reflects any id just
                // stored. The chosen page coroutine is started without waiting for it.
                Main.GetInstance().StartCoroutine(OpenLoginPage());
            }
        }

        /// <summary>
        /// Uses the key from GetKey, which is null until SetKey has stored one. The key goes into
        /// the URL without URL encoding, while the server replies are encoded.
        /// </summary>
        public IEnumerator OpenLoginPage()
        {
            // [エンコードキー]
            string enckey = GetKey();

            // [PID暗号化取得処理]
            string[] prm = new string[] { MyConfig.PID.ToString(), ENC_KEY_0 };
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", prm));

            // Each reply is read right after its server call completes and before the next call
            // starts. An empty reply shows an error dialog and ends the coroutine without opening
            // a page.
            string encPid = IApplication.GetRetOfSrvProc();

            // エラー表示
            if (string.Empty == encPid)
            {
                msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_01);
                formMan_.Push(SubForm.MakeDialog(msg_));
                yield break;
            }

            // [FriendId暗号化取得処理]
            string friId = BririlinService.GetInstance().GetFriendId();

            string[] prm2 = new string[] { friId, ENC_KEY_4 };
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", prm2));

            string encFriId = IApplication.GetRetOfSrvProc();

            // エラー表示
            if (string.Empty == encFriId)
            {
                msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_FRIID_ERR_01);
                formMan_.Push(SubForm.MakeDialog(msg_));
                yield break;
            }

            flgLogin = true;
            // [ログインページオープン]
            Canvas.OpenBrowser(Config.NUMB_SERVER
                + "html/login.html?keyword1=" + URLEncoder.Encode(encPid)
                + "&keyword2=" + enckey
                + "&keyword3=" + URLEncoder.Encode(encFriId));
        }

        /// <summary>
        /// マイページを開く処理［ログイン後］
        /// </summary>
        /// <returns></returns>
        public IEnumerator OpenMyPage()
        {
            // [エンコードキー]
            string enckey = GetKey();

            // [暗号化したunityId処理]
            string[] prm = new string[] { GetUsrObjId(), ENC_KEY_3 };
            // Follows the same steps as OpenLoginPage, with the stored user object id sent first.
            // The page opens on the account server with four parameters.
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", prm));

            string encUsrObjId = IApplication.GetRetOfSrvProc();

            // エラー表示
            if (string.Empty == encUsrObjId)
            {
                msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_01);
                formMan_.Push(SubForm.MakeDialog(msg_));
                yield break;
            }

            // [PID暗号化取得処理]
            string[] prm2 = new string[] { MyConfig.PID.ToString(), ENC_KEY_0 };
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", prm2));

            string encPid = IApplication.GetRetOfSrvProc();

            // エラー表示
            if (string.Empty == encPid)
            {
                msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_02);
                formMan_.Push(SubForm.MakeDialog(msg_));
                yield break;
            }

            // [FriendId暗号化取得処理]
            string friId = BririlinService.GetInstance().GetFriendId();

            string[] prm3 = new string[] { friId , ENC_KEY_4 };
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", prm3));

            string encFriId = IApplication.GetRetOfSrvProc();

            // エラー表示
            if (string.Empty == encFriId)
            {
                msg_ = LT("サーバーエラーが発生しました。") + StringUtil.Replace("\n(<0>)", ENC_FRIID_ERR_02);
                formMan_.Push(SubForm.MakeDialog(msg_));
                yield break;
            }

            flgLogin = true;
            // [マイページオープン]
            Canvas.OpenBrowser(Config.BRIRILIN_ACOUNT_SERVER
                + "mypage.php?keyword=" + URLEncoder.Encode(encUsrObjId)
                + "&keyword1=" + URLEncoder.Encode(encPid)
                + "&keyword2=" + enckey
                + "&keyword3=" + URLEncoder.Encode(encFriId));
        }

        /// <summary>
        /// アカウント連携IDをサーバー取得処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetUsrObjIdFromSrv(string key)
        {
            // サーバーからusrObjIdを取得
            string[] prm = new string[] { key };
            // Sends the local key. An empty reply leaves the stored USR_OBJ_ID unchanged, so an
            // existing link is kept.
            yield return main_.StartCoroutine(app_.DoProcOnSrv(Config.NUMB_SERVER + "getUsrObjId.php", prm));

            string usrObjId = IApplication.GetRetOfSrvProc();

            // ①テーブルにusrObjId-keyの組合せの登録がなければ、サーバーはstrに空文字を返すため上書きしない
            // ②keyの一致で戻ったUSR_OBJ_IDを取得
            if (string.Empty != usrObjId)
            {
                PlayerPrefs.SetString("USR_OBJ_ID", usrObjId);
            }

            // ログインページ表示FLGfalse
            flgLogin = false;

            if (Config.PRINT)
            {
                Log.Info("★" + usrObjId);
            }
        }

        //アカウント連携IDを取得する処理
        public static string GetUsrObjId()
        {
            IApplication app = IApplication.GetCurrentApp();

            // Reads through RunOnUiThread and casts the returned object. A missing key yields
            // null, which IsLogined treats like an empty id.
            return (string)app.RunOnUiThread(delegate()
            {
                return PlayerPrefs.GetString("USR_OBJ_ID",(string)null);
            }, true);
        }
        
        //アカウント連携IDが通しているか判断する処理
        public static bool IsLogined()
        {
            return !string.IsNullOrEmpty(GetUsrObjId());
        }

        //ログインページを開いたかの処理
        public static bool isOpenLoginPage()
        {
            return flgLogin;
        }

        //キーを取得する処理
        public static string GetKey()
        {
            // PlayerPrefs.GetString returns the null default when KEY has never been set, so
            // callers see null until SetKey runs.
            return PlayerPrefs.GetString("KEY", (string)null);
        }

        //キーを作成する処理
        public static void SetKey()
        {
            // Guid format N gives 32 hex digits without hyphens, and the first 12 are kept. For
            // example, a GUID starting abcdef012345 gives that key.
            PlayerPrefs.SetString("KEY", Guid.NewGuid().ToString("N").Substring(0, 12));
        }

        public override int GetTouchValue( int type, int index )
		{
			// Only the upper 16 bits of type are compared. For 1 << 17, which is 131072, select_
			// is returned; other types go to the base. SetTouchValue follows the same rule for
			// writing.
			type = (int)(type & 0xffff0000L);
			
			if (type != (1 << 17))
			{
				return base.GetTouchValue(type, index);
			}
			return select_;
		}
		
		public override void SetTouchValue( int type, int value )
		{
			type = (int)(type & 0xffff0000L);
			
			if (type != (1 << 17))
			{
				base.SetTouchValue(type, value);
				return;
			}
			select_ = value;
		}
    }
}
