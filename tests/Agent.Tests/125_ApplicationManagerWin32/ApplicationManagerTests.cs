using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Agent.Tests.ApplicationManager
{
    /// <summary>
    /// The application manager as ProvisionPackage starts it ("hidden"): it fetches the product manifest from the
    /// application manager URL with the device's id in place of {DEVICE_ID}, runs the products' actions and posts the
    /// acknowledgement to the same URL. The action checks that the path's drive ("D:") is there: the test's folder
    /// holds a folder named "D:" standing for it.
    /// </summary>
    public class ApplicationManagerTests : IDisposable
    {
        private const string AppManagerKey = @"SOFTWARE\LANVAREN\AWAPPLICATIONMANAGER";

        private readonly string root = Path.Combine(Path.GetTempPath(), "appmanager-" + Guid.NewGuid().ToString("N"));

        private readonly HttpListener server = new HttpListener();

        public void Dispose()
        {
            server.Close();
            Registry.LocalMachine.DeleteSubKeyTree(AppManagerKey, false);
            Directory.Delete(root, true);
        }

        [Fact]
        public async Task Main_RunsTheProductsActions_AndAcknowledgesThemAtTheManifestsUrl()
        {
            var folder = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "D:")).FullName, "alpha");
            // A product id the agent's database has not stored yet, so its version is the latest.
            var id = new Random().Next(1000, int.MaxValue);
            var manifest = "{\"manifest\":{\"product\":[{\"@name\":\"Alpha\",\"@version\":\"1\",\"@priority\":\"2\",\"@id\":\"" + id
                + "\",\"action\":[{\"@type\":\"CreateFolder\",\"@critical\":\"0\",\"param\":{\"PATH\":\"" + folder + "\"}}]}]}}";
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server.Prefixes.Add($"http://localhost:{port}/");
            server.Start();
            using (var key = Registry.LocalMachine.CreateSubKey(AppManagerKey))
            {
                key.SetValue("UpdateURL", $"http://localhost:{port}/appmanager/{{DEVICE_ID}}");
            }

            // Other tests remove the agent's database key (awsecureV2): a database an earlier run left would not open.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanvaRen", "UnifiedAgent", "Data", "hubagent.litedb"));
            var acknowledgement = ServeAsync(manifest);
            await ApplicationManagerWin32.Program.Main(new[] { "hidden" });

            Assert.True(Directory.Exists(folder));
            var (path, body) = await acknowledgement;
            Assert.StartsWith("/appmanager/", path);
            Assert.DoesNotContain("DEVICE_ID", path);
            var product = XElement.Parse(body).Element("product");
            Assert.Equal(id.ToString(), product.Attribute("id").Value);
            Assert.Null(product.Element("error"));

            // The run stored the product with its version: the next run leaves it alone.
            var next = ServeAsync(manifest);
            await ApplicationManagerWin32.Program.Main(new[] { "hidden" });
            Assert.Null(XElement.Parse((await next).Item2).Element("product"));
        }

        /// <summary>Answers each GET with the manifest; gives back the path and body of the first POST.</summary>
        private async Task<(string, string)> ServeAsync(string manifest)
        {
            while (true)
            {
                var context = await server.GetContextAsync();
                using (context.Response)
                {
                    if (context.Request.HttpMethod == "POST")
                    {
                        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                        return (context.Request.Url.AbsolutePath, await reader.ReadToEndAsync());
                    }

                    var answer = Encoding.UTF8.GetBytes(manifest);
                    await context.Response.OutputStream.WriteAsync(answer, 0, answer.Length);
                }
            }
        }
    }
}
