using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BrariVan.Core.BOM.Notification;

namespace BrariVan.Core.SystemNotification
{
    /// <summary>
    /// Builds a plain text message from a notification template: each {Name} in the subject and
    /// body is replaced by its value (empty when the value is null); unknown names stay as they are.
    /// Text messages get no subject.
    /// </summary>
    internal class TemplateMessageBuilder : MessageBuilder
    {
        private static readonly Regex PlaceholderPattern = new Regex("\\{([A-Za-z][A-Za-z0-9]*)\\}");

        private readonly Template _template;
        private readonly FromAddress _fromAddress;
        private readonly ToAddress _toAddress;
        private readonly IDictionary<string, string> _values;
        private readonly bool _isTextMessage;

        public TemplateMessageBuilder(Template template, FromAddress fromAddress, ToAddress toAddress, IDictionary<string, string> values, bool isTextMessage)
        {
            _template = template;
            _fromAddress = fromAddress;
            _toAddress = toAddress;
            _values = values;
            _isTextMessage = isTextMessage;
        }

        public override Message BuildMessage()
        {
            Message message = new Message();
            message.FromAddress = _fromAddress;
            if (_toAddress != null)
                message.ToAddresses.Add(_toAddress);
            if (!_isTextMessage)
                message.Subject = Fill(_template.Subject);
            message.Body = Fill(_template.Body);
            return message;
        }

        private string Fill(string text)
        {
            if (text == null)
                return null;
            return PlaceholderPattern.Replace(text, match =>
            {
                string value;
                if (_values.TryGetValue(match.Groups[1].Value, out value))
                    return value ?? String.Empty;
                return match.Value;
            });
        }
    }
}
