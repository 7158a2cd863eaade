/*
 * Checks the compression helpers and protobuf serialization by round trips, and one scene script
 * by stepping the engine's frame loop; EngineCollection keeps the tests that share the engine's
 * static state from running in parallel.
 */
using System;
using System.IO;
using System.Text;
using ProtoBuf;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Tests that drive the engine stand-in's frame loop share its static state.</summary>
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    public class FoundationTests
    {
        [Fact]
        public void CompressioManager_round_trips_through_lzma_and_gzip()
        {
            byte[] data = Encoding.UTF8.GetBytes(new string('a', 500) + "racing team" + new string('z', 300));
            var cm = CompressioManager.Instance;

            byte[] lzma = cm.CompressionMemoryData(data);
            // The LZMA block starts with five bytes, then the original length as a 64-bit integer,
            // here 500 + 11 + 300 = 811.
            Assert.Equal((long)data.Length, BitConverter.ToInt64(lzma, 5));
            Assert.True(lzma.Length < data.Length);
            Assert.Equal(data, cm.DecompressionMemoryData(lzma));
            // A three-byte input, shorter than that 13-byte header, gives null rather than an
            // exception.
            Assert.Null(cm.DecompressionMemoryData(new byte[3]));

            Assert.Equal(data, cm.DecompressionGZIP(cm.CompressionGZIP(data)));
        }

        [Fact]
        public void Rennotia_request_reads_back_as_NetSender_writes_it()
        {
            var req = new rennotia.C2GS_Mail_Send_Req { recvRoleName = "rival", title = "hi", context = "race at noon", mailType = 2 };
            var ms = new MemoryStream();
            Serializer.Serialize(ms, req);
            ms.Position = 0;
            var back = Serializer.Deserialize<rennotia.C2GS_Mail_Send_Req>(ms);
            Assert.Equal(("rival", "hi", "race at noon", 2), (back.recvRoleName, back.title, back.context, back.mailType));
        }
    }

    [Collection("engine")]
    public class SceneScriptTests
    {
        [Fact]
        public void DestroyThisTimed_removes_its_object_five_seconds_after_start()
        {
            Engine.Reset();
            var go = new GameObject("timed");
            go.AddComponent<destroyThisTimed>();
            // 49 steps of 0.1 s reach 4.9 s, short of five seconds, so the object still exists;
            // three more steps reach 5.2 s.
            for (int i = 0; i < 49; i++) Engine.Step(0.1f);
            Assert.True(go);
            for (int i = 0; i < 3; i++) Engine.Step(0.1f);
            Assert.False(go);
        }
    }
}
