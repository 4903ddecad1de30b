/*
 * Wraps a registry editor to read comma-separated lists, "true" flags and rounded integer amounts,
 * and to write values back. Most methods delegate to RegistryEditor; GetRegistryValue goes
 * directly to Microsoft.Win32.Registry.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;

namespace Mivolin.Terminal.Adapter.RMS.Interface.Utility
{
	public class RegistryHelper : IRegistryHelper
	{
		public IRegistryEditor RegistryEditor;

		public RegistryHelper()
		{
			RegistryEditor = new RegistryEditor();
		}

		/// <summary>
		/// Example: "Visa, MasterCard" becomes ["visa", "mastercard"]. Empty pieces are kept, so
		/// "a,,b" gives ["a", "", "b"].
		/// </summary>
		public IList<string> ConvertStringHiveToList(string key, string defaultValue)
		{
			List<string> result = new List<string>();
			var val = RegistryEditor.GetRegistryValueOrDefault(key, defaultValue).ToLower();
			string[] keyValues = val.Split(',');
			int index = 0;
			while (index < keyValues.Length)
			{
				string keyValue = keyValues[index];
				result.Add(keyValue.Trim());
				index = checked(index + 1);
			}
			return result;
		}

		/// <summary>
		/// The comparison ignores case. Any text other than "true" yields false.
		/// </summary>
		public bool IsRegistryLocationTurnedOn(string key, string defaultValue)
		{
			string actualCashoutValue = RegistryEditor.GetRegistryValueOrDefault(key, defaultValue);
			return Operators.CompareString(actualCashoutValue.ToLower(), "true", false) == 0;
		}

		/// <summary>
		/// The stored text is parsed as a double and rounded: "12.6" gives 13. Any read or parse
		/// failure returns defaultValue. The result is returned as a double even though it is
		/// whole.
		/// </summary>
		public double GetIntegerAmount(string key, string keyName, int defaultValue)
		{
			int returnValue = defaultValue;
			try
			{
				returnValue = Conversions.ToInteger(Math.Round(Conversions.ToDouble(RegistryEditor.GetRegistryValue(key, keyName, Conversions.ToString(defaultValue)))));
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return returnValue;
		}

		public double GetIntegerAmount(string key, int defaultValue)
		{
			// Passes an empty value name.
			return GetIntegerAmount(key, string.Empty, defaultValue);
		}

		public void SetIntegerAmount(string key, string keyName, double amount)
		{
			RegistryEditor.SetRegistryValue(key, keyName, amount);
		}

		public void SetRegistryValue(string key, string keyName, string val)
		{
			RegistryEditor.SetRegistryValue(key, keyName, val);
		}

		public object GetRegistryValue(string key, string keyName, string defaultValue)
		{
			// Bypasses RegistryEditor, so replacing that field does not change this read.
			return Registry.GetValue(key, keyName, defaultValue);
		}
	}
}
