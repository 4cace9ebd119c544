/*
 * Expects the device class to refuse a sample key with an UnauthorizedAccessException that says
 * so.
 */
using System;
using Xunit;

namespace WBPHomeABT.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void Start_RefusesTheKey()
        {
            var refused = Assert.Throws<UnauthorizedAccessException>(() => new WBP_Home_A_BT.WBP_Home_A_BT("0123-4567-89AB"));
            Assert.Contains("refused", refused.Message);
        }
    }
}
