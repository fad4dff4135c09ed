using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.IpDevices;
using System.Threading;

namespace Basic.Device.CameraService
{
    /// <typeparam name="T">Ссылка на тип интерфейса фабрики контроллеров</typeparam>
    // ReSharper disable once InconsistentNaming
    internal abstract class ControllerWrapperBase<T> where T : class
    {
        /// <summary>
        /// The wrapper owns no controller itself; it only picks a substream whose type implements T
        /// and rebuilds the controller through the subclass each time that substream connects.
        /// </summary>
        readonly CameraServiceProvider _cameraServiceProvider;
        ChannelStreamTypes _channelStreamTypeConnectedWithController;
        volatile bool _isInitializing;
        readonly object _initializeLockObj = new object();

        protected ControllerWrapperBase(CameraServiceProvider cameraServiceProvider)
        {
            _cameraServiceProvider = cameraServiceProvider;
        }

        #region Члены контроллера

        /// <summary>
        /// Throws NotImplementedException when no non-alternative substream implements T, and
        /// TimeoutException when the chosen substream does not connect within 15 seconds.
        /// </summary>
        public void Reinitialization()
        {
            //Выбираем новый сабстрим для контроллера
            var subStreamForController = _cameraServiceProvider._teleInfoSubStreamsDictionary.FirstOrDefault(IsSubStreamImplementsControllerFactoryAndNotAlternative<T>);
            if (subStreamForController.Value == null)
                throw new NotImplementedException("Контроллер для данной камеры не реализован");

            _channelStreamTypeConnectedWithController = subStreamForController.Key;
            //Если выбранный как контроллерный поток на текущий момент "не активен", то стартуем его
            if (!_cameraServiceProvider.IsStreamActive(_channelStreamTypeConnectedWithController))
                _cameraServiceProvider.StartStream(_channelStreamTypeConnectedWithController);

            var subStream = _cameraServiceProvider.GetSubstreamByChannelStreamType(_channelStreamTypeConnectedWithController);

            //Если выбранный как контроллерный поток на текущий момент "активен", но еще не подключен - ждем его подключения...
            if (!subStream.IsConnected)
            {
                // The event is registered before the second IsConnected check, so a connection
                // that lands in between still sets it and the wait returns at once instead of
                // running out the 15 second timeout.
                var subStreamConnectedEvent = new AutoResetEvent(false);
                subStream.StreamConnected += (s, a) => subStreamConnectedEvent.Set();
                if (!subStream.IsConnected) //Повторная проверка, что бы не ждать напрасно таймаута, если поток успел установить соединение пока мы тут регистрировали евент
                    if (!subStreamConnectedEvent.WaitOne(15000))
                        throw new TimeoutException("Не удалось проинициализировать контроллер за указанный интервал времени");
            }

            // These handlers are added on every call and never removed, so calling
            // Reinitialization again on the same substream stacks duplicate reconnect and cleanup
            // handlers.
            subStream.StreamConnected += (s, a) => ControllerReinitializationInternal(s);
            subStream.StreamStopedOrDisconnected += (s, a) => CleanUpInternal();

            //Идем на инит контроллера сразу же.
            ControllerReinitializationInternal(subStream);
        }

        void ControllerReinitializationInternal(object sender)
        {
            try
            {
                // Only the first connect after a cleanup gets through; later connect events return
                // here until CleanUpInternal clears the flag on stop or disconnect.
                lock (_initializeLockObj)
                {
                    if (_isInitializing)
                        return;
                    _isInitializing = true;
                }

                // The substream raising the event is itself the controller factory, so sender must
                // implement T.
                var controllerFactory = sender as T;

                if (controllerFactory == null)
                    throw new InvalidCastException("Попытка использовать некорректный тип сабстрима для инициализации контроллера");

                CreateController(controllerFactory);
                ControllerReinitialization();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Ошибка при реинициализации контроллера {09238BD3-CFF5-433B-93EF-D215E303F94C}");
            }
        }

        void CleanUpInternal()
        {
            try
            {
                // The flag is cleared before CleanUp, so even if CleanUp throws, the next connect
                // still rebuilds the controller.
                _isInitializing = false;
                CleanUp();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Ошибка при освобождении ресурсов контроллера {6BFED4B3-2FAE-4ECA-A660-C198C92A82B4}");
            }
        }

        protected abstract void CreateController(T controllerFactory);
        protected abstract void ControllerReinitialization();

        public abstract void CleanUp();
        #endregion

        //выбор конкретного контроллера отдаем данному делегату, т.к. потокам от разных производителей присущ специфичный тип контроллера
        static bool IsSubStreamImplementsControllerFactoryAndNotAlternative<T>(KeyValuePair<ChannelStreamTypes, Type> subStreamInfo)
        {
            //Альтернативные подпотоки не содержат никаких контроллеров...
            //UPD: Для CH20 ВидеоАналитика расположена на альтернативном потоке и порт управления учется исключительно на нем же из-за этого в данный список был добавлен SupercameraScenariosSubStream
            if (subStreamInfo.Key == ChannelStreamTypes.Alternative || subStreamInfo.Key == ChannelStreamTypes.SupercameraScenariosSubStream)
                return false;

            // Only interfaces count: a substream type with no declared type, or one that merely
            // inherits from a class named T, is not selected.
            return subStreamInfo.Value != null && subStreamInfo.Value.GetInterfaces().Any(y => y == typeof(T));
        }
    }
}
