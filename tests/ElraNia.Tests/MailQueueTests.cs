/*
 * Checks the WsSmtp mail queues end to end against an SmtpListener on the loopback interface. Each
 * test builds a WsSmtp whose primary and alternate servers differ only by port, queues mail with
 * AddMail, and then polls the queue's counters with WaitFor. Only after that does it read the
 * received DATA from the listener's Mails collection. Sending happens off the test thread, so
 * counters are polled and mails are taken with timeouts rather than read at once.
 */
using System;
using System.Threading;
using Xunit;

namespace ElraNia.Tests
{
    public class MailQueueTests
    {
        static WsSmtp NewSmtp(int primaryPort, int alternatePort)
        {
            return new WsSmtp
            {
                PrimaryMailServer = "127.0.0.1", PrimaryMailPort = primaryPort, PrimaryAuthentication = "N",
                PrimaryMailFrom = "queue@example.test", PrimaryTimeout = 10, PrimaryXMailer = "ElraNia test",
                AlternateMailServer = "127.0.0.1", AlternateMailPort = alternatePort, AlternateAuthentication = "N",
                AlternateMailFrom = "alternate@example.test", AlternateTimeout = 10,
            };
        }

        /// <summary>
        /// Gives up after 20 seconds without throwing. A condition that never holds shows up as a
        /// failed Assert.Equal on the counters that follow, not as a timeout.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(50);
        }

        [Fact]
        public void QueuedMailIsSentOncePerRecipientWhenMultiAsMultiMailAndAMalformedAddressFails()
        {
            var server = new SmtpListener();
            using (var smtp = NewSmtp(server.Port, server.Port))
            {
                // With MultiAsMultiMail on, the two comma-separated recipients of the first mail
                // count as two sends, which gives the expected send count of 2.
                smtp.PrimaryMultiAsMultiMail = true;
                // Priority 0 is sent with MimeKit's Normal, which writes no X-Priority header.
                smtp.PrimaryXPriority = 0;
                smtp.AddMail("a@example.test, b@example.test", "Status report", "All hosts up.", primary: true);
                // The malformed recipient is expected to raise the failed count to 1 while the
                // first mail still goes out.
                smtp.AddMail("not an address", "Bad", "body", primary: true);
                WaitFor(() => smtp.Primary_mail_send_count == 2 && smtp.Primary_failed_count == 1);
                Assert.Equal(2, smtp.Primary_mail_send_count);
                Assert.Equal(1, smtp.Primary_failed_count);
                // Only the first received mail is checked; both copies carry the same subject,
                // X-Mailer and body.
                Assert.True(server.Mails.TryTake(out var mail, 5000));
                Assert.Contains("Subject: Status report", mail);
                Assert.Contains("X-Mailer: ElraNia test", mail);
                Assert.Contains("All hosts up.", mail);
                Assert.DoesNotContain("X-Priority:", mail);
            }
        }

        [Fact]
        public void PriorityGivenWithTheMailOverridesTheQueuesPriority()
        {
            var server = new SmtpListener();
            using (var smtp = NewSmtp(server.Port, server.Port))
            {
                // No queue priority is set here, so the 5 passed with the mail is the only source
                // of the "X-Priority: 5" header checked below.
                smtp.AddMail("ops@example.test", "Low", "body", primary: true, priority: 5);
                // Waits up to 20 seconds here because no counter is polled first.
                Assert.True(server.Mails.TryTake(out var mail, 20000));
                Assert.Contains("X-Priority: 5", mail);
            }
        }

        [Fact]
        public void FailedMailMovesOnceToTheOtherQueue()
        {
            var server = new SmtpListener();
            // Binding port 0 lets the system pick a free port. Stopping the listener at once
            // leaves a port where nothing listens, and that port serves as the primary server so
            // the primary send fails.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var deadPort = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using (var smtp = NewSmtp(deadPort, server.Port))
            {
                // With Primary_to_Alternate set, the failed primary mail is expected to be queued
                // again on the alternate, whose port is the live listener.
                smtp.Primary_to_Alternate = true;
                smtp.AddMail("ops@example.test", "Failover", "body", primary: true);
                WaitFor(() => smtp.Alternate_mail_send_count == 1);
                // One primary failure and one alternate send show that the mail moved once.
                Assert.Equal(1, smtp.Primary_failed_count);
                Assert.Equal(1, smtp.Alternate_mail_send_count);
                Assert.True(server.Mails.TryTake(out var mail, 5000));
                Assert.Contains("Subject: Failover", mail);
            }
        }
    }
}
