/*
 * Keeps the pending notices, keyed by an id that the handler derives from their data, and shows
 * the current notice on a single banner. Notify stores a new entry or overwrites an existing one,
 * then queues the banner's create-or-update and its display on the main thread. Remove drops an
 * entry and shows the last remaining notice again. RemoveAll clears the entries and queues the
 * banner's removal.
 */
using System.Collections.Generic;
using System.Linq;
using SolmeTix.ConstantNotifications.Core;
using UIKit;

namespace SolmeTix.ConstantNotifications.iOS
{
    public class ConstantNotificationsService : IConstantNotificationsService
    {
        class NotificationData
        {
            public string Title;
            public string Body;
            public object Data;
        }

        IConstantNotificationsHandler _handler => Service<IConstantNotificationsHandler>.GetInstance();

        /// <summary>
        /// A repeated id changes its entry in place, so a notice that is sent again keeps its place
        /// in this collection.
        /// </summary>
        OrderedDictionary<int, NotificationData> _notifications = new OrderedDictionary<int, NotificationData>();
        /// <summary>
        /// The one banner shared by every notice; it is null before the first Notify and after
        /// RemoveAll.
        /// </summary>
        Notification _notification;

        public int GenerateId(object data)
            => _handler.GenerateNotificationId(data);

        public void Notify(string title, string body, object data)
        {
            int id = GenerateId(data);

            if (_notifications.ContainsKey(id))
            {
                var notification = _notifications[id];
                notification.Title = title;
                notification.Body = body;
                notification.Data = data;
            }
            else
            {
                _notifications.Add(id, new NotificationData()
                {
                    Title = title,
                    Body = body,
                    Data = data
                });
            }

            Dispatcher.RunOnMainThread(() =>
            {
                if (_notification != null)
                    _notification.Update(title, body, data);
                else
                    _notification = new Notification(title, body, data);
            });

            // Display is queued apart from create-or-update, and RemoveAll may null the field
            // before this runs, which is why the call below is null-conditional.
            Dispatcher.RunOnMainThread(() =>
            {
                _notification?.Show();
            });
        }

        public void Remove(object data)
        {
            // An id with no entry removes nothing, but the last remaining notice is still shown
            // again below.
            int id = GenerateId(data);
            _notifications.Remove(id);

            if (_notifications.Count == 0)
            {
                RemoveAll();
                return;
            }

            // Falls back to the newest notice still pending.
            var lastNotification = _notifications.Last().Value;
            Notify(lastNotification.Title, lastNotification.Body, lastNotification.Data);
        }

        public void RemoveAll()
        {
            _notifications.Clear();
            // A queued removal still takes off the banner that was up.
            var notification = _notification;
            Dispatcher.RunOnMainThread(() =>
            {
                notification?.Remove();
            });
            // Nulled at once so the next Notify builds a new banner.
            _notification = null;
        }
    }
}
