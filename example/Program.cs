/*
 * Demonstrates the notification service end to end: it turns sound on, composes the library module
 * with AppModule so that AppHandler is registered as the handler, and resolves the service. It
 * then sends three notices over two chats, taps the banner, and removes one chat, an unknown chat
 * and then everything. The handler prints each call it receives, and the last line lists the sound
 * ids that were recorded.
 */
using System;
using AudioToolbox;
using CoreGraphics;
using SolmeTix.ConstantNotifications.Core;
using SolmeTix.ConstantNotifications.iOS;
using UIKit;
using UserNotifications;

UNUserNotificationCenter.Current.SoundSetting = UNNotificationSetting.Enabled;
// Compose must run before GetInstance, because until Register fills the Lazy slot,
// Service<T>.GetInstance dereferences null and throws.
CompositionBatch.Compose(new ConstantNotificationsModule(), new AppModule());
var service = Service<IConstantNotificationsService>.GetInstance();

service.Notify("Anna", "Hi!", "chat-1");
service.Notify("Ben", "Lunch?", "chat-2");
service.Notify("Anna", "Still there?", "chat-1");
Console.WriteLine("tap:");
AppHandler.View.Tap();
Console.WriteLine("remove chat-2:");
service.Remove("chat-2");
Console.WriteLine("remove chat-9, never notified:");
service.Remove("chat-9");
Console.WriteLine("remove all:");
service.RemoveAll();
Console.WriteLine($"sounds played: {string.Join(", ", SystemSound.Played)}");

class AppModule : Module
{
    public override void RegisterServices(ICompositionBatch batch)
        => batch.Register<IConstantNotificationsHandler>(() => new AppHandler());
}

class AppHandler : IConstantNotificationsHandler
{
    /// <summary>
    /// This is static so that the top-level code can tap the banner; it holds the last view built
    /// and stays null until the first notice.
    /// </summary>
    public static UIView View;

    public CGRect ViewFrame => new CGRect(0, 40, 320, 80);

    public void OnError(Exception e) => Console.WriteLine($"  error: {e.Message}");

    public UIView CreateNotificationsView(object data, string title, string body)
    {
        Console.WriteLine($"  banner built: {title}: {body} ({data})");
        return View = new UIView();
    }

    public void UpdateNotificationsView(UIView view, object data, string title, string body)
        => Console.WriteLine($"  same banner updated: {title}: {body} ({data})");

    public void AddViewToParent(UIView view) => Console.WriteLine("  banner shown");

    public void RemoveViewFromParent(UIView view) => Console.WriteLine("  banner taken off");

    public void OnRecieve(object data) => Console.WriteLine($"  tapped: {data}");

    /// <summary>
    /// Equal strings give equal ids within one run, but two different strings can share a hash
    /// code, and string hashes differ between processes.
    /// </summary>
    public int GenerateNotificationId(object data) => data.GetHashCode();
}
