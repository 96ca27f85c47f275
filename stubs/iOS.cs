// Stand-in for the iOS bindings, which these machines lack: only the members called. A run acts
// for the device: it sets the sound setting, reads the sounds played and taps views.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Foundation
{
    public class NSObject
    {
    }
}

namespace CoreGraphics
{
    public record struct CGRect(double X, double Y, double Width, double Height);
}

namespace UIKit
{
    public class UIView : Foundation.NSObject
    {
        List<UITapGestureRecognizer> _taps = new List<UITapGestureRecognizer>();

        public CoreGraphics.CGRect Frame { get; set; }

        public void AddGestureRecognizer(UITapGestureRecognizer tap) => _taps.Add(tap);

        public void RemoveGestureRecognizer(UITapGestureRecognizer tap) => _taps.Remove(tap);

        /// <summary>
        /// Does nothing here, whereas UIKit marks the view for redrawing here and, in
        /// LayoutIfNeeded, lays out pending changes at once.
        /// </summary>
        public void SetNeedsDisplay()
        {
        }

        public void LayoutIfNeeded()
        {
        }

        public void Tap() => Array.ForEach(_taps.ToArray(), tap => tap.Action());
    }

    public class UITapGestureRecognizer(Action action)
    {
        internal Action Action = action;
    }
}

namespace UserNotifications
{
    public enum UNNotificationSetting
    {
        Disabled,
        Enabled
    }

    public class UNUserNotificationCenter
    {
        public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

        public UNNotificationSetting SoundSetting { get; set; }

        public Task<UNUserNotificationCenter> GetNotificationSettingsAsync() => Task.FromResult(this);
    }
}

namespace AudioToolbox
{
    public class SystemSound(uint id) : IDisposable
    {
        public static List<uint> Played { get; } = new List<uint>();

        /// <summary>
        /// Only records the id in Played, whereas AudioToolbox plays the sound.
        /// </summary>
        public Task PlayAlertSoundAsync()
        {
            Played.Add(id);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}
