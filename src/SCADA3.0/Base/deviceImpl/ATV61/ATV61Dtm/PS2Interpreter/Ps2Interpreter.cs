namespace Ps2Interpreter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using ArchitectureLayer.Architecture;
    using ATV71Dtm.Services.Common.Common;
    using log4net;
    using System.Linq;

    /// <summary>
    /// Include all wrapper DLL methods.
    /// </summary>
    public class Ps2Interpreter : IPs2Interpreter
    {
        #region Constants

        /// <summary>
        /// Default enum id format to be used to define enum value from enum mnemonic.
        /// </summary>
        public const string _DefaultEnumIdFormat = "{0}_{1}";

        /// <summary>
        /// Array first index.
        /// </summary>
        public const int _ArrayFirstIndex = 0;

        /// <summary>
        /// Function name for UpdatePossibleValues.
        /// </summary>
        private const string _FunctionNameUpdatePossibleValues = "UpdatePossibleValues";

        /// <summary>
        /// Function name for UpdateParametersProperties.
        /// </summary>
        private const string _FunctionNameUpdateParametersProperties = "UpdateParametersProperties";

        /// <summary>
        /// No id for enum property message.
        /// </summary>
        private const string _WarningMsgNoIdForEnumValue = "{0}-{1} : error : no id for value \"{2}\" in enum \"{3}\" from parameter \"{4}\". Set \"{5}\" by default.";

        /// <summary>
        /// Update paraemters properties start message.
        /// </summary>
        private const string _InfoMsgUpdateParametersPropertiesStart = "{0}-{1} : information : update parameters properties started.";

        /// <summary>
        /// Update parameters properties end message.
        /// </summary>
        private const string _InfoMsgUpdateParametersPropertiesEnd = "{0}-{1} : information : update parameters properties ended.";

        /// <summary>
        /// DrivePS2ParametersManager.DebugLogger identifier.
        /// </summary>
        public const string _DtmDrivePS2ParametersManagerDebugLoggerId = "Dtm.Drive.PS2ParametersManager";

        #endregion

        /// <summary>
        /// The debug logger for PS2 parameters manager.
        /// </summary>
        /// 
        private readonly ILog ps2ParametersManagerDebugLogger = LogManager.GetLogger(_DtmDrivePS2ParametersManagerDebugLoggerId);

        /// <summary>
        /// unmanaged memory pointer to the Parameter Manager.
        /// </summary>
        private IntPtr m_pParameterManagement = IntPtr.Zero;

        /// <summary>
        /// unmanaged memory pointer to the Parameter Manager dictionary.
        /// </summary>
        private IntPtr m_pDictionary = IntPtr.Zero;

        /// <summary>
        /// Lock for critical sections
        /// </summary>
        private object PS2InterpreterLock = new object();

        /// <summary>
        /// unmanaged memory pointer to the UMAS mailbox.
        /// </summary>
        protected IntPtr m_pUmasMailBox = IntPtr.Zero;

        /// <summary>
        /// The DLL adress with the gp indentifier
        /// </summary>
        Dictionary<IntPtr, String> m_gpDLL = null;

        /// <summary>
        /// Collection containing all the families indexed by their id
        /// </summary>
        Dictionary<int, IntPtr> m_dicoFamiliesByIndex = null;

        /// <summary>
        /// Collection containing all the block indexed by their id
        /// </summary>
        Dictionary<int, IntPtr> m_dicoBlocksByIndex = null;

        /// <summary>
        /// Collection containing all the function indexed by their id
        /// </summary>
        Dictionary<int, IntPtr> m_dicoAppFctsByIndex = null;

        /// <summary>
        /// The m_dico parameter by mnemo.
        /// </summary>
        Dictionary<string, RSXParameter> m_dicoParameterByMnemo = null;

        /// <summary>
        /// List of lists wich are show as multiple lists.
        /// </summary>
        List<string> m_listFakeMultiListParam = null;

        /// <summary>
        /// Hold all Mnemo by family.
        /// </summary>
        private Dictionary<int, List<string>> m_dicoFamiliesWithMnemo = null;

        /// <summary>
        /// The kernel.
        /// </summary>
        private IKernel kernel;

        /// <summary>
        /// Pam initialize boolean.
        /// </summary>
        protected bool m_bPamInitialized;

        /// <summary>
        /// The wrapper dll handle.
        /// </summary>
        private IntPtr wrapperDllHandle = IntPtr.Zero;

        /// <summary>
        /// UMAS mailbox initialize boolean.
        /// </summary>
        protected bool m_bUMASInitialized;

        /// <summary>
        /// The parameter management pointer.
        /// </summary>
        public IntPtr PParameterManagment => this.m_pParameterManagement;

        /// <summary>
        /// List of read only parameters collection.
        /// </summary>
        List<string> ReadOnlyParameters = new List<string> { "L1A", "L2A", "L3A", "L4A", "L5A", "L6A", "L7A", "L8A", "L9A", "L10A", "L11A", "L12A", "L13A", "L14A", "AI1A", "AI1R", "AI2A", "AI2R", "AI3A", "AI3R", "AI4A", "AV1A" };

        /// <summary>
        /// Initializes a new instance of the <see cref="Ps2Interpreter"/> class.
        /// </summary>
        /// <param name="_kernel">
        /// The kernel.
        /// </param>
        public Ps2Interpreter(IKernel _kernel)
        {
            // The PAM instance, the dictionary and the mailbox are only created by InitializePam.
            // Every use of kernel checks it for null first, so a null kernel is accepted.
            this.kernel = _kernel;
            this.m_dicoFamiliesByIndex = new Dictionary<int, IntPtr>();
            this.m_dicoBlocksByIndex = new Dictionary<int, IntPtr>();
            this.m_dicoAppFctsByIndex = new Dictionary<int, IntPtr>();
            this.m_dicoParameterByMnemo = new Dictionary<string, RSXParameter>();
            this.m_listFakeMultiListParam = new List<string>();
            this.m_dicoFamiliesWithMnemo = new Dictionary<int, List<string>>();
            this.m_gpDLL = new Dictionary<IntPtr, String>();
        }

        /// <summary>
        /// Uploads a file from the device through the UMAS mailbox.
        /// </summary>
        /// <param name="type">The file type.</param>
        /// <param name="subType">The file sub type.</param>
        /// <param name="version">The file version.</param>
        /// <param name="subVersion">The file sub version.</param>
        /// <param name="data">The uploaded data.</param>
        /// <param name="recreated">Indicate if the file has been recreated.</param>
        /// <returns>
        /// The Export UMAS <see cref="bool"/>.
        /// </returns>
        public bool ExportUMAS(byte type, byte subType, byte version, byte subVersion, ref byte[] data, ref bool recreated)
        {
            bool ret = false;

            // The && short-circuits, so upload_file only runs once the file identifiers were
            // accepted.
            if (Wrapper.set_file_identifiers(this.m_pUmasMailBox, type, subType, version, subVersion) &&
                Wrapper.upload_file(this.m_pUmasMailBox, ref recreated))
            {
                ushort fileSize = Wrapper.get_file_size(this.m_pUmasMailBox);
                IntPtr fileBuffer = Wrapper.get_file_buffer(this.m_pUmasMailBox);

                // On success, data is always replaced by a new array of fileSize bytes. When the
                // size is 0 or the buffer is null, that array stays all zeros. On failure, data is
                // left as the caller passed it.
                data = new byte[fileSize];
                if (fileSize != 0 && fileBuffer != IntPtr.Zero)
                {
                    Marshal.Copy(fileBuffer, data, 0, fileSize);
                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Downloads a file to the device through the UMAS mailbox.
        /// </summary>
        /// <param name="type">The file type.</param>
        /// <param name="subType">The file sub type.</param>
        /// <param name="version">The file version.</param>
        /// <param name="subVersion">The file sub version.</param>
        /// <param name="data">The data to download.</param>
        /// <param name="analysed">Indicate if the file has been analysed.</param>
        /// <returns>
        /// The Import UMAS <see cref="bool"/>.
        /// </returns>
        public bool ImportUMAS(byte type, byte subType, byte version, byte subVersion, byte[] data, ref bool analysed)
        {
            bool ret = false;

            if (Wrapper.set_file_identifiers(this.m_pUmasMailBox, type, subType, version, subVersion) &&
                Wrapper.set_file_size(this.m_pUmasMailBox, (ushort)data.Length))
            {
                IntPtr fileBuffer = Wrapper.get_file_buffer(this.m_pUmasMailBox);
                // The copy writes straight into the native mailbox buffer, which must hold at
                // least the size set just above.
                Marshal.Copy(data, 0, fileBuffer, (ushort)data.Length);

                if (Wrapper.download_file(this.m_pUmasMailBox, ref analysed))
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Initializes the specified gp file path.
        /// </summary>
        /// <param name="gpFilePath">
        /// The gp file path.
        /// </param>
        /// <param name="gpDllPath">
        /// The gp dll path.
        /// </param>
        /// <param name="valueByMnemo">
        /// The value by mnemo.
        /// </param>
        /// <returns>
        /// The Initialize <see cref="bool"/>.
        /// </returns>
        public bool InitializePam(string gpFilePath, string gpDllPath, Dictionary<string, ushort> valueByMnemo)
        {
            bool ret = false;

            // CodeBase is a file URI, and UriBuilder.Path keeps it escaped. Unescaping turns
            // "My%20App" into "My App", so Path can work on the result. The DLLs are then resolved
            // next to this assembly rather than in the current working directory.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);

            string gpDllFilePath = Path.Combine(Path.GetDirectoryName(path), gpDllPath);
            string wrapperDllFilePath = Path.Combine(Path.GetDirectoryName(path), Wrapper.wrapperPath);

            //In case of porting SoMove test harness as .dll in the Api of Macrocad for exemple
            if (this.kernel != null && kernel.FilesManager.DataFolderZipped == true)
            {
                // When data is zipped, the gp DLL is extracted to isolated storage and the first
                // extracted file is used. If nothing is returned, the original path is kept.
                string[] files = kernel.FilesManager.ExtractFileToIsoLatedStorage(gpDllFilePath);

                if (files != null && files.Length > 0)
                {
                    gpDllFilePath = files[_ArrayFirstIndex];
                }
            }
            // Both checksums must match before the wrapper is loaded. The gp DLL is checked at its
            // possibly extracted path, while the wrapper is always checked next to the assembly.
            ret = ChecksumValidator.ValidateChecksum(gpDllFilePath, ChecksumManager.PossibleGHashKeys);
            ret = ret && ChecksumValidator.ValidateChecksum(wrapperDllFilePath, ChecksumManager.PossibleWHashKeys);

            if (ret)
            {
                this.wrapperDllHandle = LibraryManager.LibraryLoader(wrapperDllFilePath);
            }

            // ret is reset here, so the checksum result no longer counts. Only a loaded wrapper
            // handle lets initialization continue; a checksum failure or a failed load returns
            // false before the gp is touched.
            ret = false;
            if (this.wrapperDllHandle == IntPtr.Zero)
            {
                return ret;
            }

            if (this.kernel != null)
            {
                //First check if the file is available in the Base path of the IConfigurator
                gpFilePath = this.kernel.GetFullAbsoluteDataPath(null, gpFilePath);
            }

            // Create the PAM DLL
            this.CleanInstanceGP();
            // CleanInstanceGP runs just before this, so copies left by earlier instances are
            // deleted before a new copy is written into the same store.
            this.m_pParameterManagement = this.CreateInstanceGP(gpDllFilePath);


            if (this.m_pParameterManagement != IntPtr.Zero)
            {

                // Load the GP
                if (this.LoadDeviceDescription(gpFilePath, valueByMnemo))
                {
                    // The order matters. ReadParametersList fills m_dicoParameterByMnemo.
                    // InitializeParametersProperties then sets Type and IsSigned, which the update
                    // pass needs: unformat16 reads IsSigned, and the choice to read possible
                    // values and units depends on Type. Passing true also reads the EEPROM GP zone
                    // and visibility, which are only read on this first pass.
                    this.ReadParametersList();
                    this.InitializeParametersProperties();
                    this.UpdateParametersProperties(true);
                    ret = true;
                }
            }
            else
            {
                // A null PAM instance throws instead of returning false, so FinalizePam is not
                // reached on this path.
                throw new ArgumentException("The pam Has not be instanciated Correctly");
            }
            // On failure FinalizePam releases the dictionary handles, destroys the instance and
            // unloads the wrapper.
            if (!ret)
            {
                // Clean up after the PAM interpreter
                this.FinalizePam();
            }
            else
            {
                this.m_bPamInitialized = true;
            }

            // Initialize Umas Mailbox
            this.m_bUMASInitialized = false;
            // The mailbox is requested only after the PAM succeeded. The method returns true only
            // when both the PAM and the mailbox are ready.
            if (this.m_bPamInitialized)
            {
                this.m_pUmasMailBox = Wrapper.get_umas_mailbox(this.m_pParameterManagement);

                if (this.m_pUmasMailBox != IntPtr.Zero)
                {
                    this.m_bUMASInitialized = true;
                }
            }

            return this.m_bPamInitialized && this.m_bUMASInitialized;
        }

        /// <summary>
        /// Resets to factory settings.
        /// </summary>
        /// <returns>
        /// The Reset To Factory Settings <see cref="bool"/>.
        /// </returns>
        public bool ResetToFactorySettings()
        {
            // This method either returns true or throws. When back_to_factory_settings fails, the
            // fallback throws on any step that fails, so false is never returned.
            bool ret = Wrapper.back_to_factory_settings(this.m_pParameterManagement);

            // If the old method doesn't success, we should use the new method
            // with 15011, 14710 and 14902 registers
            if (!ret)
            {
                // Consistency must be disabled successfully before enabling it is tried. Each
                // failing step throws an ArgumentException with its own message.
                ret = Wrapper.disable_consistency(this.m_pParameterManagement);
                if (ret == true)
                {
                    ret = Wrapper.enable_consistency(this.m_pParameterManagement);
                    if (!ret)
                    {
                        throw new ArgumentException("The consistency has not been enable correctly");
                    }
                }
                else
                {
                    throw new ArgumentException("The consistency has not been disbale correctly");
                }

                if (!ret)
                {
                    throw new ArgumentException("The factory settings has failed");
                }
            }

            return ret;
        }

        /// <summary>
        /// Finalize ITC and release DLL pMMiHmi_Variable_Set.
        /// </summary>
        public void FinalizePam()
        {
            // Family, block and applicative function handles are released against the dictionary
            // taken from the PAM instance. This is done before DestroyInstanceGP, while that
            // instance still exists.
            foreach (KeyValuePair<int, IntPtr> kvp in this.m_dicoFamiliesByIndex)
            {
                Wrapper.release_family(this.m_pDictionary, kvp.Value);
            }

            this.m_dicoFamiliesByIndex.Clear();

            foreach (KeyValuePair<int, IntPtr> kvp in this.m_dicoBlocksByIndex)
            {
                Wrapper.release_block(this.m_pDictionary, kvp.Value);
            }

            this.m_dicoBlocksByIndex.Clear();

            foreach (KeyValuePair<int, IntPtr> kvp in this.m_dicoAppFctsByIndex)
            {
                Wrapper.release_DIC_applicative_function(this.m_pDictionary, kvp.Value);
            }

            this.m_dicoAppFctsByIndex.Clear();
            // DestroyInstanceGP also drops this pointer's entry in m_gpDLL and, when data is
            // zipped, deletes its isolated storage copy.
            this.DestroyInstanceGP(this.m_pParameterManagement);
            this.m_pParameterManagement = IntPtr.Zero;

            this.m_dicoParameterByMnemo.Clear();
            this.m_listFakeMultiListParam.Clear();
            this.m_dicoFamiliesWithMnemo.Clear();

            // The wrapper library is unloaded last, after every Wrapper call in this method has
            // run.
            if (this.wrapperDllHandle != IntPtr.Zero)
            {
                LibraryManager.LibraryUnLoader(this.wrapperDllHandle);
                this.wrapperDllHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Loads the device description.
        /// </summary>
        /// <param name="xmlPath">
        /// The XML path.
        /// </param>
        /// <param name="valueByMnemo">
        /// The value by mnemo.
        /// </param>
        /// <returns>
        /// The Load Device Description <see cref="bool"/>.
        /// </returns>
        private bool LoadDeviceDescription(string xmlPath, Dictionary<string, ushort> valueByMnemo)
        {
            bool ret = true;
            string ipDescription;

            if(this.kernel != null && this.kernel.FilesManager.DataFolderZipped == true)
            {
                ipDescription = this.kernel.FilesManager.BuildStringReader(xmlPath);
            }
            else
            {
                ipDescription = File.ReadAllText(xmlPath);
            }

            // The length passed is the string's count of UTF-16 characters, not a byte count.
            ret = Wrapper.load_device_description(this.m_pParameterManagement, ipDescription, ipDescription.Length);

            if (valueByMnemo != null)
            {
                ushort address;
                foreach (KeyValuePair<string, ushort> kvp in valueByMnemo)
                {
                    address = 0;
                    // Each override is resolved from mnemonic to address and then written. Once
                    // ret is false, the && short-circuits, so no further get_address or
                    // write_value call is made for the remaining entries. A null map leaves the
                    // result to load_device_description alone.
                    ret = ret && Wrapper.get_address(this.m_pParameterManagement, ref address, kvp.Key);
                    ret = ret && Wrapper.write_value(this.m_pParameterManagement, kvp.Value, address);
                }
            }

            return ret;
        }

        /// <summary>
        /// Read the parameters list.
        /// </summary>
        private void ReadParametersList()
        {
            int parametersFamilyNumberOfParameters = 0;
            int parametersBlockNumberOfParameters = 0;
            int parametersApplicationNumberOfParameters = 0;

            this.m_pDictionary = Wrapper.get_dictionary(this.m_pParameterManagement);

            if (IntPtr.Zero != this.m_pDictionary)
            {
                // Loop on families
                int nbFamilies = Wrapper.get_number_of_families(this.m_pDictionary);

                // Families are read first, then blocks, then applicative functions. A mnemonic
                // seen in several of them keeps a single RSXParameter: later passes only fill
                // their own fields, and LogicalAddress comes from the pass that created the entry.
                for (int iLoopFamily = 0; iLoopFamily < nbFamilies; iLoopFamily++)
                {
                    IntPtr pFamily = Wrapper.get_family(this.m_pDictionary, iLoopFamily);

                    if (IntPtr.Zero != pFamily)
                    {
                        this.getParametersFromFamily(pFamily);
                        // Handles are stored by loop index, not by family identifier, so
                        // FinalizePam releases each stored handle exactly once. Null handles are
                        // neither stored nor released.
                        this.m_dicoFamiliesByIndex[iLoopFamily] = pFamily;
                        parametersFamilyNumberOfParameters += Wrapper.get_FAM_number_of_parameters(this.m_dicoFamiliesByIndex[iLoopFamily]);
                    }
                }

                // Loop on blocks
                int nbBlocks = Wrapper.get_number_of_blocks(this.m_pDictionary);

                for (int iLoopBlock = 0; iLoopBlock < nbBlocks; iLoopBlock++)
                {
                    // get_a_block takes its index as a byte, so only block indices 0–255 can be
                    // requested.
                    IntPtr pBlock = Wrapper.get_a_block(this.m_pDictionary, (byte)iLoopBlock);
                    if (IntPtr.Zero != pBlock)
                    {
                        this.getParamtersFromBlock(pBlock, iLoopBlock);
                        this.m_dicoBlocksByIndex[iLoopBlock] = pBlock;
                        parametersBlockNumberOfParameters += Wrapper.get_DB_number_of_parameters(this.m_dicoBlocksByIndex[iLoopBlock]);
                    }
                }

                // Loop on applicative functions
                int nbApps = Wrapper.get_number_of_applicative_functions(this.m_pDictionary);

                for (int iLoopApp = 0; iLoopApp < nbApps; iLoopApp++)
                {
                    IntPtr pApp = Wrapper.get_DIC_applicative_function(this.m_pDictionary, iLoopApp);

                    if (IntPtr.Zero != pApp)
                    {
                        this.getParamtersFromAppFct(pApp);
                        this.m_dicoAppFctsByIndex[iLoopApp] = pApp;
                        parametersApplicationNumberOfParameters += Wrapper.get_APF_number_of_parameters(this.m_dicoAppFctsByIndex[iLoopApp]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameters from family.
        /// </summary>
        /// <param name="pFamily">
        /// The family.
        /// </param>
        private void getParametersFromFamily(IntPtr pFamily)
        {
            int numberOfParams = Wrapper.get_FAM_number_of_parameters(pFamily);

            for (int iParamIndex = 0; iParamIndex < numberOfParams; iParamIndex++)
            {
                ushort LogicalAddress = 0;
                Wrapper.get_FAM_parameter_address_by_index(pFamily, ref LogicalAddress, iParamIndex);

                string Mnemo = Wrapper.get_mnemonic(this.m_pParameterManagement, LogicalAddress);

                // Entries whose mnemonic is exactly "XXX" or "XXX " never enter the maps. The
                // comparison is ordinal and case sensitive, and a null mnemonic would throw here.
                if (!Mnemo.Equals("XXX") && !Mnemo.Equals("XXX "))
                {
                    // famId is the family's own identifier, so the keys of m_dicoFamiliesWithMnemo
                    // are not the loop indices used in m_dicoFamiliesByIndex.
                    int famId = Wrapper.get_FAM_identifier(pFamily);

                    // Is Family List containg FamilyID key?
                    if (!this.m_dicoFamiliesWithMnemo.ContainsKey(famId))
                    {
                        this.m_dicoFamiliesWithMnemo.Add(famId, new List<string>());
                    }
                    // The list allows duplicates, so a mnemonic appearing twice in one family is
                    // listed twice.
                    this.m_dicoFamiliesWithMnemo[famId].Add(Mnemo);

                    if (this.m_dicoParameterByMnemo.ContainsKey(Mnemo))
                    {
                        // An existing entry keeps its LogicalAddress and other fields. Only the
                        // family fields are overwritten, so a mnemonic found in two families ends
                        // up with the last one.
                        this.m_dicoParameterByMnemo[Mnemo].Family = famId;
                        this.m_dicoParameterByMnemo[Mnemo].FamilyIndex = iParamIndex;
                    }
                    else
                    {
                        RSXParameter param = new RSXParameter();
                        param.LogicalAddress = LogicalAddress;
                        param.Mnemo = Mnemo;
                        param.Family = famId;
                        param.FamilyIndex = iParamIndex;

                        this.m_dicoParameterByMnemo.Add(param.Mnemo, param);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the paramters from block.
        /// </summary>
        /// <param name="pBlock">
        /// The block.
        /// </param>
        /// <param name="blockNb">
        /// The block nb.
        /// </param>
        private void getParamtersFromBlock(IntPtr pBlock, int blockNb)
        {
            //get first LAdress
            ushort firstLAddress = Wrapper.get_first_parameter_logical_address(pBlock);
            byte numberOfParameters = Wrapper.get_DB_number_of_parameters(pBlock);

            for (ushort iBlock = 0; iBlock < numberOfParameters; iBlock++)
            {
                // Block parameters sit at consecutive logical addresses: with a first address of
                // 3000 and 4 parameters, addresses 3000 to 3003 are read. The ushort cast wraps
                // past 65535.
                string Mnemo = Wrapper.get_mnemonic(this.m_pParameterManagement, (ushort)(firstLAddress + iBlock));

                ushort LogicalAddress = 0;
                // For a new entry, the stored address comes from this lookup by mnemonic, not from
                // firstLAddress + iBlock.
                Wrapper.get_address(this.m_pParameterManagement, ref LogicalAddress, Mnemo);

                if (!Mnemo.Equals("XXX") && !Mnemo.Equals("XXX "))
                {
                    if (this.m_dicoParameterByMnemo.ContainsKey(Mnemo))
                    {
                        this.m_dicoParameterByMnemo[Mnemo].Block = blockNb;
                        this.m_dicoParameterByMnemo[Mnemo].BlockIndex = iBlock;
                    }
                    else
                    {
                        RSXParameter param = new RSXParameter();
                        param.LogicalAddress = LogicalAddress;
                        param.Mnemo = Mnemo;
                        param.Block = blockNb;
                        param.BlockIndex = iBlock;

                        this.m_dicoParameterByMnemo.Add(param.Mnemo, param);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameters from application function.
        /// </summary>
        /// <param name="pAppFct">
        /// The application function
        /// </param>
        private void getParamtersFromAppFct(IntPtr pAppFct)
        {
            int numberOfParams = Wrapper.get_APF_number_of_parameters(pAppFct);

            for (int iAppParamIndex = 0; iAppParamIndex < numberOfParams; iAppParamIndex++)
            {
                ushort LogicalAddress = 0;
                Wrapper.get_APF_parameter_address_by_index(pAppFct, ref LogicalAddress, iAppParamIndex);

                string Mnemo = Wrapper.get_mnemonic(this.m_pParameterManagement, LogicalAddress);

                if (!Mnemo.Equals("XXX") && !Mnemo.Equals("XXX "))
                {
                    if (this.m_dicoParameterByMnemo.ContainsKey(Mnemo))
                    {
                        // The applicative function identifier is stored, not the loop index used
                        // as key in m_dicoAppFctsByIndex.
                        this.m_dicoParameterByMnemo[Mnemo].AppFct = Wrapper.get_APF_identifier(pAppFct);
                        this.m_dicoParameterByMnemo[Mnemo].AppFctIndex = iAppParamIndex;
                    }
                    else
                    {
                        RSXParameter param = new RSXParameter();
                        param.LogicalAddress = LogicalAddress;
                        param.Mnemo = Mnemo;
                        param.AppFct = Wrapper.get_APF_identifier(pAppFct);
                        param.AppFctIndex = iAppParamIndex;

                        this.m_dicoParameterByMnemo.Add(param.Mnemo, param);
                    }
                }
            }
        }

        #region Update Parameters Properties

        /// <summary>
        /// Initialize each parameter static properties.
        /// </summary>
        private void InitializeParametersProperties()
        {
            // In the first time, we must initialize the following properties
            foreach (KeyValuePair<string, RSXParameter> paraByMnemo in this.m_dicoParameterByMnemo)
            {
                RSXParameter param = paraByMnemo.Value;

                if (param != null)
                {
                    int type = 0;
                    int safetyType = 0;
                    int storageType = 0;

                    // When get_types fails, the parameter keeps the type, safety, storage, sign
                    // and value type it had when created.
                    if (Wrapper.get_types(this.m_pParameterManagement, ref type, ref safetyType, ref storageType, param.LogicalAddress))
                    {
                        switch (type)
                        {
                            // NUMERICAL_TYPE
                            case (int)enumType_ID.ID_NUMERICAL_TYPE:
                                param.Type = Parameter.enumType.NUMERICAL_TYPE;
                                break;

                            // LIST_TYPE
                            case (int)enumType_ID.ID_LIST_TYPE:
                                param.Type = Parameter.enumType.LIST_TYPE;
                                break;

                            // MIXED_TYPE
                            case (int)enumType_ID.ID_MIXED_TYPE:
                                param.Type = Parameter.enumType.MIXED_TYPE;
                                break;

                            // REGISTER_TYPE
                            case (int)enumType_ID.ID_REGISTER_TYPE:
                                param.Type = Parameter.enumType.REGISTER_TYPE;
                                break;

                            case (int)enumType_ID.ID_MULTIPLE_LIST_TYPE:
                                // Check if is a fake list
                                if (this.m_listFakeMultiListParam.Contains(param.Mnemo))
                                {
                                    param.Type = Parameter.enumType.LIST_TYPE;
                                }
                                else
                                {
                                    param.Type = Parameter.enumType.MULTIPLE_LIST_TYPE;
                                }
                                break;

                            // UNKNOWN_TYPE (default)
                            case (int)enumType_ID.ID_UNKNOWN_TYPE:
                            // Any code not matched above is treated as unknown, in the same way as
                            // the explicit unknown code.
                            default:
                                param.Type = Parameter.enumType.UNKNOWN_TYPE;
                                break;
                        }

                        switch (safetyType)
                        {
                            // MONITORING_SAFETY_TYPE
                            case (int)enumSafetyType_ID.ID_MONITORING_SAFETY_TYPE:
                                param.SafetyType = Parameter.enumSafetyType.MONITORING_SAFETY_TYPE;
                                break;

                            // SETTING_SAFETY_TYPE
                            case (int)enumSafetyType_ID.ID_SETTING_SAFETY_TYPE:
                                param.SafetyType = Parameter.enumSafetyType.SETTING_SAFETY_TYPE;
                                break;

                            // CONFIG_SAFETY_TYPE
                            case (int)enumSafetyType_ID.ID_CONFIG_SAFETY_TYPE:
                                param.SafetyType = Parameter.enumSafetyType.CONFIG_SAFETY_TYPE;
                                break;

                            // COMMAND_SAFETY_TYPE
                            case (int)enumSafetyType_ID.ID_COMMAND_SAFETY_TYPE:
                                param.SafetyType = Parameter.enumSafetyType.COMMAND_SAFETY_TYPE;
                                break;

                            // IDENT_SAFETY_TYPE
                            case (int)enumSafetyType_ID.ID_IDENT_SAFETY_TYPE:
                                param.SafetyType = Parameter.enumSafetyType.IDENT_SAFETY_TYPE;
                                break;

                            // UNKNOWN_SAFETY_TYPE (default)
                            case (int)enumSafetyType_ID.ID_UNKNOWN_SAFETY_TYPE:
                            default:
                                param.SafetyType = Parameter.enumSafetyType.UNKNOWN_SAFETY_TYPE;
                                break;
                        }

                        switch (storageType)
                        {
                            // EEPCUSTOMER_STORAGE_TYPE
                            case (int)enumStorageType_ID.ID_EEPCUSTOMER_STORAGE_TYPE:
                                param.StorageType = Parameter.enumStorageType.EEPCUSTOMER_STORAGE_TYPE;
                                break;

                            // EEPPOWER_STORAGE_TYPE
                            case (int)enumStorageType_ID.ID_EEPPOWER_STORAGE_TYPE:
                                param.StorageType = Parameter.enumStorageType.EEPPOWER_STORAGE_TYPE;
                                break;

                            // EEPCTRL_STORAGE_TYPE
                            case (int)enumStorageType_ID.ID_EEPCTRL_STORAGE_TYPE:
                                param.StorageType = Parameter.enumStorageType.EEPCTRL_STORAGE_TYPE;
                                break;

                            // RAM_STORAGE_TYPE
                            case (int)enumStorageType_ID.ID_RAM_STORAGE_TYPE:
                            // Any unmatched storage code falls back to RAM storage.
                            default:
                                param.StorageType = Parameter.enumStorageType.RAM_STORAGE_TYPE;
                                break;
                        }

                        // Check if parameter is signed
                        bool signed = false;
                        Wrapper.is_signed(this.m_pParameterManagement, ref signed, param.LogicalAddress);
                        // "ETCO" is always treated as unsigned, whatever is_signed reports.
                        if (paraByMnemo.Key == "ETCO")
                        {
                            param.IsSigned = false;
                        }
                        else
                        {
                            param.IsSigned = signed;
                        }

                        // Update signed status
                        if (param.IsSigned)
                        {
                            param.ValueType = Parameter.enumValueType.SHORT_VALUE_TYPE;
                        }
                        else
                        {
                            param.ValueType = Parameter.enumValueType.UNSIGNED_SHORT_VALUE_TYPE;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update paramters properties.
        /// </summary>
        public void UpdateParametersProperties()
        {
            this.UpdateParametersProperties(false, this.m_dicoParameterByMnemo);
        }

        /// <summary>
        /// Update paramters properties.
        /// </summary>
        private void UpdateParametersProperties(bool bFirstTime)
        {
            this.UpdateParametersProperties(bFirstTime, this.m_dicoParameterByMnemo);
        }

        /// <summary>
        /// Update paramters properties.
        /// </summary>
        private void UpdateParametersProperties(bool bFirstTime, IEnumerable<KeyValuePair<string, RSXParameter>> parametersToUpdate)
        {
            // The whole pass holds the lock. UpdateMinAndMaxValueParameter takes the same lock
            // again on the same thread; Monitor locks are reentrant, so this does not deadlock.
            lock (this.PS2InterpreterLock)
            {
                // The IsInfoEnabled check avoids building the message arguments when info logging
                // is off.
                if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                {
                    this.ps2ParametersManagerDebugLogger.InfoFormat(_InfoMsgUpdateParametersPropertiesStart, this.GetType().FullName, _FunctionNameUpdateParametersProperties);
                }

                foreach (KeyValuePair<string, RSXParameter> paraByMnemo in parametersToUpdate)
                {
                    RSXParameter param = paraByMnemo.Value;

                    if (param != null)
                    {
                        this.UpdateMinAndMaxValueParameter(param);

                        this.UpdateDefaultValueParameter(param);

                        this.UpdateUnitNameParameter(param);

                        this.UpdateNbDecimalParameter(param);

                        this.UpdateProtectionStatus(param);

                        this.UpdateCurrentValue(param);

                        // list or mixted type
                        if (param.Type == Parameter.enumType.LIST_TYPE ||
                            param.Type == Parameter.enumType.MIXED_TYPE ||
                            param.Type == Parameter.enumType.MULTIPLE_LIST_TYPE)
                        {
                            this.UpdatePossibleValues(param);
                        }

                        // EEPROM GP zone and visibility don't change, need only one update
                        if (bFirstTime)
                        {
                            this.UpdateEEPROMGpZoneParameter(param);

                            this.UpdateVisibilityStatus(param);
                        }
                    }
                }

                if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                {
                    this.ps2ParametersManagerDebugLogger.InfoFormat(_InfoMsgUpdateParametersPropertiesEnd, this.GetType().FullName, _FunctionNameUpdateParametersProperties);
                }
            }
        }

        /// <summary>
        /// Update parameter min and max.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateMinAndMaxValueParameter(Parameter param)
        {
            lock (this.PS2InterpreterLock)
            {
                ushort usMin = 0;
                ushort usMax = 0;

                Wrapper.get_range(this.m_pParameterManagement, ref usMin, ref usMax, param.LogicalAddress);

                // the returned value is an ushort
                // so convert it into a short in case of a negative value
                param.MinValue = this.unformat16(usMin, param);
                param.MaxValue = this.unformat16(usMax, param);
            }
        }

        /// <summary>
        /// Update parameter default value.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateDefaultValueParameter(Parameter param)
        {
            // Default value
            ushort usDefValue = 0;
            bool bDefValueVali = false;
            Wrapper.get_default_value(this.m_pParameterManagement, ref bDefValueVali, ref usDefValue, param.LogicalAddress);

            // the returned value has been checked and is validated
            if (bDefValueVali)
            {
                // the returned value is an ushort
                // so convert it into a short in case of a negative value

                param.DefaultValue = this.unformat16(usDefValue, param);
            }
            else
            {
                param.DefaultValue = 0;
            }
        }

        /// <summary>
        /// Update parameter GP mask.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateEEPROMGpZoneParameter(Parameter param)
        {
            // GP zone mask value
            ushort usEEPROMGpZone = 0;
           
            Wrapper.get_eeprom_gp_zone_mask_value(this.m_pParameterManagement, ref usEEPROMGpZone, param.LogicalAddress);

            // the returned value is an ushort
            // so convert it into a short in case of a negative value
            param.EEPROMGetZoneValue = (Parameter.enumEEPROMGPZoneType)this.unformat16(usEEPROMGpZone, param);
        }

        /// <summary>
        /// Update parameter unit name.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateUnitNameParameter(Parameter param)
        {
            // Numerical and echo lists are the only ones allowed to support unit names
            if (this.getParameterType(param.Mnemo) == Parameter.enumType.NUMERICAL_TYPE ||
                this.getParameterType(param.Mnemo) == Parameter.enumType.MIXED_TYPE)
            {
                param.UnitName = Wrapper.get_unit_mnemonic(this.m_pParameterManagement, param.LogicalAddress);
            }
        }

        /// <summary>
        /// Update paramter number of decimal.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateNbDecimalParameter(Parameter param)
        {
            int nbDecimal = 0;

            // Decimal factor
            Wrapper.get_number_of_decimals(this.m_pParameterManagement, ref nbDecimal, param.LogicalAddress);

            param.NbDecimal = (uint)nbDecimal;
        }

        /// <summary>
        /// Update visibility status of a parameter.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateVisibilityStatus(Parameter param)
        {
            bool visible = false;
            Wrapper.is_visible(this.m_pParameterManagement, ref visible, param.LogicalAddress);

            // Update visibility status
            param.IsVisible = visible;
        }

        /// <summary>
        /// Update protection status of a parameter.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateProtectionStatus(Parameter param)
        {
            bool protection = false;
            Wrapper.is_protected(this.m_pParameterManagement, ref protection, param.LogicalAddress);

            // Update protected status
            param.IsProtected = protection;
        }

        /// <summary>
        /// Update the value of one parameter.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdateCurrentValue(Parameter param)
        {
            // Current value
            ushort usValue = 0;
            Wrapper.read_value(this.m_pParameterManagement, ref usValue, param.LogicalAddress);

            // Insert value into parameter
            param.CurrentValue = this.unformat16(usValue, param);
        }

        /// <summary>
        /// Update possible values and associated enum values.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void UpdatePossibleValues(Parameter param)
        {
            Dictionary<int, string> dicoValues = new Dictionary<int, string>(); // <int Value, string MnemoId>
            string sDicoName = string.Empty;
            if (this.getParameterAuthorizedValues(param.Mnemo, ref dicoValues, ref sDicoName))
            {
                // The keys are copied first so the dictionary can be written inside the loop. An
                // empty id becomes "<mnemonic>_<value>": for example, "P" with value 3 gives
                // "P_3".
                foreach (int iValue in new List<int>(dicoValues.Keys))
                {
                    if (string.IsNullOrEmpty(dicoValues[iValue]))
                    {
                        dicoValues[iValue] = string.Format(CultureInfo.InvariantCulture, _DefaultEnumIdFormat, param.Mnemo, iValue);
                    }
                }

                // When no authorized values were found, PossibleValues and PossibleValuesDicoName
                // are left unchanged.
                param.PossibleValues = dicoValues;
                param.PossibleValuesDicoName = sDicoName;
            }
        }

        /// <summary>
        /// A list text of the form "name#value" is split. For "DIC#ON", sDicoName becomes "DIC" and
        /// the entry becomes "ON". Without a '#', or with '#' as the first character, the whole
        /// text is the entry. A text equal to the parameter's own mnemonic is not added. A null
        /// text adds nothing. A duplicate index makes Dictionary.Add throw.
        /// </summary>
        public void SetOneListMnemonic(int iIndex, ushort usLogicalAddress, ref string sDicoName, ref Dictionary<int, string> dicoValues)
        {
            string sMnemo = Wrapper.get_one_list_mnemonic(m_pParameterManagement,
                                                                                          iIndex,
                                                                                          usLogicalAddress);
            if (sMnemo != null)
            {
                int iIndexPos = sMnemo.IndexOf('#');
                if (iIndexPos > 0)
                {
                    sDicoName = sMnemo.Substring(0, iIndexPos);
                    dicoValues.Add(iIndex, sMnemo.Substring(iIndexPos + 1));
                }
                else
                {
                    if (sMnemo.Equals(Wrapper.get_mnemonic(m_pParameterManagement, usLogicalAddress)))
                    {
                        return;
                    }
                    dicoValues.Add(iIndex, sMnemo);
                }
            }

        }

        /// <summary>
        /// Gets the parameter possible values.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="dicoValues">
        /// Hashtable of values
        /// </param>
        /// <param name="sDicoName">
        /// Name of the Dicko
        /// </param>
        /// <returns>
        /// The boolean returned
        /// </returns>
        private bool getParameterAuthorizedValues(string sMnemo,
                                                ref Dictionary<int, string> dicoValues,
                                                ref string sDicoName)
        {
            bool bRet = false;

            // The indexer throws KeyNotFoundException for an unknown mnemonic. Both callers pass a
            // mnemonic taken from this map.
            Parameter param = this.m_dicoParameterByMnemo[sMnemo];

            int iNrOfMnemoIds = 0;

            switch (param.Type)
            {
                case Parameter.enumType.LIST_TYPE:
                case Parameter.enumType.MULTIPLE_LIST_TYPE:
                    {
                        // Keys here are list indices returned by the PAM. An empty list still
                        // returns true with no entries.
                        int[] values = this.get_possible_list_values(this.m_pParameterManagement, param.LogicalAddress);

                        if (values != null)
                        {
                            foreach (int iListIndex in values)
                            {
                                this.SetOneListMnemonic(iListIndex,
                                                        param.LogicalAddress,
                                                        ref sDicoName,
                                                        ref dicoValues);
                            }
                            bRet = true;
                        }
                    }
                    break;

                case Parameter.enumType.MIXED_TYPE:
                    {
                        if (Wrapper.get_number_of_mixed_mnemonics(this.m_pParameterManagement, ref iNrOfMnemoIds, param.LogicalAddress))
                        {
                            for (int iMixedIndex = 0; iMixedIndex < iNrOfMnemoIds; iMixedIndex++)
                            {
                                ushort specific_value = 0;
                                string mnemo;

                                mnemo = Wrapper.get_one_mixed_specific_value(m_pParameterManagement,
                                    ref specific_value,
                                    iMixedIndex,
                                    param.LogicalAddress);

                                // For mixed parameters the keys are the specific values after sign
                                // conversion, so a signed parameter can have negative keys.
                                this.AddUnformat16sharpToDico(specific_value, param, mnemo, ref sDicoName, ref dicoValues);
                            }

                            bRet = true;
                        }
                    }
                    break;

                default:
                    break;
            }

            // When no '#' prefix was found, the parameter's own mnemonic becomes the dictionary
            // name. When several prefixes are found, the last one wins.
            if (string.IsNullOrEmpty(sDicoName))
            {
                sDicoName = param.Mnemo;
            }

            return bRet;
        }

        /// <summary>
        /// Without '#', IndexOf returns -1 and Substring(0) keeps the whole text. With '#' first,
        /// the '#' is dropped but the name is not set. Two values that convert to the same key make
        /// Add throw.
        /// </summary>
        private void AddUnformat16sharpToDico(ushort specific_value, Parameter param, string mnemo, ref string sDicoName, ref Dictionary<int, string> dicoValues)
        {
            int iIndexPos = mnemo.IndexOf('#');
            if (iIndexPos > 0)
            {
                sDicoName = mnemo.Substring(0, iIndexPos);
            }

            dicoValues.Add(this.unformat16(specific_value, param), mnemo.Substring(iIndexPos + 1));
        }

        // Mnemo

        /// <summary>
        /// Unformat 16.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="param">
        /// The param.
        /// </param>
        /// <returns>
        /// The unformat16 <see cref="int"/>.
        /// </returns>
        private int unformat16(ushort value, Parameter param)
        {
            // A signed parameter reinterprets the 16 bits as a short: 65535 (0xFFFF) becomes -1
            // and 32768 becomes -32768. An unsigned parameter keeps 0 to 65535.
            if (param.IsSigned)
            {
                return (short)value;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Format 16.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="param">
        /// The param.
        /// </param>
        /// <returns>
        /// The format <see cref="ushort"/>.
        /// </returns>
        private ushort format16(int value, Parameter param)
        {
            // For signed parameters the value is clamped to the short range: 40000 is stored as
            // 32767, and -40000 as 32768 (0x8000). In range, -1 becomes 65535.
            ushort usValue;

            if (param.IsSigned)
            {
                if (value < short.MinValue)
                {
                    usValue = unchecked((ushort)short.MinValue);
                }
                else if (value > short.MaxValue)
                {
                    usValue = (ushort)short.MaxValue;
                }
                else
                {
                    usValue = (ushort)value;
                }
            }
            else
            {
                // Unsigned values are not clamped. The cast keeps only the low 16 bits in the
                // default unchecked context, so 70000 becomes 4464 and -1 becomes 65535.
                usValue = (ushort)value;
            }

            return usValue;
        }

        #endregion

        // Get Parameters Properties Methods

        /// <summary>
        /// The get parameters mnemo.
        /// </summary>
        /// <returns>
        /// The The get parameters mnemo <see cref="List"/>.
        /// </returns>
        public List<string> getParametersMnemo()
        {
            List<string> parameters = new List<string>();

            foreach (KeyValuePair<string, RSXParameter> paraByMnemo in this.m_dicoParameterByMnemo)
            {
                if (paraByMnemo.Value != null)
                {
                    parameters.Add(paraByMnemo.Key);
                }
            }

            return parameters;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter type <see cref="Parameter.enumType"/>.
        /// </returns>
        public Parameter.enumType getParameterType(string sMnemo)
        {
            Parameter.enumType result = Parameter.enumType.UNKNOWN_TYPE;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].Type;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter safety type.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter safety type <see cref="Parameter.enumSafetyType"/>.
        /// </returns>
        public Parameter.enumSafetyType getParameterSafetyType(string sMnemo)
        {
            Parameter.enumSafetyType result = Parameter.enumSafetyType.UNKNOWN_SAFETY_TYPE;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].SafetyType;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter storage type.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter storage type <see cref="Parameter.enumStorageType"/>.
        /// </returns>
        public Parameter.enumStorageType getParameterStorageType(string sMnemo)
        {
            Parameter.enumStorageType result = Parameter.enumStorageType.RAM_STORAGE_TYPE;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].StorageType;
            }

            return result;
        }

        /// <summary>
        /// Gets the EEPROM parameter GP zone value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get EEPROM GP zone value <see cref="Parameter.enumEEPROMGPZoneType"/>.
        /// </returns>
        public Parameter.enumEEPROMGPZoneType getParameterEEPROMGpZoneValue(string sMnemo)
        {
            Parameter.enumEEPROMGPZoneType result = Parameter.enumEEPROMGPZoneType.GP_ZONE_MASK_NONE;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].EEPROMGetZoneValue;
            }

            return result;
        }

        /// <summary>
        /// Gets the numerical parameter min value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get numerical parameter min value <see cref="int"/>.
        /// </returns>
        public int GetNumericalParameterMinValue(string sMnemo)
        {
            int result = 0;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].MinValue;
            }

            return result;
        }

        /// <summary>
        /// Gets the numerical parameter max value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get numerical parameter max value <see cref="int"/>.
        /// </returns>
        public int GetNumericalParameterMaxValue(string sMnemo)
        {
            int result = 0;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].MaxValue;
            }

            return result;
        }

        /// <summary>
        /// Gets the numerical parameter min max value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="minValue">
        /// The min value.
        /// </param>
        /// <param name="maxValue">
        /// The max value.
        /// </param>
        /// <returns>
        /// Indicate if the min and max value have changed or not.
        /// </returns>
        public bool GetNumericalParameterMinMaxValue(string sMnemo, out int minValue, out int maxValue)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameters in case of dictionary retrieve routine failed.
            minValue = 0;
            maxValue = 0;

            // Like the other out overloads, this reads the value again from the PAM, updates the
            // cache and reports whether it differed. An unknown mnemonic yields 0 and false.
            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                ushort usMin = 0;
                ushort usMax = 0;
                Wrapper.get_range(this.m_pParameterManagement, ref usMin, ref usMax, param.LogicalAddress);

                // The returned value is an ushort
                // so convert it into a short in case of a negative value
                minValue = this.unformat16(usMin, param);
                maxValue = this.unformat16(usMax, param);

                if (minValue != param.MinValue)
                {
                    valueHasChanged = true;
                    param.MinValue = minValue;
                }

                if (maxValue != param.MaxValue)
                {
                    valueHasChanged = true;
                    param.MaxValue = maxValue;
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the numerical parameter default value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get numerical parameter default value <see cref="int"/>.
        /// </returns>
        public int GetNumericalParameterDefaultValue(string sMnemo)
        {
            int result = 0;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].DefaultValue;
            }

            return result;
        }

        /// <summary>
        /// Gets the numerical parameter default value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        /// <returns>
        /// Indicate if the default value has changed or not.
        /// </returns>
        public bool GetNumericalParameterDefaultValue(string sMnemo, out int defaultValue)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameter in case of dictionary retrieve routine failed.
            defaultValue = 0;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                // Default value
                ushort usDefValue = 0;
                bool bDefValueVali = false;
                Wrapper.get_default_value(this.m_pParameterManagement, ref bDefValueVali, ref usDefValue, param.LogicalAddress);

                // The returned value has been checked and is validated
                if (bDefValueVali)
                {
                    // The returned value is an ushort
                    // so convert it into a short in case of a negative value
                    defaultValue = this.unformat16(usDefValue, param);
                }
                else
                {
                    defaultValue = 0;
                }

                if (defaultValue != param.DefaultValue)
                {
                    valueHasChanged = true;
                    param.DefaultValue = defaultValue;
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter number of decimal.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter number of decimal <see cref="uint"/>.
        /// </returns>
        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            uint result = 0;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].NbDecimal;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter number of decimal.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="numberOfDecimal">
        /// The number of decimal.
        /// </param>
        /// <returns>
        /// Indicate if the number of decimal has changed or not.
        /// </returns>
        public bool GetParameterNumberOfDecimal(string sMnemo, out uint numberOfDecimal)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameter in case of dictionary retrieve routine failed.
            numberOfDecimal = 0;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                int nbDecimal = 0;

                // Decimal factor
                Wrapper.get_number_of_decimals(this.m_pParameterManagement, ref nbDecimal, param.LogicalAddress);

                numberOfDecimal = (uint)nbDecimal;

                if (numberOfDecimal != param.NbDecimal)
                {
                    valueHasChanged = true;
                    param.NbDecimal = numberOfDecimal;
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter visibilty status.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter visibilty status <see cref="bool"/>.
        /// </returns>
        public bool GetParameterVisibiltyStatus(string sMnemo)
        {
            bool result = false;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].IsVisible;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter protection status.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter protection status <see cref="bool"/>.
        /// </returns>
        public bool GetParameterProtectionStatus(string sMnemo)
        {
            bool result = false;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].IsProtected;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter protection status.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="protectionStatus">
        /// The protection status.
        /// </param>
        /// <returns>
        /// Indicate if the proctection status has changed or not.
        /// </returns>
        public bool GetParameterProtectionStatus(string sMnemo, out bool protectionStatus)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameter in case of dictionary retrieve routine failed.
            protectionStatus = false;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                Wrapper.is_protected(this.m_pParameterManagement, ref protectionStatus, param.LogicalAddress);

                if (protectionStatus != param.IsProtected)
                {
                    valueHasChanged = true;
                    param.IsProtected = protectionStatus;
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter value <see cref="int"/>.
        /// </returns>
        public int GetParameterCurrentValue(string sMnemo)
        {
            RSXParameter para = null;
            int iReturnValue = 0;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out para))
            {
                // This returns the cached value from the last update pass.
                // GetParameterCurrentValueDirectGPRead reads the PAM instead and leaves the cache
                // untouched.
                iReturnValue = this.m_dicoParameterByMnemo[sMnemo].CurrentValue;
            }

            return iReturnValue;
        }

        /// <summary>
        /// Gets the parameter current value direct gp read.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The Get Parameter Current Value Direct GP Read <see cref="int"/>.
        /// </returns>
        public int GetParameterCurrentValueDirectGPRead(string sMnemo)
        {
            RSXParameter para = null;
            int iReturnValue = 0;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out para))
            {
                ushort usValue = 0;

                // the value returned should be in a format16 form
                Wrapper.read_value(this.m_pParameterManagement, ref usValue, para.LogicalAddress);

                // insert short value in parameter and send value to GUI
                iReturnValue = this.unformat16(usValue, para);
            }

            return iReturnValue;
        }

        /// <summary>
        /// Gets the parameter current value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="currentValue">
        /// The current value.
        /// </param>
        /// <returns>
        /// Indicate if the current value has changed or not.
        /// </returns>
        public bool GetParameterCurrentValue(string sMnemo, out int currentValue)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameter in case of dictionary retrieve routine failed.
            currentValue = 0;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                ushort usValue = 0;
                Wrapper.read_value(this.m_pParameterManagement, ref usValue, param.LogicalAddress);

                // The returned value is an ushort
                // So convert it into an int or a short in case of a negative value
                currentValue = this.unformat16(usValue, param);

                // Ignore UPP because of the Energy measurement problem.
                if ((currentValue != param.CurrentValue) || (sMnemo.Equals("UPP")))
                {
                    valueHasChanged = true;
                    param.CurrentValue = currentValue;
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter family.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter family <see cref="int"/>.
        /// </returns>
        public int GetParameterFamily(string sMnemo)
        {
            // -1 is returned only for an unknown mnemonic. A known parameter outside any family
            // returns whatever Family value it was created with.
            int id = -1;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                id = this.m_dicoParameterByMnemo[sMnemo].Family;
            }

            return id;
        }

        /// <summary>
        /// Gets the parameter function.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter application function <see cref="int"/>.
        /// </returns>
        public int GetParameterFunction(string sMnemo)
        {
            int id = -1;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                id = this.m_dicoParameterByMnemo[sMnemo].AppFct;
            }

            return id;
        }

        /// <summary>
        /// Gets the parameter function index.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter function index <see cref="int"/>.
        /// </returns>
        public int GetParameterFunctionIndex(string sMnemo)
        {
            int index = -1;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                index = this.m_dicoParameterByMnemo[sMnemo].AppFctIndex;
            }

            return index;
        }

        /// <summary>
        /// Sets the parameter protection value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="protectionStatus">
        /// if set to <c>true</c> [protection status].
        /// </param>
        public void setParameterProtectionValue(string sMnemo, bool protectionStatus)
        {
            RSXParameter para = null;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out para))
            {
                // Send Protected status in GP
                // NB : all parameters will also be loaded in super heap
                Wrapper.set_protection(this.m_pParameterManagement, protectionStatus, para.LogicalAddress);
            }
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public bool SetParameterCurrentValue(string sMnemo, int value)
        {
            bool bValueSet = false;

            // Get only writable parameters
            if (!this.ReadOnlyParameters.Contains(sMnemo))
            {
                lock (this.PS2InterpreterLock)
                {
                    RSXParameter param = null;

                    if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
                    {
                        // Get value to write
                        ushort usValue = this.format16(value, param);

                        // ASR4020 : Blocage a l'ouverture systematique de HKA
                        ushort FS_SD_GENERAL = 11901; // 0x2E7D
                        ushort FaultReacStore = 0;
                        ushort FS_PLAGE_MEM_SD = 5281; // 0x14E1
                        ushort StartReacAfterProtReld = 0;

                        ushort usValue2 = 0;

                        // check if the value is the same
                        if (Wrapper.read_value(this.m_pParameterManagement, ref usValue2, param.LogicalAddress))
                            if (usValue != usValue2)
                            {
                                // Read before write !
                                Wrapper.read_value(this.m_pParameterManagement, ref FaultReacStore, FS_SD_GENERAL);
                                Wrapper.read_value(this.m_pParameterManagement, ref StartReacAfterProtReld, FS_PLAGE_MEM_SD);

                                //ASR4020 : End

                                // Insert value into GP
                                if (Wrapper.write_value(this.m_pParameterManagement, usValue, param.LogicalAddress))
                                {
                                    // ASR4020 : Blocage a l'ouverture systematique de HKA
                                    Wrapper.read_value(this.m_pParameterManagement, ref FaultReacStore, FS_SD_GENERAL);
                                    Wrapper.read_value(this.m_pParameterManagement, ref StartReacAfterProtReld, FS_PLAGE_MEM_SD);
                                    // ASR4020 : End
                                    bValueSet = true;
                                }
                                else
                                {
                                    throw new ArgumentException("The value has not been written");
                                }
                            }
                    }
                }
            }

            return bValueSet;
        }

        /// <summary>
        /// Transform a displayed value into a Real one depending on the number of decimal
        /// and on it's unit.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo
        /// </param>
        /// <param name="sDispValue">
        /// The value depending on HMI without considering it's unit.
        /// </param>
        /// <returns>
        /// The real value.
        /// </returns>
        public int TransformDisplayedValueToRealValue(string sMnemo, string sDispValue)
        {
            // With 2 decimals, "12.5" becomes 1250. Convert.ToInt32 rounds halves to even, so
            // 100.5 gives 100 and 101.5 gives 102. An unparsable string throws FormatException,
            // and an unknown mnemonic counts as 0 decimals.
            decimal fRealValue = Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture);
            uint uiNbDecimal = this.GetParameterNumberOfDecimal(sMnemo);

            for (int i = 0; i < uiNbDecimal; i++)
            {
                fRealValue *= 10;
            }

            return Convert.ToInt32(fRealValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Transform a Real Value into a displayed value depending on wheter it is Signed Unsigned
        /// , it's unit and it's number of decimals.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="iRealValue">
        /// The real value.
        /// </param>
        /// <returns>
        /// The transformed <see cref="string"/>.
        /// </returns>
        public string TransformRealValueToDisplayedValue(string sMnemo, int iRealValue)
        {
            // With 2 decimals, 1250 is shown with the value 12.5. Invariant culture always uses
            // '.' as the separator.
            decimal fDispValue = Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture);
            uint uiNbDecimal = this.GetParameterNumberOfDecimal(sMnemo);

            for (int i = 0; i < uiNbDecimal; i++)
            {
                fDispValue /= 10;
            }

            return Convert.ToString(fDispValue, CultureInfo.InvariantCulture);
        }

        //Mnemo End

        /// <summary>
        /// Gets the parameter signed status.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter signed status <see cref="bool"/>.
        /// </returns>
        public bool GetParameterSignedStatus(string sMnemo)
        {
            bool result = false;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].IsSigned;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter possible values dico name.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter possible values dico name <see cref="string"/>.
        /// </returns>
        public string GetParameterPossibleValuesDicoName(string sMnemo)
        {
            string result = null;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].PossibleValuesDicoName;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter possible values.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter possible values <see cref="Dictionary"/>.
        /// </returns>
        public Dictionary<int, string> GetParameterPossibleValues(string sMnemo)
        {
            Dictionary<int, string> result = null;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].PossibleValues;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter possible values.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="possibleValues">
        /// The possible values.
        /// </param>
        /// <returns>
        /// Indicate if the possible values have changed or not.
        /// </returns>
        public bool GetParameterPossibleValues(string sMnemo, out Dictionary<int, string> possibleValues)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            possibleValues = new Dictionary<int, string>();
            string sDicoName = string.Empty;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                if (this.getParameterAuthorizedValues(param.Mnemo, ref possibleValues, ref sDicoName))
                {
                    if (param.PossibleValues != null)
                    {
                        // A change is detected by keys only: the same count and every old key
                        // still present means unchanged. In that case a renamed entry is not
                        // reported, and the cached dictionary is not replaced.
                        if (param.PossibleValues.Count == possibleValues.Count)
                        {
                            foreach (KeyValuePair<int, string> kvp in param.PossibleValues)
                            {
                                if (possibleValues.ContainsKey(kvp.Key) == false)
                                {
                                    valueHasChanged = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            valueHasChanged = true;
                        }
                    }
                    else
                    {
                        valueHasChanged = true;
                    }

                    if (valueHasChanged)
                    {
                        foreach (int iValue in new List<int>(possibleValues.Keys))
                        {
                            if (string.IsNullOrEmpty(possibleValues[iValue]))
                            {
                                possibleValues[iValue] = string.Format(CultureInfo.InvariantCulture, _DefaultEnumIdFormat, param.Mnemo, iValue);
                            }
                        }

                        param.PossibleValues = possibleValues;
                    }

                    // The dictionary name is refreshed whenever values were read, even when no
                    // change is reported.
                    param.PossibleValuesDicoName = sDicoName;
                }
            }

            // A known mnemonic always gets back the cached dictionary, which can be null if it was
            // never filled. An unknown mnemonic gets the new empty dictionary.
            if (param != null)
            {
                possibleValues = param.PossibleValues;
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter unit id.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter unit id <see cref="string"/>.
        /// </returns>
        public string getParameterUnitId(string sMnemo)
        {
            string result = null;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].UnitName;
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter unit id.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <param name="unitId">
        /// The unit id.
        /// </param>
        /// <returns>
        /// Indicate if the unit id has changed or not.
        /// </returns>
        public bool getParameterUnitId(string sMnemo, out string unitId)
        {
            RSXParameter param = null;
            bool valueHasChanged = false;

            // Initialize out parameter in case of dictionary retrieve routine failed.
            unitId = string.Empty;

            if (this.m_dicoParameterByMnemo.TryGetValue(sMnemo, out param))
            {
                // Numerical and echo lists are the only ones allowed to support unit names
                if (param.Type == Parameter.enumType.NUMERICAL_TYPE ||
                    param.Type == Parameter.enumType.MIXED_TYPE)
                {
                    unitId = Wrapper.get_unit_mnemonic(this.m_pParameterManagement, param.LogicalAddress);

                    if (unitId != param.UnitName)
                    {
                        valueHasChanged = true;
                        param.UnitName = unitId;
                    }
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Gets the parameter logical address.
        /// </summary>
        /// <param name="sMnemo">
        /// The mnemo.
        /// </param>
        /// <returns>
        /// The get parameter logical address <see cref="ushort"/>.
        /// </returns>
        public ushort getParameterLogicalAddress(string sMnemo)
        {
            ushort result = 0;
            if (this.m_dicoParameterByMnemo.ContainsKey(sMnemo))
            {
                result = this.m_dicoParameterByMnemo[sMnemo].LogicalAddress;
            }

            return result;
        }

        /// <summary>
        /// Gets the family dictionary.
        /// </summary>
        /// <returns>Dictionary containing Families ID and Mnemos.</returns>
        public Dictionary<int, List<string>> GetFamiliesDictionary()
        {
            // The live dictionary is returned, not a copy, so FinalizePam clears what the caller
            // holds.
            return this.m_dicoFamiliesWithMnemo;
        }

        #region Enable and Disable Consistency Between General Params and ScapParams

        /// <summary>
        /// This takes the same lock as the update pass, so enabling or disabling consistency never
        /// runs in the middle of a property update.
        /// </summary>
        public bool EnableConsistency()
        {
            lock (this.PS2InterpreterLock)
            {
                return Wrapper.enable_consistency(this.m_pParameterManagement);
            }
        }

        public bool DisableConsistency()
        {
            lock (this.PS2InterpreterLock)
            {
                return Wrapper.disable_consistency(this.m_pParameterManagement);
            }
        }

        #endregion

        /// <summary>
        /// Deletes all the files of the user isolated storage.
        /// </summary>
        private void CleanInstanceGP()
        {
            // This wipes every file in the user and assembly isolated store, not only gp copies. A
            // file that cannot be deleted is written to the console and skipped, so one failure
            // does not stop the rest.
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, (Type)null, (Type)null);
            string[] fileNames = isoStore.GetFileNames("*");

            foreach (string fileName in fileNames)
            {
                try
                {
                    isoStore.DeleteFile(fileName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Copies the gp DLL into the isolated storage and creates the PAM instance from it.
        /// </summary>
        /// <param name="gpFullDllPath">
        /// The gp DLL full path.
        /// </param>
        /// <returns>
        /// The PAM instance pointer.
        /// </returns>
        private IntPtr CreateInstanceGP(string gpFullDllPath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, (Type)null, (Type)null);
            // A random name gives every PAM instance its own copy of the gp DLL. The name is
            // remembered in m_gpDLL so DestroyInstanceGP can find that copy again.
            string isoFileName = Path.GetRandomFileName();
            IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(isoFileName, FileMode.Create, isoStore);
            // pam_create_instance takes a file path, so the on-disk path of the isolated storage
            // copy is read from the stream's private "_fullPath" field by reflection. If that
            // field is not found, GetField returns null and the GetValue call throws a
            // NullReferenceException.
            string isoFullPath = isoStream.GetType().GetField("_fullPath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(isoStream).ToString();

            FileStream gpStream = new FileStream(gpFullDllPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] buffer = new byte[gpStream.Length];
            gpStream.Read(buffer, 0, (int)gpStream.Length);
            isoStream.Write(buffer, 0, (int)gpStream.Length);
            isoStream.Close();
            gpStream.Close();

            IntPtr pParameterManagement = Wrapper.pam_create_instance(isoFullPath);
            if (pParameterManagement != IntPtr.Zero)
            {
                // The key is the native instance pointer. A failed creation (IntPtr.Zero) is never
                // recorded, so m_gpDLL only holds live instances.
                this.m_gpDLL.Add(pParameterManagement, isoFileName);
            }

            return pParameterManagement;
        }

        /// <summary>
        /// Destroys the PAM instance and its isolated storage copy of the gp DLL.
        /// </summary>
        /// <param name="pParameterManagement">
        /// The PAM instance pointer.
        /// </param>
        private void DestroyInstanceGP(IntPtr pParameterManagement)
        {
            try
            {
                // The isolated storage copy is only deleted here when the data folder is zipped
                // and the pointer is known. In every other case the file stays until the next
                // CleanInstanceGP.
                if (this.kernel != null && this.kernel.FilesManager.DataFolderZipped == true && this.m_gpDLL.ContainsKey(pParameterManagement))
                {
                    string isoFileName = this.m_gpDLL[pParameterManagement];
                    this.kernel.FilesManager.DeleteIsolatedStorageFile(isoFileName);
                }

                Wrapper.pam_destroy_instance(pParameterManagement);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // The mapping is removed in finally, even when deleting the copy or destroying the
                // instance throws. Otherwise a later instance that got the same pointer value
                // would make Dictionary.Add in CreateInstanceGP throw a duplicate key exception.
                this.m_gpDLL.Remove(pParameterManagement);
            }
        }

        /// <summary>
        /// Gets the possible list values of a parameter.
        /// </summary>
        /// <param name="ipam">
        /// The PAM instance pointer.
        /// </param>
        /// <param name="logic_address">
        /// The logical address.
        /// </param>
        /// <returns>
        /// The possible list values.
        /// </returns>
        public int[] get_possible_list_values(IntPtr ipam, ushort logic_address)
        {
            IntPtr pValues = IntPtr.Zero;
            int[] values = new int[0];
            int count = 0;

            if (Wrapper.get_possible_list_values(ipam, ref count, ref pValues, logic_address))
            {
                values = new int[count];
                // The native array is copied and then handed back to the wrapper for release. A
                // failed call returns an empty array, never null.
                Marshal.Copy(pValues, values, 0, count);
                Wrapper.release_possible_list_values(ref pValues);
            }

            return values;
        }

        /// <summary>
        /// Gets the producer affected values of a parameter.
        /// </summary>
        /// <param name="ipam">
        /// The PAM instance pointer.
        /// </param>
        /// <param name="logic_address">
        /// The logical address.
        /// </param>
        /// <returns>
        /// The producer affected values.
        /// </returns>
        public int[] get_producer_affected_values(IntPtr ipam, ushort logic_address)
        {
            IntPtr pValues = IntPtr.Zero;
            int[] values = new int[0];
            int count = 0;

            if (Wrapper.get_producer_affected_values(ipam, ref count, ref pValues, logic_address))
            {
                values = new int[count];
                Marshal.Copy(pValues, values, 0, count);
                Wrapper.release_producer_affected_values(ref pValues);
            }

            return values;
        }
    }
}
