/*
 * Collects load tasks and runs them on the thread pool, blocking the caller until every task has
 * finished. A task targets either a field, picked out by a lambda such as () => icon_, or a named
 * delegate. Adding a task for the same name or field replaces the earlier one. StartLoading runs
 * only tasks that are not yet complete, polls their states, then rethrows the first failure.
 * Progress reports the share of completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using bririlin.unity.ui;

namespace bririlin.unity.util
{
    /// <summary>
    /// リソースローダー
    /// </summary>
    public class ResourceLoader
    {
        /// <summary>
        /// Insertion order is kept, and it decides which failure StartLoading throws first.
        /// </summary>
        private List<LoadTask> tasks_ = new List<LoadTask>();

        public ResourceLoader()
        {
        }

        /// <summary>
        /// The lambda only identifies the target field; its body is read but never compiled or run
        /// here. obj supplies the owning instance when that field is not static.
        /// </summary>
        public void Add<T>(Expression<Func<T>> e, int resRecord, object obj = null, ResourceManager res = null)
        {
            Add(new LoadTask(GetField<T>(obj, e), resRecord, obj, res));
        }

        public void Add<T>(Expression<Func<T>> e, string resName, object obj = null)
        {
            Add(new LoadTask(GetField<T>(obj, e), resName, obj, null));
        }

        public void Add(LoadTask.TaskMethod method, string name)
        {
            Add(new LoadTask(method, name));
        }

        /// <summary>
        /// タスクを追加します。同じタスクが既にあれば置き換えます。
        /// </summary>
        private void Add(LoadTask task)
        {
            // A task with a Name is matched by name only; a nameless one is matched by its
            // FieldInfo. The loop stops at the first match, and a replacement takes over the old
            // position.
            int index = -1;
            for (int i = 0; i < tasks_.Count && index == -1; i++)
            {
                LoadTask current = tasks_[i];
                if (task.Name != null)
                {
                    if (task.Name == current.Name)
                    {
                        index = i;
                    }
                }
                else if (task.FieldInfo == current.FieldInfo)
                {
                    index = i;
                }
            }
            if (index == -1)
            {
                tasks_.Add(task);
            }
            else
            {
                tasks_[index] = task;
            }
        }

        /// <summary>
        /// 進捗率(0～100)
        /// </summary>
        public int Progress
        {
            get
            {
                int completed = 0;
                foreach (LoadTask task in tasks_)
                {
                    if (task.state_ == LoadTask.States.Complete)
                    {
                        completed++;
                    }
                }
                // Integer percent rounded down, e.g. 3 of 7 complete gives 300 / 7 = 42; with no
                // tasks the division by zero throws DivideByZeroException.
                int progress = completed * 100 / tasks_.Count;
                if (progress > 100)
                {
                    progress = 100;
                }
                return progress;
            }
        }

        private FieldInfo GetField<T>(object obj, Expression<Func<T>> e)
        {
            // The body must be a plain member access; a lambda such as () => GetIcon() fails this
            // cast with InvalidCastException.
            MemberExpression member = (MemberExpression)e.Body;
            // The declaring type is looked up again by full name in the entry assembly. Public,
            // non-public, static and instance fields are all searched.
            Type type = IApplication.GetEntryAssembly().GetType(member.Member.DeclaringType.FullName);
            FieldInfo field = type.GetField(member.Member.Name,
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new Exception("見つかりません");
            }
            if (obj == null && !field.IsStatic)
            {
                // The segment before the last dot of the expression text names the owner in the
                // message, e.g. "menu.icon_" gives "menu". Text without a dot keeps "this".
                Match match = Regex.Match(member.ToString(), "([^.]+)\\.[^.]+$");
                string owner = "this";
                if (match.Success)
                {
                    owner = match.Groups[1].Value;
                }
                throw new Exception(owner + " を引数 obj に渡して下さい。");
            }
            return field;
        }

        /// <summary>
        /// 読み込みを開始し、すべて完了するまで待ちます。
        /// </summary>
        public void StartLoading()
        {
            int workerThreads, completionPortThreads;
            ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);
            // Caps pool workers at one so queued tasks run one after another, and keeps the
            // completion-port count. The cap applies to the whole process and is not restored
            // here.
            ThreadPool.SetMaxThreads(1, completionPortThreads);

            foreach (LoadTask task in tasks_)
            {
                // Completed tasks are skipped, so a second StartLoading reruns only failed or
                // newly added tasks. Each queued task is marked Loading before it is queued, so
                // the wait loop below counts it as pending.
                if (task.state_ == LoadTask.States.Complete)
                {
                    continue;
                }
                task.state_ = LoadTask.States.Loading;
                task.error_ = null;
                ThreadPool.QueueUserWorkItem(new WaitCallback(CallBack), task);
            }

            // Busy-waits on the calling thread, checking every 10 ms, until no task is still
            // Loading.
            while (true)
            {
                bool finished = true;
                foreach (LoadTask task in tasks_)
                {
                    if (task.state_ == LoadTask.States.Loading)
                    {
                        finished = false;
                    }
                }
                if (finished)
                {
                    break;
                }
                java.lang.JThread.Sleep(10L);
            }

            foreach (LoadTask task in tasks_)
            {
                // Only the first failed task in list order is thrown; later failures stay stored
                // in their tasks.
                if (task.state_ == LoadTask.States.Failure)
                {
                    throw task.error_;
                }
            }
        }

        private void CallBack(object obj)
        {
            // Runs on a pool thread. Every exception from Execute is caught, so the task always
            // leaves the Loading state and the wait loop can end.
            LoadTask task = (LoadTask)obj;
            try
            {
                task.Execute();
                task.state_ = LoadTask.States.Complete;
            }
            catch (Exception ex)
            {
                task.state_ = LoadTask.States.Failure;
                task.error_ = ex;
            }
        }
    }
}
