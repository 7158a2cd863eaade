using System;
using System.IO;
using System.Threading;
using java.io;
using java.lang;
using java.util;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;
using UnityEngine;

namespace bririlin.unity.io
{
  /// <summary>
  /// Wraps one UnityEngine.WWW request at a time. Error state stays in fields after Connect throws,
  /// and callers read it back through the Get and Pop methods.
  /// </summary>
  public class HttpObject
  {
    protected UnityEngine.WWW http_;



    protected string errorUrl_;
    protected int errorCode_;
    protected string errorText_;
    protected string errorTextOrg_;
    protected Exception error_;

    protected bool askRetry_;
    protected bool interrupted_;

    public HttpObject(bool retryEnable = false)
    {
      this.IsRetryEnable = retryEnable;
    }


    internal bool IsRetryEnable { get; set; }





    /// <summary>
    /// Single-buffer form. The body after the status header is not split into length-prefixed
    /// parts, so element 0 holds the whole payload.
    /// </summary>
    public byte[] Connect(string url, byte[] send, bool check)
    {
      return this.Connect(url, send, check, false)[0];
    }

    /// <summary>
    /// The retry dialog appears only when the failed attempt set askRetry_, which happens for
    /// timeouts and transport errors with retry enabled. License failures, interrupts and error
    /// replies are rethrown at once.
    /// </summary>
    public byte[][] Connect(string url, byte[] send, bool check, Boolean split)
    {
      int count = 0;
      while (true)
      {
        try
        {
          return this._connect(url, send, check, split);
        }
        catch (Exception e)
        {
          if (this.askRetry_)
          {
            string title = Language.Japanese() ? "接続確認" : "Connection";
            string text = Language.Japanese() ? "ネットワーク接続に失敗しました。\n電波が無いか、通信が許可されていない可能性があります。"
                : "Failure to network connection. \nOr radio waves do not, there is a possibility that the communication is not permitted.";
            string buttons = Language.Japanese() ? "再接続,中止" : "Retry,Cancel";

            // Every dialog after the first waits half a second first, so repeated retries do not
            // fire back to back.
            if (count > 0)
              JThread.Sleep(500);
            bririlin.unity.ui.Dialog dlg = new bririlin.unity.ui.Dialog(3, title);
            dlg.SetText(text);
            dlg.SetButtons(buttons.Split(','));
            int ret = dlg.Show();
            // Button result 4 counts as Retry. Any other result falls through and rethrows the
            // last exception.
            if (ret == 4)
            {
              count++;
              continue;
            }
          }
          throw e;
        }
      }			// retry loop
    }

    private byte[][] _connect(string url, byte[] send, bool check, Boolean split)
    {
      // Cleared first, so an exception thrown before any request is made never brings up the retry
      // dialog.
      this.askRetry_ = false;

      if (url.IndexOf("get_score.php") != -1)
      {
        return new byte[][] { "OK\n0,0".GetBytes() };
      }

      // 初期化
      interrupted_ = false;			// 処理中断フラグ
      errorCode_ = 0;					// エラーコード
      errorText_ = null;				// エラーメッセージ
      errorTextOrg_ = null;			// エラーメッセージ
      errorUrl_ = null;				// エラーURL
      error_ = null;					// エラーオブジェクト

      byte[][] recv = null;
      int totalSize = 0;
      int recvSize = 0;





      // The license path never reaches the network. It either returns a fixed success body or
      // throws IOException with errorCode_ and errorText_ filled in.
      if (url.IndexOf("regist.php") != -1 /* 正規ライセンス認証有り */)
      {
        if (!Config.REGIST_ENABLE) return new byte[][] { "1\n100".GetBytes() };




        if (Config.BUILD_TYPE == 3)
        {
          int res = BririlinPlugin.LicenseCheck();
          Log.Info("★result" + res);

          switch (res)
          {
            case 1:           /* 制限解除 */
              return new byte[][] { "1\n100".GetBytes() };
            case 2:           /* リトライ */
              errorCode_ = -1;					/* エラーコード */
              errorText_ = BririlinPlugin.GetErrMsg(); /* ライセンス認証エラーメッセージ */
              break;
            case 3:           /* アプリ終了 */
              IApplication currentApp = IApplication.GetCurrentApp();
              bririlin.unity.form.FormManagerBase formMan = currentApp.GetFormManager();
              formMan.RemoveAllForms();
              currentApp.Terminate();
              break;
            default:          /* 期待外リターン値 */
              errorCode_ = -98;					/* エラーコード */
              errorText_ = BririlinPlugin.GetErrMsg(); /* ライセンス認証エラーメッセージ */
              break;
          }
          // Every non-success result of build type 3 ends here, including case 3 once Terminate
          // returns.
          errorTextOrg_ = this.errorText_;
          throw new System.IO.IOException();
        }


        int rslt = BririlinPlugin.LicenseCheck();
        if (rslt == 0 /* RESULT_OK */)
        {
          return new byte[][] { "1\n100".GetBytes() };
        }
        else
        {
          switch (rslt)
          {
            case 4: /* RESULT_DENIED */
              this.errorCode_ = -98;					/* エラーコード */
              this.errorText_ = Language.TranslateText("サーバーエラーが発生しました。", true);
              this.errorText_ += "\n";
              this.errorText_ += Language.TranslateText("認証に失敗しました。購入時のアカウントを設定し、電波状態を確認してください。", true);
              break;
            case 5: /* RESULT_RETRY */
            // 256 | 1 is 257, and it is handled the same as RESULT_RETRY.
            case (256 | 1):
              this.errorCode_ = -99;					/* エラーコード */
              this.errorText_ = Language.TranslateText("通信を許可し電波状態を確認して下さい。", true);
              this.errorText_ += "\n";
              this.errorText_ += Language.TranslateText("認証に失敗しました。購入時のアカウントを設定し、電波状態を確認してください。", true);
              break;
            default:
              this.errorCode_ = -1;					/* エラーコード */
              this.errorText_ = Language.TranslateText("認証に失敗しました。", true);
              this.errorText_ += "\n";
              this.errorText_ += Language.TranslateText("購入時のアカウントを設定し、電波状態を確認してください。", true);
              break;
          }
          // The link goes after a tab, so callers can split message and link on '\t'.
          if (errorText_ != null
              && Config.BUILD_TYPE != 2)
          {
            if (Language.Japanese())
              errorText_ += "\thttp://support.example/android/faq.html#licence";
            else {
              errorText_ += "\thttp://support.example/android/en/faq.html#licence";
            }
          }
          errorTextOrg_ = this.errorText_;
          throw new System.IO.IOException();
        }
      }
      if (url.IndexOf("NULLGWDOCOMO") != -1)
      {
        // インターネットに接続できませんでした。
        errorCode_ = -98;
        errorUrl_ = url;
        throw new System.IO.IOException();
      }




      // Appends a _ts parameter, so "x?a=1" becomes "x?a=1&_ts=" plus the timestamp, and "x"
      // becomes "x?_ts=" plus the timestamp.
      if (url.Contains("?"))
      {
        url = (url + "&" + this.GetTimeStampParam());
      }
      else
      {
        url = (url + "?" + this.GetTimeStampParam());
      }
      if (Config.TRACE_URL && Config.PRINT)
      {
        Log.Info("[URL] " + url);
      }

      // postに識別子をつける
      if (send != null && Config.POST_MARK)
      {
        var w = new ByteArrayOutputStream();
        StreamUtil.Write(w, send);
        StreamUtil.WriteInt(w, 1234567890);
        send = w.ToByteArray();
      }

      ByteArrayInputStream bais = null;

      try
      {
        int timeout = 60000;
        long begin = java.lang.JSystem.CurrentTimeMillis();

        // The WWW object is created, polled and disposed only on the UI thread. This thread waits
        // for each call because of the final true argument.
        this.http_ = (UnityEngine.WWW)IApplication.GetCurrentApp().RunOnUiThread(() =>
        {
          if (send == null)
          {
            return new UnityEngine.WWW(url);
          }

          return new UnityEngine.WWW(url, send);
        }, true);

        // Polls every 10 ms. On timeout the request is disposed and http_ set to null, which the
        // next step reads as "timeout".
        while (true)
        {
          bool isComplete = (bool)IApplication.GetCurrentApp().RunOnUiThread(() =>
          {
            if (this.http_ == null)
            {
              return true;
            }

            if (this.http_.isDone)
            {
              return true;
            }

            if ((java.lang.JSystem.CurrentTimeMillis() - begin) >= timeout)
            {
              this.http_.Dispose();
              this.http_ = null;
              return true;
            }
            return false;
          }, true);

          if (isComplete)
            break;

          JThread.Sleep(10);
        }

        // The order of checks matters: an interrupt wins over a timeout, and a timeout wins over a
        // transport error. Only the last two allow a retry.
        IApplication.GetCurrentApp().RunOnUiThread(() =>
          {
            if (this.interrupted_)
            {
              this.error_ = new System.Threading.ThreadInterruptedException("interrupted");
              this.askRetry_ = false;
            }
            else if (this.http_ == null)
            {
              this.error_ = new System.IO.IOException("timeout");
              this.askRetry_ = this.IsRetryEnable;
            }
            else if (!string.IsNullOrEmpty(this.http_.error))
            {
              this.error_ = new System.IO.IOException(this.http_.error);
              this.askRetry_ = this.IsRetryEnable;
            }
            else
            {
            byte[] bytes = this.http_.bytes;
            totalSize = bytes.Length;
            UnityEngine.Debug.LogWarningFormat ("链接地址:{0},返回值是:{1}", url, System.Text.Encoding.ASCII.GetString(bytes));
            bais = new ByteArrayInputStream(bytes);

            // With check, the body must start with "OK". The third byte is skipped as a separator,
            // so "OK\n0,0" leaves the payload "0,0".
            if (check)
            {
              if (2 <= totalSize)
              {
                sbyte b1 = StreamUtil.ReadByte(bais);
                sbyte b2 = StreamUtil.ReadByte(bais);
                recvSize += 2;
                if (3 <= totalSize)
                {
                  /* バイト数 */
                  sbyte b3 = StreamUtil.ReadByte(bais);
                  recvSize += 1;
                }
                // An error reply is a code line and then a message line, with '|' standing for a
                // line break. For example, "NG\n-5\nA|B" gives code -5 and text "A\nB".
                if (b1 != 'O' || b2 != 'K')
                {
                  try
                  {
                    errorTextOrg_ = System.Text.Encoding.UTF8.GetString(bytes);
                  }
                  catch (Exception dummy)
                  {

                  }
                  byte[] msgb = StreamUtil.Read(bais, totalSize - recvSize);
                  string msg = System.Text.Encoding.UTF8.GetString(msgb);
                  string[] resps = StringUtil.Split(msg, "\n");
                  try
                  {
                    if (0 < resps.Length)
                    {
                      errorCode_ = JInteger.ParseInt(resps[0]);
                    }
                    if (1 < resps.Length)
                    {
                      errorText_ = resps[1].Replace('|', '\n');
                    }
                  }
                  catch (Exception be)
                  {
                    /* "OK"以外で数値の返答が無い場合は、レスポンス全体を解析する */
                    errorCode_ = -98;
                    errorText_ = msg;
                    // Brackets and newlines are replaced so the raw body can be shown as a single
                    // line of text.
                    errorText_ = StringUtil.Replace(errorText_, "<", "(");
                    errorText_ = StringUtil.Replace(errorText_, ">", ")");
                    errorText_ = StringUtil.Replace(errorText_, "\n", " ");
                  }

                  if (Config.PRINT)
                  {
                    Log.Info("Http\t\t[error]" + errorCode_ + ":" + errorText_);
                  }
                  this.error_ = new System.IO.IOException();
                }
              }
              else
              {
                // Fewer than two bytes cannot hold the status, so the reply counts as an error.
                this.error_ = new System.IO.IOException("response " + totalSize + " bytes");
              }
            }

            if (this.error_ != null)
            {
              return;
            }

            // With split, each part is a 4-byte length followed by that many bytes. For example,
            // 00 00 00 02 'a' 'b' gives one part "ab".
            Vector vec = new Vector();
            while (recvSize < totalSize)
            {
              int readSize = totalSize - recvSize;
              if (split)
              {
                readSize = StreamUtil.ReadInt(bais);
                recvSize += 4;
              }
              byte[] work = StreamUtil.Read(bais, readSize);
              vec.AddElement(work);
              recvSize += work.Length;
            }
            // An empty payload yields zero parts when split, or one empty part otherwise, so the
            // single-buffer Connect still has an element 0.
            if (vec.Size() == 0)
            {
              if (split)
              {
                recv = JTool.MakeArray<byte[][]>(0, 0);
              }
              else
              {
                recv = JTool.MakeArray<byte[][]>(1, 0);
              }
            }
            else
            {
              recv = new byte[vec.Size()][];
            }
            for (int j = 0; j < vec.Size(); j++)
            {
              recv[j] = (byte[])vec.ElementAt(j);
            }
          }

          return;
        }, true);

        if (this.error_ != null)
          throw this.error_;
      }
      catch (Exception e)
      {
        errorUrl_ = url;
        // Every failure leaves a nonzero code, and -98 is the fallback when nothing more specific
        // was set.
        if (errorCode_ == 0)
          errorCode_ = -98;
        throw e;
      }
      finally
      {
        if (bais != null)
        {
          try
          {
            bais.Close();
          }
          catch (Exception e)
          {
          }
        }
        bais = null;

        // Disposal also runs on the UI thread, matching creation.
        if (this.http_ != null)
        {
          IApplication.GetCurrentApp().RunOnUiThread(() =>
          {
            try
            {
              this.http_.Dispose();
            }
            catch (Exception e)
            {

            }
          }, true);
        }
        this.http_ = null;
      }

      return recv;
    }

    /// <summary>
    /// Meant to be called from another thread. With http_ null, the wait loop ends, and the
    /// interrupt flag turns the result into an interrupt rather than a timeout.
    /// </summary>
    public void Interrupt()
    {
      try
      {
        interrupted_ = true;
        // 通信を切断する
        this.http_.Dispose();
      }
      catch (Exception e)
      {
      }
      finally
      {
        this.http_ = null;
        errorCode_ = -98;
        errorUrl_ = null;
      }
    }

    public Boolean IsConnect()
    {
      return this.http_ != null;
    }

    public int GetErrorCode()
    {
      return this.errorCode_;
    }

    public string GetErrorText()
    {
      // When there is no server message, a generic network hint is returned instead of null.
      if (errorText_ == null)
      {
        return Language.Japanese() ? Language.TranslateText("通信を許可し電波状況<br>を確認して下さい", true)
            : "Make sure to allow connection to network and<br>check your signal quality.";
      }
      return this.errorText_;
    }

    public string GetErrorText2()
    {
      // Returns the text as received, before '|' and the brackets are replaced.
      return this.errorTextOrg_;
    }

    public string GetErrorUrl()
    {
      return this.errorUrl_;
    }

    /// <summary>
    /// The Pop methods return the value and reset it, so a later read shows no pending error.
    /// </summary>
    public int PopErrorCode()
    {
      int ret = this.GetErrorCode();
      this.errorCode_ = 0;
      return ret;
    }

    public string PopErrorText()
    {
      var ret = this.GetErrorText();
      this.errorText_ = null;
      return ret;
    }

    public string PopErrorUrl()
    {
      var ret = this.GetErrorUrl();
      this.errorUrl_ = null;
      return ret;
    }

    /// <summary>
    /// Builds local time as yyyyMMddHHmmss, with every field after the year padded to two digits.
    /// For example, 5 Jan 9:30:07 gives "0105093007" after the year. This keeps each request URL
    /// distinct.
    /// </summary>
    private string GetTimeStampParam()
    {
      JCalendar date = JCalendar.GetInstance();
      date.SetTimeInMillis(ClockTime.GetTime());
      string yyyy = string.Empty + date.Get(JCalendar.YEAR);
      string MM = string.Empty + (date.Get(JCalendar.MONTH) + 1);
      string dd = string.Empty + date.Get(JCalendar.DATE);
      string HH = string.Empty + date.Get(JCalendar.HOUR_OF_DAY);
      string mm = string.Empty + date.Get(JCalendar.MINUTE);
      string ss = string.Empty + date.Get(JCalendar.SECOND);
      if (MM.Length == 1)
      {
        MM = "0" + MM;
      }
      if (dd.Length == 1)
      {
        dd = "0" + dd;
      }
      if (HH.Length == 1)
      {
        HH = "0" + HH;
      }
      if (mm.Length == 1)
      {
        mm = "0" + mm;
      }
      if (ss.Length == 1)
      {
        ss = "0" + ss;
      }
      String param = "_ts=" + yyyy + MM + dd
          + HH + mm + ss;
      return param;
    }
  }
}
