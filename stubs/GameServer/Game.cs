// The game's server stand-in: the game server's answers once a role is in the game: mail, OSS
// bucket keys and saves, pay orders (always unpaid: nothing here can take a payment), redeem
// codes, game data updates, the game log and the url list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using rennotia;

namespace GameServer
{
    public partial class Session
    {
        void HandleGame(PacketOpcode op, Stream body)
        {
            switch (op)
            {
                case PacketOpcode.C2GS_Mail_List_Req: MailList(Read<C2GS_Mail_List_Req>(body)); break;
                case PacketOpcode.C2GS_Mail_Read_Req: MailRead(Read<C2GS_Mail_Read_Req>(body)); break;
                case PacketOpcode.C2GS_Mail_Send_Req: MailSend(Read<C2GS_Mail_Send_Req>(body)); break;
                case PacketOpcode.C2GS_Mail_Delete_Req: MailDelete(Read<C2GS_Mail_Delete_Req>(body)); break;
                case PacketOpcode.C2GS_Mail_Get_Item_Req: MailGetItem(Read<C2GS_Mail_Get_Item_Req>(body)); break;
                case PacketOpcode.C2GS_Mail_Get_New_Num_Req:
                    Read<C2GS_Mail_Get_New_Num_Req>(body);
                    Send(op, new GS2C_Mail_Get_New_Num_Res { errorCode = OK, newMailNum = MyMails().Count(m => !m.Read) });
                    break;
                case PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ: BucketKey(Read<C2GS_OSS_Get_Bucket_Key_Req>(body)); break;
                case PacketOpcode.C2GS_OSS_GET_BUCKET_REQ: Read<C2GS_OSS_Get_Bucket_Req>(body); BucketList(); break;
                case PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ: BucketPut(Read<C2GS_OSS_Put_Bucket_Req>(body)); break;
                case PacketOpcode.C2GS_OSS_NOTIFY_End_REQ: BucketEnd(Read<C2GS_OSS_Notify_End_Req>(body)); break;
                case PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ: BucketDelete(Read<C2GS_OSS_Del_Bucket_Req>(body)); break;
                case PacketOpcode.PAY_ADD_ORDER_REQ: AddOrder(Read<C2GS_Pay_Add_Order_Req>(body)); break;
                case PacketOpcode.PAY_ORDER_CONFIRM_NOTIFY_REQ: ConfirmOrder(Read<C2GS_Pay_Order_Confirm_Notify_Req>(body)); break;
                case PacketOpcode.PAY_GETMEDAL_REQ: Read<C2GS_Pay_GetMedal_Req>(body); Medal(); break;
                case PacketOpcode.C2GS_Get_Player_Pay_Info_Req: Read<C2GS_Get_Player_Pay_Info_Req>(body); PayInfo(); break;
                case PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ: Redeem(Read<C2GS_Redeem_Code_Exchange_Req>(body)); break;
                case PacketOpcode.C2GS_UpdateGameData_REQ: UpdateGameData(Read<C2GS_UpdateGameData_Req>(body)); break;
                case PacketOpcode.C2GS_Md_Log_Req:
                    C2GS_Md_Log_Req log = Read<C2GS_Md_Log_Req>(body);
                    Store.AppendLog("gamelog.txt", Store.Now() + "\t" + (roleId != 0 ? roleId : account != null ? account.Id : 0) + "\t" + log.logType + "\t" + (log.logBody ?? "").Replace('\n', ' '));
                    break;
                case PacketOpcode.C2GS_Url_List_Req: UrlList(Read<C2GS_Url_List_Req>(body)); break;
                default:
                    Console.Error.WriteLine("session: no answer for " + op);
                    break;
            }
        }

        IEnumerable<MailRec> MyMails()
        {
            return Store.S.Mails.Where(m => m.To == roleId);
        }

        MailRec MyMail(long id)
        {
            return Store.S.Mails.FirstOrDefault(m => m.To == roleId && m.Id == id);
        }

        static Mail_Proto ToProto(MailRec m)
        {
            Mail_Proto p = new Mail_Proto
            {
                mailId = m.Id,
                mailType = m.Type,
                title = m.Title ?? "",
                context = m.Text ?? "",
                admiralAvatar = m.Avatar ?? "",
                sendtime = m.SendTime,
                isRead = m.Read,
                isHaveItem = m.Items.Count > 0,
            };
            foreach (MailItem i in m.Items)
            {
                p.items.Add(new RewardItem { itemId = i.ItemId, itemNum = i.Num });
            }
            return p;
        }

        /// <summary>Mails newest first; from/to pick the range [from, to).</summary>
        void MailList(C2GS_Mail_List_Req req)
        {
            List<MailRec> all = MyMails().OrderByDescending(m => m.SendTime).ThenByDescending(m => m.Id).ToList();
            GS2C_Mail_List_Res res = new GS2C_Mail_List_Res { errorCode = OK, totalMailNum = all.Count };
            int from = Math.Max(0, req.from);
            int to = req.to > from ? Math.Min(req.to, all.Count) : all.Count;
            for (int i = from; i < to; i++)
            {
                res.mail.Add(ToProto(all[i]));
            }
            Send(PacketOpcode.GS2C_Mail_List_Res, res);
        }

        void MailRead(C2GS_Mail_Read_Req req)
        {
            MailRec m = MyMail(req.mailId);
            if (m != null && !m.Read)
            {
                m.Read = true;
                Store.Save();
            }
            Send(PacketOpcode.GS2C_Mail_Read_Res, new GS2C_Mail_Read_Res { errorCode = m != null ? OK : (int)PacketErrorCode.INVALID_CLIENT_PARAMETER });
        }

        /// <summary>The mail goes to the role of that name and is pushed to it when it is in the
        /// game.</summary>
        void MailSend(C2GS_Mail_Send_Req req)
        {
            Role to = Store.RoleByName(req.recvRoleName);
            Role me = Store.RoleById(roleId);
            if (to == null)
            {
                Send(PacketOpcode.GS2C_Mail_Send_Res, new GS2C_Mail_Send_Res { errorCode = (int)GSErrCode.ERR_Admiral_Name_Not_Exist });
                return;
            }
            MailRec m = new MailRec
            {
                Id = Store.NewId(),
                To = to.Id,
                Type = req.mailType,
                Title = string.IsNullOrEmpty(req.title) ? me.Name : req.title,
                Text = req.context,
                Avatar = me.Avatar,
                SendTime = Store.Now(),
            };
            Store.S.Mails.Add(m);
            Store.Save();
            Send(PacketOpcode.GS2C_Mail_Send_Res, new GS2C_Mail_Send_Res { errorCode = OK });
            Session s;
            if (online.TryGetValue(to.Id, out s))
            {
                s.Send(PacketOpcode.GS2C_Mail_Recv_Res, new GS2C_Mail_Recv_Res { errorCode = OK, mail = ToProto(m) });
            }
        }

        void MailDelete(C2GS_Mail_Delete_Req req)
        {
            MailRec m = MyMail(req.mailId);
            if (m != null)
            {
                Store.S.Mails.Remove(m);
                Store.Save();
            }
            Send(PacketOpcode.GS2C_Mail_Delete_Res, new GS2C_Mail_Delete_Res { errorCode = m != null ? OK : (int)PacketErrorCode.INVALID_CLIENT_PARAMETER, mailId = req.mailId });
        }

        /// <summary>doType 1 takes the first attachment, 2 all that are left. Taken items leave
        /// the mail, so they can be taken once.</summary>
        void MailGetItem(C2GS_Mail_Get_Item_Req req)
        {
            MailRec m = MyMail(req.mailId);
            GS2C_Mail_Get_Item_Res res = new GS2C_Mail_Get_Item_Res { errorCode = OK, mailId = req.mailId };
            if (m == null || m.Items.Count == 0)
            {
                res.errorCode = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else
            {
                List<MailItem> taken = req.doType == 1 ? m.Items.Take(1).ToList() : m.Items.ToList();
                foreach (MailItem i in taken)
                {
                    res.items.Add(new RewardItem { itemId = i.ItemId, itemNum = i.Num });
                    m.Items.Remove(i);
                }
                m.Read = true;
                Store.Save();
            }
            Send(PacketOpcode.GS2C_Mail_Get_Item_Res, res);
        }

        /// <summary>keyType 1 is for downloads, 2 for uploads; any other asks for both.</summary>
        void BucketKey(C2GS_OSS_Get_Bucket_Key_Req req)
        {
            GS2C_OSS_Get_Bucket_Key_Res res = new GS2C_OSS_Get_Bucket_Key_Res { errorCode = OK };
            foreach (int type in new[] { 1, 2 })
            {
                if (req.keyType == 1 || req.keyType == 2)
                {
                    if (type != req.keyType) continue;
                }
                res.userBucketKeys.Add(new GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey
                {
                    keyType = type,
                    endpoint = Program.OssEndpoint,
                    accessKeyId = "role" + roleId + "-" + type,
                    accessKeySecret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)),
                    securityToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)),
                    expiration = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                });
            }
            Send(PacketOpcode.GS2C_OSS_GET_BUCKET_KEY_RES, res);
        }

        /// <summary>Only saves whose upload was reported done are listed.</summary>
        void BucketList()
        {
            GS2C_OSS_Get_Bucket_Res res = new GS2C_OSS_Get_Bucket_Res { errorCode = OK };
            foreach (SaveRec s in Store.S.Saves.Where(s => s.RoleId == roleId && s.Done))
            {
                res.userBuckets.Add(new GS2C_OSS_Get_Bucket_Res.UserBucket
                {
                    operateId = s.OperateId,
                    gameId = GameId,
                    bucket = s.Bucket,
                    objKey = s.ObjKey,
                    gold = s.Gold,
                    saveTime = s.SaveTime ?? "",
                    md5 = s.Md5 ?? "",
                    fname = s.FName ?? "",
                    type = s.Type,
                    updateTime = s.UpdateTime,
                });
            }
            Send(PacketOpcode.GS2C_OSS_GET_BUCKET_RES, res);
        }

        /// <summary>Hands out an operate id, the bucket and the object key for an upload; the key
        /// is the client's own path: channel/role/game/name.</summary>
        void BucketPut(C2GS_OSS_Put_Bucket_Req req)
        {
            int id = (int)Store.NewId();
            string channel = account != null ? account.Channel ?? "" : "";
            SaveRec s = new SaveRec
            {
                OperateId = id,
                RoleId = roleId,
                Bucket = Program.OssBucket,
                ObjKey = channel + "/" + roleId + "/" + GameId + "/" + req.objKey,
                FName = req.fname,
                Gold = req.gold,
                SaveTime = req.saveTime,
                Type = req.type,
            };
            Store.S.Saves.Add(s);
            Store.Save();
            Send(PacketOpcode.GS2C_OSS_PUT_BUCKET_RES, new GS2C_OSS_Put_Bucket_Res
            {
                errorCode = OK,
                operateId = id,
                bucket = s.Bucket,
                objKey = s.ObjKey,
                bufIndex = req.bufIndex,
            });
        }

        /// <summary>The game id the client names in its requests; kept from enter game.</summary>
        int GameId;

        /// <summary>result 1 with the md5 makes the save count; an older save of the same file and
        /// type is then replaced. Any other result drops the pending save.</summary>
        void BucketEnd(C2GS_OSS_Notify_End_Req req)
        {
            SaveRec s = Store.S.Saves.FirstOrDefault(x => x.OperateId == req.operateId && x.RoleId == roleId);
            int code = OK;
            if (s == null)
            {
                code = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else if (req.result == 1)
            {
                Store.S.Saves.RemoveAll(x => x != s && x.RoleId == roleId && x.Done && x.FName == s.FName && x.Type == s.Type);
                s.Done = true;
                s.Md5 = req.md5;
                s.UpdateTime = Store.Now();
            }
            else
            {
                Store.S.Saves.Remove(s);
            }
            Store.Save();
            Send(PacketOpcode.GS2C_OSS_NOTIFY_End_RES, new GS2C_OSS_Notify_End_Res { errorCode = code, operateId = req.operateId });
        }

        void BucketDelete(C2GS_OSS_Del_Bucket_Req req)
        {
            int n = Store.S.Saves.RemoveAll(x => x.OperateId == req.operateId && x.RoleId == roleId);
            Store.Save();
            Send(PacketOpcode.GS2C_OSS_DEL_BUCKET_RES, new GS2C_OSS_Del_Bucket_Res { errorCode = n > 0 ? OK : (int)PacketErrorCode.INVALID_CLIENT_PARAMETER, operateId = req.operateId });
        }

        void AddOrder(C2GS_Pay_Add_Order_Req req)
        {
            GS2C_Pay_Add_Order_Res res = new GS2C_Pay_Add_Order_Res { errorCode = OK, goodsId = req.goodId ?? "", extra = req.extra ?? "" };
            if (string.IsNullOrEmpty(req.goodId))
            {
                res.errorCode = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else
            {
                OrderRec o = new OrderRec { OrderId = "O" + Store.NewId(), RoleId = roleId, GoodId = req.goodId, Channel = req.channel, Time = Store.Now() };
                Store.S.Orders.Add(o);
                Store.Save();
                res.orderId = o.OrderId;
            }
            Send(PacketOpcode.PAY_ADD_ORDER_RES, res);
        }

        /// <summary>There is no store here to check a receipt with, so no order is ever paid: the
        /// delivery notice says FAIL.</summary>
        void ConfirmOrder(C2GS_Pay_Order_Confirm_Notify_Req req)
        {
            OrderRec o = Store.S.Orders.FirstOrDefault(x => x.OrderId == req.orderId && x.RoleId == roleId);
            Send(PacketOpcode.PAY_ND_SEND_STATUS_RES, new GS2C_Pay_Send_Status_Notify_Res
            {
                errorCode = o != null ? OK : (int)PacketErrorCode.INVALID_CLIENT_PARAMETER,
                orderId = req.orderId ?? "",
                payStatus = (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.FAIL,
                goodRegId = o != null ? o.GoodId : "",
                rechargeTimes = PaidCount(o != null ? o.GoodId : null),
                rechargeTotalTimes = PaidCount(null),
            });
        }

        int PaidCount(string goodId)
        {
            return Store.S.Orders.Count(o => o.RoleId == roleId && o.Paid && (goodId == null || o.GoodId == goodId));
        }

        /// <summary>State 99: the whole list of delivered goods, from the paid orders.</summary>
        void Medal()
        {
            GS2C_Pay_GetMedal_Res res = new GS2C_Pay_GetMedal_Res { errorCode = OK, state = 99, serTime = Store.Now() };
            foreach (OrderRec o in Store.S.Orders.Where(o => o.RoleId == roleId && o.Paid))
            {
                res.coins.Add(new GS2C_Pay_GetMedal_Res.CoinInfo { id = o.GoodId, num = 1, payTime = o.Time });
            }
            Send(PacketOpcode.PAY_GETMEDAL_RES, res);
        }

        void PayInfo()
        {
            GS2C_Get_Player_Pay_Info_Res res = new GS2C_Get_Player_Pay_Info_Res { errorcode = OK, totalBuyTimes = PaidCount(null) };
            foreach (string g in Store.S.Orders.Where(o => o.RoleId == roleId && o.Paid).Select(o => o.GoodId).Distinct())
            {
                res.payGoods.Add(new GS2C_Get_Player_Pay_Info_Res.PayGood { goodRegId = g, buyTimes = PaidCount(g) });
            }
            Send(PacketOpcode.GS2C_Get_Player_Pay_Info_Res, res);
        }

        /// <summary>Each code gives its goods once to each role.</summary>
        void Redeem(C2GS_Redeem_Code_Exchange_Req req)
        {
            GS2C_Redeem_Code_Exchange_Res res = new GS2C_Redeem_Code_Exchange_Res { errorCode = OK };
            string code = (req.redeemCode ?? "").Trim();
            List<MailItem> goods;
            List<long> used;
            if (!Store.S.RedeemCodes.TryGetValue(code, out goods))
            {
                res.errorCode = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else if (Store.S.Redeemed.TryGetValue(code, out used) && used.Contains(roleId))
            {
                res.errorCode = (int)GSErrCode.ERR_Gift_Exchange_Repeat;
            }
            else
            {
                if (used == null)
                {
                    Store.S.Redeemed[code] = used = new List<long>();
                }
                used.Add(roleId);
                Store.Save();
                foreach (MailItem g in goods)
                {
                    res.exchangeGoods.Add(new GS2C_Redeem_Code_Exchange_Res.Exchange_Goods { goodsId = g.ItemId, goodsNum = g.Num });
                }
            }
            Send(PacketOpcode.GS2C_Redeem_CODE_Exchange_RES, res);
        }

        void UrlList(C2GS_Url_List_Req req)
        {
            GS2C_Url_List_Res res = new GS2C_Url_List_Res { errorCode = OK };
            foreach (UrlRec u in Store.S.Urls)
            {
                res.url.Add(new Url_Proto { id = u.Id, link = u.Link ?? "", imgurl = u.ImgUrl ?? "" });
            }
            Send(PacketOpcode.GS2C_Url_List_Res, res);
        }
    }
}
