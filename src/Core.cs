/*
 * Provides a small service container and a main-thread dispatcher. Compose records the calling
 * thread and its SynchronizationContext, then has each module register factories. Each factory is
 * stored as a Lazy in the static Service<T> slot, so GetInstance builds one instance per type on
 * first use. RunOnMainThread runs an action inline, or posts it to the recorded context.
 */
using System;
using System.Threading;

namespace SolmeTix.ConstantNotifications.Core
{
    public abstract class Module
    {
        public abstract void RegisterServices(ICompositionBatch batch);
    }

    public interface ICompositionBatch
    {
        void Register<T>(Func<T> factory);
    }

    public class CompositionBatch : ICompositionBatch
    {
        // The app composes its modules once, on its main thread.
        public static void Compose(params Module[] modules)
        {
            Dispatcher.TakeMainThread();
            foreach (var module in modules)
                module.RegisterServices(new CompositionBatch());
        }

        /// <summary>
        /// Registering the same T again replaces the Lazy, so later resolves build a fresh
        /// instance, while callers keep any instance they already hold.
        /// </summary>
        public void Register<T>(Func<T> factory) => Service<T>.Instance = new Lazy<T>(factory);
    }

    // One instance for each type, built by its factory on first use.
    public static class Service<T>
    {
        /// <summary>
        /// This slot is shared by the whole process for each closed T, and stays null until some
        /// module registers T.
        /// </summary>
        internal static Lazy<T> Instance;

        public static T GetInstance() => Instance.Value;
    }

    public interface IConstantNotificationsService
    {
        int GenerateId(object data);

        void Notify(string title, string body, object data);

        void Remove(object data);

        void RemoveAll();
    }

    public static class Dispatcher
    {
        static SynchronizationContext _context;
        static int _thread;

        internal static void TakeMainThread()
        {
            // On a plain console thread this is null, and then RunOnMainThread runs every action
            // inline on the caller's thread.
            _context = SynchronizationContext.Current;
            _thread = Environment.CurrentManagedThreadId;
        }

        public static void RunOnMainThread(Action action)
        {
            // For example, if thread 1 was recorded with a context and thread 5 calls this, the
            // action is posted and runs whenever the context runs it.
            if (_context == null || Environment.CurrentManagedThreadId == _thread)
                action();
            else
                _context.Post(_ => action(), null);
        }
    }
}
