/*
 * Opens the native share chooser with text, a URL and optionally a screenshot. Text goes through
 * Language.LT, with <br> turned into newlines. For a screenshot, the current surface is captured
 * and the returned relative file name is made absolute. A temporary GameObject then runs a
 * coroutine that waits for the file to exist, shows the chooser and destroys itself.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.form;
using bririlin.unity.native;

namespace bririlin.unity.util
{
    /// <summary>
    /// SNS共有ユーティリティ
    /// </summary>
    public static class SNSShareUtil
    {
        /// <summary>
        /// テキストをSNSで共有します。
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="url">URL</param>
        public static void ShareText(string text, string url)
        {
            // Null or empty text becomes an empty string without translation; otherwise a
            // translated "A<br>B" is passed on as "A\nB".
            text = string.IsNullOrEmpty(text) ?
                string.Empty : Language.LT(text).Replace("<br>", "\n");
            // url is not translated; only null becomes an empty string.
            url = string.IsNullOrEmpty(url) ? string.Empty : url;
            Share(text, url);
        }

        /// <summary>
        /// スクリーンショットをSNSで共有します。
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="url">URL</param>
        /// <param name="method">共通画像保存処理終了後に実行されるメソッド</param>
        public static void ShareScreenshot(string text, string url, OnCaptureCompleted method = null)
        {
            text = string.IsNullOrEmpty(text) ?
                string.Empty : Language.LT(text).Replace("<br>", "\n");
            url = string.IsNullOrEmpty(url) ? string.Empty : url;

            // The temporary capture directory is cleared before the new capture starts.
            BririlinPlugin.DeleteTmpCaptureDirectory();

            bool isOriginal = false;  // オリジナルサイズでキャプチャするか？
            FormManagerBase.GetInstance().Capture(
                SurfaceManagerBase.CurrentSurface,
                GetCaptureTables(),
                (files) =>
                {
                    // The optional callback runs before the file check, so it is called even when
                    // the capture returned no file.
                    if (method != null)
                    {
                        method();
                    }

                    if(files == null || files.Length == 0)
                    {
                        return;
                    }

                    // 相対パスで返ってくるので、絶対パスに変換しなければならない
                    string path = files[0];  // ファイル名を取り出す
                    string name = path;  // ファイル名を仮代入しておく
                    string sdpath = Application.persistentDataPath;
                    // Cuts persistentDataPath at "/Android" and appends a fixed folder, e.g.
                    // "/storage/emulated/0/Android/data/app/files" becomes "/storage/emulated/0/"
                    // plus that folder and files[0]. A path without "/Android" makes IndexOf
                    // return -1, and Substring then throws.
                    sdpath = sdpath.Substring(0, sdpath.IndexOf("/Android"));
                    sdpath += "/welmelia/";
                    name = sdpath + path;
                    if (Config.PRINT)
                    {
                        Log.Println("[SNSShareUtil.ShareScreenshot] textureUrl = " + name);
                    }

                    // Only files[0] is shared; any further returned files are ignored.
                    Share(text, url, name);
                },
                isOriginal,
                true);
        }

        /// <summary>
        /// テキスト・URL・画像をSNSで共有します。
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="url">URL</param>
        /// <param name="imagePath">画像ファイルパス</param>
        private static void Share(string text, string url, string imagePath = null)
        {
            // A static class cannot run coroutines, so a new GameObject with the empty
            // ShareBehaviour component hosts one. The coroutine destroys that object when it
            // finishes.
            GameObject go = new GameObject("SNSShare");
            SNSShareUtil.ShareBehaviour behaviour = go.AddComponent<SNSShareUtil.ShareBehaviour>();
            behaviour.StartCoroutine(Share(go, text, url, imagePath));
        }

        /// <summary>
        /// この関数は、テキスト・URL・画像をSNSで共有します。
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <param name="text">テキスト</param>
        /// <param name="url">URL</param>
        /// <param name="imagePath">画像ファイルパス</param>
        /// <returns>イテレータ戻り値</returns>
        private static IEnumerator Share(GameObject obj, string text,
            string url, string imagePath = null)
        {
            // スクリーンショットの保存処理が完了して
            // ファイルが作成されるのを待つ。
            if (imagePath != null)
            {
                // Checks once per frame, at end of frame, with no time limit. If the file never
                // appears, the loop and its host object stay alive.
                while (true)
                {
                    yield return new WaitForEndOfFrame();
                    if(File.Exists(imagePath))
                    {
                        break;
                    }
                }
                // ファイルが出来たことを確認して、1フレーム待つ。
                yield return new WaitForEndOfFrame();
            }

            // imagePath is null for text-only shares, so the chooser gets only text and URL.
            BririlinPlugin.ShowShareChooser(text, url, imagePath);
            Object.Destroy(obj);
        }

        /// <summary>
        /// キャプチャテーブルの要素を取得する。
        /// </summary>
        /// <returns>キャプチャテーブルの要素のリスト</returns>
        private static string[] GetCaptureTables()
        {
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();
            int canvasW = canvas.GetWidth();
            int canvasH = canvas.GetHeight();

            // One entry built from the canvas size, e.g. width 720 and height 1280 give
            // "720:1280,_share_screenshot".
            string[] captureTables = {
                canvasW + ":" + canvasH + ",_share_screenshot"
            };
            return captureTables;
        }

        /// <summary>
        /// 共有ビヘイビアー
        /// </summary>
        private class ShareBehaviour : MonoBehaviour
        {
            // NOP
        }

        /// <summary>
        /// 共通画像保存処理終了後に実行するデリゲート
        /// </summary>
        public delegate void OnCaptureCompleted();
    }
}
