using System;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    /// <summary>
    /// Starts the engine once for the tests that need it; they share one collection, so they run
    /// one after another.
    /// </summary>
    public class EngineFixture
    {
        public EngineFixture()
        {
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecInit("Normenex", "CSDK tests"));
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
