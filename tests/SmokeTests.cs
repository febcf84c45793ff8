/*
 * A test that always passes, showing that the test assembly loads and runs.
 */
using Xunit;

namespace Customizer.Tests;

public class SmokeTests
{
    [Fact]
    public void Runs() => Assert.True(true);
}
