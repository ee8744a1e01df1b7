using System;
using System.IO;
using EvviNo.Hub.SfdAgent.DeployCmd;
using Xunit;

namespace Agent.Tests.DeployCmd
{
    /// <summary>
    /// DeployCmd runs from its Main as users and the agent start it.
    /// </summary>
    [Collection("Console")]
    public class DeployCmdProgramTests
    {
        private static (int exitCode, string output) Run(params string[] args)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (Program.Main(args).GetAwaiter().GetResult(), output.ToString());
            }
            finally
            {
                Console.SetOut(original);
            }
        }

        [Fact]
        public void VersionPrintsTheVersionInUse()
        {
            var (exitCode, output) = Run("/version");

            Assert.Equal(0, exitCode);
            Assert.Equal(typeof(Program).Assembly.GetName().Version.ToString(), output.Trim());
        }

        [Fact]
        public void GetAllAppsPrintsTheAppListAsJson()
        {
            var (exitCode, output) = Run("/getallapps");

            Assert.Equal(0, exitCode);
            Assert.Contains("GetApps result (0):", output);
            Assert.StartsWith("[", output.Substring(output.IndexOf("):", StringComparison.Ordinal) + 2).Trim());
        }
    }
}
