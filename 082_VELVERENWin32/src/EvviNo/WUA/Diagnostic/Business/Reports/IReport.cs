/*
 * Turns Status entries into a named report; the location may be left out and then defaults to
 * null.
 */
namespace EvviNo.WUA.Diagnostic.Business.Reports
{
	using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
	using System.Collections.Generic;
	public interface IReport
	{
		string Create(List<Status> reportData, string reportName, string reportLocation = null);
	}
}
