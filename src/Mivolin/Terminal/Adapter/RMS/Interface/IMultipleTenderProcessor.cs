/*
 * Processes a tender set by reference against valid and cashout-enabled names.
 */
using System.Collections.Generic;

public interface IMultipleTenderProcessor
{
    bool ProcessAllTenders(ref object tenders, IList<string> validTenderNames, IList<string> cashoutOnTenderNames);
}
