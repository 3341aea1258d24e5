/*
 * Lends database connections from a static pool shared by every connector, grouped by connection
 * string. Create fills a stack once per connection string, the constructor pops a connection and
 * Dispose pushes it back, so each connector must be disposed to return its connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;

namespace AlsaVik
{
    public class xDBConnector : xObject, IDisposable
    {
        static xDictionary<string, xStack<xDBConnection>> Pool = new xDictionary<string, xStack<xDBConnection>>();

        public xDBConnection DBConnection;

        public static void Create(xDBConnectionInfo Info, int PoolSize)
        {
            string Key = Info.GetConnectionString();

            // A repeated Create for the same connection string keeps the existing stack and its
            // size.
            if (!Pool.ContainsKey(Key))
            {
                xStack<xDBConnection> Stack = new xStack<xDBConnection>();

                Pool.Add(Key, Stack);

                for (int i = 0; i < PoolSize; i++)
                {
                    xDBConnection Connection = new xDBConnection(Info);

                    Stack.Push(Connection);
                }
            }
        }

        public static void Remove(xDBConnectionInfo Info)
        {
            string Key = Info.GetConnectionString();

            if (Pool.ContainsKey(Key))
            {
                Pool.Remove(Key);
            }
        }

        public xDBConnector(xDBConnectionInfo Info, bool Waiting)
        {
            // With Waiting false this can be null when the stack is empty, so callers should check
            // DBConnection.
            DBConnection = Pop(Info, Waiting);
        }

        public void Dispose()
        {
            if (Pool != null)
                if (DBConnection != null)
                    if (DBConnection.ConnectionInfo != null)
                    {
                        xStack<xDBConnection> Stack = Pool[DBConnection.ConnectionInfo.GetConnectionString()];
                        if (Stack != null)
                        {
                            Stack.Push(DBConnection);
                            // Clearing the field makes a second Dispose do nothing, so the
                            // connection is never pushed twice.
                            DBConnection = null;
                        }
                    }
        }

        private xDBConnection Pop(xDBConnectionInfo Info, bool Waiting)
        {
            xDBConnection Connection = null;
            xStack<xDBConnection> Stack = Pool[Info.GetConnectionString()];
            if (Stack != null)
            {
                if (Waiting)
                {
                    // Polls every millisecond until Pop stops returning null, which happens only
                    // after another connector's Dispose pushes a connection back.
                    while ((Connection = Stack.Pop()) == null)
                    {
                        Thread.Sleep(1);
                    }
                }
                else Connection = Stack.Pop();
            }
            return Connection;
        }
    }


    public interface xIDBTable
    {
        bool DBSelect(xDBConnection DBConnection, string Query, bool Reload = true);
        bool DBUpdate(xDBConnection DBConnection, double Now = 0);
        bool DBInsert(xDBConnection DBConnection, xDataRow Row);
    }
}
