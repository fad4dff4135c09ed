using Gardalor.Config;
using Configurator.TabProfiles.Profiles;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using System;

namespace Configurator.TabProfiles
{
  /// <summary>
  /// Экземпляр класса инкапсулирует работу с редактированием профилей сеток в Конфигураторе
  /// </summary>
  internal class ProfilesProvider
  {
    #region Fields
    /// <summary>
    /// All reads and changes go to this shared config; the provider keeps no state of its own.
    /// </summary>
    readonly CommonConfig _commonConfig;
    #endregion

    #region .ctor
    public ProfilesProvider(CommonConfig commonConfig)
    {
      this._commonConfig = commonConfig;
    }
    #endregion

    #region Public methods
    #region Requests
    public List<SecMapsSwitcher> GetSecMapsSwitchers()
    {
      // Copies into new lists so callers may iterate while the config changes.
      return _commonConfig.SecMapsSwitchers.ToList();
    }

    public List<SecMap> GetSecMaps()
    {
      return _commonConfig.SecMaps.ToList();
    }

    /// <summary>
    /// Вычислить перечень каналов, которые отображаются в профиле сеток
    /// </summary>
    /// <param name="secMap">Профиль сеток, для которого нужно получить перечень</param>
    /// <returns>Список выбранных каналов в профиле сеток</returns>
    public IEnumerable<IndexToSecChannel> GetCheckedSecChannelsWithIndexesBySecMapId(SecMap secMap)
    {
      // Goes over every channel binding, so cost grows with the channel count, not the profile
      // size.
      foreach (var channelsBindingsKey in _commonConfig.ChannelsBindings.Keys)
      {
        if (_commonConfig.ChannelsBindings[channelsBindingsKey].MapContainsSecMap(secMap))
        {
          SecChannel secChannel = _commonConfig.ChannelsConfig.GetChannel(channelsBindingsKey);
          // Index is the channel's position in this profile.
          int index = _commonConfig.ChannelsBindings[channelsBindingsKey].MapIndexBySecMap(secMap);
          yield return new IndexToSecChannel(index, secChannel);
        }
      }
    }

    public ISecObjectDescription GetRootShellDescription()
    {
      // Null when the config has no channel config.
      return _commonConfig.ChannelsConfig?.RootSecObject;
    }

    /// <summary>
    /// Список доступных каналов для выбора в TreeView
    /// </summary>
    /// <returns>Список доступных каналов для выбора в TreeView</returns>
    public List<SecChannel> GetAllowedSecChannels()
    {
      var channelsConfig = _commonConfig.ChannelsConfig;
      // Null, not an empty list, when there is no channel config.
      return channelsConfig?.SecChannels.ToList();
    }

    #endregion
    #endregion

    #region Public methods
    #region Profiles operations
    /// <summary>
    /// Создать профиль показа сеток с последовательностью
    /// </summary>
    /// <param name="name">Имя профиля</param>
    /// <param name="intervalBetweenMapSecs">Интервал между профилями в секундах</param>
    /// <returns>Вновь созданный профиль показа сеток</returns>
    public SecMapsSwitcher CreateNewSecMapSwitcher(string name, int intervalBetweenMapSecs)
    {
      // Interval is in seconds.
      var secMapsSwitcher = new SecMapsSwitcher { Name = name, Interval = intervalBetweenMapSecs };

      _commonConfig.AddMapSwitcher(secMapsSwitcher);

      return secMapsSwitcher;
    }

    /// <summary>
    /// Удалить сетки
    /// </summary>
    /// <param name="secMapsSwitcher">Удаляемый профиль сеток сеток</param>
    public void RemoveSecMapSwitcher(SecMapsSwitcher secMapsSwitcher)
    {
      _commonConfig.RemoveMapSwitcher(secMapsSwitcher);
    }

    /// <summary>
    /// Создать профиль сеток
    /// </summary>
    /// <param name="name">Имя профиля</param>
    /// <param name="gridType">Тип профиля</param>
    /// <returns>Новый профиль сеток</returns>
    public SecMap CreateNewSecMap(string name, GridTypes gridType)
    {
      var secMap = new SecMap { Name = name, GridType = gridType };

      _commonConfig.AddMap(secMap);

      return secMap;
    }

    /// <summary>
    /// Удалить профиль сеток
    /// </summary>
    /// <param name="secMap">Удаляемый профиль сеток</param>
    public void RemoveSecMap(SecMap secMap)
    {
      _commonConfig.RemoveMap(secMap);
    }
    #endregion
    #endregion

    #region CheckUnCheck operations
    /// <summary>
    /// Добавить каналы в профиль сеток
    /// </summary>
    /// <param name="secChannel">Добавляемые каналы</param>
    /// <param name="secMap">Профиль сеток</param>
    /// <param name="index">Позиция канала в профиле сеток</param>
    public void AddChannelsToMap(SecChannel secChannel, SecMap secMap, int index)
    {
      _commonConfig.BindChannelToMap(secChannel.Id, secMap, index);
    }

    /// <summary>
    /// Убрать каналы из профиля сеток
    /// </summary>
    /// <param name="secChannel">Убираемые каналы</param>
    /// <param name="secMap">Профиль</param>
    public void RemoveChannelsFromMap(SecChannel secChannel, SecMap secMap)
    {
      _commonConfig.UnbindChannelFromMap(secChannel.Id, secMap);
    }
    #endregion

    #region Direct operations
    /// <summary>
    /// Переместить выбранный канал в профиле сеток в другую позицию
    /// </summary>
    /// <param name="channelId">Перемещаемый канал</param>
    /// <param name="secMap">Профиль в котором выбран канал</param>
    /// <param name="targetIndex">Целевая позиция</param>
    public void MoveChannel(Guid channelId, SecMap secMap, int targetIndex)
    {
      _commonConfig.UnbindChannelFromMap(channelId, secMap);
      _commonConfig.BindChannelToMap(channelId, secMap, targetIndex);
    }

    /// <summary>
    /// Обменять местами два канала
    /// </summary>
    /// <param name="firstChannelId">Обмениваемый канал 1</param>
    /// <param name="firstNewIndex">Обмениваемый индекс 1</param>
    /// <param name="secondChannelId">Обмениваемый канал 2</param>
    /// <param name="secondNewIndex">Обмениваемый индекс 2</param>
    /// <param name="secMap">Профиль в котором выбраны каналы</param>
    public void SwapChannel(Guid firstChannelId, int firstNewIndex, Guid secondChannelId, int secondNewIndex, SecMap secMap)
    {
      _commonConfig.UnbindChannelFromMap(firstChannelId, secMap);
      _commonConfig.UnbindChannelFromMap(secondChannelId, secMap);
      _commonConfig.BindChannelToMap(firstChannelId, secMap, firstNewIndex);
      _commonConfig.BindChannelToMap(secondChannelId, secMap, secondNewIndex);
    }
    #endregion
  }
}
