using System;
using System.IO;
using DeviceStandIn;
using Xunit;

namespace ZalreRen.Tests
{
    /// <summary>
    /// Points the phone stand-in at a fresh data folder for the test run; tests that change the
    /// phone's state share this collection so they don't run at the same time.
    /// </summary>
    [CollectionDefinition("Phone")]
    public class TestPhone : ICollectionFixture<TestPhone>
    {
        /// <summary>An address the geocoding stand-in knows.</summary>
        public const string KnownAddress = "Puerta del Sol 1, 28013 Madrid";

        public TestPhone()
        {
            Phone.DataFolder = Path.Combine(Path.GetTempPath(), "zalreren-tests-" + Guid.NewGuid().ToString("N"));
        }
    }
}
