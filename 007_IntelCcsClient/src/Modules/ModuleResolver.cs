/*
 * Discovers modules by scanning a Modules folder under the base directory for DLLs and turning
 * each acceptable one into a live IModule instance. GetModules locks each file while handling it
 * and passes it through the assembly and signature validators. It then requires an assembly Guid
 * attribute, builds a settings provider for that Guid, and hands the wrapped assembly to
 * ProcessAssembly. ProcessAssembly asks ProcessModule to instantiate the first IModule type found,
 * then filters by inclusion strategy, by Guid-to-Id match and by duplicate Id. Accepted modules
 * are returned in a list, and their names and file versions are appended to ModulesInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Core;
using Intel.Ccs.Client.Info;
using Intel.Ccs.Client.Settings;
using Intel.Ccs.Client.Storage;
using Intel.Ccs.Client.Utils;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Modules
{
    internal class ModuleResolver : IModuleResolver
    {
        private const string SearchPatternAllDlls = "*.dll";
        
        private readonly ILogger _logger;
        private readonly IStorageFactory _storageFactory;
        private readonly IDirectoryHelper _directoryHelper;
        private readonly IAssemblyWrapperProvider _assemblyWrapperProvider;
        private readonly IAssemblyValidator _assemblyValidator;
        private readonly ISignatureValidator _signatureValidator;
        private readonly IAssemblyReader _assemblyReader;
        private readonly IFileWrapper _fileWrapper;
        private readonly IFileLocker _fileLockerFactory;
        private readonly ISettingsProviderFactory _settingsProviderFactory;
        /// <summary>
        /// Nothing in this class clears this list, so calling GetModules twice appends a second set
        /// of entries.
        /// </summary>
        public List<InfoModule> ModulesInfo { get; } = new List<InfoModule>();

        public ModuleResolver(ILogger logger, 
            IStorageFactory storageFactory, 
            IDirectoryHelper directoryHelper,
            IAssemblyWrapperProvider assemblyWrapperProvider,
            IAssemblyValidator assemblyValidator,
            ISignatureValidator signatureValidator,
            IAssemblyReader assemblyReader,
            IFileWrapper fileWrapper, 
            IFileLocker fileLockerFactory,
            ISettingsProviderFactory settingsProviderFactory)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _storageFactory = storageFactory ?? throw new ArgumentNullException(nameof(storageFactory));
            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
            _assemblyWrapperProvider = assemblyWrapperProvider ?? throw new ArgumentNullException(nameof(assemblyWrapperProvider));
            _assemblyValidator = assemblyValidator ?? throw new ArgumentNullException(nameof(assemblyValidator));
            _signatureValidator = signatureValidator ?? throw new ArgumentNullException(nameof(signatureValidator));
            _assemblyReader = assemblyReader ?? throw new ArgumentNullException(nameof(assemblyReader));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
            _fileLockerFactory = fileLockerFactory ?? throw new ArgumentNullException(nameof(fileLockerFactory));
            _settingsProviderFactory = settingsProviderFactory ?? throw new ArgumentNullException(nameof(settingsProviderFactory));
        }
        
        public IEnumerable<IModule> GetModules(IService service, IModuleInclusionStrategy moduleInclusionStrategy,
            DependencyHolder dependencyHolder)
        {
            if(service == null)
                throw new ArgumentNullException(nameof(service));
            if (moduleInclusionStrategy == null)
                throw new ArgumentNullException(nameof(moduleInclusionStrategy));
            if (dependencyHolder == null)
                throw new ArgumentNullException(nameof(dependencyHolder));
            var modules = new List<IModule>();
            string modulesPath = GetModulesPath();
            // A missing folder yields an empty list and a warning rather than an exception.
            if (!_directoryHelper.Exists(modulesPath))
            {
                _logger.LogMessage(LogLevel.Warning, "Target modules directory does not exist. No modules will be loaded.", nameof(GetModules));
                return modules;
            }
            // A junction or symlink used as the modules folder is refused outright, so scanning
            // never follows a redirected folder.
            if (_directoryHelper.IsSymbolic(modulesPath))
            {
                _logger.LogMessage(LogLevel.Trace, "Target modules directory is either Junction or Symlink. No modules will be loaded.", nameof(GetModules));
                return modules;
            }
            
            // AllDirectories makes the search recursive, so DLLs in subfolders are candidates too.
            // The order GetFiles returns them in decides which file wins when two share an Id.
            var directoryInfo = _directoryHelper.GetFiles(modulesPath, SearchPatternAllDlls, SearchOption.AllDirectories);
            
            foreach (var file in directoryInfo)
            {
                // The lock is held across reading, validation, instantiation and version lookup.
                // The using block releases it even when a step skips the file with continue.
                using (_fileLockerFactory.LockFile(file.FullName))
                {
                    _logger.LogMessage(LogLevel.Trace, $"Processing file: '{file.FullName}'", nameof(GetModules));
                    var assemblyInfo = _assemblyReader.Read(file.FullName);
                    
                    // Check if is a valid assembly
                    if (!ValidateAssembly(assemblyInfo))
                        continue;

                    // Only files that passed both validators reach wrapping.
                    var assembly = _assemblyWrapperProvider.CreateAssembly(assemblyInfo);

                    // Check if assembly has Guid attribute
                    GuidAttribute guid = assembly.Guid;
                    // Files without a Guid attribute are skipped before any settings provider or
                    // storage is created.
                    if (guid == null)
                    {
                        _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Skipped. No Id found.", nameof(GetModules));
                        continue;
                    }

                    // The attribute's string value becomes the module id the settings provider
                    // looks up, and ProcessAssembly later requires it to equal module.Id.
                    var settingsProvider = _settingsProviderFactory.Create(dependencyHolder, guid.Value);
                    
                    string moduleName = ProcessAssembly(service, moduleInclusionStrategy, assembly, modules, settingsProvider);
                    // An empty string is ProcessAssembly's signal for every kind of skip, so only
                    // accepted modules reach ModulesInfo.
                    if (moduleName != string.Empty)
                    {
                        // The recorded name is module.Name, which can differ from the assembly
                        // name used in the log lines.
                        InfoModule infoModule = new InfoModule
                        {
                            Name = moduleName,
                            Version = _fileWrapper.GetFileVersionInfo(file.FullName)
                        };
                        ModulesInfo.Add(infoModule);
                    }
                }
            }
            return modules;
        }
        
        private bool ValidateAssembly(AssemblyInfo assemblyInfo)
        {
            // The structure check runs before the certificate check. A file failing the first is
            // logged at Trace, and one failing the second at Information.
            if (!_assemblyValidator.IsValid(assemblyInfo))
            {
                _logger.LogMessage(LogLevel.Trace, $"Invalid assembly: Skipped '{assemblyInfo.FileName}'", nameof(ValidateAssembly));
                return false;
            }

            if (!_signatureValidator.IsCertificateValid(assemblyInfo))
            {
                _logger.LogMessage(LogLevel.Information, $"Invalid certificate: Skipped '{assemblyInfo.FileName}'", nameof(ValidateAssembly));
                return false;
            }
            return true;
        }

        private string ProcessAssembly(IService service, IModuleInclusionStrategy includeOnly, IAssemblyWrapper assembly,
            List<IModule> modules, ISettingsProvider settings)
        {
            string moduleName = assembly.Name;

            // Storage is created under the assembly name before it is known whether the assembly
            // holds a module. It is therefore made even for files that are then skipped.
            IStorage storage = _storageFactory.CreateStorage(moduleName, false);
            // The module instance is created from these four values in this order, so the order
            // must match what the module type accepts.
            object[] args = {service, storage, _logger, settings};
            IModule module = ProcessModule(assembly, args);
            if (module == null)
            {
                _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Skipped. No modules found.", nameof(ProcessAssembly));
                return string.Empty;
            }

            // The inclusion filter runs on the created instance, so an excluded module is still
            // constructed. It is then dropped without a log line.
            if (!includeOnly.ShouldInclude(module))
                return string.Empty;
            
            // Check if the Guid found in the assembly, matches the module Id, and skips if not.
            Guid? guid = new Guid(assembly.Guid.Value);
            if (module.Id != guid)
            {
                _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Skipped. Id mismatch.", nameof(ProcessAssembly));
                return string.Empty;
            }

            // The first accepted assembly with a given Id wins; later files with the same Id are
            // logged and dropped.
            if (modules.Any(x => x.Id == module.Id))
            {
                _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Module duplicated.", nameof(ProcessAssembly));
                return string.Empty;
            }
            
            modules.Add(module);
            _logger.LogMessage(LogLevel.Trace, $"{module.Name}: Loaded successfully.", nameof(ProcessAssembly));
            return module.Name;
        }
        
        private IModule ProcessModule(IAssemblyWrapper assembly, object[] args)
        {
            try
            {
                Type[] types = assembly.Types;
                object module = null;
                // Only the first type assignable to IModule is instantiated and any other module
                // types in the assembly are ignored. If none match, the method returns null.
                foreach (Type type in types)
                {
                    if (typeof(IModule).IsAssignableFrom(type))
                    {
                        module = assembly.CreateInstance(type, args);
                        break;
                    }
                }
            
                return (IModule)module;
            }
            catch (ReflectionTypeLoadException e)
            {
                // This exception is thrown when there are dependencies in the assembly that cannot be loaded
                _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Not loaded due dependencies errors. The assembly will be skipped.", nameof(ProcessModule));
                // Each loader exception is logged on its own line, since the outer exception does
                // not name the dependency that failed.
                foreach (Exception loaderException in e.LoaderExceptions)
                {
                    _logger.LogMessage(LogLevel.Trace, $"{assembly.Name}: Inner Exception - [{loaderException.Message}] - {loaderException.StackTrace}", nameof(ProcessModule));
                }
                
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a module constructor throwing, is logged and turns
                // into a skipped assembly instead of stopping the scan.
                _logger.LogException($"{assembly.Name}: An error occurred while trying to obtain the module instance. The assembly will be skipped.", ex, nameof(ProcessModule));
                return null;
            }
        }

        /// <summary>
        /// Subclasses can override this to scan elsewhere. No separator is inserted, so the base
        /// directory must already end with one: "C:\App\" gives "C:\App\Modules".
        /// </summary>
        protected virtual string GetModulesPath()
        {
            return $"{_directoryHelper.GetCurrentBaseDirectory()}Modules";
        }
    }
}
