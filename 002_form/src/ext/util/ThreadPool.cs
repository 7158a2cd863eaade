/*
 * Wraps the .NET thread pool so callers can queue work and then poll until all of it is done. Each
 * queued item is stored as a callback/state pair in a shared list, and the list entry is removed
 * only after the callback returns. Exceptions thrown by callbacks are caught, logged and stored.
 * IsWork rethrows the first stored exception on the first poll that finds the list empty. The
 * static constructor asks the runtime for a single worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using bririlin.common.cfg;
using bririlin.unity.util;

namespace ext.util
{
    /// <summary>スレッドに処理をキューする</summary>
    public static class ThreadPool
    {
        /// <summary>未処理のスレッド数を取得する</summary>
        /// <returns>未処理のスレッド数（処理中含む）</returns>
        public static int GetWorkCount()
        {
            // Includes items that are still running, not only those waiting to start.
            return list_.Count;
        }

        /// <summary>未処理スレッドがあるか調べる</summary>
        /// <returns>未処理のスレッドがないか</returns>
        public static bool IsWork()
        {
            // Stored exceptions are surfaced only when no work remains.
            if (list_.Count == 0 && 0 < exception_.Count)
            {
                // The stored failures are cleared before rethrowing, so later calls see only new ones.
                Exception first = exception_[0];
                exception_.Clear();
                throw first;
            }
            return 0 < list_.Count;
        }

        /// <summary>スレッドキューに処理を登録する</summary>
        /// <param name="callback">スレッドで行いたい処理</param>
        /// <param name="state">処理に渡す情報（null可）</param>
        /// <returns>処理のキュー状態 （ｔｒｕｅ：成功 ｆａｌｓｅ：失敗）</returns>
        public static bool QueueThread(WaitCallback callback, object state = null)
        {
            // The entry is added to the tracking list before the work is queued, so a poll cannot
            // see an empty list while this item is still pending.
            lock (queueLock_)
            {
                // A new pair array per call makes each entry unique by reference, even when the
                // same callback and state are queued twice.
                object obj = new object[]{ callback, state };
                list_.Add(obj);
                return System.Threading.ThreadPool.QueueUserWorkItem(CallBack, obj);
            }
        }

        /// <summary>ここまで処理がきたら、スレッドで処理されたことになる</summary>
        /// <param name="state">スレッドに渡す情報</param>
        private static void CallBack(object state)
        {
            object[] obj = (object[]) state;
            
            WaitCallback callback = (WaitCallback)obj[0];
            object       state_ = obj[1];
            
            try
            {
                callback(state_);
            }catch (Exception e)
            {
                // A failing callback does not stop the worker: its exception is kept for IsWork
                // and the item still counts as finished below.
                exception_.Add(e);
                Log.Info(e);
            }

            lock (queueLock_)
            {
                // Removes this item's own pair array by reference, after the callback has
                // completed or failed.
                list_.Remove(state);
            }
        }

        private static int threadCount_;
        
        private static List<object> list_;
        
        private static List<Exception> exception_;
        
        private static object queueLock_;
        private static object removeLock_;

        static ThreadPool()
        {
            threadCount_ = 0;
            list_      = new List<object>();
            exception_ = new List<Exception>();
            queueLock_  = new object();
            removeLock_ = new object();
            
            // スレッド数を1に変更しておく
            int     max;
            int     tmp;
            int     com;
            {
                max = 1;
                // Reads the current limits only to keep the completion-port thread count, then
                // requests a worker maximum of one.
                System.Threading.ThreadPool.GetMaxThreads(out tmp, out com);
                System.Threading.ThreadPool.SetMaxThreads(max, com);
            }
        }
    }
}
