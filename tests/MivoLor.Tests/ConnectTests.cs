/*
 * Checks that with no control server running, a new CNCPipe is unconstructed and its dro is null.
 */
using MivoLor;
using Xunit;

namespace MivoLor.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void WithNoControlRunningThePipeIsNotConstructed()
        {
            var pipe = new CNCPipe();
            Assert.False(pipe.IsConstructed());
            Assert.Null(pipe.dro);
        }
    }
}
