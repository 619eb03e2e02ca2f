/*
 * Wraps one distributed transaction so that take and write calls on a space can join it. Commit or
 * Abort ends the transaction, and Dispose aborts it if neither was called. A single transaction
 * manager is created lazily and shared by all instances, and each constructor asks it for a new
 * transaction, optionally with a lease time.
 */
using System;
using GigaSpaces.Client;
using GigaSpaces.Core;
using GigaSpaces.Core.Exceptions;
using GigaSpaces.Partitioned;
using GigaSpaces.XAP.Remoting.Executors;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.CloudConnect.Utilities
{
	public class XapTransactionWrapper : IDisposable
	{
		private static ITransactionManager sm_TransactionManager;
		static XapTransactionWrapper()
		{
			// TakeById uses this when no timeout is given, as 10 * 1000 = 10000 ms.
			DefaultTimeoutSec = 10;
		}
		public static long DefaultTimeoutSec {get; set;}

		bool m_AbortedOrCommitted;
		ITransaction m_Transaction;
		public XapTransactionWrapper()
		{
			if (sm_TransactionManager == null)
			{
				sm_TransactionManager = GigaSpacesFactory.CreateDistributedTransactionManager();
			}
			m_Transaction = sm_TransactionManager.Create();
		}
		public XapTransactionWrapper(int txnLeaseTime)
		{
			if (sm_TransactionManager == null)
			{
				sm_TransactionManager = GigaSpacesFactory.CreateDistributedTransactionManager();
			}
			m_Transaction = sm_TransactionManager.Create(txnLeaseTime);
		}
		public ITransaction Txn
		{
			get
			{
				// Fails the assertion once Commit or Abort has run, because the transaction is
				// then disposed and null.
				DebuggingNoTranslate.AlwaysAssertArg(!m_AbortedOrCommitted, "the txn has already been completed");
				return m_Transaction;
			}
		}

		public void Abort()
		{
			// The flag is set first, so Dispose will not abort a second time even if Abort throws.
			m_AbortedOrCommitted = true;
			m_Transaction.Abort();
			m_Transaction.Dispose();
			m_Transaction = null;
		}

		public void Commit()
		{
			m_AbortedOrCommitted = true;
			m_Transaction.Commit();
			m_Transaction.Dispose();
			m_Transaction = null;

		}

		public T TakeById<T>(ISpaceProxy proxy, Object id, long? timeout = null, bool exceptionIfLocked = true) where T : class
		{
			return proxy.TakeById<T>(new IdQuery<T>(id), m_Transaction, timeout ?? (XapTransactionWrapper.DefaultTimeoutSec * 1000));
		}



		public ILeaseContext<T> Update<T>(ISpaceProxy space, T obj, long leaseTime)
		{
			// Writes the object if it is absent and replaces it if present, inside this
			// transaction.
			return space.Write(obj, m_Transaction, leaseTime, 0, WriteModifiers.UPDATE_OR_WRITE);
		}

		public ILeaseContext<T> PartialUpdate<T>(ISpaceProxy space, T obj, long leaseTime)
		{
			return space.Write(obj, m_Transaction, leaseTime, 0, WriteModifiers.PARTIAL_UPDATE);
		}
		#region destructor + dispose
		~XapTransactionWrapper()
		{
			// Passes false, so the finalizer only marks the wrapper disposed and never calls into
			// the transaction.
			Dispose(false);
		}

		private bool m_Disposed = false;

		void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				if (m_Transaction != null)
				{
					if (disposing)
					{
						//managed

						if (!m_AbortedOrCommitted)
						{
							// Only a transaction that was never committed or aborted is rolled
							// back here.
							m_AbortedOrCommitted = true;
							m_Transaction.Abort();
							m_Transaction.Dispose();
						}
					}

					m_Disposed = true;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}


}
