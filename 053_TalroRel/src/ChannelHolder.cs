/*
 * Keeps a lock-guarded list of live camera channels, each tied to the user who opened it, so one
 * channel id can appear once per user. AddChannel ignores a repeat of the same channel and user
 * id, and TryGetChannel finds the pair for both ids. When the stored user's password differs from
 * the caller's, TryGetChannel raises PasswordMismatch but still returns the channel. The query
 * methods return new lists built under the lock. The removal methods drop every pair for a channel
 * or for a user.
 */
using Gardalor.ActiveDirectory;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroRel
{
    internal class ChannelHolder
    {
        /// <summary>
        /// Raised from TryGetChannel while _locker is held, so a handler runs inside the lock and
        /// blocks other callers until it returns.
        /// </summary>
        public event EventHandler<PasswordMismatchEventArgs> PasswordMismatch;

        /// <summary>
        /// Fixes the channel id at construction, so lookups compare a stored Guid and never read
        /// the channel again.
        /// </summary>
        internal class UserChannelPair
        {
            public readonly Guid ChannelId;
            public readonly User User;
            public readonly RealTimeCameraChannel RtChannel;

            public UserChannelPair(User user, RealTimeCameraChannel rtChannel)
            {
                User = user;
                RtChannel = rtChannel;
                ChannelId = RtChannel.ChannelId;
            }
        }

        /// <summary>
        /// Guards every read and write of _channels, because the list is not safe to use from
        /// several threads at once.
        /// </summary>
        private readonly object _locker = new object();

        private readonly List<UserChannelPair> _channels = new List<UserChannelPair>();

        public bool TryGetChannel(Guid channelId, User user, out RealTimeCameraChannel rtChannel)
        {
            rtChannel = null;

            try
            {
                lock (_locker)
                {
                    // An Any check comes before Single because Single throws when nothing matches,
                    // and a miss here is an ordinary false result.
                    if (!_channels.Any(x => x.ChannelId == channelId && x.User.Id == user.Id))
                    {
                        return false;
                    }

                    UserChannelPair pair = _channels.Single(x => x.ChannelId == channelId && x.User.Id == user.Id);

                    // Compares the user saved when the channel was added with the user making this
                    // request; they share an id but may carry different passwords.
                    if (CheckIfUsersPasswordChanged(pair.User, user))
                    {
                        RaisePasswordMismatch(user.Id);
                    }

                    rtChannel = pair.RtChannel;

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e,
                    $"Не смогли получить канал из хранилища из-за ошибки. ChannelId = {channelId}, User = {user.Name}");
            }

            return false;
        }

        public void AddChannel(User user, RealTimeCameraChannel rtChannel)
        {
            lock (_locker)
            {
                try
                {
                    // A pair with the same channel id and user id is skipped silently, so calling
                    // this twice keeps one entry.
                    if (_channels.Any(x => x.ChannelId == rtChannel.ChannelId && x.User.Id == user.Id))
                    {
                        return;
                    }

                    _channels.Add(new UserChannelPair(user, rtChannel));
                }
                catch (Exception e)
                {
                    Logger.LogException(e,
                        $"Не смогли добавить канал в хранилища из-за ошибки. ChannelId = {rtChannel.ChannelId}, User = {user.Name}");
                }
            }
        }

        public bool Contains(Guid channelId)
        {
            lock (_locker)
            {
                return _channels.Any(x => x.ChannelId == channelId);
            }
        }

        public IList<RealTimeCameraChannel> GetAll()
        {
            lock (_locker)
            {
                // Builds a new list under the lock, so callers can enumerate it after the lock is
                // released.
                return _channels.Select(pair => pair.RtChannel).ToList();
            }
        }

        public List<RealTimeCameraChannel> GetChannels(Guid channelId)
        {
            lock (_locker)
            {
                return _channels.Where(x => x.ChannelId == channelId).Select(x => x.RtChannel).ToList();
            }
        }

        public List<RealTimeCameraChannel> GetUsersChannels(Guid userId)
        {
            lock (_locker)
            {
                return _channels.Where(x => x.User.Id == userId).Select(x => x.RtChannel).ToList();
            }
        }

        public void Remove(Guid channelId)
        {
            lock (_locker)
            {
                // ToList snapshots the matches first, because removing from a List while it is
                // being enumerated throws InvalidOperationException.
                foreach (UserChannelPair pair in _channels.Where(x => x.ChannelId == channelId).ToList())
                {
                    _channels.Remove(pair);
                }
            }
        }

        public void RemoveUsersChannels(Guid userId)
        {
            lock (_locker)
            {
                foreach (UserChannelPair pair in _channels.Where(x => x.User.Id == userId).ToList())
                {
                    _channels.Remove(pair);
                }
            }
        }

        /// <summary>
        /// Returns true when the two password strings differ; for two Active Directory users the
        /// domain passwords are compared.
        /// </summary>
        private static bool CheckIfUsersPasswordChanged(User originalUser, User newLoggedInUser)
        {
            string originalPasswordDigest = GetUsersPassword(originalUser);
            string newPasswordDigest = GetUsersPassword(newLoggedInUser);

            return (originalPasswordDigest != newPasswordDigest);
        }

        private static string GetUsersPassword(User user)
        {
            var adUser = user as ActiveDirectoryUser;

            // Active Directory users keep their password in DomainPassword, and all other users
            // use Password.
            return adUser != null ? adUser.DomainPassword : user.Password;
        }

        protected virtual void RaisePasswordMismatch(Guid userId)
        {
            // Copying the delegate first means a handler removed by another thread between the
            // null check and the call cannot cause a NullReferenceException.
            var handler = PasswordMismatch;

            var eventArgs = new PasswordMismatchEventArgs(userId);

            handler?.Invoke(this, eventArgs);
        }
    }
}
