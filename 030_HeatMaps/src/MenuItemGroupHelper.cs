using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

public class MenuItemGroupHelper : DependencyObject
{
	/// <summary>
	/// Static and shared by every menu in the process; an item stays referenced here until its
	/// group name is cleared or replaced.
	/// </summary>
	public static Dictionary<MenuItem, string> MenuItemCollection = new Dictionary<MenuItem, string>();

	public static readonly DependencyProperty GroupNameProperty = DependencyProperty.RegisterAttached(
		   "GroupName",
		   typeof (string),
		   typeof (MenuItemGroupHelper),
		   new PropertyMetadata(string.Empty, OnGroupNameChange));

	public static void SetGroupName(MenuItem element, string value)
	{
		element.SetValue(GroupNameProperty, value);
	}

	public static string GetGroupName(MenuItem element)
	{
		// ToString on the stored value throws NullReferenceException if the group name was set to
		// null.
		return element.GetValue(GroupNameProperty).ToString();
	}


	private static void OnGroupNameChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var item = d as MenuItem;
		if (item != null)
		{
			// OldValue and NewValue are never null here, because the default is string.Empty; an
			// explicit null would throw NullReferenceException.
			var newName = e.NewValue.ToString();
			var old = e.OldValue.ToString();
			if (string.IsNullOrEmpty(newName))
			{
				RemoveMeI(item);
				return;
			}
			// назначается только при обнаружении измененного имени
			if (newName != old)
			{
				// если это первое назначение для этого пункта в пуле, если нет, сбрасываем прослушивание события
				if (!string.IsNullOrEmpty(old))
				{
					// Removes the old registration first, because Dictionary.Add throws
					// ArgumentException for a key that is already present.
					RemoveMeI(item);
				}

				// хранится ссылка на пункт и имя группы
				MenuItemCollection.Add(item, e.NewValue.ToString());

				// подключение события
				item.Checked += RadioButtonsEmu_Click;
				// Unchecked is also handled, so that unchecking the only checked item in a group
				// can be reverted.
				item.Unchecked += RadioButtonsEmu_Click;
			}
		}
	}

	private static void RemoveMeI(MenuItem item)
	{
		MenuItemCollection.Remove(item);
		// Both the Checked and the Unchecked handlers are detached on removal.
		item.Checked -= RadioButtonsEmu_Click;
		item.Unchecked -= RadioButtonsEmu_Click;
	}

	// это происходит при щелчке по пункту. для того, что бы имитировать радиобаттан должны быть выполнены следующее условие:
	// 1 - только один пункт в группе может быть выделен
	// 2 - должен быть как минимум один выделенный пункт в группе
	// 3 - когда выделен пункт, то снимается выделение с других пунктов лежащих в этой же группе

	private static void RadioButtonsEmu_Click(object sender, RoutedEventArgs e)
	{
		// OriginalSource is used because Checked and Unchecked are routed events, so this may fire
		// for a nested item.
		var thisMenuItem = e.OriginalSource as MenuItem;
		if (thisMenuItem == null)
			return;

		// определяется - есть ли в группе хоть один выделенный пункт
		var isAnyElse = false;
		foreach (var itemP in MenuItemCollection)
		{
			// The item that raised the event counts too, so when a Checked event fires the group
			// always has a checked item.
			if (itemP.Value == GetGroupName(thisMenuItem) && itemP.Key.IsChecked)
			{
				isAnyElse = true;
				break;
			}
		}

		//если он один то снижение выделения игнорируется
		if (!isAnyElse)
		{
			//временно снимается подключение события (для исключения бесконечных рекурсивных вызовов)
			thisMenuItem.Checked -= RadioButtonsEmu_Click;

			//возвращается выделение
			thisMenuItem.IsChecked = true;

			//событие подключается обратно
			thisMenuItem.Checked += RadioButtonsEmu_Click;
			// Re-checking the last item would otherwise raise Checked again and re-enter this
			// handler.
			return;
		}

		//выделение убирается с других пунктов
		foreach (var itemP in MenuItemCollection)
		{
			// также тут проверяется указанное пользователем относятся ли в одной группе
			if (itemP.Value == GetGroupName(thisMenuItem) && itemP.Key != thisMenuItem)
				itemP.Key.IsChecked = false;
		}
	}
}
