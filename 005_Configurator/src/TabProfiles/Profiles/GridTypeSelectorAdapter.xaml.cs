/*
 * Wraps a grid selector control so that a grid type, a list of offered grid types and a required
 * capacity can be bound as dependency properties. A private controller object is handed to the
 * inner GridSelector. Changes flow from the CurrentGridType property into the controller, and from
 * the controller's GridTypeChanged event back into the property. _currentGridType records the last
 * agreed value so the two sides do not echo each other. Offered types are mirrored into a list
 * shared with the controller, and a capacity change hides grid types that are too small and may
 * raise the current type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.GUI;

namespace Configurator.TabProfiles.Profiles
{
	/// <summary>
	/// Interaction logic for GridTypeSelectorAdapter.xaml
	/// </summary>
	internal partial class GridTypeSelectorAdapter : UserControl
	{
		/// <summary>
		/// The controller must exist before InitializeComponent, but it can only be given to
		/// GridSelector afterwards, because GridSelector is created by the XAML. Until
		/// AwaliableGridTypes is assigned, the list holds every type from
		/// GridTypesHelper.SortedGridTypes, since the default value raises no change callback.
		/// </summary>
		public GridTypeSelectorAdapter()
		{
			_currentGridType = GridTypes.Unknown;
			_awaliableGridTypes = new List<GridTypes>(GridTypesHelper.SortedGridTypes);

			_gridTypesController = new GridsControllerForAdapter(_awaliableGridTypes, _currentGridType);
			_gridTypesController.GridTypeChanged += OnGridTypeChanged;

			InitializeComponent();

			GridSelector.GridTypesController = _gridTypesController;
		}

		public int Capacity
		{
			get { return (int)GetValue(CapacityProperty); }
			set { SetValue(CapacityProperty, value); }
		}

		public GridTypes CurrentGridType
		{
			get { return (GridTypes)GetValue(CurrentGridTypeProperty); }
			set { SetValue(CurrentGridTypeProperty, value); }
		}

		public ObservableCollection<GridTypes> AwaliableGridTypes
		{
			get { return (ObservableCollection<GridTypes>)GetValue(AwaliableGridTypesProperty); }
			set { SetValue(AwaliableGridTypesProperty, value); }
		}

		/// <summary>
		/// Values below zero are stored but ignored by the callback.
		/// </summary>
		public static readonly DependencyProperty CapacityProperty =
			DependencyProperty.Register(
				"Capacity",
				typeof(int),
				typeof(GridTypeSelectorAdapter),
				new PropertyMetadata(0, OnCapacityProperyChangedCallback));

		public static readonly DependencyProperty CurrentGridTypeProperty =
			DependencyProperty.Register(
				"CurrentGridType",
				typeof(GridTypes),
				typeof(GridTypeSelectorAdapter),
				new PropertyMetadata(GridTypes.GT_1x1, OnCurrentGridTypePropertyChanged));

		public static readonly DependencyProperty AwaliableGridTypesProperty =
			DependencyProperty.Register(
				"AwaliableGridTypes",
				typeof(ObservableCollection<GridTypes>),
				typeof(GridTypeSelectorAdapter),
				new PropertyMetadata(new ObservableCollection<GridTypes>(), OnAwaliableGridTypesPropertyChanged));

		private static void OnCurrentGridTypePropertyChanged(
			DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs args)
		{
			var gridTypeSelectorAdapter = dependencyObject as GridTypeSelectorAdapter;
			if (gridTypeSelectorAdapter == null)
			{
				return;
			}
			var newGridType = (GridTypes)args.NewValue;
			if (newGridType == gridTypeSelectorAdapter._currentGridType)
			{
				return;
			}
			// Unsubscribing around SetGridType stops the event it raises from calling
			// OnGridTypeChanged while this change is being pushed into the controller.
			gridTypeSelectorAdapter._gridTypesController.GridTypeChanged -= gridTypeSelectorAdapter.OnGridTypeChanged;

			gridTypeSelectorAdapter._currentGridType = newGridType;
			// because _gridTypesController.CurrentGridType can be different
			gridTypeSelectorAdapter._gridTypesController.SetGridType(newGridType);

			gridTypeSelectorAdapter._gridTypesController.GridTypeChanged += gridTypeSelectorAdapter.OnGridTypeChanged;
		}

		private void OnGridTypeChanged()
		{
			// Reached when the selector picks a type. The check drops events that carry the value
			// already recorded.
			var newGridTypes = _gridTypesController.CurrentGridType;
			if (newGridTypes == _currentGridType)
			{
				return;
			}
			_gridTypesController.GridTypeChanged -= OnGridTypeChanged;

			_currentGridType = newGridTypes;
			// Setting the property runs OnCurrentGridTypePropertyChanged, which finds
			// _currentGridType already updated and returns, so the value is not sent back to the
			// controller.
			CurrentGridType = _gridTypesController.CurrentGridType;

			_gridTypesController.GridTypeChanged += OnGridTypeChanged;
		}

		private static void OnAwaliableGridTypesPropertyChanged(
			DependencyObject dependencyObject, 
			DependencyPropertyChangedEventArgs args)
		{
			var gridTypeSelectorAdapter = dependencyObject as GridTypeSelectorAdapter;
			if (gridTypeSelectorAdapter == null)
			{
				return;
			}
			// The list is the same object the controller holds, so it is edited in place rather
			// than replaced. It is cleared only when an old collection existed; when the old value
			// is null, the new items are appended to what the list already holds.
			var oldCollection = (ObservableCollection<GridTypes>)args.OldValue;
			if (oldCollection != null)
			{
				oldCollection.CollectionChanged -= gridTypeSelectorAdapter.OnAwaliableGridTypesChanged;
				gridTypeSelectorAdapter._awaliableGridTypes.Clear();
			}
			var newCollection = (ObservableCollection<GridTypes>)args.NewValue;
			if (newCollection != null)
			{
				newCollection.CollectionChanged += gridTypeSelectorAdapter.OnAwaliableGridTypesChanged;
				gridTypeSelectorAdapter._awaliableGridTypes.AddRange(newCollection);
			}
			gridTypeSelectorAdapter.ReinitializeGridSelector();
		}

		/// <summary>
		/// A Reset event carries neither NewItems nor OldItems, so it changes neither the mirror
		/// nor the selector. Remove takes out one matching entry for each removed item.
		/// </summary>
		private void OnAwaliableGridTypesChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			var addedItems = args.NewItems;
			if (addedItems != null)
			{
				foreach (var addedType in addedItems.Cast<GridTypes>())
				{
					_awaliableGridTypes.Add(addedType);
				}
			}
			var removedItems = args.OldItems;
			if (removedItems != null)
			{
				foreach (var removedType in removedItems.Cast<GridTypes>())
				{
					_awaliableGridTypes.Remove(removedType);
				}
			}
			if (addedItems != null || removedItems != null)
			{
				ReinitializeGridSelector();
			}
		}

		private static void OnCapacityProperyChangedCallback(
			DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs args)
		{
			var gridTypeSelectorAdapter = dependencyObject as GridTypeSelectorAdapter;
			if (gridTypeSelectorAdapter == null)
			{
				return;
			}
			var newCapacity = (int)args.NewValue;
			if (newCapacity < 0)
			{
				return;
			}
			gridTypeSelectorAdapter.CollapseGridTypesWithCapacityLessThan(newCapacity);
		}

		private void ReinitializeGridSelector()
		{
			GridSelector.Reinitialize(_awaliableGridTypes, _currentGridType);
		}

		/// <summary>
		/// Example: for a capacity of 5, if TypeCapacity of the current type is 4, CurrentGridType
		/// becomes the type returned for 5. Its property callback then updates the controller. A
		/// current type that holds 5 or more is kept.
		/// </summary>
		private void CollapseGridTypesWithCapacityLessThan(int newCapacity)
		{
			var gridTypeWithCapacity = GridTypesHelper.GetGridTypeWithSuitableCapacity(newCapacity);
			GridSelector.CollapseGridTypesLessThenCurrent(gridTypeWithCapacity);

			if (GridTypesHelper.TypeCapacity(CurrentGridType) < newCapacity)
			{
				CurrentGridType = gridTypeWithCapacity;
			}
		}

		/// <summary>
		/// Keeps no grid list of its own: AvaliableGridTypes is the adapter's list, so edits made
		/// there are visible here. SetGridType raises GridTypeChanged even when the type is
		/// unchanged.
		/// </summary>
		private class GridsControllerForAdapter : IGridTypesController, IInitializableExternalData
		{
			public GridsControllerForAdapter(List<GridTypes> avaliableGridTypes, GridTypes currentGridType)
			{
				AvaliableGridTypes = avaliableGridTypes;
				CurrentGridType = currentGridType;
			}

			#region IGridController members

			public event Action ExternalDataInitialized;

			public event Action AvaliableGridTypesChanged;

			public event Action GridTypeChanged;

			public event Action<IEnumerable<GridTypes>> GridTypesDisabledChanged;

			public GridTypes CurrentGridType { get; private set; }

			public List<GridTypes> AvaliableGridTypes { get; private set; }

			public void SetGridType(GridTypes newGridType)
			{
				CurrentGridType = newGridType;
				GridTypeChanged?.Invoke();
			}

			public void DisableGridTypesLessThenCurrentOrAll(GridTypes currentGridType, bool isDisableAll)
			{

			}

			#endregion
		}

		/// <summary>
		/// The last grid type agreed between the property and the controller. Both change handlers
		/// compare against it to break the loop between them.
		/// </summary>
		private GridTypes _currentGridType;
		private readonly List<GridTypes> _awaliableGridTypes;
		private readonly IGridTypesController _gridTypesController;
	}
}
