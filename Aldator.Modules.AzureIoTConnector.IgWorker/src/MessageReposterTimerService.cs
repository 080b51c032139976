using Aldator.Connectors.Common;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Timer = System.Timers.Timer;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// EventProcessor -> OnProcessingEventBatchAsync() method checks the messages received. If there's at least one message
    /// device message that could not be delivered successfully, the EventProcessor stops including this batch for checkpoint 
    /// for the partition. MessageReposterTimerService object captures the batch in its priority queue. It will try to resend 
    /// the messages when its timer elapses.
    /// </summary>
    public sealed partial class MessageReposterTimerService
    {
        private readonly Timer _timer;
        private readonly SDTEventProcessor _ep;
        private long _timerCurrentInterval;
        private readonly ILogger _logger;
        private GridLogger _aldatorlogger;
        private int _numberOfTries;

        public MessageReposterTimerService(SDTEventProcessor ep, TimeSpan timeSinceLastNotification, ILogger logger)
        {
            _ep = ep;
            _logger = logger;
            _aldatorlogger = ep.Aldatorlogger;
            _timer = new Timer(timeSinceLastNotification.TotalMilliseconds);
            _timer.Elapsed += delegate { RobustlySendPendingMessages().GetAwaiter().GetResult(); };
            _timer.AutoReset = false;
            _numberOfTries = 0;
        }
    }
}
