/*
 * Callbacks through which the service and banner get ids, build, update, place, frame and remove
 * the view, and report taps and errors.
 */
using System;
using CoreGraphics;
using UIKit;

namespace SolmeTix.ConstantNotifications.iOS
{
    public interface IConstantNotificationsHandler
    {
        CGRect ViewFrame { get; }

        void OnError(Exception e);

        UIView CreateNotificationsView(object data, string title, string body);

        void UpdateNotificationsView(UIView view, object data, string title, string body);

        void AddViewToParent(UIView view);

        void RemoveViewFromParent(UIView view);

        void OnRecieve(object data);

        /// <summary>
        /// Data that gives an equal id shares one pending entry.
        /// </summary>
        int GenerateNotificationId(object data);
    }
}
