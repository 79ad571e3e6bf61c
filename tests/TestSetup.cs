using System.Runtime.CompilerServices;
using ElraBex.Helper;
using Xunit;

// The library keeps its host, logger, feature toggles and registry in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElraBex.Tests;

internal static class TestSetup
{
    /// <summary>
    /// Tests that start no host log to the library's mock logger.
    /// </summary>
    [ModuleInitializer]
    internal static void UseMockLogger() => LogHelper.UseMockLogger();
}
