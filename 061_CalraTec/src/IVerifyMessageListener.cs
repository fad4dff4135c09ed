/// <summary>
/// Верификация внешнего сообщения
/// </summary>
internal interface IVerifyMessageListener
{
#region Методы

    /// <summary>
    /// Верификация сообщения
    /// </summary>
    /// <param name="message">Отакетка сообщения для верификации</param>
    bool VerifyMessage(global::SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessage message);

    #endregion
}
