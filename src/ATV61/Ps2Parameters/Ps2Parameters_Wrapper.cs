/*
 * Binds a native parameter-management library through P/Invoke with the StdCall convention, and
 * adds managed overloads that turn native string pointers into .NET strings. Work starts from
 * pam_create_instance, whose IntPtr handle goes into the instance-level calls;
 * load_device_description feeds it a description text. get_umas_mailbox and get_dictionary hand
 * out sub-handles, each with a matching release_ entry. Per-parameter queries take the instance
 * handle plus a 16-bit logical address and return results through ref arguments, most also
 * returning a bool. File-transfer calls take the mailbox handle, and dictionary calls go from the
 * dictionary handle to blocks, families and applicative functions, each kind with its own release
 * call.
 */
using System;
using System.Runtime.InteropServices; // for C# interoperability with ATV61PS2Wrapper.dll

namespace Ps2Interpreter
{
    public class Wrapper
    {
        /// <summary>
        /// DllImport needs a compile-time constant, so every entry point takes the library name
        /// from this const; the runtime loads the library on the first call into it.
        /// </summary>
        public const string wrapperPath = "ATV61PS2Wrapper.dll";

        #region Global Methods
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr pam_create_instance(string dllPath);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool pam_destroy_instance(IntPtr pPam);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool load_device_description(IntPtr pPam, string file_buffer_, int buffer_size_);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_umas_mailbox(IntPtr pIPam);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_umas_mailbox(IntPtr pIPam, IntPtr pUmasMb);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_dictionary(IntPtr pIPam);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_dictionary(IntPtr pIPam, IntPtr pDico);
        #endregion Global Methods

        #region Ip2PM methods
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool back_to_factory_settings(IntPtr pIPam);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool disable_consistency(IntPtr pIPam);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool enable_consistency(IntPtr pIPam);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool write_value(IntPtr pIPam, ushort value_of_parameter, ushort logical_address);
        /// <summary>
        /// The value goes by ref: the native side writes into the caller's ushort, which keeps its
        /// prior value if nothing is written.
        /// </summary>
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool read_value(IntPtr pIPam, ref ushort out_value_of_parameter, ushort logical_address);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_PM_applicative_function(IntPtr pIPam, ref Int32 internal_index, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_PM_applicative_function(IntPtr pIPam, IntPtr pAppFct);

        /// <summary>
        /// This native form is private and returns a char pointer through sMnemo. Callers reach it
        /// only through the public string overload further down, which shares the name but not the
        /// signature.
        /// </summary>
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        private static extern bool get_mnemonic(IntPtr pIPam, ushort logical_address, ref IntPtr sMnemo);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_address(IntPtr pIPam, ref ushort out_logical_address, string in_mnemonic);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_types(IntPtr pIPam, ref int out_parameter_type, ref int out_safety_type, ref int out_storage_type, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_range(IntPtr pIPam, ref ushort minimum, ref ushort maximum, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_possible_list_values(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern void release_possible_list_values(ref IntPtr values_buffer);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_producer_affected_values(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern void release_producer_affected_values(ref IntPtr values_buffer);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_producer_default_values(IntPtr pIPam, ref int number_of_values, ref ushort values_buffer, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_default_value(IntPtr pIPam, ref bool has_default_value, ref ushort default_value, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool is_visible(IntPtr pIPam, ref bool out_is_visible, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool is_protected(IntPtr pIPam, ref bool out_is_protected, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool set_protection(IntPtr pIPam, bool protect, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool is_known_by_a_device(IntPtr pIPam, ref bool out_is_known, ushort logical_address);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_unit_drivecom(IntPtr pIPam, ref ushort out_unit_index, ref short out_unit_multiplier, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        private static extern bool get_unit_mnemonic(IntPtr pIPam, ushort logical_address, ref IntPtr sUnitMnemo);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_number_of_decimals(IntPtr pIPam, ref int out_number_of_decimals, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool is_signed(IntPtr pIPam, ref bool out_is_signed, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_number_of_list_mnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        private static extern bool get_one_list_mnemonic(IntPtr pIPam, int index, ushort logical_address, ref IntPtr sMnemo);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_number_of_mixed_mnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, ushort logical_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        private static extern bool get_one_mixed_specific_value(IntPtr pIPam, ref ushort out_specific_value, int index, ushort logical_address, ref IntPtr sMnemo);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_eeprom_gp_zone_mask_value(IntPtr pIPam, ref ushort eeprom_gp_zone_value, ushort logical_address);
        #endregion Ip2PM methods

        #region Ip2FFWUMAS methods
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool flush_errors(IntPtr pIPam);
        #endregion Ip2FFWUMAS methods

        #region Ip2DFMgmt methods
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool set_file_identifiers(IntPtr pIUmasMb, byte type_, byte sub_type_, byte version_, byte sub_version_);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool set_file_size(IntPtr pIUmasMb, ushort file_size_);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern ushort get_file_size(IntPtr pIUmasMb);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_file_buffer(IntPtr pIUmasMb);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool upload_file(IntPtr pIUmasMb, ref bool recreated_);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool download_file(IntPtr pIUmasMb, ref bool analysed_);
        #endregion Ip2DFMgmt methods

        #region Ip2Dictionary methods
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_version(IntPtr pIDico);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_evolution_index(IntPtr pIDico);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_PAM_evolution_index(IntPtr pIDico);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_number_of_blocks(IntPtr pIDico);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_a_block(IntPtr pIDico, byte index);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_block(IntPtr pIDico, IntPtr pIDicoBlockToRelease);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern int get_number_of_applicative_functions(IntPtr pIDico);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_DIC_applicative_function(IntPtr pIDico, int index);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_DIC_applicative_function(IntPtr pIDico, IntPtr pIAppFctToRelease);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern int get_number_of_families(IntPtr pIDico);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr get_family(IntPtr pIDico, int index);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool release_family(IntPtr pIDico, IntPtr pIFamilyToRelease);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 get_FAM_identifier(IntPtr pIFamily);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern int get_FAM_number_of_parameters(IntPtr pIFamily);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_FAM_parameter_address_by_index(IntPtr pIFamily, ref UInt16 out_parameter_address, int index);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool know_FAM_a_parameter(IntPtr pIFamily, UInt16 parameter_address);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        private static extern bool get_name(IntPtr pIAppFct, ref IntPtr sName);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 get_APF_identifier(IntPtr pIAppFct);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern int get_APF_number_of_parameters(IntPtr pIAppFct);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool get_APF_parameter_address_by_index(IntPtr pIAppFct, ref UInt16 out_parameter_address, int index);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern bool know_APF_a_parameter(IntPtr pIAppFct, UInt16 parameter_address);

        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_DB_evolution_index(IntPtr pIDicoBlock);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern byte get_DB_number_of_parameters(IntPtr pIDicoBlock);
        [DllImport(wrapperPath, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 get_first_parameter_logical_address(IntPtr pIDicoBlock);
        #endregion Ip2Dictionary methods

        #region REAL Partial Import C-style instances based wrappers as per .h
        public static string get_mnemonic(IntPtr pIPam, ushort logical_address)
        {
            string sMnemo = "";
            IntPtr pTmp = IntPtr.Zero;
            // pTmp stays IntPtr.Zero unless the native side writes a pointer, which the check
            // below relies on.
            get_mnemonic(pIPam, logical_address, ref pTmp);
            if (pTmp != IntPtr.Zero)
            {
                // Reads ANSI bytes up to the first null terminator into a new managed string.
                sMnemo = Marshal.PtrToStringAnsi(pTmp);
            }
            return sMnemo;
        }
        public static string get_unit_mnemonic(IntPtr pIPam, ushort logical_address)
        {
            string sMnemo = "";
            IntPtr pTmp = IntPtr.Zero;
            get_unit_mnemonic(pIPam, logical_address, ref pTmp);
            if (pTmp != IntPtr.Zero)
            {
                sMnemo = Marshal.PtrToStringAnsi(pTmp);
            }
            return sMnemo;
        }
        public static string get_one_list_mnemonic(IntPtr pIPam, int index, ushort logical_address)
        {
            string sMnemo = "";
            IntPtr pTmp = IntPtr.Zero;
            get_one_list_mnemonic(pIPam, index, logical_address, ref pTmp);
            if (pTmp != IntPtr.Zero)
            {
                sMnemo = Marshal.PtrToStringAnsi(pTmp);
            }
            return sMnemo;
        }
        public static string get_one_mixed_specific_value(IntPtr pIPam, ref ushort out_specific_value, int index, ushort logical_address)
        {
            string sMnemo = "";
            IntPtr pTmp = IntPtr.Zero;
            get_one_mixed_specific_value(pIPam, ref out_specific_value, index, logical_address, ref pTmp);
            if (pTmp != IntPtr.Zero)
            {
                sMnemo = Marshal.PtrToStringAnsi(pTmp);
            }
            return sMnemo;
        }
        public static string get_name(IntPtr pIAppFct)
        {
            string sName = "";
            IntPtr pTmp = IntPtr.Zero;
            get_name(pIAppFct, ref pTmp);
            if (pTmp != IntPtr.Zero)
            {
                sName = Marshal.PtrToStringAnsi(pTmp);
            }
            return sName;
        }
        #endregion REAL Partial Import of C-style instances based wrappers as per .h

    }
}
