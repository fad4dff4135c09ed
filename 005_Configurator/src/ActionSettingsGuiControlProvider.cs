namespace Configurator
{
	using System;
	using System.Windows;

	using Gardalor.Action_;

	/// <summary>
	/// Класс, поставляющий GUI-компонент для редактирования настроек конкретного действия.
	/// Может быть использован для н-ного количества видов действий.
	/// </summary>
	internal class ActionSettingsGuiControlProvider
	{
		private readonly IActionSettingsControlFactory _actionSettingsControlFactory;

		/// <summary>
		/// Создать экземпляр провайдера действий.
		/// </summary>
		/// <param name="actionSettingsControlFactory">Реализация интерфейса фабрики <see cref="IActionSettingsControlFactory"/> </param>
		public ActionSettingsGuiControlProvider(IActionSettingsControlFactory actionSettingsControlFactory)
		{
			if(actionSettingsControlFactory == null)
				throw new ArgumentNullException("actionSettingsControlFactory");

			_actionSettingsControlFactory = actionSettingsControlFactory;
		}

		/// <summary>
		/// Получить GUI-компонент по действию.
		/// </summary>
		/// <param name="action"> Действие, для которого необходимо сформировать GUI-компонент.</param>
		/// <returns>Найденный GUI-компонент. Если компонент не найден <value>null</value></returns>
		public UIElement GetGuiControlForAction(IAction action)
		{
			try
			{
				// The factory result is cast to UIElement, so a non-UIElement control throws
				// InvalidCastException rather than returning null.
				return (UIElement)_actionSettingsControlFactory.CreateSettingsControlFor(action);
			}
			catch (SettingsControlNotFoundException)
			{
				// A missing control for this action is reported as null; other factory exceptions
				// propagate.
				return null;
			}
		}
	}
}
