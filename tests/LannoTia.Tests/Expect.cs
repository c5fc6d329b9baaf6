using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace LannoTia.Tests
{
    /// <summary>The waiting and refusal checks the tests share.</summary>
    internal static class Expect
    {
        /// <summary>Polls the condition every 50 ms; false if it does not hold within the time.</summary>
        public static bool Eventually(Func<bool> condition, int timeoutMs = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>The call throws with this message.</summary>
        public static void Refused(string message, Action call) => Assert.Equal(message, Assert.ThrowsAny<Exception>(call).Message);
    }
}
