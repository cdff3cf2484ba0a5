using System;
using System.IO;
using Xunit;

// The tests share the user's isolated storage, which InitializePam empties.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ps2Interpreter.Tests
{
    public class Ps2InterpreterTests
    {
        private static readonly string Description = Path.Combine(AppContext.BaseDirectory, "ATV61.xml");

        [Fact]
        public void InitializePam_RefusesAGpDllThatIsNotBesideTheAssembly()
        {
            Ps2Interpreter interpreter = new Ps2Interpreter(null);

            Assert.False(interpreter.InitializePam(Description, "Missing_GP.dll", null));
        }
    }
}
