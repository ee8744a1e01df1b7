/*
 * Registers the app manager's provisioning components with a Microsoft dependency injection
 * container through four extension methods, each returning the same collection so the calls can be
 * chained. Each method first adds its factory, and any helper, as singletons through TryAdd, which
 * skips a service type that already has a registration. It then registers the concrete
 * implementations under string keys built from a prefix, a dot and an enum member name, such as
 * "ProvisionHandler." followed by the name of ProvisionEnum.CopyFiles. Provision actions get both
 * a handler and a parser keyed by the same ProvisionEnum members, while file executors and
 * condition handlers are keyed by FileType and ConditionsEnum members. The methods share no state
 * and register different service types, so their call order does not matter.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.AppManagerBusiness.Handlers.BatchFileExecution;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.Parsers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace VELVEREN.Win32.AppManagerBusiness.DI
{
    /// <summary>
    /// Excludes the class from code coverage measurement; it only makes registrations.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class AppManagerServiceCollectionExtensions
    {
        /// <summary>
        /// Adds Provision Handlers in Scope
        /// </summary>
        /// <param name="serviceCollection">IServiceCollection</param>
        /// <returns>Provision Handlers in Scope</returns>
        public static IServiceCollection AddAppManagerProvisionHandlers(this IServiceCollection serviceCollection)
        {
            // Add Factories
            serviceCollection.TryAddSingleton<IAppManagerProvisionHandlerFactory, AppManagerProvisionHandlerFactory>();
            // Singleton like the factory, so every resolution shares one helper instance; calling
            // this method again leaves any existing registration of these two service types in
            // place.
            serviceCollection.TryAddSingleton<IProvisionHandlerHelper, ProvisionHandlerHelper>();

            // Add Handlers
            serviceCollection.AddTransient<IProvisionHandler, CopyFilesHandler>($"ProvisionHandler.{ProvisionEnum.CopyFiles.GetEnumMemberName()}", true);
            // Every handler entry follows one pattern: only the enum member in the key changes,
            // and the trailing true is passed identically to the keyed overload for each entry.
            serviceCollection.AddTransient<IProvisionHandler, CreateFolderHandler>($"ProvisionHandler.{ProvisionEnum.CreateFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, DeleteFileHandler>($"ProvisionHandler.{ProvisionEnum.DeleteFiles.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, DownloadFileHandler>($"ProvisionHandler.{ProvisionEnum.Download.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, InstallFileHandler>($"ProvisionHandler.{ProvisionEnum.Install.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, MoveFileHandler>($"ProvisionHandler.{ProvisionEnum.MoveFiles.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, RemoveFolderHandler>($"ProvisionHandler.{ProvisionEnum.RemoveFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, RenameFolderHandler>($"ProvisionHandler.{ProvisionEnum.RenameFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, RenameFileHandler>($"ProvisionHandler.{ProvisionEnum.RenameFile.GetEnumMemberName()}", true);
            // The key comes from the enum member, not the handler type, so the Terminate, Run and
            // Uninstall keys point at types with differently worded names.
            serviceCollection.AddTransient<IProvisionHandler, TerminateProcessHandler>($"ProvisionHandler.{ProvisionEnum.Terminate.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, RunCommandHandler>($"ProvisionHandler.{ProvisionEnum.Run.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, WarmBootHandler>($"ProvisionHandler.{ProvisionEnum.WarmBoot.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionHandler, UnInstallHandler>($"ProvisionHandler.{ProvisionEnum.Uninstall.GetEnumMemberName()}", true);
            // Added with TryAdd after the keyed handlers, so an IFilePathHandler registered
            // earlier by other code is kept rather than replaced.
            serviceCollection.TryAddTransient<IFilePathHandler, FilePathHandler>();
            // Returns the same collection that was passed in, which allows chaining with the other
            // registration methods.
            return serviceCollection;
        }

        /// <summary>
        /// Adds the File Execution Handlers to the DI Container
        /// </summary>
        /// <param name="serviceCollection">IServiceCollection</param>
        /// <returns>File Execution Handlers in Scope</returns>
        public static IServiceCollection AddFileExecutionHandlers(this IServiceCollection serviceCollection)
        {
            // Add Factories
            serviceCollection.TryAddSingleton<IFileExecutionFactory, FileExecutionFactory>();
            // Shared as a singleton alongside the factory; TryAdd keeps any earlier registration
            // of the helper.
            serviceCollection.TryAddSingleton<IFileExecutionHelper, FileExecutionHelper>();
            // Add Handlers
            serviceCollection.AddTransient<IExecuteFile, BatchFileExecutionHandler>($"FileType.{FileType.Batch.GetEnumMemberName()}", true);
            // Batch is the only FileType given an IExecuteFile here, so any other file type gets
            // no executor from this method.
            return serviceCollection;
        }

        /// <summary>
        /// Adds the Provision Parsers to the DI Container
        /// </summary>
        /// <param name="serviceCollection">IServicecollection</param>
        /// <returns>Provision Parsers in Scope</returns>
        public static IServiceCollection AddProvisionParsers(this IServiceCollection serviceCollection)
        {
            // Add Factories
            serviceCollection.TryAddSingleton<IProvisionParserFactory, ProvisionParserFactory>();
            // Add Entity
            serviceCollection.TryAddTransient<IManifestEntity, ManifestEntity>();
            // Add Parsers
            serviceCollection.AddTransient<IProvisionParser, CopyFilesParser>($"ProvisionParser.{ProvisionEnum.CopyFiles.GetEnumMemberName()}", true);
            // CopyFilesParser is reused for the move and rename-file keys, so three actions go
            // through one parser type, while each still has its own handler type in
            // AddAppManagerProvisionHandlers.
            serviceCollection.AddTransient<IProvisionParser, CopyFilesParser>($"ProvisionParser.{ProvisionEnum.MoveFiles.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, CopyFilesParser>($"ProvisionParser.{ProvisionEnum.RenameFile.GetEnumMemberName()}", true);
            // Parser keys use the "ProvisionParser." prefix instead of "ProvisionHandler.", so a
            // parser and a handler for the same action never share a key even though both are
            // built from the same enum member.
            serviceCollection.AddTransient<IProvisionParser, CreateFolderParser>($"ProvisionParser.{ProvisionEnum.CreateFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, DeleteFilesParser>($"ProvisionParser.{ProvisionEnum.DeleteFiles.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, DownloadFileParser>($"ProvisionParser.{ProvisionEnum.Download.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, InstallFileParser>($"ProvisionParser.{ProvisionEnum.Install.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, RemoveFolderParser>($"ProvisionParser.{ProvisionEnum.RemoveFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, RenameFolderParser>($"ProvisionParser.{ProvisionEnum.RenameFolder.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, TerminateProcessParser>($"ProvisionParser.{ProvisionEnum.Terminate.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, RunCommandParser>($"ProvisionParser.{ProvisionEnum.Run.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, UninstallParser>($"ProvisionParser.{ProvisionEnum.Uninstall.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IProvisionParser, WarmBootParser>($"ProvisionParser.{ProvisionEnum.WarmBoot.GetEnumMemberName()}", true);
            // The thirteen parser keys cover the same ProvisionEnum members as the thirteen
            // handler keys, so every action registered here has both a parser and a handler; an
            // action added to only one method would have only one of the pair.
            return serviceCollection;
        }

        /// <summary>
        /// Adds the Condition Handlers to the container
        /// </summary>
        /// <param name="serviceCollection">IServiceCollection</param>
        /// <returns>Condition Handlers in Scope</returns>
        public static IServiceCollection AddConditionHandlers(this IServiceCollection serviceCollection)
        {
            // Add Factories
            serviceCollection.TryAddSingleton<IConditionHandlerFactory, ConditionHandlerFactory>();
            // Add Handlers
            serviceCollection.AddTransient<IConditionHandler, AdapterTimeHandler>($"ConditionHandler.{ConditionsEnum.Time.GetEnumMemberName()}", true);
            // Time conditions are keyed to AdapterTimeHandler, whose name does not follow the enum
            // member the way the other three entries do.
            serviceCollection.AddTransient<IConditionHandler, EncryptionConditionHandler>($"ConditionHandler.{ConditionsEnum.Encryption.GetEnumMemberName()}", true);
            serviceCollection.AddTransient<IConditionHandler, PowerConditionHandler>($"ConditionHandler.{ConditionsEnum.Power.GetEnumMemberName()}", true);
            // Recurrence conditions are served by ScheduleConditionHandler; only these four
            // ConditionsEnum members receive a handler from this method.
            serviceCollection.AddTransient<IConditionHandler, ScheduleConditionHandler>($"ConditionHandler.{ConditionsEnum.Recurrence.GetEnumMemberName()}", true);
            // Returns the collection for chaining, like the other three methods.
            return serviceCollection;
        }
    }
}
