using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

namespace EvviNo.WUA.Diagnostic.Business.Reports
{
    /// <summary>
    /// Writes the device status as an HTML page (such as HubStatus.html) and returns its path: one
    /// section per status, one row per item with its messages. Without a location the report goes
    /// to the temporary folder.
    /// </summary>
    public class DeviceStatusReport : IReport
    {
        private readonly IFileSystemWrapper fileSystem;

        public DeviceStatusReport(IFileSystemWrapper fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public string Create(List<Status> reportData, string reportName, string reportLocation = null)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Device status</title></head><body>");
            foreach (var status in reportData)
            {
                html.Append("<h2>").Append(WebUtility.HtmlEncode(status.Name)).Append("</h2><table>");
                foreach (var item in status.Messages)
                {
                    html.Append("<tr><th>").Append(WebUtility.HtmlEncode(item.Key)).Append("</th><td>")
                        .Append(string.Join("<br/>", item.Value.Select(Format)))
                        .Append("</td></tr>");
                }

                html.Append("</table>");
            }

            html.Append("</body></html>");

            var folder = this.fileSystem.CreateDirectory(reportLocation ?? Path.GetTempPath()).FullName;
            var filePath = Path.Combine(folder, reportName);
            this.fileSystem.WriteAllText(filePath, html.ToString());
            return filePath;
        }

        private static string Format(StatusMessage message)
        {
            var text = WebUtility.HtmlEncode(message.Text);
            return message.MessageType == MessageType.Link ? $"<a href=\"{text}\">{text}</a>" : text;
        }
    }
}
