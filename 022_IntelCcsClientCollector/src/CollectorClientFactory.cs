using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Core;
using Intel.Ccs.ClientCollector.Utils;
using Intel.Ccs.ClientCollector.Wrappers;
using Microsoft.Win32;

namespace Intel.Ccs.ClientCollector
{
	/// <summary>
	/// Factory class responsible for creating an instance of the data collector.
	/// </summary>
	public static class CollectorClientFactory
	{
		/// <summary>
		/// Creates an instance of the data collector.
		/// </summary>
		/// <param name="logger">The logger to be used by the collector.</param>
		/// <returns>An instance of <see cref="ICollectorClient"/>.</returns>
		public static ICollectorClient Create(ILogger logger)
		{
			var sha384Wrapper = new Sha384Wrapper();
			var fileWrapper = new FileWrapper();

			var assemblyReader = new AssemblyReader(sha384Wrapper, fileWrapper);
			var certificateWrapperProvider = new CertificateWrapperProvider();
			var signatureValidator = new SignatureValidator(certificateWrapperProvider, sha384Wrapper);

			var securityValidator = new SecurityValidator(logger,
				fileWrapper,
				new DirectoryHelper(),
				signatureValidator,
				assemblyReader,
				new PathWrapper(),
				Constants.Collector.UnmanagedDllName);

			var cppWrapper = new ClientCollectorCppWrapper();
			var returnCodesHelper = new ReturnCodesHelper();

			var cppVersionInstallationProvider = new CppVersionInstallationProvider(new RegistryHelper());
			var dependencyManager = new DependencyManager(logger, cppVersionInstallationProvider);

			return new CollectorClient(logger, securityValidator, cppWrapper, returnCodesHelper, dependencyManager);
		}
	}
}
