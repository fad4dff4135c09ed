/*
 * Sends chat text to OTRS as one ticket and polls that ticket, reporting each new article once as
 * a NewMessageEvent. The first send creates the ticket and starts a 10-second timer, and later
 * sends add to that ticket. Sends run on thread-pool tasks and polls run on the timer thread.
 * Events are posted to the SynchronizationContext captured at construction.
 */
namespace Configurator.OtrsMessenger
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    internal class OtrsMessageSender: IDisposable, IMessageSender
    {
        private const int TimerIntervalMs = 10000;

        private readonly OtrsProvider _otrsProvider;
        private readonly SynchronizationContext _syncContext;
        private readonly Timer _timer;
        /// <summary>
        /// -1 means no ticket exists yet; SendMessageSync uses this to choose between creating and
        /// updating.
        /// </summary>
        private int _ticketId = -1;
        /// <summary>
        /// Holds the article IDs already reported; timer and task threads both touch it, so every
        /// access is locked.
        /// </summary>
        private readonly List<int> _responseArticles = new List<int>();
        /// <summary>
        /// Serializes SendMessageSync so two quick sends cannot both see -1 and create two tickets.
        /// </summary>
        private readonly object _sendLock = new object();

        public OtrsMessageSender(OtrsProvider otrsProvider)
        {
            _otrsProvider = otrsProvider;
            // Captured so events can later be posted back to the constructing thread's context.
            _syncContext = SynchronizationContext.Current;
            _timer = new Timer(OnTimerTick, this, Timeout.Infinite, TimerIntervalMs);
        }

        private void SendMessageSync(Message message)
        {
            lock (_sendLock)
            {
                if (_ticketId == -1)
                {
                    CreateNewMessageSync(message);
                }
                else
                {
                    _otrsProvider.UpdateTicket(_ticketId, message.Text);
                }
            }
        }

        private void CreateNewMessageSync(Message message)
        {
            var ticket = _otrsProvider.CreateTicket(message.Text);
            _ticketId = ticket.TicketId;

            // A due time of 0 polls at once, then every TimerIntervalMs (10 s).
            _timer.Change(0, TimerIntervalMs);
        }

        /// <summary>
        /// Always creates a fresh ticket that replaces _ticketId. It returns before the request
        /// finishes, and failures are only logged.
        /// </summary>
        public void CreateNewMessage(Message message)
        {
            Task.Factory.StartNew(t =>
            {
                try
                {
                    CreateNewMessageSync(message);
                    UpdateMessages();
                }
                catch (Exception ex)
                {
                    ex.Log("Error sending OTRS tickets");
                }
            }, null);
        }

        /// <summary>
        /// Returns at once; an immediate poll follows the send, so new articles appear without
        /// waiting for the timer.
        /// </summary>
        public void SendMessage(Message message)
        {
            Task.Factory.StartNew(t =>
            {
                try
                {
                    SendMessageSync(message);
                    UpdateMessages();
                }
                catch (Exception ex)
                {
                    ex.Log("Error sending OTRS tickets");
                }
            }, null);
        }

        public event EventHandler<NewMessageEventArgs> NewMessageEvent;

        public void UpdateMessages()
        {
            var tick = _otrsProvider.GetTicket(_ticketId);
            foreach (var article in tick.Articles)
            {
                bool isNew;
                lock (_responseArticles)
                {
                    // The check and the add share one lock, so concurrent polls report an article
                    // only once.
                    isNew = !_responseArticles.Contains(article.ArticleId);
                    if (isNew) _responseArticles.Add(article.ArticleId);
                }
                if (isNew)
                {

                    // Falls back to From when CustomerUserID is blank.
                    var userIdStr = string.IsNullOrWhiteSpace(article.CustomerUserId) ? article.From : article.CustomerUserId;
                    var message = new Message
                    {
                        Text = article.Body,
                        SenderUserName = userIdStr,
                        DateTimeSent = article.Changed
                    };
                    // Any From containing "support" in any letter case counts as incoming; for
                    // example "Support Desk" matches. Such messages then show From as the sender.
                    var isIncoming = article.From.ToLower().Contains("support");

                    if (isIncoming)
                    {
                        message.SenderUserName = article.From;
                    }

                    var ev = new NewMessageEventArgs(message, isIncoming);

                    // Post queues the event without blocking the polling thread.
                    _syncContext.Post(a => OnNewMessageEvent(ev), null);
                }
            }
        }

        protected virtual void OnNewMessageEvent(NewMessageEventArgs e)
        {
            EventHandler<NewMessageEventArgs> handler = NewMessageEvent;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Exceptions are logged here so a failed poll doesn't escape the timer callback; the next
        /// tick retries.
        /// </summary>
        private static void OnTimerTick(object o)
        {
            try
            {
                ((OtrsMessageSender)o).UpdateMessages();
            }
            catch (Exception ex)
            {
                ex.Log("Error updationg OTRS tickets");
            }
            
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
