using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Device.Management.Models;
using Xunit;

namespace Agent.Tests.DeviceManagement
{
    public class StringifyTests
    {
        private sealed class Item : IReportToConsole
        {
            private readonly string report;

            public Item(string report) => this.report = report;

            public string ReportToConsole() => report;
        }

        [Theory]
        [InlineData(new[] { "A", "B" }, "A/B")]
        [InlineData(new[] { "", "A", null, "B", "" }, "A/B")]
        [InlineData(new string[0], "")]
        public void Stringify_JoinsOnlyTheNonEmptyReports(string[] reports, string expected)
        {
            ICollection<IReportToConsole> items = reports.Select(r => (IReportToConsole)new Item(r)).ToList();

            Assert.Equal(expected, items.Stringify('/'));
        }
    }
}
