using System;
using System.Collections.Generic;

namespace Ps2Interpreter
{
	/// <summary>
	/// The Ps2 Interpreter interface
	/// </summary>
	public interface IPs2Interpreter
	{
		/// <summary>
		/// to parse the pam file 
		/// </summary>
		/// <param name="ps2PamFilePath"> the name of the file </param>
		/// <param name="ps2PamDllPath"> the name of the file </param>
		/// <param name="ValueByMnemo">A dictionary containing Mnemo(string), and its corresponding Ps2Adress(in Hexadecimal)</param>
		/// <returns>true if the pam is analysed correctly</returns>
		bool InitializePam(string ps2PamFilePath, string ps2PamDllPath, Dictionary<string, UInt16> ValueByMnemo);

		/// <summary>
		/// release the pam 
		/// </summary>
		void FinalizePam();

		/// <summary>
		/// get the pointer of PParameterManagment (the first PamStructure),
		/// used to call some of the parameter manager functions.
		/// </summary>
		IntPtr PParameterManagment { get; }

		/// <summary>
		/// Set the parameter protect
		/// </summary>
		/// <param name="sMnemo">Name of the parameter</param>
		/// <param name="value">the value set</param>
		void setParameterProtectionValue(string sMnemo, bool value);

		/// <summary>
		/// Set the parameter
		/// </summary>
		/// <param name="sMnemo">Name of the parameter</param>
		/// <param name="value">the value set</param>
		/// <returns>true if success</returns>
		bool SetParameterCurrentValue(string sMnemo, int value);

		/// <summary>
		/// Only a single-return form exists here. Unlike GetParameterCurrentValue or
		/// GetParameterProtectionStatus, there is no bool-returning overload with an out result, so
		/// any failure must show up through the returned Parameter.enumType value or through the
		/// call itself.
		/// </summary>
		Parameter.enumType getParameterType(string sMnemo);

		/// <summary>
		/// The returned bool is the visibility status itself, not a success flag as in the bool/out
		/// overloads elsewhere in this interface. No overload with an out result exists, so this
		/// signature offers no separate way to report a failed lookup.
		/// </summary>
		bool GetParameterVisibiltyStatus(string sMnemo);

		/// <summary>
		/// Get the parameter directly from RAM
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the value of the parameter</returns>
		int GetParameterCurrentValueDirectGPRead(string sMnemo);

		/// <summary>
		/// Get the parameter value
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="currentValue">the value of the parameter</param>
		/// <returns>true if success</returns>
		bool GetParameterCurrentValue(string sMnemo, out int currentValue);

		/// <summary>
		/// Get the DefaultValue only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the default value of the parameter</returns>
		int GetNumericalParameterDefaultValue(string sMnemo);

		/// <summary>
		/// Get the DefaultValue only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="defaultValue">the default value of the parameter</param>
		/// <returns>true if success</returns>
		bool GetNumericalParameterDefaultValue(string sMnemo, out int defaultValue);

		/// <summary>
		/// Get the NumberOfDecimal ( the number of decimals) only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the number of decimals</returns>
		uint GetParameterNumberOfDecimal(string sMnemo);

		/// <summary>
		/// Get the NumberOfDecimal ( the number of decimals) only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="numberOfDecimal"> the number of decimals </param>
		/// <returns>true if success</returns>
		bool GetParameterNumberOfDecimal(string sMnemo, out uint numberOfDecimal);

		/// <summary>
		/// Get the parameter protection status
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the status of the parameter</returns>
		bool GetParameterProtectionStatus(string sMnemo);

		/// <summary>
		/// Get the parameter protection status
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="protectionStatus">the status of the parameter</param>
		/// <returns>true if success</returns>
		bool GetParameterProtectionStatus(string sMnemo, out bool protectionStatus);

		/// <summary>
		/// Reset the parameter to the default factory values
		/// </summary>
		/// <returns>True if success</returns>
		bool ResetToFactorySettings();

		/// <summary>
		/// Get the min value only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the min value</returns>
		int GetNumericalParameterMinValue(string sMnemo);

		/// <summary>
		/// Get the max value only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the max value</returns>
		int GetNumericalParameterMaxValue(string sMnemo);

		/// <summary>
		/// Get the min and max values only for numerical parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="minValue">the min value</param>
		/// <param name="maxValue">the max value</param>
		/// <returns>true if success</returns>
		bool GetNumericalParameterMinMaxValue(string sMnemo, out int minValue, out int maxValue);

		/// <summary>
		/// Get the possible values of listed parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the possible values</returns>
		Dictionary<int, string> GetParameterPossibleValues(string sMnemo);

		/// <summary>
		/// Get the possible values of listed parameters
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="possibleValues">the possible values</param>
		/// <returns>true if success</returns>
		bool GetParameterPossibleValues(string sMnemo, out Dictionary<int, string> possibleValues);

		/// <summary>
		/// Returns the Unit's identitifier of the parameter (deprecated)
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <returns>the unit's identifier</returns>
		string getParameterUnitId(string sMnemo);

		/// <summary>
		/// Returns the Unit's identitifier of the parameter (recommended)
		/// </summary>
		/// <param name="sMnemo">the name of the parameter </param>
		/// <param name="UnitId">the unit's identifier</param>
		/// <returns>true if success</returns>
		bool getParameterUnitId(string sMnemo, out string UnitId);

		/// <summary>
		/// Same single-return shape as getParameterType. The result is a Parameter.enumSafetyType
		/// with no accompanying success flag.
		/// </summary>
		Parameter.enumSafetyType getParameterSafetyType(string sMnemo);

		/// <summary>
		/// Activate the parameters consistency
		/// </summary>
		/// <returns>true if success</returns>
		bool EnableConsistency();

		/// <summary>
		/// Disable the parameters consistency
		/// </summary>
		/// <returns>true if success</returns>
		bool DisableConsistency();

		/// <summary>
		/// Returns a 16-bit value, the same width as the values in the dictionary passed to
		/// InitializePam and as the logic_address argument of get_possible_list_values and
		/// get_producer_affected_values, so the result can be passed straight to those two methods.
		/// </summary>
		ushort getParameterLogicalAddress(string sMnemo);

		/// <summary>
		/// Export the pam in a buffer with a specific UMAS format
		/// </summary>
		/// <param name="type">the type description</param>
		/// <param name="data">the data returned</param>
		/// <returns>true if success</returns>
		bool ExportUMAS(byte type, byte subType, byte version, byte subVersion, ref byte[] data, ref bool recreated);

		/// <summary>
		/// Import a pam from a buffer with a specific UMAS format
		/// </summary>
		/// <param name="type">the type description</param>
		/// <param name="data">the data sent</param>
		/// <returns>true if success</returns>
		bool ImportUMAS(byte type, byte subType, byte version, byte subVersion, byte[] data, ref bool analysed);

		/// <summary>
		/// Transform a displayed value into a real value
		/// </summary>
		/// <param name="sMnemo">the parameter mnemonic</param>
		/// <param name="sDispValue">the value to transform</param>
		/// <returns>the real value</returns>
		int TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);

		/// <summary>
		/// Transform a real value into a displayed value
		/// </summary>
		/// <param name="sMnemo">the parameter mnemonic</param>
		/// <param name="iRealValue">the value to transform</param>
		/// <returns>the displayed value</returns>
		string TransformRealValueToDisplayedValue(string sMnemo, int iRealValue);
		/// <summary>
		/// Get the possible values of a list parameter
		/// </summary>
		/// <param name="logic_address">the paramete logical address</param>
		/// <returns>array of possible values</returns>
		int[] get_possible_list_values(IntPtr ipam, UInt16 logic_address);
		/// <summary>
		/// Get the product-affected values of a list parameter
		/// </summary>
		/// <param name="logic_address">the paramete logical address</param>
		/// <returns>array of produt-affected values</returns>
		int[] get_producer_affected_values(IntPtr ipam, UInt16 logic_address);

		/// <summary>
		/// The returned bool is the signed status itself, not a success flag. Like the visibility
		/// getter, it has only this single-return form, with no bool/out overload alongside it.
		/// </summary>
		bool GetParameterSignedStatus(string sMnemo);
	}
}
