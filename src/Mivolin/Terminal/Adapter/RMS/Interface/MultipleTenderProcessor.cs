using System.Collections;
using System.Collections.Generic;
using log4net;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Common.Utility;

public class MultipleTenderProcessor : IMultipleTenderProcessor
{
	private readonly ITenderProcessor _tenderProcessor;

	private ILog Logger;

	public ILog LoggerProperty { [CoverageEx] set => Logger = value; }

	public MultipleTenderProcessor(ITenderProcessor tenderProcessor)
	{
		Logger = new NullLogger();
		_tenderProcessor = tenderProcessor;
	}

	/// <summary>
	/// Sends each tender whose description, lower-cased, is a valid tender name; the others are
	/// left alone. Stops at the first tender that fails, so no later tender is charged.
	/// </summary>
	public bool ProcessAllTenders(ref object tenders, IList<string> validTenderNames, IList<string> cashoutOnTenderNames)
	{
		foreach (object item in (IEnumerable)tenders)
		{
			object tender = item;
			string description = Conversions.ToString(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null)).ToLower();
			if (!validTenderNames.Contains(description))
			{
				continue;
			}
			if (!_tenderProcessor.ProcessTender(ref tender, cashoutOnTenderNames.Contains(description)))
			{
				Logger.InfoFormat("RMS: Tender {0} was not processed successfully", description);
				return false;
			}
		}
		return true;
	}
}
