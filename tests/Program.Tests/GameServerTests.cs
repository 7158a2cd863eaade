/*
 * Each test starts a ServerProcess, opens raw TCP connections through Wire and sends the client's
 * framed protobuf messages to its login or game port, then checks error codes and pushed messages.
 * Login takes a connection through the whole sign-in sequence and leaves it with a PacketCrypt
 * built from the SRP session key, so later frame headers are ciphered. Wire reads strictly frame
 * by frame: Ask sends a request and then reads the next frame, so a push that arrives in between
 * must first be taken with Recv. Server state is either seeded with a JSON string passed as state
 * or kept in a data folder across runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using Cryptography;
using ProtoBuf;
using rennotia;
using Xunit;

namespace Program.Tests
{
    /// <summary>The client's messages and SRP login (rennotia, Cryptography) against the game
    /// server stand-in, frame by frame as the client's NetManager sends and reads them.</summary>
    public class GameServerTests
    {
        /// <summary>
        /// Operation codes written into each frame's header; Recv asserts the received code, so a
        /// reply or push must come under exactly the code the test names, and KickOut serves for
        /// both the manager's request and the kicked role's notice.
        /// </summary>
        const int ChannelAndVersion = 24582, VerifySession = 24583, Challenge = 24577, Proof = 24578,
            ConfirmServer = 24579, Bulletins = 24584, EnterGame = 4098, Heartbeat = 4103, Reconnect = 4102,
            MultipleLogin = 4099, KickOut = 20481, MailSend = 8960, MailDelete = 8961, MailList = 8963,
            MailRead = 8964, MailNewNum = 8965, MailRecv = 8966, MailGetItem = 8967, OssGet = 8194,
            OssPut = 8193, OssDel = 8195, OssEnd = 8197, PayAddOrder = 12289, PayConfirm = 8707,
            PaySendStatus = 12295, PayInfo = 8706, Redeem = 12296, UpdateGameData = 8448, MdLog = 8449;

        internal class Wire : IDisposable
        {
            readonly Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            public PacketCrypt Crypt;
            public long RoleId;
            public byte[] Key;
            public GS2C_Enter_Game_Res Entered;
            public LS2C_Login_Game_Notify_Res Notice;

            public Wire(int port)
            {
                sock.Connect("127.0.0.1", port);
                sock.ReceiveTimeout = 5000;
            }

            /// <summary>
            /// A frame is a 6-byte header (the four-byte total length, then the two-byte opcode)
            /// followed by the protobuf body; the length counts the header too, so a 20-byte body
            /// gives 26.
            /// </summary>
            public void Send(int op, object msg)
            {
                MemoryStream ms = new MemoryStream();
                // Reserving the six header bytes lets the body be serialized after them and the
                // header be filled once the total length is known.
                ms.SetLength(6);
                ms.Position = 6;
                Serializer.NonGeneric.Serialize(ms, msg);
                byte[] f = ms.ToArray();
                TypeConvertUtil.intToBytes(f.Length, true).CopyTo(f, 0);
                TypeConvertUtil.shortToBytes((short)op, true).CopyTo(f, 4);
                // Encrypt runs only after the header is filled in, with the same 0 and 4 that Recv
                // passes to Decrypt; while Crypt is null the frame goes out plain.
                if (Crypt != null) Crypt.Encrypt(f, 0, 4);
                sock.Send(f);
            }

            /// <summary>
            /// The header is deciphered before its length is used, and the body is read before the
            /// opcode check, so a failed check still leaves the connection at a frame boundary.
            /// </summary>
            public T Recv<T>(int op)
            {
                byte[] h = Read(6);
                if (Crypt != null) Crypt.Decrypt(h, 0, 4);
                byte[] body = Read(BitConverter.ToInt32(h, 0) - 6);
                Assert.Equal(op, BitConverter.ToUInt16(h, 4));
                return Serializer.Deserialize<T>(new MemoryStream(body));
            }

            /// <summary>
            /// The very next frame must be the reply under the same opcode; a push that comes first
            /// fails the check.
            /// </summary>
            public T Ask<T>(int op, object msg)
            {
                Send(op, msg);
                return Recv<T>(op);
            }

            /// <summary>
            /// Loops because Receive may return fewer bytes than asked; a zero return means the
            /// server closed the connection, and it becomes an IOException instead of an endless
            /// loop.
            /// </summary>
            byte[] Read(int n)
            {
                byte[] b = new byte[n];
                for (int got = 0; got < n;)
                {
                    int r = sock.Receive(b, got, n - got, SocketFlags.None);
                    if (r <= 0) throw new IOException("closed");
                    got += r;
                }
                return b;
            }

            /// <summary>
            /// A zero-byte read or any SocketException counts as closed; call this only after the
            /// last expected frame has been read, since a waiting byte would be consumed and the
            /// answer would be false.
            /// </summary>
            public bool ClosedByServer()
            {
                try { return sock.Receive(new byte[1]) == 0; }
                catch (SocketException) { return true; }
            }

            public void Dispose()
            {
                sock.Close();
            }
        }

        /// <summary>The client's login: the account is the first nine digits of the device id, the
        /// password the MD5 the client derives from it (GSNetManager.RequestLoginChallenge).</summary>
        internal static Wire Login(int port, string device, string version = "1.0", int expectProof = 10000, Action<Wire> beforeEnter = null)
        {
            Wire w = new Wire(port);
            // 10000 is what every step of the normal path must return; the first two requests
            // carry the device id before any account is named.
            Assert.Equal(10000, w.Ask<LS2C_Channel_And_Version_Res>(ChannelAndVersion,
                new C2LS_Channel_And_Version_Req { channelId = "ch", versionNum = version, deviceUniqueID = device }).errorCode);
            Assert.Equal(10000, w.Ask<LS2C_Verify_Session_Res>(VerifySession,
                new C2LS_Verify_Session_Req { channelId = "lordalix_in", sessionId = "", deviceUniqueID = device }).errorCode);
            // Keeps the first nine digits in order, so A100200300 gives the account 100200300;
            // ToUpper leaves digits unchanged.
            string account = "";
            foreach (char c in device) if (char.IsDigit(c) && account.Length < 9) account += c;
            // The password hash uses the whole device id and its characters 1 to 3 (100 for
            // A100200300); a device id shorter than four characters makes Substring throw.
            SecureRemotePassword srp = new SecureRemotePassword(account.ToUpper(),
                HashUtilities.CalculateMD5Hash(device + "SALT_PLACEHOLDER" + device.Substring(1, 3)));
            LS2C_Login_Challenge_Res ch = w.Ask<LS2C_Login_Challenge_Res>(Challenge,
                new C2LS_Login_Challenge_Req { accountName = account, deviceUniqueID = device, cooperateID = "lordalix_in" });
            Assert.Equal(10000, ch.errorCode);
            // The server's B and salt must be set before the client proof M is taken from srp for
            // the next request.
            srp.PublicEphemeralValueB = new BigInteger(HashUtilities.AddZeroFirst(ch.b));
            srp.Salt = new BigInteger(HashUtilities.AddZeroFirst(ch.salt));
            LS2C_Login_Proof_Res proof = w.Ask<LS2C_Login_Proof_Res>(Proof,
                new C2LS_Login_Proof_Req { a = srp.PublicEphemeralValueA.getBytes(), m1 = srp.ClientSessionKeyProof_M.getBytes() });
            Assert.Equal(expectProof, proof.errorCode);
            // On an expected failure the connection is returned right after the proof, never
            // entered and without a cipher, for the caller to dispose.
            if (expectProof != 10000)
            {
                return w;
            }
            srp.ServerProof = new BigInteger(HashUtilities.AddZeroFirst(proof.m2));
            Assert.True(srp.ServerProofValid);
            // The bulletins are pushed unasked after a good proof and must be read here, or the
            // ConfirmServer reply check would meet them first.
            w.Notice = w.Recv<LS2C_Login_Game_Notify_Res>(Bulletins);
            Assert.Equal(10000, w.Ask<LS2C_Confirm_Server_Res>(ConfirmServer,
                new C2LS_Confirm_Server_Req { accountID = proof.accountID, serverID = 1, distributeChannelID = "ch" }).errorCode);
            // beforeEnter runs after the server is confirmed and before entering, still with plain
            // headers.
            if (beforeEnter != null) beforeEnter(w);
            w.Entered = w.Ask<GS2C_Enter_Game_Res>(EnterGame, new C2GS_Enter_Game_Req { roleId = proof.accountID, gameId = 132 });
            Assert.Equal(10000, w.Entered.errorCode);
            w.RoleId = proof.accountID;
            // The cipher is switched on only after the EnterGame reply; Key is kept so a later
            // connection can rebuild the same cipher after a reconnection.
            w.Key = srp.SessionKeyRaw.getBytes();
            w.Crypt = new PacketCrypt(w.Key);
            return w;
        }

        [Fact]
        public void Srp_login_enters_the_game_and_then_headers_are_ciphered()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.LoginPort, "A100200300"))
            {
                Assert.True(w.Entered.isFirst);
                Assert.Equal(w.RoleId, w.Entered.playerRole.roleId);
                Assert.Equal(10000, w.Ask<GS2C_Heartbeat_Res>(Heartbeat, new C2GS_Heartbeat_Req()).errorCode);
            }
        }

        [Fact]
        public void Another_device_cannot_prove_an_existing_account()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // Both device ids give the account 100200301, but the B device derives a different
                // password hash, so its proof fails with 10003 and Login returns right there.
                Login(server.GamePort, "A100200301").Dispose();
                Login(server.GamePort, "B100200301", expectProof: 10003).Dispose();
            }
        }

        [Fact]
        public void Accounts_and_roles_survive_a_restart()
        {
            // A fresh folder shared by two successive server runs, so the second run knows the
            // account only from what the first kept there.
            string dir = Path.Combine(Path.GetTempPath(), "gameserver-test-" + Guid.NewGuid().ToString("N"));
            long id;
            using (ServerProcess server = new ServerProcess(dir))
            using (Wire w = Login(server.LoginPort, "A100200302"))
            {
                id = w.RoleId;
            }
            using (ServerProcess server = new ServerProcess(dir))
            using (Wire w = Login(server.LoginPort, "A100200302"))
            {
                Assert.Equal(id, w.RoleId);
                Assert.False(w.Entered.isFirst);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void The_kept_bulletins_follow_the_login_proof()
        {
            using (ServerProcess server = new ServerProcess(state: "{\"Bulletins\":[{\"Title\":\"Season 2\",\"Content\":\"New tracks\",\"LinkModelId\":3}]}"))
            using (Wire w = Login(server.LoginPort, "A100200314"))
            {
                LS2C_Login_Game_Notify_Res.Bulletin b = Assert.Single(w.Notice.bulletins);
                Assert.Equal("Season 2", b.title);
                Assert.Equal(3, b.linkModelId);
            }
        }

        [Fact]
        public void An_older_client_version_is_told_to_update()
        {
            // The client claims 1.9 against a minimum of 1.10; the expected upgrade means the
            // versions compare part by part (9 < 10), not as text, where 1.9 would sort after
            // 1.10.
            using (ServerProcess server = new ServerProcess(state: "{\"MinVersion\":\"1.10\",\"DownloadUrl\":\"http://127.0.0.1/get\"}"))
            using (Wire w = new Wire(server.LoginPort))
            {
                LS2C_Channel_And_Version_Res res = w.Ask<LS2C_Channel_And_Version_Res>(ChannelAndVersion,
                    new C2LS_Channel_And_Version_Req { channelId = "ch", versionNum = "1.9", deviceUniqueID = "A100200303" });
                Assert.Equal(10037, res.errorCode);
                Assert.True(res.isEnforceUpgrade);
                Assert.Equal("http://127.0.0.1/get", res.versionDownload);
            }
        }

        [Fact]
        public void A_mail_is_pushed_to_its_role_counted_until_read_and_deleted()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire a = Login(server.GamePort, "A100200304"))
            using (Wire b = Login(server.GamePort, "B200200304"))
            {
                // The two devices give two accounts (100200304 and 200200304); a mail to a name no
                // role has is refused with 20010, and one to a's role name is pushed to a unasked.
                Assert.Equal(20010, b.Ask<GS2C_Mail_Send_Res>(MailSend, new C2GS_Mail_Send_Req { recvRoleName = "nobody", context = "x" }).errorCode);
                Assert.Equal(10000, b.Ask<GS2C_Mail_Send_Res>(MailSend, new C2GS_Mail_Send_Req { recvRoleName = a.Entered.playerRole.roleName, context = "hello" }).errorCode);
                Mail_Proto pushed = a.Recv<GS2C_Mail_Recv_Res>(MailRecv).mail;
                Assert.Equal("hello", pushed.context);
                Assert.Equal(1, a.Ask<GS2C_Mail_Get_New_Num_Res>(MailNewNum, new C2GS_Mail_Get_New_Num_Req()).newMailNum);
                // Reading lowers the new-mail count to 0, but the mail stays in the list (total 1)
                // until it is deleted.
                a.Ask<GS2C_Mail_Read_Res>(MailRead, new C2GS_Mail_Read_Req { mailId = pushed.mailId });
                Assert.Equal(0, a.Ask<GS2C_Mail_Get_New_Num_Res>(MailNewNum, new C2GS_Mail_Get_New_Num_Req()).newMailNum);
                Assert.Equal(1, a.Ask<GS2C_Mail_List_Res>(MailList, new C2GS_Mail_List_Req { from = 0, to = 30 }).totalMailNum);
                Assert.Equal(10000, a.Ask<GS2C_Mail_Delete_Res>(MailDelete, new C2GS_Mail_Delete_Req { mailId = pushed.mailId }).errorCode);
                Assert.Empty(a.Ask<GS2C_Mail_List_Res>(MailList, new C2GS_Mail_List_Req { from = 0, to = 30 }).mail);
            }
        }

        [Fact]
        public void Mail_attachments_are_taken_once_first_then_the_rest()
        {
            // The first account made gets id 1001.
            string seed = "{\"Mails\":[{\"Id\":5,\"To\":1001,\"Title\":\"gift\",\"SendTime\":1,"
                + "\"Items\":[{\"ItemId\":7,\"Num\":1},{\"ItemId\":8,\"Num\":2},{\"ItemId\":9,\"Num\":3}]}]}";
            using (ServerProcess server = new ServerProcess(state: seed))
            using (Wire w = Login(server.GamePort, "A100200305"))
            {
                Assert.Equal(1001, w.RoleId);
                // doType 1 takes only the first attachment (item 7) and doType 2 the rest (8 and
                // 9); a third request finds nothing left and fails.
                GS2C_Mail_Get_Item_Res first = w.Ask<GS2C_Mail_Get_Item_Res>(MailGetItem, new C2GS_Mail_Get_Item_Req { mailId = 5, doType = 1 });
                Assert.Equal(new[] { 7 }, first.items.ConvertAll(i => i.itemId));
                GS2C_Mail_Get_Item_Res rest = w.Ask<GS2C_Mail_Get_Item_Res>(MailGetItem, new C2GS_Mail_Get_Item_Req { mailId = 5, doType = 2 });
                Assert.Equal(new[] { 8, 9 }, rest.items.ConvertAll(i => i.itemId));
                Assert.NotEqual(10000, w.Ask<GS2C_Mail_Get_Item_Res>(MailGetItem, new C2GS_Mail_Get_Item_Req { mailId = 5, doType = 2 }).errorCode);
            }
        }

        [Fact]
        public void A_second_login_ends_the_first_and_reconnection_resumes_the_cipher()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire first = Login(server.GamePort, "A100200306"))
            {
                // The same device logs in again while the first connection is open; the first gets
                // a MultipleLogin push and is then closed by the server.
                Wire second = Login(server.GamePort, "A100200306");
                Assert.Equal(10000, first.Recv<GS2C_Multiple_Login_Res>(MultipleLogin).errorCode);
                Assert.True(first.ClosedByServer());
                // The second connection is closed before the reconnection, which is asked over a
                // fresh connection with plain headers and only the role id.
                second.Dispose();
                using (Wire back = new Wire(server.GamePort))
                {
                    Assert.Equal(10000, back.Ask<GS2C_Reconnection_Res>(Reconnect, new C2GS_Reconnection_Req { roleId = second.RoleId }).errorCode);
                    // The cipher is rebuilt from the session key second got at login, and the
                    // heartbeat shows that the server takes headers ciphered with that key again.
                    back.Crypt = new PacketCrypt(second.Key);
                    Assert.Equal(10000, back.Ask<GS2C_Heartbeat_Res>(Heartbeat, new C2GS_Heartbeat_Req()).errorCode);
                }
                using (Wire stranger = new Wire(server.GamePort))
                {
                    Assert.Equal(10002, stranger.Ask<GS2C_Reconnection_Res>(Reconnect, new C2GS_Reconnection_Req { roleId = 4242 }).errorCode);
                }
            }
        }

        [Fact]
        public void A_managers_kick_tells_the_role_and_closes_it()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.GamePort, "A100200307"))
            using (Wire gm = new Wire(server.GamePort))
            {
                // The gm connection never logs in, so its headers are plain; the kicked role gets
                // its notice under the same KickOut code and is then closed.
                Assert.Equal(10000, gm.Ask<GS2C_Gm_Kick_Out_Res>(KickOut, new C2GS_Gm_Kick_Out_Req { roleId = w.RoleId }).errorCode);
                Assert.Equal(10000, w.Recv<GS2C_Manager_Kick_Out_Res>(KickOut).errorCode);
                Assert.True(w.ClosedByServer());
            }
        }

        [Fact]
        public void A_save_is_listed_once_its_upload_is_reported_and_until_deleted()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.GamePort, "A100200308"))
            {
                GS2C_OSS_Put_Bucket_Res put = w.Ask<GS2C_OSS_Put_Bucket_Res>(OssPut,
                    new C2GS_OSS_Put_Bucket_Req { fname = "sys", objKey = "132_1_slotNum1001", gold = 5, saveTime = "9", type = 1, bufIndex = 3 });
                Assert.Equal(3, put.bufIndex);
                Assert.Equal("ch/" + w.RoleId + "/132/132_1_slotNum1001", put.objKey);
                Assert.Empty(w.Ask<GS2C_OSS_Get_Bucket_Res>(OssGet, new C2GS_OSS_Get_Bucket_Req()).userBuckets);
                w.Ask<GS2C_OSS_Notify_End_Res>(OssEnd, new C2GS_OSS_Notify_End_Req { operateId = put.operateId, result = 1, md5 = "m" });
                GS2C_OSS_Get_Bucket_Res.UserBucket save = Assert.Single(w.Ask<GS2C_OSS_Get_Bucket_Res>(OssGet, new C2GS_OSS_Get_Bucket_Req()).userBuckets);
                Assert.Equal(put.operateId, save.operateId);
                Assert.Equal(5, save.gold);
                Assert.Equal(10000, w.Ask<GS2C_OSS_Del_Bucket_Res>(OssDel, new C2GS_OSS_Del_Bucket_Req { operateId = put.operateId }).errorCode);
                Assert.Empty(w.Ask<GS2C_OSS_Get_Bucket_Res>(OssGet, new C2GS_OSS_Get_Bucket_Req()).userBuckets);
            }
        }

        [Fact]
        public void A_pay_order_is_made_but_never_paid()
        {
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.GamePort, "A100200309"))
            {
                GS2C_Pay_Add_Order_Res order = w.Ask<GS2C_Pay_Add_Order_Res>(PayAddOrder, new C2GS_Pay_Add_Order_Req { goodId = "coins1", goodNumber = 1 });
                Assert.Equal(10000, order.errorCode);
                // Send rather than Ask, since the answer comes under PaySendStatus and not
                // PayConfirm; the expected status is FAIL and no purchase is counted.
                w.Send(PayConfirm, new C2GS_Pay_Order_Confirm_Notify_Req { orderId = order.orderId, productId = "coins1", appReceipt = "receipt" });
                GS2C_Pay_Send_Status_Notify_Res status = w.Recv<GS2C_Pay_Send_Status_Notify_Res>(PaySendStatus);
                Assert.Equal((int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.FAIL, status.payStatus);
                Assert.Equal(0, w.Ask<GS2C_Get_Player_Pay_Info_Res>(PayInfo, new C2GS_Get_Player_Pay_Info_Req()).totalBuyTimes);
            }
        }

        [Fact]
        public void A_redeem_code_gives_its_goods_once_per_role()
        {
            using (ServerProcess server = new ServerProcess(state: "{\"RedeemCodes\":{\"RACE1\":[{\"ItemId\":3,\"Num\":10}]}}"))
            using (Wire w = Login(server.GamePort, "A100200310"))
            {
                // The seeded code gives item 3 ten times, once; using it again answers 20020, and
                // a code that was never seeded is refused.
                GS2C_Redeem_Code_Exchange_Res res = w.Ask<GS2C_Redeem_Code_Exchange_Res>(Redeem, new C2GS_Redeem_Code_Exchange_Req { redeemCode = "RACE1" });
                Assert.Equal(10, Assert.Single(res.exchangeGoods).goodsNum);
                Assert.Equal(20020, w.Ask<GS2C_Redeem_Code_Exchange_Res>(Redeem, new C2GS_Redeem_Code_Exchange_Req { redeemCode = "RACE1" }).errorCode);
                Assert.NotEqual(10000, w.Ask<GS2C_Redeem_Code_Exchange_Res>(Redeem, new C2GS_Redeem_Code_Exchange_Req { redeemCode = "NOPE" }).errorCode);
            }
        }

        [Fact]
        public void Game_data_is_kept_only_when_its_md5_matches_and_the_game_log_is_written()
        {
            byte[] data = { 1, 2, 3, 4, 5 };
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.GamePort, "A100200311"))
            {
                Assert.Equal(10000, w.Ask<GS2C_UpdateGameData_Res>(UpdateGameData,
                    new C2GS_UpdateGameData_Req { flg = 1, msgData = data, msgLen = 5, md5 = DataHelper.GetMD5HashFromByteArry(data) }).errorCode);
                Assert.NotEqual(10000, w.Ask<GS2C_UpdateGameData_Res>(UpdateGameData,
                    new C2GS_UpdateGameData_Req { flg = 1, msgData = data, msgLen = 5, md5 = "0" }).errorCode);
                // The log request gets no reply, so a heartbeat round trip is made after it before
                // the log file in the server's data folder is read.
                w.Send(MdLog, new C2GS_Md_Log_Req { logType = "3", logBody = "race won" });
                w.Ask<GS2C_Heartbeat_Res>(Heartbeat, new C2GS_Heartbeat_Req());
                Assert.Contains("race won", File.ReadAllText(Path.Combine(server.DataDir, "gamelog.txt")));
            }
        }
        [Fact]
        public void A_game_data_patch_is_applied_to_the_kept_block()
        {
            // expect starts from the block 0..29: 3 bytes are removed at index 10 (10, 11, 12),
            // then 200 and 201 are inserted at 5, then index 2 is set to 99, giving
            // 0,1,99,3,4,200,201,5,…,9,13,…,29, which is 29 bytes.
            byte[] old = new byte[30];
            for (int i = 0; i < old.Length; i++) old[i] = (byte)i;
            List<byte> expect = new List<byte>(old);
            expect.RemoveRange(10, 3);
            expect.InsertRange(5, new byte[] { 200, 201 });
            expect[2] = 99;
            // The patch's md5 is that of the expected block, so the 10000 reply needs the server
            // to apply the removal, insertion and overwrite with these indices and in this order.
            C2GS_UpdateGameData_Req patch = new C2GS_UpdateGameData_Req { flg = 2, md5 = DataHelper.GetMD5HashFromByteArry(expect.ToArray()) };
            patch.patchData.Add(new C2GS_UpdateGameData_Req.PatchNode { index = 2, len = 1 });
            patch.extData.Add(new C2GS_UpdateGameData_Req.PatchNode { index = 5, len = 2 });
            patch.removeData.Add(new C2GS_UpdateGameData_Req.PatchNode { index = 10, len = 3 });
            // The compressed bytes hold the data for patchData (99) followed by the data for
            // extData (200, 201).
            patch.patchLzmaData = CompressioManager.Instance.CompressionMemoryData(new byte[] { 99, 200, 201 });
            using (ServerProcess server = new ServerProcess())
            using (Wire w = Login(server.GamePort, "A100200312"))
            {
                Assert.Equal(10000, w.Ask<GS2C_UpdateGameData_Res>(UpdateGameData,
                    new C2GS_UpdateGameData_Req { flg = 2, msgData = old, msgLen = old.Length, md5 = DataHelper.GetMD5HashFromByteArry(old) }).errorCode);
                Assert.Equal(10000, w.Ask<GS2C_UpdateGameData_Res>(UpdateGameData, patch).errorCode);
            }
        }
        [Fact]
        public void A_role_made_under_a_free_name_is_the_one_entered()
        {
            const int CheckName = 4104, CreateRole = 4097;
            using (ServerProcess server = new ServerProcess())
            {
                Login(server.GamePort, "A100200313", beforeEnter: w =>
                {
                    // Inside beforeEnter the free name is accepted, the role is created as Speedy,
                    // and a second creation for the same account answers 10041.
                    Assert.Equal(10000, w.Ask<GS2C_Check_Player_Name_Res>(CheckName, new C2GS_Check_Player_Name_Req { roleName = "Speedy" }).errorCode);
                    Assert.Equal("Speedy", w.Ask<GS2C_Create_Player_Res>(CreateRole, new C2GS_Create_Player_Req { roleName = "Speedy", roleSex = 1 }).playerRole.roleName);
                    Assert.Equal(10041, w.Ask<GS2C_Create_Player_Res>(CreateRole, new C2GS_Create_Player_Req { roleName = "Other" }).errorCode);
                }).Dispose();
                // Another account (200200313) is told with 10050 that Speedy is taken, and the
                // first device, logging in again, enters as the Speedy role.
                using (Wire w = Login(server.GamePort, "B200200313", beforeEnter: b =>
                    Assert.Equal(10050, b.Ask<GS2C_Check_Player_Name_Res>(CheckName, new C2GS_Check_Player_Name_Req { roleName = "Speedy" }).errorCode)))
                using (Wire again = Login(server.GamePort, "A100200313"))
                {
                    Assert.Equal("Speedy", again.Entered.playerRole.roleName);
                }
            }
        }
    }
}
