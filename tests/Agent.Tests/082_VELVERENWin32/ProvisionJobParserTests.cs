using System.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The provisioning command parser (<see cref="ProvisionJobParser"/>): the steps of a job and its frequency limit.
    /// </summary>
    public class ProvisionJobParserTests
    {
        private static string Job(string steps) => "<cmd><parms><sequence>7</sequence><name>Job</name><steps>" + steps + "</steps></parms></cmd>";

        [Fact]
        public void OnlyTheStepThatListsFiles_HasFilesToDownload()
        {
            var job = new ProvisionJobParser().GetProvisionJob(Job(
                "<step><type>10</type><parms><product name=\"files\" version=\"1\" id=\"1\"><files><file/></files></product></parms></step>" +
                "<step><type>1</type><parms><product name=\"app\" version=\"1\" id=\"2\"/></parms></step>"));

            Assert.Equal(new[] { true, false }, job.Products.Cast<ProvisionProduct>().Select(p => p.FilesPresentForDownload));
        }

        [Fact]
        public void AFileDownloadStepWithoutParameters_StillGivesTheJob()
        {
            var job = new ProvisionJobParser().GetProvisionJob(Job("<step><type>10</type></step>"));

            Assert.NotNull(job);
            Assert.False(Assert.Single(job.Products.Cast<ProvisionProduct>()).FilesPresentForDownload);
        }

        [Fact]
        public void AMonthlyLimit_IsThirtyDays()
        {
            Assert.Equal(30 * 24 * 3600, new ProvisionJobParser().GetFrequncyInSeconds(FrequencyLimit.Monthly));
        }
    }
}
