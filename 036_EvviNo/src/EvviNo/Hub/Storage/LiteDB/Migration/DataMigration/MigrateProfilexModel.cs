/*
 * Migrates the ProfilexModel rows and then the ProfileGroupModel rows that point at them. First
 * every raw Profilex document gets a UserSid, and the rows are reinserted keyed by CompositeKey
 * through the base rename-to-temp flow. Then a second LiteDatabase, opened on the same connection
 * string, rewrites each group's ProfileId to the CompositeKey of the matching Profilex row and
 * reinserts the groups. The Profilex temp copy is kept until the group step ends, so a group
 * failure can roll both tables back.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using global::LiteDB;

    using Microsoft.Extensions.Logging;

    using Core.Model;

    using Provider.LiteDB;

    /// <inheritdoc />>
    public class MigrateProfilexModel : MigrateData<ProfilexModel>
    {
        private readonly ILogger<MigrateProfilexModel> logger;

        /// <summary>
        /// Kept so the group step can open its own LiteDatabase on the same connection string.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateProfilexModel"/> class.
        /// </summary>
        /// <param name="dbContext">Context of db</param>
        /// <param name="logger">Logger</param>
        public MigrateProfilexModel(IDbContext dbContext, ILogger<MigrateProfilexModel> logger)
            : base(dbContext)
        {
            this.logger = logger;
            this.dbContext = dbContext;
        }

        /// <inheritdoc />>
        public override bool IsMigrationRequired()
        {
            try
            {
                var data = this.Get().FindAll().ToList();

                var recordExists = data.Count > 0;

                var profileGroupModel = this.GetDataSetFromTable<ProfileGroupModel>().FindAll().ToList();
                // When both tables are empty, there is nothing to migrate.
                if (!recordExists && !profileGroupModel.Any())
                {
                    return false;
                }

                // Groups need migrating when the first group's ProfileId has no underscore; only
                // the first group is checked.
                var profileGroupMigrationRequired =
                    profileGroupModel.Any() && !profileGroupModel.First().ProfileId.Contains("_");
                var alreadyMigrated = recordExists && !data.First().RawValue["_id"].ToString().Contains("_");

                // This is a non-short-circuit OR, but both flags are already computed, so it
                // behaves like ||.
                return alreadyMigrated | profileGroupMigrationRequired;
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ProfilexModel));
            }

            // Errors while checking are logged and treated as needing migration.
            return true;
        }

        /// <inheritdoc />>
        public override async Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation("Attempting Migration for Profilex table...");

                var profilexModels = this.Get().FindAll().ToList();

                // Lazy defers the active-user lookup until the first user-context profile. Single
                // throws when no user, or several users, are Active, which ends in the catch
                // below.
                var activeUser = new Lazy<UserMapModel>(() => this.GetDataSetFromTable<UserMapModel>().FindAll().Single(
                    x => x.Status == UserState.Active));

                foreach (var profile in profilexModels)
                {
                    var context = profile["ProfileContext"];
                    // Example: ProfileContext "user" takes the active user's SID, while any other
                    // or missing context gets the fixed SID S-1-5-18. Updates go to the live
                    // collection before the rename, so the temp copy carries them.
                    if (context.AsString != null && context.AsString.Equals("User", StringComparison.OrdinalIgnoreCase))
                    {
                        profile["UserSid"] = activeUser.Value.UserSid;
                        this.UpdateDocument(profile);
                    }
                    else
                    {
                        profile["UserSid"] = "S-1-5-18";
                        this.UpdateDocument(profile);
                    }
                }

                if (this.RenameTable())
                {
                    var records = this.GetDataSet<ProfilexModel>().FindAll().ToList();
                    // Set after reading the temp rows and before inserting, so the new live rows
                    // use CompositeKey as their _id. When the rename fails, insertion is skipped
                    // but the group step still runs.
                    BsonMapper.Global.Entity<ProfilexModel>().Id(x => x.CompositeKey);

                    this.logger.LogInformation("Inserting data {noOfRecords}", records.Count);
                    var inserted = await this.InsertAllAsync(records).ConfigureAwait(false);
                    this.logger.LogInformation("Data inserted {noOfRecords}", inserted);

                    this.logger.LogInformation(
                        "Migration for Profilex table completed successfully");
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ProfilexModel));
                this.logger.LogInformation("Reverting table {success}", this.RevertTable());
                // A Profilex failure stops here and leaves the group table untouched.
                return false;
            }

            //Profile Group Table
            using (var db = new LiteDatabase(this.dbContext.GetConnectionString()))
            {
                try
                {
                    this.logger.LogInformation(
                        "Attempting Migration for ProfileGroupModel table...");

                    // profilexCollection is the live ProfileGroupModel collection; the rename
                    // below empties it, and it then receives the remapped groups.
                    var profilexCollection = db.GetCollection<ProfileGroupModel>(nameof(ProfileGroupModel));

                    // Read from the rebuilt live Profilex collection, so the CompositeKey values
                    // here are the new ids.
                    var profilex = db.GetCollection<ProfilexModel>(nameof(ProfilexModel)).FindAll().ToList();

                    var profileGroupSource = $"{nameof(ProfileGroupModel)}";

                    if (db.RenameCollection(profileGroupSource, $"{profileGroupSource}Temp"))
                    {
                        //Migrate profile group model
                        var profileGroups = db.GetCollection<ProfileGroupModel>(
                            $"{profileGroupSource}Temp").FindAll().ToList();

                        // Example: a group named "Foo" takes the CompositeKey of the Profilex row
                        // named "Foo"; a group with no matching row keeps its old ProfileId.
                        foreach (var record in profileGroups)
                        {
                            //profile group for registry operation has additional Id 
                            if (record.Name == "RegistryOperation")
                            {
                                // The registry-operation group is matched by a fixed profile name
                                // rather than by its own name.
                                record.ProfileId = profilex.FirstOrDefault(
                                    pxm => pxm.Name == "com.lanvaren.winrt.registryoperation")?.CompositeKey ?? record.ProfileId;
                            }
                            else
                            {
                                //Update groupid mapping
                                record.ProfileId = profilex.FirstOrDefault(pxm => pxm.Name == record.Name)?.CompositeKey ?? record.ProfileId;
                            }
                        }

                        this.logger.LogInformation("Inserting data {noOfRecords}", profileGroups.Count);
                        //Insert records
                        var affected = profilexCollection.InsertBulk(profileGroups);
                        this.logger.LogInformation("Data inserted {noOfRecords}", affected);

                        //Drop temp table
                        this.logger.LogInformation(
                            "Dropping table Profilex {success}",
                            this.DropTable());

                        //Drop temp table
                        this.logger.LogInformation(
                            $"Dropping table ProfileGroupModel {{success}}",
                            db.DropCollection($"{profileGroupSource}Temp"));

                        this.logger.LogInformation(
                            "Migration for ProfileGroupModel table completed successfully");
                        return true;
                    }
                    else if (!db.CollectionExists(profileGroupSource))
                    {
                        // With no group table to migrate, the Profilex temp copy is dropped and
                        // the migration counts as done. If the rename failed while the table
                        // exists, the method falls through to return false.
                        this.logger.LogInformation(
                            "Dropping table Profilex {success}",
                            this.DropTable());
                        return true;
                    }
                }
                catch (Exception e)
                {
                    this.logger.LogError(e, nameof(ProfileGroupModel));
                    // Both tables are rolled back: the group temp copy through this connection,
                    // then Profilex through the base connection.
                    this.logger.LogInformation(
                        $"Reverting table {{success}}",
                        this.RevertTable(db, nameof(ProfileGroupModel)));

                    //rolling back profilex changes
                    this.logger.LogInformation("Reverting table {success}", this.RevertTable());
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Does the same as the base RevertTable, but on the given connection and collection name.
        /// </summary>
        private bool RevertTable(LiteDatabase db, string profileGroupModelName)
        {
            if (db.CollectionExists($"{profileGroupModelName}Temp"))
            {
                if (db.CollectionExists($"{profileGroupModelName}"))
                {
                    db.DropCollection($"{profileGroupModelName}");
                }

                return db.RenameCollection($"{profileGroupModelName}Temp", $"{profileGroupModelName}");
            }

            return false;
        }
    }
}
