/*
 * Wraps one view built by the handler as a banner. The constructor and Update set its content and
 * prepare a tap recognizer that passes the data to the handler, Show places, sounds, attaches and
 * sizes it, and Remove detaches it.
 */
using System;
using AudioToolbox;
using Foundation;
using SolmeTix.ConstantNotifications.Core;
using UIKit;
using UserNotifications;

namespace SolmeTix.ConstantNotifications.iOS
{
    public class Notification
    {
        UIView _view;
        UITapGestureRecognizer _tap;
        IConstantNotificationsHandler _handler => Service<IConstantNotificationsHandler>.GetInstance();

        public Notification(string title, string message, object data)
        {
            // Prepared here, but only Show attaches it.
            _tap = new UITapGestureRecognizer(() =>
                _handler.OnRecieve(data));
            _view = _handler.CreateNotificationsView(data, title, message);
        }

        public void Update(string title, string message, object data)
        {
            // The old recognizer, bound to the previous data, comes off, and the next Show
            // attaches the new one.
            if (_tap != null)
                _view?.RemoveGestureRecognizer(_tap);
            _tap = new UITapGestureRecognizer(() =>
                _handler.OnRecieve(data));
            _handler.UpdateNotificationsView(_view, data, title, message);
        }

        /// <summary>
        /// Being async void, this reports any failure to OnError.
        /// </summary>
        public async void Show()
        {
            try
            {
                _handler.AddViewToParent(_view);

                // The alert sound plays only when the notification sound setting is enabled.
                if ((await UNUserNotificationCenter.Current.GetNotificationSettingsAsync()).SoundSetting == UNNotificationSetting.Enabled)
                {
                    using (SystemSound soundPlayer = new SystemSound(1002))
                        await soundPlayer.PlayAlertSoundAsync();
                }
                _view.AddGestureRecognizer(_tap);
                _view.SetNeedsDisplay();
                _view.Frame = _handler.ViewFrame;
                _view.LayoutIfNeeded();
            }
            catch (Exception e)
            {
                _handler.OnError(e);
            }
        }

        public void Remove()
        {
            _view.RemoveGestureRecognizer(_tap);
            _handler.RemoveViewFromParent(_view);
        }
    }
}
