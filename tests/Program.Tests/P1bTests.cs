using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    [Collection("engine")]
    public class P1bTests
    {
        [Fact]
        public void Test_script_copies_the_array_and_logs_the_untouched_original()
        {
            Engine.Reset();
            var lines = new List<string>();
            Debug.Logged += lines.Add;
            try
            {
                new GameObject("test").AddComponent<test>();
                Engine.Step(0.05f);
            }
            finally
            {
                Debug.Logged -= lines.Add;
            }
            Assert.Contains("Warning: iArr的值为2", lines);
        }
    }
}
