namespace Ps2Interpreter
{
    /// <summary>
    /// The parameter type codes returned by Wrapper.get_types.
    /// </summary>
    public enum enumType_ID : int
    {
        ID_UNKNOWN_TYPE = 0,
        ID_NUMERICAL_TYPE = 1,
        ID_LIST_TYPE = 2,
        ID_MIXED_TYPE = 3,
        ID_REGISTER_TYPE = 4,
        ID_MULTIPLE_LIST_TYPE = 5
    }

    /// <summary>
    /// The parameter safety type codes returned by Wrapper.get_types.
    /// </summary>
    public enum enumSafetyType_ID : int
    {
        ID_UNKNOWN_SAFETY_TYPE = 0,
        ID_MONITORING_SAFETY_TYPE = 1,
        ID_SETTING_SAFETY_TYPE = 2,
        ID_CONFIG_SAFETY_TYPE = 3,
        ID_COMMAND_SAFETY_TYPE = 4,
        ID_IDENT_SAFETY_TYPE = 5
    }

    /// <summary>
    /// The parameter storage type codes returned by Wrapper.get_types.
    /// </summary>
    public enum enumStorageType_ID : int
    {
        ID_RAM_STORAGE_TYPE = 0,
        ID_EEPCUSTOMER_STORAGE_TYPE = 1,
        ID_EEPPOWER_STORAGE_TYPE = 2,
        ID_EEPCTRL_STORAGE_TYPE = 3
    }
}
