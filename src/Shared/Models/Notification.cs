using System;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// A push notification; NotificationService makes the subclass whose NotificationType matches
    /// the data's "type" and fills its NotificationField properties from the data.
    /// </summary>
    public class Notification
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NotificationTypeAttribute : Attribute
    {
        public string Type { get; }

        public NotificationTypeAttribute(string type)
        {
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotificationFieldAttribute : Attribute
    {
        public string FieldName { get; }

        public NotificationFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    /// <summary>
    /// Push data {"type": "news", "newsId": "&lt;uid&gt;"}.
    /// </summary>
    [NotificationType("news")]
    public class NewsNotification : Notification
    {
        [NotificationField("newsId")]
        public int NewsID { get; set; }
    }
}
