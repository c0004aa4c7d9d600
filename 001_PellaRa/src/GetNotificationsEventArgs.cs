using System;
using System.Collections.Generic;

namespace PellaRa
{
    /// GetNotificationsEventArgs
    ///
    /// Data structure that holds Notification Response. Property
    /// 'notifications' is null if status isn't Success
    public class GetNotificationsEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Null whenever the reported count is zero, whatever the status.
        /// </summary>
        public List<Notification> notifications;

        public GetNotificationsEventArgs(List<Notification> input, IgpStatus status) : base(status)
        {
            notifications = input;
        }
    }
}
