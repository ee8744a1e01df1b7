/*
 * Describes a disposable LiteDB handle, set by file path and password, yielding a connection
 * string and an async repository context.
 */
using System;
using LiteDB;
using Storage.Contexts;

namespace Provider.LiteDB
{
    public interface IDbContext : IDisposable
    {
        string DbPassword { get; set; }
        string DbFilePath { get; set; }
        string GetConnectionString();
        ILiteDbContextAsync GetAsyncStorageContext();
    }
}
