using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.TaskSchedulerEngine;
using EvviNo.WUA.DorriVel.LogsMigration;
using Xunit;

namespace Agent.Tests.DorriVel
{
    public class LogsMigrationTests
    {
        [Fact]
        public async Task TheHubLogsMigration_LooksOnceAtAnEnrolledStartWhenAUserIsSignedOn()
        {
            var calls = new List<string>();
            using (var start = new EnrolledStart())
            {
                EnrolledStart.Build<LogsMigrationStartUp>((name, args) =>
                {
                    calls.Add(name);
                    return name == "IsLoggedOn" || name == "GetDataAsync" ? (object)true : null;
                }, start);

                await start.Raise(EnrolledStart.FromTheLaterRound);
            }

            // Whether the logs were migrated already: the migration's first step.
            Assert.Equal(1, calls.Count(c => c == "GetDataAsync"));
        }
    }
}
