/*
 * Declares operations for setting up, key-checking, re-keying and deleting a password-protected
 * LiteDB database file; most of them return a bool.
 */
namespace Storage.LiteDB.DatabaseHelper;

public interface IDatabaseSetupHelper
{
	public bool SetupDatabase(string dbFile, string keyName);

	public bool IsDatabaseKeyValid(string databasePath, string password);

	 /// <summary>
	 /// Interface members are public even without the modifier; callers that omit the last argument
	 /// pass true.
	 /// </summary>
	 bool TryOpenLiteDatabase(string databasePath, string password, bool addDirectoryCreateCheckIfNotExists = true);

	public bool ResetDBPassword(string dbFile, string keyName, string newPassword, string currentPassword);

	public void DeleteLiteDbBackupFiles(string dbFilePath);

	public bool CheckAndDeleteDb(string dbFile, string password, bool deleteOnError);
}
