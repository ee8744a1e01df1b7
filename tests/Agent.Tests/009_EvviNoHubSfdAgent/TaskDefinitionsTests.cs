using System.IO;
using System.Xml.Linq;
using EvviNo.Hub.Common;
using EvviNo.Hub.SfdAgent.Tasks;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// DeployCmd's /install registers its three scheduled tasks from the definitions 009 embeds; each runs DeployCmd with its switch.
    /// </summary>
    public class TaskDefinitionsTests
    {
        [Fact]
        public void EachTaskDefinitionRunsDeployCmdWithItsSwitch()
        {
            XNamespace task = "http://schemas.microsoft.com/windows/2004/02/mit/task";
            var files = typeof(TaskSchedulerService).Assembly.GetType("EvviNo.Hub.SfdAgent.Resources.Files");
            var deployCmd = Constants.NewDeployCommandFilePath.Substring(Path.GetPathRoot(Constants.NewDeployCommandFilePath).Length);
            foreach (var (name, arguments) in new[] { ("UninstallTask", "/uninstall"), ("RequiredAppsCheckTask", "/checkrequiredapps"), ("ProcessQueueTask", "/deploy queue") })
            {
                var read = new object[] { files.GetField(name).GetValue(null), null };
                Assert.True((bool)files.GetMethod("ReadFileResource").Invoke(null, read), name);
                var root = XDocument.Parse((string)read[1]).Root;
                Assert.Equal(task + "Task", root.Name);
                var exec = root.Element(task + "Actions").Element(task + "Exec");
                Assert.Equal(@"%SystemDrive%\" + deployCmd, exec.Element(task + "Command").Value);
                Assert.Equal(arguments, exec.Element(task + "Arguments").Value);
            }
        }
    }
}
