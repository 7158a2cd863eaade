/*
 * Holds the client's inbox mail list and battle report list, along with a mail state, a new-mail
 * count and a bag-full flag that other code sets and reads. The lists are created in Start, so
 * methods that touch them need Start to have run. Update is a per-frame poll: other code sets the
 * static NeedCheckMail and GetMailID, and on the next frame at most one mail item request is sent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 邮件管理器
/// </summary>
public class MailManager : MonoBehaviour
{
    /// <summary>
    /// Static, so this list outlives any one MailManager instance.
    /// </summary>
    public static List<PlayerMailGoods> MailsData = new List<PlayerMailGoods>();
    public static int MailsDataGet = 0;

    //邮件
    List<Mail> _InBoxMailList;
    List<Mail> _ReportList; //战报
   
    public enum MailState
    {
        /// <summary>
        /// EMS_HaveNewMailNeedGet is 0, so it is also the value _mailState holds until something
        /// sets it.
        /// </summary>
        EMS_HaveNewMailNeedGet = 0,
        EMS_Nomal=1,
    }
    MailState _mailState; //邮件状态, 有无邮件,有无战报
    int _NewMailCount =0;//新邮件数量
    bool _isBagFull = false; //邮件背包是已满

    public static bool NeedCheckMail = false;
    public static long GetMailID = -1;

    List<int> _testList = new List<int>(10);

    void Start()
    {
        _InBoxMailList = new List<Mail>();
        _ReportList = new List<Mail>();
    }


     protected  void Update()
     {
         if (NeedCheckMail)
        {
            // An id of 0 or below sends nothing, yet NeedCheckMail is still cleared, so each
            // raised flag is handled in one frame; for example, GetMailID 57 sends one request and
            // is reset to -1.
            if (GetMailID > 0)
            {
                NetSender.Instance.GetMailItem(GetMailID);
                GetMailID = -1;
            }

            NeedCheckMail = false;
        }
     }

    public List<Mail> InBoxMailList
     {
        get { return _InBoxMailList; }
     }

    public List<Mail> ReportList 
     {
    	 get {return _ReportList;}
     }

    public MailState mailState 
     {
    	 get {return _mailState;}
         set { _mailState = value; }
     }

    public int NewMailCount
    { 
        get { return _NewMailCount; }
        set { _NewMailCount = value; }
    }


    public bool IsBagFull
    { 
    	get {return _isBagFull;}
    	set{_isBagFull = value;}
    }


    /*没有限制最大数量, 前端是循环窗口池*/
    public void AddInBoxMail(Mail mail, bool bInsertForFront=false)
    {
        // Duplicates by MailID are dropped with a linear scan, so a mail pushed twice is stored
        // once.
        for (int i = 0; i < _InBoxMailList.Count; i++)
        {
            if (_InBoxMailList[i].MailID == mail.MailID)
            {
                return;
            }
        }

        // Front insertion copies the list, clears it, adds the new mail and re-adds the copy, so
        // [A,B] plus C gives [C,A,B]; the default appends, giving [A,B,C].
        if (bInsertForFront)
        {
            List<Mail> backup_list = new List<Mail>();
            for (int i = 0; i < _InBoxMailList.Count; ++i)
            {
                backup_list.Add(_InBoxMailList[i]);
            }
            _InBoxMailList.Clear();
            _InBoxMailList.Add(mail);
            for (int i = 0; i < backup_list.Count; ++i)
            {
                _InBoxMailList.Add(backup_list[i]);
            }
        }
        else
        {
            _InBoxMailList.Add(mail);
        }
    }

    public void ClearBoxMail()
    {
        _InBoxMailList.Clear();
    }

    public void RemoveInBoxMail(Mail mail)
    {
        _InBoxMailList.Remove(mail);
    }

    /// <summary>
    /// Removes only the first mail with this id; the break leaves the foreach right after Remove,
    /// before the enumerator would see the changed list. An unknown id changes nothing.
    /// </summary>
    public void RemoveInBoxMail(long nMailID)//收到删除邮件数据时用的
    {
        foreach (Mail mail in _InBoxMailList)
        {
            if (mail.MailID == nMailID)
            {
                _InBoxMailList.Remove(mail);
                break;
            }
        }
    }

    public void Arraytest()
    {
        foreach (int item in _testList)
        {
            if (item == 2)
            { 
            }
            _testList.Remove(item);
        }
        
    }

     /// <summary>
     /// Marks only the first match; unknown ids are ignored.
     /// </summary>
     public void SetRead(long nMailID)
    {
        foreach (Mail mail in _InBoxMailList)
        {
            if (mail.MailID == nMailID)
            {
                mail.IsRead = true;
                break;
            }
        }
    }

     public void SetRead() {
         foreach (Mail mail in _InBoxMailList)
         {
             mail.IsRead = true;
         }
     }


     /*战报*/
     public void AddReportMail(Mail mail)
     {
         // Unlike the inbox, reports are appended without a duplicate check.
         _ReportList.Add(mail);
     }


    public void RemoveReportMail(Mail mail)
    {
        _ReportList.Remove(mail);
    }

    /// <summary>
    /// Uses the same first-match removal as the inbox variant, with the break ending the loop right
    /// after Remove.
    /// </summary>
    public void RemoveReportMail(long nMailID)
    {
        foreach (Mail mail in _ReportList)
        {
            if (mail.MailID == nMailID)
            {
                _ReportList.Remove(mail);
                break;
            }
        }
    }


   /// <summary>
   /// One goods entry of the kind stored in the static MailsData list: an item id and a count.
   /// </summary>
   public class PlayerMailGoods
   {
       public int goodsID;
       public int goodsNum;
   }
}
