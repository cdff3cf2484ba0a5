/*
 * Holds the description and value of one drive parameter as plain state. That state covers its
 * identity (a mnemonic and a 16-bit logical address), its classification enums, range and default,
 * current value with unit and decimal count, visibility, protection and sign flags, and an
 * optional value-to-text table. Every property is a direct get/set over its backing field with no
 * checks or side effects, so whatever fills an instance decides whether the values agree with each
 * other.
 */
using System;
using System.Collections.Generic;

namespace Ps2Interpreter
{
    public class Parameter
    {
        #region ENUMERATIONS
        /// <summary>
        /// Kind of value a parameter holds; the int base lets an int read back from the native
        /// get_types call be cast straight to it.
        /// </summary>
        public enum enumType : int
        {
            UNKNOWN_TYPE = 0,
            NUMERICAL_TYPE = 1,
            LIST_TYPE = 2,
            MIXED_TYPE = 3,
            REGISTER_TYPE = 4,
            MULTIPLE_LIST_TYPE = 5
        }
        /// <summary>
        /// Has a ushort base, so an int coming from get_types needs an explicit cast to reach these
        /// values 0 to 5.
        /// </summary>
        public enum enumSafetyType : ushort
        {
            UNKNOWN_SAFETY_TYPE = 0,
            MONITORING_SAFETY_TYPE = 1,
            SETTING_SAFETY_TYPE = 2,
            CONFIG_SAFETY_TYPE = 3,
            COMMAND_SAFETY_TYPE = 4,
            IDENT_SAFETY_TYPE = 5
        }
        public enum enumStorageType : ushort
        {
            RAM_STORAGE_TYPE = 0,
            EEPCUSTOMER_STORAGE_TYPE = 1,
            EEPPOWER_STORAGE_TYPE = 2,
            EEPCTRL_STORAGE_TYPE = 3
        }
        /// <summary>
        /// Picks how a raw 16-bit value is read: raw 0xFFFF means -1 under SHORT_VALUE_TYPE and
        /// 65535 under UNSIGNED_SHORT_VALUE_TYPE.
        /// </summary>
        public enum enumValueType : int
        {
            SHORT_VALUE_TYPE = 0,
            UNSIGNED_SHORT_VALUE_TYPE = 1
        }
        /// <summary>
        /// [Flags] makes each zone its own bit, so one parameter can be in several zones at once.
        /// For example, APP | MOTOR gives 0x011, and a bitwise AND with a mask tests membership;
        /// GP_ZONE_MASK_NONE (0) means no bit is set.
        /// </summary>
        [Flags]
        public enum enumEEPROMGPZoneType : ushort
        {
            GP_ZONE_MASK_NONE = 0x000,
            GP_ZONE_MASK_APP = 0x001,
            GP_ZONE_MASK_COMMON = 0x002,
            GP_ZONE_MASK_CONFWITHRGLMOTOR = 0x004,
            GP_ZONE_MASK_CONFIGURATION = 0x008,
            GP_ZONE_MASK_MOTOR = 0x010,
            GP_ZONE_MASK_MOTORWITHRGLCONF = 0x020,
            GP_ZONE_MASK_NET = 0x040,
            GP_ZONE_MASK_PRODUCTCOMM = 0x080,
            GP_ZONE_MASK_SCOPE = 0x100,
            GP_ZONE_MASK_SETTING = 0x200
        }
        #endregion

        #region PRIVATE MEMBERS
        #region ALREADY GOT FROM SEVERAL MODEL FILES
        /// <summary>
        /// Mnemo and UnitName start as empty strings, while PossibleValues and
        /// PossibleValuesDicoName stay null until set, so readers of those two must handle null.
        /// </summary>
        private string m_sMnemo = "";
        private ushort m_logicalAddress;
        private enumType m_eType;
        private enumSafetyType m_eSafetyType;
        private enumStorageType m_eStorageType;
        private enumEEPROMGPZoneType m_EEPROM_gp_zone;
        #region PER PRODUCT
        private enumValueType m_eValueType;
        /// <summary>
        /// Range and default are ints, wide enough to hold a 16-bit value under either ValueType
        /// reading.
        /// </summary>
        private int m_iMaxValue;
        private int m_iMinValue;
        private int m_iDefaultValue;
        #region PER APF
        private int m_iCurrentValue;
        private string m_sUnitName = "";
        private uint m_uiNbDecimal;
        #endregion PER APF
        #endregion PER PRODUCT
        private bool m_bIsVisible;
        private bool m_bIsProtected;
        private bool m_bIsSigned;
        #endregion ALREADY GOT FROM SEVERAL MODEL FILES
        /// <summary>
        /// Maps a raw value to its display text; it is null until assigned.
        /// </summary>
        private Dictionary<int, string> m_dicoPossibleValues;
        // This is the name of the dictionary having the pair value/text e.g.
        // ATV_PPCommon if the dictionary table line is as follows:
        // <PP_SW_VERSION PossibleValues="ATV_PPCommon" VerticalScaleAjustment="False"/>
        private string m_sPossibleValuesDicoName;
        #endregion PRIVATE MEMBERS

        #region PUBLIC ACCESSORS
        #region ALREADY GOT FROM SEVERAL MODEL FILES
        public string Mnemo
        {
            get { return m_sMnemo; }
            set { m_sMnemo = value; }
        }
        public ushort LogicalAddress
        {
            get { return m_logicalAddress; }
            set { m_logicalAddress = value; }
        }
        public enumType Type
        {
            get { return m_eType; }
            set { m_eType = value; }
        }
        public enumSafetyType SafetyType
        {
            get { return m_eSafetyType; }
            set { m_eSafetyType = value; }
        }
        public enumStorageType StorageType
        {
            get { return m_eStorageType; }
            set { m_eStorageType = value; }
        }
        public enumValueType ValueType
        {
            get { return m_eValueType; }
            set { m_eValueType = value; }
        }
        /// <summary>
        /// No setter checks that MinValue &lt;= MaxValue or keeps DefaultValue and CurrentValue
        /// inside that range; each value is stored as given.
        /// </summary>
        public int MaxValue
        {
            get { return m_iMaxValue; }
            set { m_iMaxValue = value; }
        }
        public int MinValue
        {
            get { return m_iMinValue; }
            set { m_iMinValue = value; }
        }
        public int DefaultValue
        {
            get { return m_iDefaultValue; }
            set { m_iDefaultValue = value; }
        }
        /// <summary>
        /// Returns the stored flag set; test one zone with (EEPROMGetZoneValue &amp; mask) != 0.
        /// </summary>
        public enumEEPROMGPZoneType EEPROMGetZoneValue
        {
            get { return m_EEPROM_gp_zone; }
            set { m_EEPROM_gp_zone = value; }
        }
        public int CurrentValue
        {
            get { return m_iCurrentValue; }
            set { m_iCurrentValue = value; }
        }
        public string UnitName
        {
            get { return m_sUnitName; }
            set { m_sUnitName = value; }
        }
        public uint NbDecimal
        {
            get { return m_uiNbDecimal; }
            set { m_uiNbDecimal = value; }
        }
        public bool IsVisible
        {
            get { return m_bIsVisible; }
            set { m_bIsVisible = value; }
        }
        public bool IsProtected
        {
            get { return m_bIsProtected; }
            set { m_bIsProtected = value; }
        }
        public bool IsSigned
        {
            get { return m_bIsSigned; }
            set { m_bIsSigned = value; }
        }
        #endregion ALREADY GOT FROM SEVERAL MODEL FILES
        /// <summary>
        /// Returns and stores the dictionary reference itself, so changes made through the getter's
        /// result are seen by this parameter and by anything else holding the same dictionary.
        /// </summary>
        public Dictionary<int, string> PossibleValues
        {
            get { return m_dicoPossibleValues; }
            set { m_dicoPossibleValues = value; }
        }
        // This is the name of the dictionary having the pair value/text e.g.
        // ATV_PPCommon if the dictionary table line is as follows:
        // <PP_SW_VERSION PossibleValues="ATV_PPCommon" VerticalScaleAjustment="False"/>
        public string PossibleValuesDicoName
        {
            get { return m_sPossibleValuesDicoName; }
            set { m_sPossibleValuesDicoName = value; }
        }
        #endregion PUBLIC ACCESSORS
    }
}
