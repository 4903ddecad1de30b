/// <summary>
/// Registry paths shared by the hooks.
/// </summary>
public class RegistryKeysVB
{
	/// <summary>
	/// Holds the comma-separated descriptions of tenders to process; these are lower-cased and
	/// trimmed when read.
	/// </summary>
	public const string MIVOLIN_TENDERS_REGISTRY_LOCATION = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Mivolin\\RMS.Interface\\TenderTypes";

	/// <summary>
	/// Holds the comma-separated tenders for which a cashout amount is requested.
	/// </summary>
	public const string CASHOUT_TENDERS_REGISTRY_LOCATION = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Mivolin\\RMS.Interface\\TendersWithCashout";

	/// <summary>
	/// Has one value per tender Key, holding that tender's whole-dollar cashout; the clear hook
	/// deletes it.
	/// </summary>
	public const string CASHOUT_TOTALS_REGISTRY_LOCATION = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Mivolin\\RMS.Interface\\System\\CashoutTotals";

	/// <summary>
	/// Deleted by the clear hook together with the cashout totals.
	/// </summary>
	public const string TOTALS_PROCESSED_REGISTRY_LOCATION = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Mivolin\\RMS.Interface\\System\\TotalsProcessed";

	/// <summary>
	/// Holds the current-user session variable index, from 1 to 10, that the clear hook blanks.
	/// </summary>
	public const string RMS_RECEIPT_VARIABLE = "HKEY_CURRENT_USER\\SOFTWARE\\Mivolin\\RMS.Interface\\Receipt.Variable.Index";

	public const string RMS_RECEIPT_INCLUDE_ALL = "HKEY_CURRENT_USER\\SOFTWARE\\Mivolin\\RMS.Interface\\Receipt.IncludeAllReceipts";
}
