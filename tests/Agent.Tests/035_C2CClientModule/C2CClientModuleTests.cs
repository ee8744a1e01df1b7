using System;
using System.Collections.Generic;
using System.Reflection;
using C2CClientModule;
using Intel.Ccs.Client.Abstractions;
using Xunit;

namespace Agent.Tests.C2CClientModule
{
    // The module's steps are internal (its entry class is loaded by the Intel client), so they are
    // reached by name.
    public class C2CClientModuleTests
    {
        private const string WifiSettings = @"{""wifiConfigs"":[{""profileName"":""corp"",""ssid"":""CorpNet"",""priority"":1,
            ""authenticationMethod"":{0},""encryptionMethod"":4,""ieee8021xProfileName"":""{1}""}],
            ""ieee8021xConfigs"":[{""profileName"":""tls"",""username"":""device"",""authenticationProtocol"":0,
            ""clientCert"":""AAEC"",""caCert"":""AAEC"",""privateKey"":""AAEC""}]}";

        private static object Create(string typeName, params object[] args) =>
            Activator.CreateInstance(typeof(AmtDriverInfo).Assembly.GetType(typeName, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Theory]
        [InlineData("Amt-Pass99", true)]
        [InlineData("", false)]
        [InlineData("Short7!", false)]
        [InlineData("A23456789012345678901234567890123", false)]
        [InlineData("Amt:Pass99", false)]
        [InlineData("Amt,Pass99", false)]
        [InlineData("Amt\"Pass99", false)]
        [InlineData("Amt-P\u00e4ss99", false)]
        public void AmtPassword_AcceptsOnly8To32CharactersWithoutSeparators(string password, bool valid)
        {
            var validator = Create("C2CClientModule.Core.AmtPasswordValidator", new NullLogger());

            var (isValid, _) = ((bool, string))Call(validator, "IsValidAmtPassword", password, "Deactivation failed.");

            Assert.Equal(valid, isValid);
        }

        [Fact]
        public void WifiConfiguration_SendsValidSettingsToTheRpcLibrary()
        {
            var configuration = Create("C2CClientModule.Core.WifiConfiguration", new NullLogger(),
                Create("C2CClientModule.wrappers.RpcClientWrapper"));
            var properties = new Properties
            {
                ["amt_password"] = "Amt-Pass99",
                ["wifisettings"] = WifiSettings.Replace("{0}", "7").Replace("{1}", "tls")
            };

            // The settings pass every check, so the command goes to the native RPC library, which
            // this host does not have.
            Assert.Throws<DllNotFoundException>(() => Call(configuration, "Add8021XConfiguration", properties));
        }

        [Fact]
        public void WifiConfiguration_KeepsTheSpaceInsideAnSsid()
        {
            var configuration = Create("C2CClientModule.Core.WifiConfiguration", new NullLogger(),
                Create("C2CClientModule.wrappers.RpcClientWrapper"));
            var properties = new Properties
            {
                ["amt_password"] = "Amt-Pass99",
                ["wifisettings"] = WifiSettings.Replace("{0}", "7").Replace("{1}", "tls").Replace("CorpNet", "Corp Net")
            };

            Assert.Throws<DllNotFoundException>(() => Call(configuration, "Add8021XConfiguration", properties));
            var command = (string)configuration.GetType().GetField("_rpcCmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configuration);
            Assert.Contains(@"""""ssid"""":""""Corp Net""""", command);
        }

        [Theory]
        [InlineData("short", "7", "tls")]
        [InlineData("Amt-Pass99", "6", "tls")]
        [InlineData("Amt-Pass99", "7", "peap")]
        public void WifiConfiguration_RefusesInvalidSettingsBeforeAnyRpcCall(string password, string authMethod, string profile)
        {
            var configuration = Create("C2CClientModule.Core.WifiConfiguration", new NullLogger(),
                Create("C2CClientModule.wrappers.RpcClientWrapper"));
            var properties = new Properties
            {
                ["amt_password"] = password,
                ["wifisettings"] = WifiSettings.Replace("{0}", authMethod).Replace("{1}", profile)
            };

            Assert.False((bool)Call(configuration, "Add8021XConfiguration", properties));
        }

        private sealed class Properties : Dictionary<string, string>, IModuleExecutionProperties
        {
            public string GetValue(string key) => this[key];

            public IReadOnlyDictionary<string, string> GetAll() => this;
        }

        private sealed class NullLogger : ILogger
        {
            public void LogMessage(LogLevel severity, string message, DateTime timestamp, string source = null) { }

            public void LogMessage(LogLevel severity, string message, string source = null) { }

            public void LogException(string message, Exception ex, string source = null) { }
        }
    }
}
