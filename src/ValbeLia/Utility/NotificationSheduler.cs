using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValbeLia.Utility
{
    /// <summary>
    /// Local notifications, kept by id. There is no device here to post them, so each one is
    /// logged. Times are kept as local time, whether given as local or UTC.
    /// </summary>
    public static class NotificationSheduler
    {
        private static readonly Dictionary<string, KeyValuePair<DateTime, string>> _notifications = new Dictionary<string, KeyValuePair<DateTime, string>>();

        public static void Push(DateTime time, string text, string id)
        {
            _notifications[id] = new KeyValuePair<DateTime, string>(time.ToLocalTime(), text);
            Debug.Log("Notification " + id + " at " + time.ToLocalTime() + ": " + text);
        }

        public static void Update(string id, string text, DateTime time)
        {
            Remove(id);
            Push(time, text, id);
        }

        public static void Remove(string id)
        {
            if (_notifications.Remove(id))
                Debug.Log("Notification " + id + " removed");
        }
    }
}
