/*
 * Reports plans added, removed and changed between an initial and a current configuration, in that
 * order, under the Plans category and stage. Plans are matched by Id through List.Exists. A plan
 * present in both counts as changed when EqualityHelper.AreObjectsTheSame finds it different from
 * its counterpart taken via GetPlanById. DoesInitialConfigHavePlans suppresses additions in one
 * case.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Gardalor.Util;
	using System.Collections.Generic;
	using System.Linq;

	internal class PlansModificationsProvider : IModificationsProvider
	{
		private CommonConfig _initialConfig;

		private CommonConfig _currentConfig;

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_currentConfig = currentConfig;
			_initialConfig = initialConfig;
			IEnumerable<ModificationInfo> addedModifications = GetAddedModificationInfoList(GetAddedPlans());
			IEnumerable<ModificationInfo> removedModifications = GetRemovedModificationInfoList(GetRemovedPlans());
			IEnumerable<ModificationInfo> changedModifications = GetChangedModificationInfoList(GetModifiedPlans());
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			modifications.AddRange(addedModifications);
			modifications.AddRange(removedModifications);
			modifications.AddRange(changedModifications);
			return modifications;
		}

		/// <summary>
		/// Returns false only when the current configuration has exactly one plan and the initial
		/// one has no plan list, an empty list, or a first plan with ChildrenCount 0. Example:
		/// initial Plans empty and current Plans holding one plan gives false, so GetAddedPlans
		/// returns nothing and that plan gets no Added entry.
		/// </summary>
		private bool DoesInitialConfigHavePlans()
		{
			bool result = true;
			if (_currentConfig.Plans.Count == 1 && (_initialConfig.Plans == null || _initialConfig.Plans.Count == 0 || _initialConfig.Plans[0].ChildrenCount == 0))
			{
				result = false;
			}
			return result;
		}

		private IEnumerable<Plan> GetAddedPlans()
		{
			if (!DoesInitialConfigHavePlans())
			{
				return Enumerable.Empty<Plan>();
			}
			return _currentConfig.Plans.Where(IsPlanNotInInitialConfig);
		}

		private IEnumerable<Plan> GetRemovedPlans()
		{
			// Removals are not filtered by DoesInitialConfigHavePlans, so a childless initial plan
			// whose Id is missing from the current list is still reported as removed.
			return _initialConfig.Plans.Where(IsPlanNotInCurrentConfig);
		}

		private IEnumerable<Plan> GetModifiedPlans()
		{
			return _currentConfig.Plans.Where(IsPlanModified);
		}

		private bool IsPlanNotInInitialConfig(Plan currentPlan)
		{
			return !_initialConfig.Plans.Exists((Plan plan) => plan.Id == currentPlan.Id);
		}

		private bool IsPlanNotInCurrentConfig(Plan initialPlan)
		{
			return !_currentConfig.Plans.Exists((Plan plan) => plan.Id == initialPlan.Id);
		}

		/// <summary>
		/// A plan that exists only in the current configuration returns false, so it is never
		/// counted as both added and changed.
		/// </summary>
		private bool IsPlanModified(Plan currentPlan)
		{
			if (IsPlanNotInInitialConfig(currentPlan))
			{
				return false;
			}
			Plan initialPlan = _initialConfig.GetPlanById(currentPlan.Id);
			return !EqualityHelper.AreObjectsTheSame(initialPlan, currentPlan);
		}

		private static IEnumerable<ModificationInfo> GetAddedModificationInfoList(IEnumerable<Plan> addedPlans)
		{
			return from plan in addedPlans
				   select GetModificationInfo(plan, ModificationType.Added);
		}

		private static IEnumerable<ModificationInfo> GetRemovedModificationInfoList(IEnumerable<Plan> removedPlans)
		{
			return from plan in removedPlans
				   select GetModificationInfo(plan, ModificationType.Removed);
		}

		private static IEnumerable<ModificationInfo> GetChangedModificationInfoList(IEnumerable<Plan> modifiedPlans)
		{
			return from plan in modifiedPlans
				   select GetModificationInfo(plan, ModificationType.Changed);
		}

		private static ModificationInfo GetModificationInfo(Plan plan, ModificationType modificationType)
		{
			return new ModificationInfo(SettingsCategory.Plans, ConfigStages.Plans, modificationType, plan.Id, plan.Name);
		}
	}
}
