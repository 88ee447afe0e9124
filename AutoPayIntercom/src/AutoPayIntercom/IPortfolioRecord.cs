/*
 * Contract for records that expose a settable portfolio Guid.
 */
using System;

namespace AutoPayIntercom
{
	public interface IPortfolioRecord
	{
		Guid PortfolioID
		{
			get;
			set;
		}
	}
}
