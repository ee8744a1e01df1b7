// Stand-in for the LiteDB.Async package, which the registry does not serve: the members the parts
// call, each handing on to the synchronous API of the served LiteDB 5 on a pool thread.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public interface ILiteDatabaseAsync : IDisposable
    {
        /// <summary>The database's user version (schema version the program keeps).</summary>
        int UserVersion { get; set; }

        ILiteCollectionAsync<T> GetCollection<T>(string name);

        /// <summary>Opens a transaction: the returned database's work lands on commit, or not at all.</summary>
        Task<ILiteDatabaseAsync> BeginTransactionAsync();

        Task<bool> CommitAsync();

        Task<bool> RollbackAsync();
    }

    public class LiteDatabaseAsync : ILiteDatabaseAsync
    {
        private readonly LiteDatabase db;
        private readonly LiteRunner runner;

        public LiteDatabaseAsync(string connectionString)
            : this(new LiteDatabase(connectionString), new LiteRunner())
        {
        }

        private LiteDatabaseAsync(LiteDatabase db, LiteRunner runner)
        {
            this.db = db;
            this.runner = runner;
        }

        public int UserVersion
        {
            get => db.UserVersion;
            set => db.UserVersion = value;
        }

        public ILiteCollectionAsync<T> GetCollection<T>(string name)
            => new LiteCollectionAsync<T>(db.GetCollection<T>(name), runner);

        // LiteDB binds a transaction to the thread that began it: all of its work runs on one thread.
        public async Task<ILiteDatabaseAsync> BeginTransactionAsync()
        {
            var transaction = new TransactionRunner();
            await transaction.Run(() => db.BeginTrans()).ConfigureAwait(false);
            return new LiteDatabaseAsync(db, transaction);
        }

        public Task<bool> CommitAsync() => runner.Run(() => db.Commit());

        public Task<bool> RollbackAsync() => runner.Run(() => db.Rollback());

        public void Dispose()
        {
            if (runner is TransactionRunner transaction)
            {
                // An uncommitted transaction is rolled back; the database stays open for its owner.
                transaction.Run(() => db.Rollback()).Wait();
                transaction.Dispose();
            }
            else
            {
                db.Dispose();
            }
        }
    }

    /// <summary>Runs database work off the caller's thread.</summary>
    internal class LiteRunner
    {
        public virtual Task<T> Run<T>(Func<T> work) => Task.Run(work);
    }

    /// <summary>Runs all database work of one transaction, in order, on a thread of its own.</summary>
    internal sealed class TransactionRunner : LiteRunner, IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public TransactionRunner()
        {
            new Thread(() =>
            {
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true }.Start();
        }

        public override Task<T> Run<T>(Func<T> work)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Add(() =>
            {
                try
                {
                    result.SetResult(work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        public void Dispose() => queue.CompleteAdding();
    }
}
