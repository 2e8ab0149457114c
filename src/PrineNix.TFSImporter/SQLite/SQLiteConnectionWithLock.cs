/*
 * Extends the SQLite connection with the helpers that the importer calls. These switch off
 * foreign-key checks, insert or replace a row by its primary key, and report whether a table was
 * newly created. Lock returns a disposable object that holds a monitor on one per-connection
 * object until it is disposed, so callers place shared use inside a using block.
 */
using System;
using SQLite;
using PrineNix.TFSImporter.Exceptions;
using PrineNix.TFSImporter.Models.Deps;

namespace SQLite
{
    class SQLiteConnectionWithLock : SQLiteConnection
    {
        private readonly object _lockPoint = new object();

        public SQLiteConnectionWithLock(SQLiteConnectionString connectionString)
            : base(connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks)
        { }

        public void DisableForeignKeys()
        {
            Execute("PRAGMA foreign_keys = OFF");
        }

        public int InsertOrUpdate(object obj)
        {
            return InsertOrReplace(obj);
        }

        /// <summary>
        /// Returns true when the table was created, false when it existed already.
        /// </summary>
        public bool CreateTable<T>()
        {
            return base.CreateTable<T>() == CreateTableResult.Created;
        }

        public IDisposable Lock()
        {
            return new LockWrapper(_lockPoint);
        }

        private class LockWrapper : IDisposable
        {
            private object _lockPoint;

            public LockWrapper(object lockPoint)
            {
                _lockPoint = lockPoint;
                System.Threading.Monitor.Enter(_lockPoint);
            }

            public void Dispose()
            {
                // Must run on the thread that created the wrapper, because a monitor can only be
                // released by its owner.
                System.Threading.Monitor.Exit(_lockPoint);
            }
        }
    }
}
