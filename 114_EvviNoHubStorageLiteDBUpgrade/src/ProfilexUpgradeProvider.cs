/*
 * Migrates Profilex records to the IProfilexProvider store, first running each record through a
 * SID rewrite with the SID of the currently active user. The SID is looked up once, before the
 * records are read, and that same value is applied to every record.
 */
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ProfilexUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly ProfilexProvider sqlLiteProfilexProvider;
		private readonly IProfilexProvider profilexProvider;
		private readonly IUserMapProvider provider;
		private readonly ILogger<ProfilexUpgradeProvider> logger;

		public ProfilexUpgradeProvider(ProfilexProvider sqlLiteProfilexProvider,
						IProfilexProvider profilexProvider,
						IUserMapProvider provider,
						ILogger<ProfilexUpgradeProvider> logger)
		{
			this.sqlLiteProfilexProvider = sqlLiteProfilexProvider;
			this.profilexProvider = profilexProvider;
			this.provider = provider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// This may be null when no active user is found; the log then shows a placeholder, but
			// the null itself is still passed to every record below.
			var CurrentEnrolledUserSid = await provider.GetActiveUserSidAsync().ConfigureAwait(false);
			logger.LogDebug("{CurrentEnrolledUserSid} found for Profilex migration: ", CurrentEnrolledUserSid ?? "<no user found>");

			var records = sqlLiteProfilexProvider.SelectAllProfilex(false);
			if (records != null && records.Length > 0)
			{

				//Replace previous users sid's with current users sid for 
				//user context profiles and the Default profile. Device context
				//profiles remain unchanged.
				records.ForEach(t => t.SetUserSidIfUserContextProfileOrDefault(CurrentEnrolledUserSid));

				logger.LogDebug("Number of rows migrated for Profilex : {count} for {CurrentEnrolledUserSid}", records.Length, CurrentEnrolledUserSid);
				// The records are saved in one batch only after every record has gone through the
				// SID rewrite.
				await profilexProvider.SaveProfilexAsync(records);
			}
			else
			{
				logger.LogDebug("No entries found for Profilex");
			}
		}


	}
}
