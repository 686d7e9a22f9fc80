/*
 * Collects Runable tasks on a stack, then hands them to the .NET thread pool and lets a caller
 * poll until they finish. submitTask pushes a task and raises the pending count. start pops every
 * task, so the last one submitted is queued first. runTask lowers the count after run returns, and
 * waitFinish sleeps in five-second steps until the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DirCleaner.thread
{
    public class CuteThreadPool
    {
        Stack<Runable> tasks = new Stack<Runable>();

        /// <summary>
        /// Counts tasks that were submitted but are not finished yet, changed only through
        /// Interlocked.
        /// </summary>
        int allTask;
        void runTask( Runable task)
        {
            task.run();
            Interlocked.Decrement(ref allTask);
            Console.WriteLine("finish one");
        }

        public CuteThreadPool()
        {
        }

        public void submitTask(Runable task)
        {
            tasks.Push(task);
            Interlocked.Increment(ref allTask);
        }

        public void waitFinish()
        {
            while (Volatile.Read(ref allTask) > 0)
            {
                Thread.Sleep(5000);
            }
        }

        public void start()
        {
            int index = 0;
            while (tasks.Count>0)
            {
                Runable task = tasks.Pop();
                Console.WriteLine(tasks.Count);
                // task is a new local on each pass, so each closure runs its own task; index is
                // passed as state but never read.
                ThreadPool.QueueUserWorkItem((o) => { runTask(task); }, index++);
            }
        }


        public abstract class Runable
        { 
            public abstract void run();
        }
    }
}
