using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the user's isolated storage, which InitializePam empties.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ps2Interpreter.Tests
{
    public class Ps2InterpreterTests
    {
        private static readonly string Description = Path.Combine(AppContext.BaseDirectory, "ATV61.xml");

        private readonly Ps2Interpreter interpreter = new Ps2Interpreter(null);

        private void Load(Dictionary<string, ushort> valueByMnemo = null)
        {
            Assert.True(this.interpreter.InitializePam(Description, "ATV61_GP.dll", valueByMnemo));
        }

        [Fact]
        public void InitializePam_BuildsTheCatalogueByFamilyBlockAndFunction()
        {
            this.Load(new Dictionary<string, ushort> { { "ACC", 45 } });

            Assert.Equal(
                new[] { "ACC", "BFR", "CFG", "DEC", "ETA", "ETCO", "HSP", "L1A", "LAF", "LSP", "RFR", "SFR", "TLS" },
                this.interpreter.getParametersMnemo().OrderBy(m => m, StringComparer.Ordinal));
            Assert.Equal(new[] { 10, 20, 30 }, this.interpreter.GetFamiliesDictionary().Keys);
            Assert.Equal(new[] { "ACC", "DEC", "HSP", "LSP", "TLS" }, this.interpreter.GetFamiliesDictionary()[10]);
            Assert.Equal(30, this.interpreter.GetParameterFamily("CFG"));
            Assert.Equal(-1, this.interpreter.GetParameterFamily("SFR")); // only in a block
            Assert.Equal((ushort)3102, this.interpreter.getParameterLogicalAddress("SFR"));
            Assert.Equal(2, this.interpreter.GetParameterFunction("LSP"));
            Assert.Equal(1, this.interpreter.GetParameterFunctionIndex("LSP"));
            Assert.Equal(45, this.interpreter.GetParameterCurrentValue("ACC"));
        }

        [Fact]
        public void InitializePam_FailsForAnUnknownMnemonicInValueByMnemo()
        {
            Assert.False(this.interpreter.InitializePam(Description, "ATV61_GP.dll", new Dictionary<string, ushort> { { "XYZ", 1 } }));
        }

        [Fact]
        public void InitializePam_RefusesAGpDllThatIsNotBesideTheAssembly()
        {
            Assert.False(this.interpreter.InitializePam(Description, "Missing_GP.dll", null));
        }

        [Fact]
        public void InitializePam_RefusesAWrapperThatDiffersByOneByte()
        {
            string wrapper = Path.Combine(AppContext.BaseDirectory, "ATV61PS2Wrapper.dll");
            byte[] bytes = File.ReadAllBytes(wrapper);
            File.Copy(wrapper, wrapper + ".original", true);
            bytes[bytes.Length - 1] ^= 1;
            File.WriteAllBytes(wrapper + ".changed", bytes);
            try
            {
                // Renamed over it, so that a library already loaded keeps its own file.
                File.Move(wrapper + ".changed", wrapper, true);
                Assert.False(this.interpreter.InitializePam(Description, "ATV61_GP.dll", null));
            }
            finally
            {
                File.Move(wrapper + ".original", wrapper, true);
            }
        }
    }
}
