/*
 * Holds one outgoing mail as plain fields and converts it into a MimeKit message for sending.
 * GetMimeMessage builds a plain-text body, the sender and the recipients, then FillHeaders adds
 * priority and optional extra headers. GetMessagePriority maps the numeric priority onto MimeKit's
 * three levels.
 */
using MimeKit;
using System;
using System.Linq;

namespace ElraNia.Logic
{
    public class Message
    {
        /// <summary>
        /// Set on the copy handed to a retry queue, so that copy is never retried again.
        /// </summary>
        public bool Retried { get; set; }

        /// <summary>
        /// Used as the Message-Id only when not blank; otherwise the id MimeKit generates stays.
        /// </summary>
        public string Id { get; set; }

        public string From { get; set; }

        /// <summary>
        /// Each entry becomes one recipient; a null array makes GetMimeMessage throw.
        /// </summary>
        public string[] To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// -1 means unset. MailQueue.Enqueue replaces any negative value with the queue's setting,
        /// and FillHeaders writes no priority headers for a negative value.
        /// </summary>
        public int XPriority { get; set; } = -1;

        public string XMailer { get; set; }

        public string XSender { get; set; }

        public string XHeader { get; set; }

        public string XInfo { get; set; }

        public MimeMessage GetMimeMessage()
        {
            var mimeMessage = new MimeMessage()
            {
                Subject = Subject,
                Body = new TextPart("plain")
                {
                    Text = Body,
                }
            };
            if (!string.IsNullOrWhiteSpace(Id))
                mimeMessage.MessageId = Id;
            // The address is also used as the display name, for the sender and for each recipient.
            mimeMessage.From.Add(new MailboxAddress(From, From));
            foreach (var to in To)
                mimeMessage.To.Add(new MailboxAddress(to, to));
            FillHeaders(mimeMessage);
            return mimeMessage;
        }

        private void FillHeaders(MimeMessage message)
        {
            if (XPriority >= 0)
            {
                message.Priority = GetMessagePriority();
                // X-Priority only takes 1 to 5, the range of the MimeKit enum; 0 or anything above
                // 5 falls back to Normal while X-MSMail-Priority still gets the raw number. For
                // example, 0 gives Urgent, Normal and 0.
                message.XPriority = (XPriority >= 1 && XPriority <= 5) ? (MimeKit.XMessagePriority)XPriority : MimeKit.XMessagePriority.Normal;
                message.Headers["X-MSMail-Priority"] = XPriority.ToString();
            }
            if (!string.IsNullOrWhiteSpace(XMailer))
            {
                message.Headers["X-Mailer"] = XMailer;
            }
            if (!string.IsNullOrWhiteSpace(XHeader))
            {
                // Splits on the first colon only, so an XHeader of X-Tag: a:b sets header X-Tag to
                // a:b; text without a colon is logged and skipped.
                var parts = XHeader.Split(new[] { ':' }, 2).Select(p => p.Trim()).ToArray();
                if (parts.Length != 2)
                    Serilog.Log.Warning("Can not split XHeader: {XHeader}", XHeader);
                else
                    message.Headers[parts[0]] = parts[1];
            }
            if (!string.IsNullOrWhiteSpace(XInfo))
            {
                message.Headers["X-Info"] = XInfo;
            }
            if (!string.IsNullOrWhiteSpace(XSender))
            {
                message.Headers["X-Sender"] = XSender;
            }
        }

        private MimeKit.MessagePriority GetMessagePriority()
        {
            // Lower numbers are more urgent: 0 to 2 give Urgent, 3 gives Normal, and 4 and above
            // give NonUrgent.
            if (XPriority < 3)
                return MimeKit.MessagePriority.Urgent;
            if (XPriority == 3)
                return MimeKit.MessagePriority.Normal;
            return MimeKit.MessagePriority.NonUrgent;
        }
    }
}
