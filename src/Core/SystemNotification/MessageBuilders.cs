using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using BrariVan.Core.BOM.Notification;
using BrariVan.Utility.Common;

namespace BrariVan.Core.SystemNotification
{
    /// <summary>
    /// Builds one message. Decorators wrap a builder and change the message it builds.
    /// </summary>
    public abstract class MessageBuilder
    {
        public abstract Message BuildMessage();
    }

    /// <summary>
    /// A builder that takes the message of the builder it wraps and changes it.
    /// </summary>
    public abstract class MessageDecorator : MessageBuilder
    {
        private readonly MessageBuilder _messageBuilder;

        protected MessageDecorator(MessageBuilder messageBuilder)
        {
            _messageBuilder = messageBuilder;
        }

        public override Message BuildMessage()
        {
            return _messageBuilder.BuildMessage();
        }
    }

    /// <summary>
    /// Turns the plain text body into HTML: text is encoded, line breaks become &lt;br&gt;, and
    /// anchor tags already in the body (the mailto links) are kept as they are.
    /// </summary>
    public class HtmlDecorator : MessageDecorator
    {
        private static readonly Regex AnchorPattern = new Regex("<a\\s[^>]*>.*?</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public HtmlDecorator(MessageBuilder messageBuilder)
            : base(messageBuilder)
        {
        }

        public override Message BuildMessage()
        {
            Message message = base.BuildMessage();
            if (message.IsBodyHtml)
                return message;

            string body = message.Body ?? String.Empty;
            StringBuilder html = new StringBuilder("<html><body>");
            int position = 0;
            foreach (Match anchor in AnchorPattern.Matches(body))
            {
                html.Append(EncodeText(body.Substring(position, anchor.Index - position)));
                html.Append(anchor.Value);
                position = anchor.Index + anchor.Length;
            }
            html.Append(EncodeText(body.Substring(position)));
            html.Append("</body></html>");

            message.Body = html.ToString();
            message.IsBodyHtml = true;
            return message;
        }

        private static string EncodeText(string text)
        {
            string encoded = WebUtility.HtmlEncode(text);
            return encoded.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br/>\n");
        }
    }

    /// <summary>
    /// Trims the body and cuts it to a maximum length (text messages: 160 characters).
    /// </summary>
    public class TruncationDecorator : MessageDecorator
    {
        private readonly int _maximumLength;

        public TruncationDecorator(MessageBuilder messageBuilder, int maximumLength)
            : base(messageBuilder)
        {
            _maximumLength = maximumLength;
        }

        public override Message BuildMessage()
        {
            Message message = base.BuildMessage();
            string body = message.Body;
            if (body != null)
                StringUtility.Truncate(body.Trim(), ref body, _maximumLength);
            message.Body = body;
            return message;
        }
    }
}
