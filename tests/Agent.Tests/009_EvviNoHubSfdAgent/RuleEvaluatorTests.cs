using System;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// A deployment's requirement, detection and dependency rules are evaluated against the app's properties; a rule
    /// that does not hold evaluates to false.
    /// </summary>
    public class RuleEvaluatorTests
    {
        [Theory]
        [InlineData(2)]
        [InlineData(0)]
        [InlineData(-1)]
        public void AListOrMissingPropertyComparedWithOneValueDoesNotHold(int items)
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<WindowsIdentity>()))
                .BuildServiceProvider();
            var value = items < 0 ? null : new List<string> { "1.0", "2.0" }.GetRange(0, items);
            var properties = new Dictionary<string, Func<object>> { { "ProductVersion", () => value } };

            Assert.True(provider.GetRequiredService<IRuleEvaluator>().EvaluateRule("ProductVersion = \"2.0\"", properties, out var result));
            Assert.False(result);
        }
    }
}
