/*
 * Pushes an update package file to a server through a FileTransmitter. It relays the transfer's
 * start, progress and completion as events tagged with that server. Each running transfer is
 * registered by server id, so CancelDownloadToServer can stop it while
 * SendUpdatePacketToServerAsync is still awaiting. After Dispose, new sends return without doing
 * anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.FileSystem;
using Gardalor.ServerUpdate.Requests;

namespace Configurator.ServerUpdate
{
	class ServerUpdatePacketSender : IDisposable
	{
		/// <summary>
		/// Holds one transmitter per server id. A second send to the same server replaces the
		/// entry.
		/// </summary>
		private readonly Dictionary<Guid, FileTransmitter> _fileTransmitters = new Dictionary<Guid, FileTransmitter>();
		public event Action<SecServer> SendingToServerStarted;
		
		public event Action<SendPacketToServerResult> SendingCompleted;

		public event Action<SendPacketToServerProgress> ProgressChanged;

		private bool _isDisposed;

		public void Dispose()
		{
			SendingCompleted = null;
			_isDisposed = true;
		}

		public async Task SendUpdatePacketToServerAsync(SecServer secServer, AuthInfo authInfo, IFileWrapper updatePacketFile)
		{
			// Once disposed, this returns without throwing and before any argument checks.
			if (_isDisposed)
			{
				return;
			}

			if (secServer == null)
			{
				throw new ArgumentNullException("secServer");
			}

			if (updatePacketFile == null)
			{
				throw new ArgumentNullException("updatePacketFile");
			}
			if (!updatePacketFile.IsExist)
			{
				throw new FileNotFoundException("Архив с пакетом обновления не был найден");
			}

			var uploadRequst = new PushServerUpdatePacketRequest(secServer.GetServerUrl(), authInfo);

			using (var fileTransmiter = new FileTransmitter(uploadRequst))
			{
				_fileTransmitters[secServer.Id] = fileTransmiter;
				// Progress values are wrapped with the server id, so one handler can follow sends
				// to several servers.
				fileTransmiter.SubscribeProgress((progress) =>
					{
						if (ProgressChanged != null)
						{
							ProgressChanged(new SendPacketToServerProgress(secServer.Id, progress));
						}
					});

				Action onSubscribeAction = () =>
					{
						if (SendingToServerStarted != null)
						{
							SendingToServerStarted(secServer);
						}
					};
				// The transmitter calls this action to raise SendingToServerStarted. The finally
				// block detaches it whether or not the send succeeds.
				fileTransmiter.Subscribe(onSubscribeAction);

				try
				{
					var result = await fileTransmiter.SendAsync(updatePacketFile.FullPath);
					var transmitResult = new SendPacketToServerResult(secServer.Id, false);
					if (SendingCompleted != null)
					{
						SendingCompleted(transmitResult);
					}
				}
				catch (Exception exc)
				{
					// Any transfer failure is rethrown as McException, with the original exception
					// as its inner exception.
					throw new McException("Ошибка при посылке пакета обновления на конечный сервер.", exc);
				}
				finally
				{
					fileTransmiter.Unsubscribe(onSubscribeAction);
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException when no transfer is registered for the id. The entry is
		/// removed before Cancel, so a second call for the same id throws.
		/// </summary>
		public void CancelDownloadToServer(Guid serverId)
		{
			if (!_fileTransmitters.ContainsKey(serverId))
			{
				throw new KeyNotFoundException("Не найден передатчик для указанного ключа сервера.");
			}
			var fileTransmitter = _fileTransmitters[serverId];
			_fileTransmitters.Remove(serverId);
			fileTransmitter.Cancel();
		}
	}
}
