/*
 * Tests for one Ps2Interpreter at a time, loaded by InitializePam from the ATV61.xml description
 * and ATV61_GP.dll beside the test assembly. After loading, the tests check the catalogue of
 * mnemonics, families, blocks and functions, then each parameter's properties and possible values,
 * the caching of current values and protection, and writes with and without consistency. They also
 * cover factory reset, UMAS export and import, displayed-value transforms and finalizing, plus the
 * cases where InitializePam must fail. xUnit builds a new class instance for each test, so every
 * test starts from an unloaded interpreter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the user's isolated storage, which InitializePam empties.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ps2Interpreter.Tests
{
    /// <summary>
    /// The only state the tests share is on disk (isolated storage and the wrapper file), because
    /// each test gets a fresh instance and so a fresh interpreter field.
    /// </summary>
    public class Ps2InterpreterTests
    {
        /// <summary>
        /// Resolved against the output folder, so ATV61.xml must be copied next to the test
        /// assembly for any load to succeed.
        /// </summary>
        private static readonly string Description = Path.Combine(AppContext.BaseDirectory, "ATV61.xml");

        /// <summary>
        /// Built with a null kernel, so no kernel files manager or data path lookup is available to
        /// it.
        /// </summary>
        private readonly Ps2Interpreter interpreter = new Ps2Interpreter(null);

        /// <summary>
        /// A null valueByMnemo loads with no preset values. The assert makes a failed load stop the
        /// test at once instead of failing later on empty getters.
        /// </summary>
        private void Load(Dictionary<string, ushort> valueByMnemo = null)
        {
            Assert.True(this.interpreter.InitializePam(Description, "ATV61_GP.dll", valueByMnemo));
        }

        [Fact]
        public void InitializePam_BuildsTheCatalogueByFamilyBlockAndFunction()
        {
            // Presets ACC to 45 during loading, which the last assert of this test reads back
            // through the cached getter.
            this.Load(new Dictionary<string, ushort> { { "ACC", 45 } });

            // Sorted ordinally before comparing, since only the set of mnemonics is checked and
            // not the order getParametersMnemo returns; there are 13, the same count expected
            // after a reload.
            Assert.Equal(
                new[] { "ACC", "BFR", "CFG", "DEC", "ETA", "ETCO", "HSP", "L1A", "LAF", "LSP", "RFR", "SFR", "TLS" },
                this.interpreter.getParametersMnemo().OrderBy(m => m, StringComparer.Ordinal));
            Assert.Equal(new[] { 10, 20, 30 }, this.interpreter.GetFamiliesDictionary().Keys);
            Assert.Equal(new[] { "ACC", "DEC", "HSP", "LSP", "TLS" }, this.interpreter.GetFamiliesDictionary()[10]);
            Assert.Equal(30, this.interpreter.GetParameterFamily("CFG"));
            // SFR sits in a block but in no family, so its family is -1 while it still has a
            // logical address of 3102.
            Assert.Equal(-1, this.interpreter.GetParameterFamily("SFR")); // only in a block
            Assert.Equal((ushort)3102, this.interpreter.getParameterLogicalAddress("SFR"));
            Assert.Equal(2, this.interpreter.GetParameterFunction("LSP"));
            Assert.Equal(1, this.interpreter.GetParameterFunctionIndex("LSP"));
            Assert.Equal(45, this.interpreter.GetParameterCurrentValue("ACC"));
        }

        [Fact]
        public void InitializeParametersProperties_ReadsThePropertiesOfEachParameter()
        {
            this.Load();

            Assert.Equal(Parameter.enumType.NUMERICAL_TYPE, this.interpreter.getParameterType("ACC"));
            Assert.Equal(Parameter.enumType.MIXED_TYPE, this.interpreter.getParameterType("TLS"));
            Assert.Equal(Parameter.enumType.REGISTER_TYPE, this.interpreter.getParameterType("ETA"));
            Assert.Equal(Parameter.enumType.MULTIPLE_LIST_TYPE, this.interpreter.getParameterType("LAF"));
            Assert.Equal(Parameter.enumSafetyType.CONFIG_SAFETY_TYPE, this.interpreter.getParameterSafetyType("CFG"));
            Assert.Equal(Parameter.enumSafetyType.MONITORING_SAFETY_TYPE, this.interpreter.getParameterSafetyType("ETA"));
            Assert.Equal(Parameter.enumStorageType.EEPPOWER_STORAGE_TYPE, this.interpreter.getParameterStorageType("CFG"));
            Assert.Equal(Parameter.enumStorageType.EEPCTRL_STORAGE_TYPE, this.interpreter.getParameterStorageType("BFR"));
            Assert.Equal(
                Parameter.enumEEPROMGPZoneType.GP_ZONE_MASK_APP | Parameter.enumEEPROMGPZoneType.GP_ZONE_MASK_SETTING,
                this.interpreter.getParameterEEPROMGpZoneValue("ACC"));
            Assert.True(this.interpreter.GetParameterVisibiltyStatus("ACC"));
            Assert.False(this.interpreter.GetParameterVisibiltyStatus("ETCO"));
            Assert.True(this.interpreter.GetParameterSignedStatus("RFR"));
            // Whatever the description says, ETCO is not reported signed. Its cached value of
            // 32769 is above 32767 and so fits only an unsigned 16-bit reading.
            Assert.False(this.interpreter.GetParameterSignedStatus("ETCO")); // signed in the description
            Assert.Equal(32769, this.interpreter.GetParameterCurrentValue("ETCO"));
            Assert.Equal(-5000, this.interpreter.GetNumericalParameterMinValue("RFR"));
            Assert.Equal(9999, this.interpreter.GetNumericalParameterMaxValue("ACC"));
            Assert.Equal(30, this.interpreter.GetNumericalParameterDefaultValue("ACC"));
            // A parameter with no default in the description reports 0.
            Assert.Equal(0, this.interpreter.GetNumericalParameterDefaultValue("SFR")); // none
            Assert.Equal(1u, this.interpreter.GetParameterNumberOfDecimal("ACC"));
            Assert.Equal("s", this.interpreter.getParameterUnitId("TLS"));
            // A list parameter gives an empty unit here, while an unknown mnemonic gives null.
            Assert.Equal(string.Empty, this.interpreter.getParameterUnitId("CFG")); // lists have no unit

            // The out forms read again and tell that nothing changed.
            Assert.False(this.interpreter.GetNumericalParameterMinMaxValue("RFR", out int min, out int max));
            Assert.Equal((-5000, 5000), (min, max));
            Assert.False(this.interpreter.GetNumericalParameterDefaultValue("ACC", out int defaultValue));
            Assert.Equal(30, defaultValue);
            Assert.False(this.interpreter.GetParameterNumberOfDecimal("ACC", out uint decimals));
            Assert.Equal(1u, decimals);
            Assert.False(this.interpreter.getParameterUnitId("HSP", out string unit));
            Assert.Equal("Hz", unit);
        }

        [Fact]
        public void UpdatePossibleValues_ReadsListMixedAndMultipleListValues()
        {
            this.Load();
            // The raw parameter manager pointer, used below to call the list and producer
            // functions directly.
            IntPtr pam = this.interpreter.PParameterManagment;

            Assert.Equal(new Dictionary<int, string> { { 0, "STS" }, { 1, "HDG" }, { 2, "HST" }, { 3, "GEN" } }, this.interpreter.GetParameterPossibleValues("CFG"));
            Assert.Equal("ATV_Macro", this.interpreter.GetParameterPossibleValuesDicoName("CFG"));
            Assert.Equal(new Dictionary<int, string> { { 0, "NO" } }, this.interpreter.GetParameterPossibleValues("TLS"));
            // With no dictionary name of its own, a mixed parameter falls back to its own mnemonic
            // as the dictionary name.
            Assert.Equal("TLS", this.interpreter.GetParameterPossibleValuesDicoName("TLS")); // no dictionary: its own mnemonic
            Assert.Equal(
                new Dictionary<int, string> { { 0, "NO" }, { 129, "LI1" }, { 130, "LI2" }, { 131, "LAF_131" } },
                this.interpreter.GetParameterPossibleValues("LAF"));
            // A numerical parameter has no possible values, so the plain form returns null.
            Assert.Null(this.interpreter.GetParameterPossibleValues("ACC"));
            // For CFG the out form also returns false, as nothing changed since the read just
            // above, yet it still fills all 4 values.
            Assert.False(this.interpreter.GetParameterPossibleValues("CFG", out Dictionary<int, string> possibleValues));
            Assert.Equal(4, possibleValues.Count);

            Assert.Equal(new[] { 0, 1, 2, 3 }, this.interpreter.get_possible_list_values(pam, this.interpreter.getParameterLogicalAddress("CFG")));
            Assert.Empty(this.interpreter.get_possible_list_values(pam, this.interpreter.getParameterLogicalAddress("ACC")));
            // Of CFG's values 0 to 3, only 0 and 3 come back as producer-affected values.
            Assert.Equal(new[] { 0, 3 }, this.interpreter.get_producer_affected_values(pam, this.interpreter.getParameterLogicalAddress("CFG")));
        }

        [Fact]
        public void GetParameterCurrentValue_CachesUntilTheOutFormReadsAgain()
        {
            this.Load();

            // RFR is signed, so its cached value stays negative.
            Assert.Equal(-125, this.interpreter.GetParameterCurrentValue("RFR"));
            Assert.True(this.interpreter.SetParameterCurrentValue("ACC", 45));
            // A write goes to the native manager but leaves the cached value untouched, so the
            // plain getter still gives the old 30 while a direct read sees 45.
            Assert.Equal(30, this.interpreter.GetParameterCurrentValue("ACC"));
            Assert.Equal(45, this.interpreter.GetParameterCurrentValueDirectGPRead("ACC"));
            // The out form reads again, finds 45 instead of the cached 30, returns true and
            // refreshes the cache. The next plain read gives 45, and a second out read returns
            // false.
            Assert.True(this.interpreter.GetParameterCurrentValue("ACC", out int value));
            Assert.Equal(45, value);
            Assert.Equal(45, this.interpreter.GetParameterCurrentValue("ACC"));
            Assert.False(this.interpreter.GetParameterCurrentValue("ACC", out value));
        }

        [Fact]
        public void SetParameterCurrentValue_WritesOnlyANewValueOfAWritableParameter()
        {
            this.Load();

            Assert.True(this.interpreter.SetParameterCurrentValue("DEC", 50));
            Assert.Equal(50, this.interpreter.GetParameterCurrentValueDirectGPRead("DEC"));
            // Writing the value already held reports false.
            Assert.False(this.interpreter.SetParameterCurrentValue("DEC", 50));
            // L1A is not writable, so the write returns false and a direct read still gives its
            // old 1.
            Assert.False(this.interpreter.SetParameterCurrentValue("L1A", 0));
            Assert.Equal(1, this.interpreter.GetParameterCurrentValueDirectGPRead("L1A"));
            // With consistency on, a value outside HSP's range throws instead of returning false.
            Assert.Throws<ArgumentException>(() => this.interpreter.SetParameterCurrentValue("HSP", 6000));
        }

        [Fact]
        public void SetParameterCurrentValue_ClampsASignedValueTo16Bits()
        {
            this.Load();
            // Consistency is turned off first so that 40000 gets past the range check and only the
            // 16-bit clamp applies.
            this.interpreter.DisableConsistency();

            Assert.True(this.interpreter.SetParameterCurrentValue("RFR", 40000));
            // 40000 is above 32767, so it is stored as 32767; likewise -40000 becomes -32768.
            Assert.Equal(32767, this.interpreter.GetParameterCurrentValueDirectGPRead("RFR"));
            Assert.True(this.interpreter.SetParameterCurrentValue("RFR", -40000));
            Assert.Equal(-32768, this.interpreter.GetParameterCurrentValueDirectGPRead("RFR"));
        }

        [Fact]
        public void SetParameterProtectionValue_IsSeenByTheOutFormThenCached()
        {
            this.Load();

            this.interpreter.setParameterProtectionValue("ACC", true);

            // As with values, setting protection does not touch the cache: the plain form says
            // false until the out form reads true and caches it.
            Assert.False(this.interpreter.GetParameterProtectionStatus("ACC"));
            Assert.True(this.interpreter.GetParameterProtectionStatus("ACC", out bool isProtected));
            Assert.True(isProtected);
            Assert.True(this.interpreter.GetParameterProtectionStatus("ACC"));
        }

        [Fact]
        public void DisableConsistency_LetsAnOutOfRangeValueInUntilEnabled()
        {
            this.Load();

            Assert.True(this.interpreter.DisableConsistency());
            Assert.True(this.interpreter.SetParameterCurrentValue("HSP", 6000));
            Assert.Equal(6000, this.interpreter.GetParameterCurrentValueDirectGPRead("HSP"));
            // Once consistency is back on, range checks apply again, so 7000 throws even though
            // 6000 was accepted just before.
            Assert.True(this.interpreter.EnableConsistency());
            Assert.Throws<ArgumentException>(() => this.interpreter.SetParameterCurrentValue("HSP", 7000));
        }

        [Fact]
        public void ResetToFactorySettings_RestoresTheDefaults()
        {
            this.Load(new Dictionary<string, ushort> { { "ACC", 45 }, { "CFG", 2 } });

            Assert.True(this.interpreter.ResetToFactorySettings());
            // The reset acts on the native values only; the cached getters show the defaults only
            // after this refresh.
            this.interpreter.UpdateParametersProperties();

            Assert.Equal(30, this.interpreter.GetParameterCurrentValue("ACC"));
            // CFG goes from its preset 2 to its default 0, and ACC from 45 to 30.
            Assert.Equal(0, this.interpreter.GetParameterCurrentValue("CFG"));
        }

        [Fact]
        public void ImportUMAS_RestoresTheExportedValuesOfTheSameFile()
        {
            this.Load();
            byte[] data = null;
            bool recreated = false;
            bool analysed = false;

            // Export fills the null buffer and sets recreated to true.
            Assert.True(this.interpreter.ExportUMAS(1, 2, 3, 4, ref data, ref recreated));
            Assert.True(recreated);
            Assert.True(this.interpreter.SetParameterCurrentValue("ACC", 45));
            // The fourth identifier differs from the export's, so the import is refused and ACC
            // keeps the 45 written after exporting.
            Assert.False(this.interpreter.ImportUMAS(1, 2, 3, 5, data, ref analysed));
            Assert.Equal(45, this.interpreter.GetParameterCurrentValueDirectGPRead("ACC"));
            // With all four identifiers matching, the import succeeds, sets analysed and brings
            // ACC back to its exported 30.
            Assert.True(this.interpreter.ImportUMAS(1, 2, 3, 4, data, ref analysed));
            Assert.True(analysed);
            Assert.Equal(30, this.interpreter.GetParameterCurrentValueDirectGPRead("ACC"));
        }

        [Fact]
        public void TransformValues_ShiftByTheNumberOfDecimals()
        {
            this.Load();

            // ACC has 1 decimal, so "4.5" becomes 45 and 45 shows as "4.5"; for RFR, "-12.5"
            // becomes -125.
            Assert.Equal(45, this.interpreter.TransformDisplayedValueToRealValue("ACC", "4.5"));
            Assert.Equal("4.5", this.interpreter.TransformRealValueToDisplayedValue("ACC", 45));
            Assert.Equal(-125, this.interpreter.TransformDisplayedValueToRealValue("RFR", "-12.5"));
            // ETA has no decimals, so the displayed text is the raw number unchanged.
            Assert.Equal("567", this.interpreter.TransformRealValueToDisplayedValue("ETA", 567));
        }

        [Fact]
        public void FinalizePam_EmptiesTheCatalogue()
        {
            this.Load();

            this.interpreter.FinalizePam();

            Assert.Empty(this.interpreter.getParametersMnemo());
            Assert.Empty(this.interpreter.GetFamiliesDictionary());
            // Finalizing also clears the parameter manager pointer.
            Assert.Equal(IntPtr.Zero, this.interpreter.PParameterManagment);

            // A second finalize, and a new load of the same object, work as the first.
            this.interpreter.FinalizePam();
            // Reloading the same object after two finalizes must rebuild the full catalogue of 13
            // mnemonics.
            this.Load();
            Assert.Equal(13, this.interpreter.getParametersMnemo().Count);
        }

        [Fact]
        public void Getters_GiveTheirDefaultsForAMnemonicNotInTheCatalogue()
        {
            this.Load();

            // Each getter has its own fallback for an unknown mnemonic: UNKNOWN enum values, 0,
            // -1, null or an empty dictionary, and false from the out forms and from writes.
            Assert.Equal(Parameter.enumType.UNKNOWN_TYPE, this.interpreter.getParameterType("XYZ"));
            Assert.Equal(Parameter.enumSafetyType.UNKNOWN_SAFETY_TYPE, this.interpreter.getParameterSafetyType("XYZ"));
            Assert.Equal(0, this.interpreter.GetNumericalParameterMaxValue("XYZ"));
            Assert.Equal(0, this.interpreter.GetParameterCurrentValueDirectGPRead("XYZ"));
            Assert.Equal(-1, this.interpreter.GetParameterFamily("XYZ"));
            Assert.Equal(-1, this.interpreter.GetParameterFunctionIndex("XYZ"));
            Assert.Equal((ushort)0, this.interpreter.getParameterLogicalAddress("XYZ"));
            Assert.Null(this.interpreter.getParameterUnitId("XYZ"));
            Assert.Null(this.interpreter.GetParameterPossibleValues("XYZ"));
            Assert.False(this.interpreter.GetParameterPossibleValues("XYZ", out Dictionary<int, string> possibleValues));
            Assert.Empty(possibleValues);
            Assert.False(this.interpreter.GetParameterCurrentValue("XYZ", out int value));
            Assert.Equal(0, value);
            Assert.False(this.interpreter.SetParameterCurrentValue("XYZ", 1));
        }

        [Fact]
        public void InitializePam_FailsForAnUnknownMnemonicInValueByMnemo()
        {
            // A preset mnemonic that is not in the description makes the whole load fail.
            Assert.False(this.interpreter.InitializePam(Description, "ATV61_GP.dll", new Dictionary<string, ushort> { { "XYZ", 1 } }));
        }

        [Fact]
        public void InitializePam_RefusesAGpDllThatIsNotBesideTheAssembly()
        {
            // The GP DLL is looked up beside the assembly, and a name with no file there fails the
            // load.
            Assert.False(this.interpreter.InitializePam(Description, "Missing_GP.dll", null));
        }

        [Fact]
        public void InitializePam_RefusesAWrapperThatDiffersByOneByte()
        {
            string wrapper = Path.Combine(AppContext.BaseDirectory, "ATV61PS2Wrapper.dll");
            byte[] bytes = File.ReadAllBytes(wrapper);
            // The real wrapper is copied aside first, so the finally block can put it back.
            File.Copy(wrapper, wrapper + ".original", true);
            // Flipping the lowest bit of the last byte changes the file's SHA-256, so the file no
            // longer hashes as before.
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
                // Put back in finally so that later tests load the real wrapper even when the
                // assert fails.
                File.Move(wrapper + ".original", wrapper, true);
            }
        }
    }
}
