/*
 * Runs xUnit tests on the notification service. Each test gets a freshly composed container,
 * because the constructor registers every slot again. TestHandler logs create, update and tap
 * calls in Log, and keeps the views it was asked to show in OnScreen. Together these let the tests
 * check which notice the single banner displays and whether the banner is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AudioToolbox;
using CoreGraphics;
using SolmeTix.ConstantNotifications.Core;
using SolmeTix.ConstantNotifications.iOS;
using UIKit;
using UserNotifications;
using Xunit;

public class ServiceTests
{
    class TestModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
            => batch.Register<IConstantNotificationsHandler>(() => new TestHandler());
    }

    class TestHandler : IConstantNotificationsHandler
    {
        public List<string> Log = new List<string>();
        public List<UIView> OnScreen = new List<UIView>();
        public Exception Error;
        public bool FailToAdd;

        public CGRect ViewFrame => new CGRect(1, 2, 3, 4);

        public void OnError(Exception e) => Error = e;

        public UIView CreateNotificationsView(object data, string title, string body)
        {
            Log.Add($"create {title} {body} {data}");
            return new UIView();
        }

        public void UpdateNotificationsView(UIView view, object data, string title, string body)
            => Log.Add($"update {title} {body} {data}");

        public void AddViewToParent(UIView view)
        {
            // FailToAdd makes showing throw, so that ShowFailureReachesOnError can check where the
            // exception goes.
            if (FailToAdd)
                throw new InvalidOperationException();
            // This guard keeps a view that is shown again from counting twice, which the later
            // Assert.Single checks rely on.
            if (!OnScreen.Contains(view))
                OnScreen.Add(view);
        }

        public void RemoveViewFromParent(UIView view) => OnScreen.Remove(view);

        public void OnRecieve(object data) => Log.Add($"tap {data}");

        /// <summary>
        /// Test data must be a boxed int, because any other type makes this cast throw
        /// InvalidCastException.
        /// </summary>
        public int GenerateNotificationId(object data) => (int)data;
    }

    IConstantNotificationsService _service;
    TestHandler _handler;

    public ServiceTests()
    {
        CompositionBatch.Compose(new ConstantNotificationsModule(), new TestModule());
        _service = Service<IConstantNotificationsService>.GetInstance();
        // The handler comes from the slot TestModule filled, so the cast to TestHandler holds.
        _handler = (TestHandler)Service<IConstantNotificationsHandler>.GetInstance();
    }

    [Fact]
    public void ComposedServiceIsOneForEveryResolve()
    {
        _service.Notify("t", "b", 1);
        var again = Service<IConstantNotificationsService>.GetInstance();
        // The same object is expected on every resolve, so the notice sent through the first
        // reference is removed through the second.
        Assert.Same(_service, again);
        again.Remove(1);
        Assert.Empty(_handler.OnScreen);
    }

    [Theory]
    [InlineData(UNNotificationSetting.Enabled, new uint[] { 1002 })]
    [InlineData(UNNotificationSetting.Disabled, new uint[0])]
    public void FirstNoticeBuildsAndShowsTheBanner(UNNotificationSetting sound, uint[] played)
    {
        UNUserNotificationCenter.Current.SoundSetting = sound;
        // Played is a static list that keeps growing across tests, so it is cleared before each
        // check; with sound disabled, nothing may be recorded.
        SystemSound.Played.Clear();
        _service.Notify("t", "b", 1);
        Assert.Equal(new[] { "create t b 1" }, _handler.Log);
        Assert.Equal(played, SystemSound.Played);
        var view = Assert.Single(_handler.OnScreen);
        // CGRect is a record struct, so this compares the frame by value against (1, 2, 3, 4).
        Assert.Equal(_handler.ViewFrame, view.Frame);
        view.Tap();
        Assert.Equal("tap 1", _handler.Log.Last());
    }

    [Fact]
    public void FurtherNoticesUpdateTheOneBanner()
    {
        _service.Notify("t", "b", 1);
        _service.Notify("t2", "b2", 2);
        _service.Notify("t1", "new", 1);
        // Only the first notice builds a view; the new data 2 and the repeated data 1 both update
        // it.
        Assert.Equal(new[] { "create t b 1", "update t2 b2 2", "update t1 new 1" }, _handler.Log);
        _service.Remove(2);
        // After 2 is removed, the banner must still show notice 1 with its newest text.
        Assert.Equal("update t1 new 1", _handler.Log.Last());
        _service.Remove(1);
        Assert.Empty(_handler.OnScreen);
    }

    [Fact]
    public void TapGivesTheDataOnShow()
    {
        _service.Notify("t", "b", 1);
        _service.Notify("t", "b", 2);
        _handler.OnScreen.Single().Tap();
        // A tap reports the data now on show (2); the earlier data 1 must not be reported.
        Assert.Equal("tap 2", _handler.Log.Last());
        Assert.DoesNotContain("tap 1", _handler.Log);
    }

    [Fact]
    public void RemoveFallsBackToTheNewestPendingNotice()
    {
        _service.Notify("a", "A", 1);
        _service.Notify("b", "B", 2);
        // Traced through the steps below: pending are 1, 2, 3; removing 1 leaves 2, 3; notice 4
        // makes 2, 3, 4; removing 3 leaves 2, 4; and the unknown 9 changes nothing, so 4, the
        // newest, is shown.
        _service.Notify("c", "C", 3);
        _service.Remove(1);
        _service.Notify("d", "D", 4);
        _service.Remove(3);
        _service.Remove(9);
        Assert.Equal("update d D 4", _handler.Log.Last());
        _service.Remove(2);
        _service.Remove(4);
        Assert.Empty(_handler.OnScreen);
    }

    class QueueContext : SynchronizationContext
    {
        public Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Work is queued instead of run, so the test decides when posted actions execute.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) => Queue.Enqueue(() => callback(state));
    }

    [Fact]
    public void QueuedRemoveAllTakesTheBannerOff()
    {
        var context = new QueueContext();
        SynchronizationContext.SetSynchronizationContext(context);
        // Compose with no modules only records the test thread and this context again, so the
        // service built in the constructor keeps its state.
        CompositionBatch.Compose();
        _service.Notify("a", "A", 1);
        RunOnOtherThread(() => _service.Notify("b", "B", 2));
        // Dequeue throws on an empty queue, so this step also checks that the call from the other
        // thread was posted rather than run inline.
        context.Queue.Dequeue()();
        RunOnOtherThread(_service.RemoveAll);
        while (context.Queue.Count > 0)
            context.Queue.Dequeue()();
        Assert.Empty(_handler.OnScreen);
        // After RemoveAll, the service must still be able to show a new banner.
        _service.Notify("b", "B", 2);
        Assert.Single(_handler.OnScreen);
    }

    static void RunOnOtherThread(ThreadStart start)
    {
        var thread = new Thread(start);
        thread.Start();
        // Join ensures the other thread has finished posting before the queue is read.
        thread.Join();
    }

    [Fact]
    public void ShowFailureReachesOnError()
    {
        _handler.FailToAdd = true;
        _service.Notify("a", "A", 1);
        // The test would fail if Notify let the exception escape, rather than handing it to
        // OnError.
        Assert.IsType<InvalidOperationException>(_handler.Error);
    }
}
