/*
 * Builds, in code, the editor for one scenario action: when a ScenarioActionEditorVm arrives as
 * DataContext it is stored, and AddAction lays out the conditions area, the run-on-cameras
 * selector, the repeat and schedule limits and the action's own settings control. Controls are
 * wired with closures that write straight into the ScenarioAction, its ScenarioCondition objects
 * and its Restrictions, so the model changes as the user edits. Condition rows come from
 * AddCondition, whose attribute combo box drives a handler that swaps the value editor and refills
 * the comparison list. ConfigureConditionsTab runs after the rows exist and may hide or disable
 * them.
 */
namespace Configurator.TabAutomation.TabScenario
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    using Gardalor.Action_;
    using Gardalor.Analysis;
    using Gardalor.Archiving;
    using Gardalor.Config;
    using Gardalor.Events;
    using Gardalor.GUI;
    using Gardalor.RealTimeFrameProviding;
    using Gardalor.Scenario;

    using Configurator.TabAutomation.TabSchedule;

    using GUISDK;
    using GUISDK.Controls;
    using GUISDK.Themes;

    using Localization.Strings.Configurator;

    /// <summary>
    /// Действие сценария
    /// </summary>
    public partial class ScenarioActionEditor
    {
        /// <summary>
        /// Set by OnDataContextChanged before AddAction runs; AddAction reads its
        /// ActionSettingsControlFactory, and AddCondition_OnClick returns early while it is still
        /// null.
        /// </summary>
        private ScenarioActionEditorVm _vm;

        public ScenarioActionEditor()
        {
            this.InitializeComponent();
            // The UI is built only when a view model arrives, not in the constructor, because
            // every section depends on the action and configuration that view model carries.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // A DataContext that is null or of another type is ignored, and any controls built for
            // an earlier view model stay in place.
            var vm = this.DataContext as ScenarioActionEditorVm;

            if (vm == null)
            {
                return;
            }

            // Stored before AddAction because AddAction builds the action settings control from
            // _vm; swapping these two steps would read a null field on the first view model.
            _vm = vm;

            this.AddAction(vm.EventId, vm.ActionName, vm.ScenarioAction, vm.SecChannel, vm.CommonConfig, vm.SecObjectId);
        }

        /// <summary>
        /// Decides whether the conditions section is shown, editable or covered by warnings. It
        /// walks the same fields as AddCondition from index 4, skipping unnamed, ByteArray and
        /// DateAndTime fields and zone fields without an analyst guid; any field that survives
        /// counts as a parameter. For zone fields it asks ScenarioActionValidator whether the
        /// analyst is set up, for the security object when secObjectId is set and otherwise for the
        /// owner channel, and shows the returned warnings when validation fails.
        /// </summary>
        private void ConfigureConditionsTab(
            Guid eventId,
            ScenarioAction sAction,
            CommonConfig config,
            Guid secObjectId)
        {
            var noOneParametersExist = false;
            var moduleConfigured = false;
            // Checked for null further down; when the owner channel is not in ChannelsConfig and
            // there is no security object, zone fields are counted but not validated.
            var selectedChannel = config.ChannelsConfig.GetChannel(sAction.OwnerChannelId);
            // One validator serves every zone field of the event.
            var validator = new ScenarioActionValidator(config, selectedChannel);

            // The first four event fields are not offered as condition attributes; AddCondition
            // and AddAction skip the same four leading fields.
            const int attributesIndexOffset = 4;

            for (var i = attributesIndexOffset; i < PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Count; i++)
            {
                var description = PluginManager.Instance.EventDescriptions[eventId].FieldsDescription[i];
                var currDataBaseType = description.Type;
                var fieldDescriptionGuiName = description.GUIName;

                if (string.IsNullOrEmpty(fieldDescriptionGuiName))
                {
                    continue;
                }

                // Byte arrays and dates are not offered as condition attributes, so they neither
                // count as parameters nor get validated here.
                if (currDataBaseType == ArchiveDbDataType.ByteArray || currDataBaseType == ArchiveDbDataType.DateAndTime)
                {
                    continue;
                }

                if (currDataBaseType == ArchiveDbDataType.VideoAnalystZone)
                {
                    var guidDescriptionForVideoAnalystGuid = description.GuidDescriptionForVideoAnalystGuid;

                    // A zone field without an analyst guid can be neither validated nor listed, so
                    // it is skipped like an unnamed field.
                    if (guidDescriptionForVideoAnalystGuid == Guid.Empty)
                    {
                        continue;
                    }

                    string warningForCondition;
                    string warningForAction;
                    if (secObjectId != Guid.Empty)
                    {
                        // Validation runs per zone field, and SetWarningMessage replaces the text
                        // each time, so with several failing zone fields the warnings of the last
                        // failing one stay on screen.
                        var configHasErrors = !validator.IsSettingsForSecObjectCorrect(
                            secObjectId,
                            guidDescriptionForVideoAnalystGuid,
                            out warningForCondition,
                            out warningForAction);

                        // Compares the field's GUI name with MDZoneEditor.Zone; a match sets
                        // moduleConfigured, which after the loop swaps the condition warning for
                        // CantAddConditionsHint.
                        var errorAboutNotAvailableModule = fieldDescriptionGuiName == MDZoneEditor.Zone;

                        if (configHasErrors)
                        {
                            this.SetWarningMessage(warningForCondition, warningForAction);
                        }

                        if (errorAboutNotAvailableModule)
                        {
                            moduleConfigured = true;
                        }
                    }
                    else if (selectedChannel != null)
                    {
                        // Reached only when there is no security object but the owner channel was
                        // found in the configuration.
                        var configHasErrors = !validator.IsSettingsForSecChannelCorrect(
                            guidDescriptionForVideoAnalystGuid,
                            out warningForCondition,
                            out warningForAction);

                        if (configHasErrors)
                        {
                            this.SetWarningMessage(warningForCondition, warningForAction);
                        }
                    }
                }

                // Set for every field that passed the filters above, whether or not validation
                // failed, so a true value means at least one attribute exists.
                noOneParametersExist = true;
            }

            // With no attribute left after filtering, the whole conditions group is collapsed,
            // even if AddAction made it visible.
            if (!noOneParametersExist)
            {
                this.ConditionsGrid.Visibility = Visibility.Collapsed;
                return;
            }

            if (!moduleConfigured)
            {
                return;
            }

            // Hides the condition warning but keeps the action warning, shows the hint and locks
            // condition editing; the rows and add button are disabled here even when no validation
            // error occurred.
            this.WarningModuleNotConfiguredForConditions.Visibility = Visibility.Collapsed;
            this.CantAddConditionsHint.Visibility = Visibility.Visible;
            this.StackPanelConditions.IsEnabled = false;
            this.ButtonAdd.IsEnabled = false;
        }

        /// <summary>
        /// Shows both warnings and disables the condition rows and the add button; the text is
        /// replaced, not appended, on each call, and nothing in this editor re-enables these
        /// controls afterwards.
        /// </summary>
        private void SetWarningMessage(string warningForCondition, string warningForAction)
        {
            this.WarningModuleNotConfiguredForConditions.Text = warningForCondition;
            this.WarningModuleNotConfiguredForActions.Text = warningForAction;
            this.WarningModuleNotConfiguredForConditions.Visibility = Visibility.Visible;
            this.WarningModuleNotConfiguredForActions.Visibility = Visibility.Visible;
            this.StackPanelConditions.IsEnabled = false;
            this.ButtonAdd.IsEnabled = false;
        }

        /// <summary>
        /// Builds one condition row (attribute, comparison, value, delete button) for sCondition
        /// and appends it to StackPanelConditions. The attribute combo box lists only fields that
        /// can be edited here, each tagged with its field index; its SelectionChanged handler
        /// replaces the value editor to fit the field type and refills the comparison list, writing
        /// every choice back into sCondition. Selecting the stored FieldOrderNum at the end runs
        /// that handler once, so an existing condition shows its saved value.
        /// </summary>
        private void AddCondition(Guid eventId, ScenarioAction sAction, ScenarioCondition sCondition, CommonConfig config)
        {
            const int indexOffset = 4; // Skip thoose paramentes thar are not to be shown here

            var panel = new WrapPanel();
            var attrPanel = new StackPanel();
            var attrTextBox = new TextBlock
            {
                Text = ScenarioControl.EventAttribute,
                Style = StyleDictionary.TitleOfFieldTextBlockStyle
            };
            var attrComparisonTextBox = new TextBlock
            {
                Text = ScenarioControl.Comparison,
                Style = StyleDictionary.TitleOfFieldTextBlockStyle
            };

            var comboAttrBox = new ComboBox
            {
                Margin = new Thickness(0, 2, 0, 0),
                Style = StyleDictionary.ComboboxStyle,
                Width = 200,
                Height = 36
            };

            // Stays -1 when sCondition.FieldOrderNum matches none of the listed fields, so nothing
            // is selected and the row starts with the empty default text box.
            int conditionSelectedIndex = -1;

            for (var i = indexOffset; i < PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Count; i++)
            {
                var eventFieldDescription = PluginManager.Instance.EventDescriptions[eventId].FieldsDescription[i];
                var currDataBaseType = eventFieldDescription.Type;
                var fieldDescriptionGuiName = eventFieldDescription.GUIName;

                if (string.IsNullOrEmpty(fieldDescriptionGuiName))
                {
                    continue;
                }

                if (currDataBaseType == ArchiveDbDataType.ByteArray || currDataBaseType == ArchiveDbDataType.DateAndTime)
                {
                    continue;
                }

                if (currDataBaseType == ArchiveDbDataType.VideoAnalystZone)
                {
                    if (eventFieldDescription.GuidDescriptionForVideoAnalystGuid == Guid.Empty)
                    {
                        continue;
                    }

                    // A zone field is listed only when the owner channel has at least one zone for
                    // that analyst; when OwnerChannelId is empty the zone field is listed without
                    // this check.
                    if (sAction.OwnerChannelId != Guid.Empty && !config.GetVideoAnalystZones(sAction.OwnerChannelId, eventFieldDescription.GuidDescriptionForVideoAnalystGuid).Any())
                    {
                        continue;
                    }
                }

                // Tag keeps the raw field index i, not the position in the combo box; for example,
                // if only fields 4 and 6 are listed, item 1 carries Tag 6, and the selection
                // handler uses that index to look the field up again.
                int newItemIndex = comboAttrBox.Items.Add(
                    new ComboBoxItem
                    {
                        Content = fieldDescriptionGuiName,
                        Tag = i
                    });

                if (i == sCondition.FieldOrderNum)
                {
                    conditionSelectedIndex = newItemIndex;
                }
            }

            // When no field qualifies, no row is added; the condition object stays in
            // sAction.Conditions and is simply not shown.
            if (comboAttrBox.Items.Count == 0)
            {
                return;
            }

            // The comparison box starts empty and is refilled each time an attribute is chosen.
            var comboCompareBox = new ComboBox
            {
                Style = StyleDictionary.ComboboxStyle,
                Width = 200,
                Height = 36,
            };
            var comparePanel = new StackPanel();
            var valueSelectorPanel = new StackPanel();

            var defaultTextBox = new TextBox
            {
                Width = 200,
                Margin = new Thickness(0, 2, 0, 0),
                Style = StyleDictionary.TextBoxStyle,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 36
            };

            // Для первоначального состояния - выводим пустое текстовое поле
            valueSelectorPanel.Children.Add(defaultTextBox);

            // Subscribed before the final SelectedIndex assignment so that assignment triggers it.
            // An empty RemovedItems marks the first selection in this row: then the stored
            // sCondition.Value is displayed; on any later change of attribute the new editor
            // starts empty or unselected.
            comboAttrBox.SelectionChanged += (s, a) =>
                {
                    // Selection events that only remove an item carry no new field and are
                    // ignored.
                    if (a.AddedItems == null || a.AddedItems.Count == 0)
                    {
                        return;
                    }

                    int selectedIndex = (int)((ComboBoxItem)a.AddedItems[0]).Tag;
                    EventDescription currentEventInfo = PluginManager.Instance.EventDescriptions[eventId];
                    var fieldDesciption = currentEventInfo.FieldsDescription[selectedIndex];
                    ArchiveDbDataType currDataBaseType = fieldDesciption.Type;

                    // A new condition has a null Value, so the field's DefaultValue is taken first
                    // and the branches below display it on the first selection; for instance a new
                    // condition on an Int field whose default is 0 shows "0". Once a field has
                    // been chosen Value is no longer null, so switching fields keeps the previous
                    // value in the model until the new editor writes one.
                    if (sCondition.Value == null)
                    {
                        sCondition.Value = fieldDesciption.DefaultValue;
                    }

                    bool hasEnum = currentEventInfo.FieldsDescription[selectedIndex].EnumDescription != null;
                    bool hasBool = currDataBaseType == ArchiveDbDataType.Bool;

                    // The zone test comes before the enum test, so a zone field with an
                    // EnumDescription still gets the zone list.
                    if (currDataBaseType == ArchiveDbDataType.VideoAnalystZone)
                    {
                        List<VideoAnalystZone> videoAnalystZones = config.GetVideoAnalystZones(
                            sAction.OwnerChannelId,
                            fieldDesciption.GuidDescriptionForVideoAnalystGuid);

                        // ConstructComboBox replaces whatever editor was in the panel; the zones
                        // listed are those of the owner channel for this analyst.
                        ComboBox valueBox = ConstructComboBox(valueSelectorPanel, videoAnalystZones);
                        if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                        {
                            foreach (var item in valueBox.Items)
                            {
                                VideoAnalystZone castedItem = item as VideoAnalystZone;

                                // The cast requires the stored value to be a boxed Guid; the zone
                                // with that Id is selected, and nothing is selected if no zone
                                // with that Id is listed.
                                if (castedItem != null && castedItem.Id == (Guid)sCondition.Value)
                                {
                                    valueBox.SelectedValue = item;
                                }
                            }
                        }
                        else
                        {
                            valueBox.SelectedIndex = -1;
                        }

                        // Subscribed after the initial selection, so restoring the saved zone does
                        // not write it back; a cleared selection leaves Value unchanged.
                        valueBox.SelectionChanged += (snd, args) =>
                            {
                                VideoAnalystZone videoAnalystZone = valueBox.SelectedValue as VideoAnalystZone;

                                if (videoAnalystZone != null)
                                {
                                    sCondition.Value = videoAnalystZone.Id;
                                }
                            };
                    }
                    else if (hasEnum)
                    {
                        // Turns the field's EnumDescription into localized entries carrying
                        // integer values, and those integers are what gets stored in Value.
                        List<EnumDescriptionWithIntValue> enumDescriptions
                            = EnumDescriptionUtils.GetEnumDescriptionsListFromType(
                                currentEventInfo.FieldsDescription[selectedIndex].EnumDescription,
                                PluginManager.Instance.GetLocalizationManager());

                        ComboBox valueBox = ConstructComboBox(valueSelectorPanel, enumDescriptions);
                        if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                        {
                            foreach (var item in valueBox.Items)
                            {
                                EnumDescriptionWithIntValue castedItem = item as EnumDescriptionWithIntValue;

                                // Value is unboxed as int, so a stored enum value has to be a
                                // boxed Int32 for this comparison to work.
                                if (castedItem != null && castedItem.IntValue == (int)sCondition.Value)
                                {
                                    valueBox.SelectedValue = item;
                                }
                            }
                        }
                        else
                        {
                            valueBox.SelectedIndex = -1;
                        }

                        valueBox.SelectionChanged += (snd, args) =>
                            {
                                var enumBoxValue = valueBox.SelectedValue as EnumDescriptionWithIntValue;
                                if (enumBoxValue != null)
                                {
                                    sCondition.Value = enumBoxValue.IntValue;
                                }
                            };
                    }
                    else if (currDataBaseType == ArchiveDbDataType.String
                             || currDataBaseType == ArchiveDbDataType.Char
                             || currDataBaseType == ArchiveDbDataType.Int
                             || currDataBaseType == ArchiveDbDataType.Long
                             || currDataBaseType == ArchiveDbDataType.Double)
                    {
                        TextBox valueBox;
                        // Children[0] always exists: the panel starts with the default text box
                        // and every branch swaps exactly one child. An existing TextBox is reused
                        // only on the first selection; a change of field gets a new TextBox, so
                        // only one TextChanged handler writes into Value.
                        if (!(valueSelectorPanel.Children[0] is TextBox) || (a.RemovedItems != null && a.RemovedItems.Count > 0))
                        {
                            valueBox = new TextBox
                            {
                                Width = 80,
                                Height = 36,
                                Margin = new Thickness(0, 2, 0, 0),
                                Style = StyleDictionary.TextBoxStyle
                            };
                            valueSelectorPanel.Children.RemoveAt(0);
                            valueSelectorPanel.Children.Add(valueBox);
                        }
                        else
                        {
                            valueBox = valueSelectorPanel.Children[0] as TextBox;
                        }

                        // One text box serves all five text-entered types; each branch below loads
                        // the stored value and attaches a parser for its own type.
                        if (currDataBaseType == ArchiveDbDataType.String)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                            {
                                valueBox.Text = sCondition.Value as string;
                            }
                            else
                            {
                                valueBox.Text = string.Empty;
                            }

                            valueBox.TextChanged += (snd, args) => sCondition.Value = valueBox.Text;
                        }
                        else if (currDataBaseType == ArchiveDbDataType.Char)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                            {
                                // A Char value may be stored either as a string or as a char
                                // array; both display as text, and edits are always written back
                                // as a string.
                                valueBox.Text = (sCondition.Value as string ?? new string(sCondition.Value as char[]));
                            }
                            else
                            {
                                valueBox.Text = string.Empty;
                            }

                            valueBox.TextChanged += (snd, args) => sCondition.Value = valueBox.Text;
                        }
                        else if (currDataBaseType == ArchiveDbDataType.Int)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = string.Empty;
                            }

                            valueBox.TextChanged += (snd, args)
                                => {
                                       int intParsedFromTextBox;
                                       // Text that does not parse, including an empty box, leaves
                                       // the last parsed value in Value; typing "12" then "12a"
                                       // keeps 12.
                                       if (Int32.TryParse(valueBox.Text, out intParsedFromTextBox))
                                       {
                                           sCondition.Value = intParsedFromTextBox;
                                       }
                                   };
                        }
                        else if (currDataBaseType == ArchiveDbDataType.Long)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = string.Empty;
                            }

                            valueBox.TextChanged += (snd, args)
                                => {
                                       long longParsedFromTextBox;
                                       if (long.TryParse(valueBox.Text, out longParsedFromTextBox))
                                       {
                                           sCondition.Value = longParsedFromTextBox;
                                       }
                                   };
                        }
                        else if (currDataBaseType == ArchiveDbDataType.Double)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = string.Empty;
                            }

                            valueBox.TextChanged += (snd, args)
                                => {
                                       double doubleParsedFromTextBox;
                                       // double.TryParse and ToString use the current culture, so
                                       // which decimal separator is accepted and shown depends on
                                       // the system settings.
                                       if (double.TryParse(valueBox.Text, out doubleParsedFromTextBox))
                                       {
                                           sCondition.Value = doubleParsedFromTextBox;
                                       }
                                   };
                        }
                    }
                    else if (currDataBaseType == ArchiveDbDataType.DateAndTime)
                    {
                        DateTimePicker dtPicker;
                        // The picker is reused whenever it is already the panel's child,
                        // regardless of whether this is the first selection.
                        if (!(valueSelectorPanel.Children[0] is DateTimePicker))
                        {
                            dtPicker = new DateTimePicker
                            {
                                Margin = new Thickness(0, 2, 0, 0),
                                BorderThickness = new Thickness(1),
                                BorderBrush = SystemColors.ControlDarkBrush
                            };
                            valueSelectorPanel.Children.RemoveAt(0);
                            valueSelectorPanel.Children.Add(dtPicker);
                        }
                        else
                        {
                            dtPicker = valueSelectorPanel.Children[0] as DateTimePicker;
                        }

                        if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                        {
                            // Dates are kept in UTC and shown in local time; the ValueChanged
                            // handler converts the user's local choice back to UTC.
                            dtPicker.Value = ((DateTime)sCondition.Value).ToLocalTime();
                        }
                        else
                        {
                            // Without a stored value, or after a change of attribute, the picker
                            // starts at the current UTC time.
                            dtPicker.Value = DateTime.UtcNow;
                        }

                        dtPicker.ValueChanged += (snd, args) => sCondition.Value = dtPicker.Value.Value.ToUniversalTime();
                    }
                    else if (hasBool)
                    {
                        ComboBox valueBox;
                        if (!(valueSelectorPanel.Children[0] is ComboBox) || (a.RemovedItems != null && a.RemovedItems.Count > 0))
                        {
                            valueBox = new ComboBox
                            {
                                Width = 200,
                                Height = 36,
                                Margin = new Thickness(0, 2, 0, 0),
                                Style = StyleDictionary.ComboboxStyle
                            };
                            // Item 0 is the "no" entry and item 1 the "yes" entry; the selected
                            // index is what maps to the bool.
                            valueBox.Items.Add(ScenarioControl.NoValue);
                            valueBox.Items.Add(ScenarioControl.YesValue);

                            valueSelectorPanel.Children.RemoveAt(0);
                            valueSelectorPanel.Children.Add(valueBox);
                        }
                        else
                        {
                            valueBox = valueSelectorPanel.Children[0] as ComboBox;
                        }

                        if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && sCondition.Value != null)
                        {
                            var conditionValue = (bool)sCondition.Value;
                            // The cast requires a boxed bool; true selects index 1 and false index
                            // 0.
                            valueBox.SelectedIndex = conditionValue ? 1 : 0;
                        }
                        else
                        {
                            valueBox.SelectedIndex = -1;
                        }

                        // Any index other than 0 stores true, so only choosing the first item
                        // stores false.
                        valueBox.SelectionChanged += (snd, args) => sCondition.Value = valueBox.SelectedIndex != 0;
                    }

                    // Fields limited to exact equality hide the comparison controls and force
                    // Equal, overwriting any comparison stored before.
                    if (!fieldDesciption.OnlyExactEqualityComparer)
                    {
                        comboCompareBox.Visibility = Visibility.Visible;
                        attrComparisonTextBox.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        comboCompareBox.Visibility = Visibility.Collapsed;
                        attrComparisonTextBox.Visibility = Visibility.Collapsed;
                        sCondition.Comparison = ScenarioConditionComparison.Equal;
                    }

                    // Clearing raises SelectionChanged with no added items, which the comparison
                    // handler ignores, so the stored comparison survives the refill.
                    comboCompareBox.Items.Clear();
                    // Items follow the enum's declared order and
                    // GetComboBoxItemForScenarioComparison drops those the field type does not
                    // allow; the stored comparison is reselected if it is still offered, otherwise
                    // nothing is selected and sCondition.Comparison keeps its old value.
                    foreach (ScenarioConditionComparison comparison in Enum.GetValues(typeof(ScenarioConditionComparison)))
                    {
                        var comboBoxItem = this.GetComboBoxItemForScenarioComparison(comparison, fieldDesciption);

                        if (comboBoxItem == null)
                        {
                            continue;
                        }

                        comboBoxItem.Tag = comparison;
                        int newItemIndex = comboCompareBox.Items.Add(comboBoxItem);

                        if (sCondition.Comparison == comparison)
                        {
                            comboCompareBox.SelectedIndex = newItemIndex;
                        }
                    }

                    // Written last, after the editor and the comparisons are set up, so
                    // FieldOrderNum names the field whose editor is on screen.
                    sCondition.FieldOrderNum = selectedIndex;
                };

            // Для первоначального состояния - не выбираем оператора сравнения и подписываемся сразу на событие обновления
            comboCompareBox.SelectionChanged += (s, a)
                => {
                       // Reads the comparison from the Tag set in the refill loop; events raised
                       // by Items.Clear carry no added item and are skipped.
                       if (a.AddedItems == null || a.AddedItems.Count == 0)
                       {
                           return;
                       }

                       sCondition.Comparison = (ScenarioConditionComparison)((ComboBoxItem)a.AddedItems[0]).Tag;
                   };

            attrPanel.Children.Add(attrTextBox);
            attrPanel.Children.Add(comboAttrBox);

            // Параметр
            panel.Children.Add(attrPanel);
            attrPanel.Margin = new Thickness(8, 0, 8, 0);
            comboCompareBox.Margin = new Thickness(0, 2, 0, 0);

            // Сравнение
            comparePanel.Children.Add(attrComparisonTextBox);
            comparePanel.Children.Add(comboCompareBox);
            panel.Children.Add(comparePanel);

            // Значение
            var valuePanel = new StackPanel { Margin = new Thickness(8, 0, 0, 0) };
            var valueTextBox = new TextBlock
            {
                Text = ScenarioControl.Value,
                Style = StyleDictionary.TitleOfFieldTextBlockStyle
            };

            valuePanel.Children.Add(valueTextBox);
            valuePanel.Children.Add(valueSelectorPanel);

            // Значение
            panel.Children.Add(valuePanel);

            var deleteButton = new BigButtonWithImage
            {
                Style = StyleDictionary.BlueButtonImageStyle,
                Width = 36,
                Padding = new Thickness(0),
                Height = 36,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(10, 0, 0, 0),
                ToolTip = ScenarioControl.DeleteConditionHint,
                PathImage = PathIconDictionary.GetTemplateByName("Basket20Px")
            };
            // Removes the condition from the model and its row from the panel, then refreshes the
            // count in the header; other rows stay as they are because each closure holds its own
            // panel and condition.
            deleteButton.Click += (s, a)
                => {
                       sAction.Conditions.Remove(sCondition);
                       this.StackPanelConditions.Children.Remove(panel);
                       this.UpdateConditionsHeader(sAction);
                   };

            panel.Children.Add(deleteButton);

            this.StackPanelConditions.Children.Add(panel);

            // Runs last, after the row is in the panel, and triggers the attribute handler so a
            // saved condition is restored; with -1 no selection change happens and the row waits
            // for the user's first pick.
            comboAttrBox.SelectedIndex = conditionSelectedIndex;
        }

        private void UpdateConditionsHeader(ScenarioAction sa)
        {
            // For a list of three conditions the localized title is followed by " (3)".
            this.ConditionsGrid.Header = $"{ScenarioControl.Conditions} ({sa.Conditions.Count})";
        }

        /// <summary>
        /// Lays out the editor for one action in a fixed order: action host, mobile-push panel,
        /// conditions, channel selector, repeat limits and finally the action's own settings.
        /// Conditions are only considered when the event has more than the four leading fields, and
        /// the channel selector only for actions that are not channel independent. Groups appear in
        /// StackPanelActions in the order of the calls here.
        /// </summary>
        private void AddAction(Guid eventId, string actionName, ScenarioAction sa, SecChannel secChannel, CommonConfig config, Guid secObjectId)
        {
            if (secChannel != null)
            {
                // The action is bound to a host for the channel before any settings control is
                // built for it; with no channel the action is not initialized here.
                sa.Action.Initialize(ActionHostFactory.Create(secChannel.Id));
            }

            var stockPanel = new WrapPanel();
            var textBlockActionName = new Label { Content = actionName };

            stockPanel.Children.Add(textBlockActionName);

            // Shows the mobile-push panel only for MobilePushServiceAction instances and hides it
            // for every other action.
            StackPanelByMobilePush.Visibility = sa.Action is MobilePushServiceAction
                                                    ? Visibility.Visible
                                                    : Visibility.Collapsed;

            // Event settings
            if (PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Count > 4)
            {
                // Looks for any field past the first four that has a GUI name and is not a byte
                // array; this test is wider than AddCondition's filter, which also drops
                // DateAndTime and unusable zone fields, and ConfigureConditionsTab later collapses
                // the group when none of its own filtered fields remains.
                bool anyAttributes = false;
                int i = 0;
                foreach (EventFieldDescription eventFieldDescription in PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Values)
                {
                    // i++ counts every field, so the first four are skipped by position in the
                    // order Values yields them.
                    if (i++ < 4 || string.IsNullOrEmpty(eventFieldDescription.GUIName) || eventFieldDescription.Type == ArchiveDbDataType.ByteArray)
                    {
                        continue;
                    }

                    anyAttributes = true;

                    break;
                }

                if (anyAttributes)
                {
                    this.ConditionsGrid.Visibility = Visibility.Visible;
                    // One row per stored condition, followed by the header count.
                    foreach (ScenarioCondition condition in sa.Conditions)
                    {
                        this.AddCondition(eventId, sa, condition, config);
                    }

                    this.UpdateConditionsHeader(sa);
                }

                // Runs even when anyAttributes is false, and after the rows exist, so disabling
                // StackPanelConditions there also disables the rows just added.
                this.ConfigureConditionsTab(eventId, sa, config, secObjectId);
            }

            // Channel-independent actions get no camera selector, and their ChannelIdList and
            // UseBroadcast are left as they are.
            if (!sa.Action.IsChannelIndependent)
            {
                this.AddRunOnCamerasGroupBox(sa, secChannel, config);
            }

            // A pause gets no repeat limits, and its repeat interval is forced to 0 each time the
            // editor is built.
            if (sa.Action is PauseAction)
            {
                sa.RepeatIntervalMs = 0;
            }
            else
            {
                this.AddRepeatGroupBox(sa);
            }

            // add child controls for action settings
            var actionSettingsControlProvider = new ActionSettingsGuiControlProvider(this._vm.ActionSettingsControlFactory);
            // A null result means the action has no settings control of its own, and then no
            // special settings group is added.
            var actionSettingsControl = actionSettingsControlProvider.GetGuiControlForAction(sa.Action);

            if (actionSettingsControl != null)
            {
                StackPanel specialSettings = this.CreateGroupContainer(ScenarioControl.SpecialSettings, false);
                specialSettings.Children.Add(actionSettingsControl);
                StackPanelActions.Children.Add(specialSettings);
            }
        }

        /// <summary>
        /// Adds the run limits group: a schedule check box with a button that opens the schedule
        /// dialog, and a text box for the repeat interval in seconds. Both write into
        /// scenarioAction as the user edits; a null Restrictions.Schedule means no time limit.
        /// </summary>
        private void AddRepeatGroupBox(ScenarioAction scenarioAction)
        {
            var rundGpanel = this.CreateGroupContainer(ScenarioControl.RunLimits, false);
            var byTimePanel = new StackPanel { Margin = new Thickness(0, 3, 0, 0), Orientation = Orientation.Horizontal };
            // IsChecked is set in the initializer, before the Checked handler exists, so opening
            // the editor does not replace an existing schedule.
            var scheduleCheckBox = new CheckBox
            {
                Margin = new Thickness(0, 0, 0, 0),
                Content = ScenarioControl.LimitRunByTime,
                IsChecked = scenarioAction.Restrictions.Schedule != null,
                Style = StyleDictionary.CheckBoxStyleForConfigurator
            };

            // Unchecking drops the schedule entirely, so checking again starts from a fresh
            // all-selected week rather than the earlier custom one.
            scheduleCheckBox.Unchecked += (s, a) => scenarioAction.Restrictions.Schedule = null;
            scheduleCheckBox.Checked += (s, a) =>
                {
                    // Each of the seven days is cut into intervalSelector.Cnt equal selected
                    // slices across 1440 minutes from DayIntervals.StandartDay; with Cnt of 4 the
                    // slices are 0–360, 360–720, 720–1080 and 1080–1440 minutes, so the new
                    // schedule covers the whole week.
                    var day = DayIntervals.StandartDay;
                    var intervalSelector = new DayActiveIntervalSelector();
                    var wIntervals = new WeekIntervals { IsAllDaysOfWeekEqual = false };
                    for (int i = 0; i < 7; i++)
                    {
                        var cnt = intervalSelector.Cnt;
                        for (int j = 0; j < cnt; j++)
                        {
                            wIntervals.GetDay(i).AddInterval(day.AddMinutes(1440.0 * j / cnt), day.AddMinutes(1440.0 * (j + 1) / cnt), SelectedStatus.Selected);
                        }
                    }

                    scenarioAction.Restrictions.Schedule = wIntervals;
                };

            var btn1 = new BigButtonWithImage
            {
                Style = (Style)this.FindResource("BlueButtonImageStyle"),
                Margin = new Thickness(5, 2, 5, 2),
                PathImage = PathIconDictionary.GetTemplateByName("Settings24Px"),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // Opens the schedule dialog on the current schedule; the result replaces Schedule only
            // when the dialog returns true, and the dialog is disposed either way.
            btn1.Click += (s, a) =>
                {
                    using (var dlg = new ScenarioSchedule())
                    {
                        // The dialog width is the primary screen width less 80 pixels when that is
                        // positive, so a 1920-pixel screen gives 1840.
                        double screenWidth = SystemParameters.PrimaryScreenWidth - 80;

                        if (screenWidth > 0)
                        {
                            dlg.Width = screenWidth;
                        }

                        dlg.Initialize(scenarioAction.Restrictions.Schedule);
                        var caption = ScenarioControl.RunLimitationBySchedule;
                        Window window = new DialogWindow(this, caption, dlg)
                                            {
                                                SizeToContent = SizeToContent.WidthAndHeight,
                                                ResizeMode = ResizeMode.NoResize
                                            };
                        if (window.ShowDialog() == true)
                        {
                            scenarioAction.Restrictions.Schedule = dlg.ResultSheduleWeekIntervals;
                        }
                    }
                };

            var btnBinding = new Binding
                                 {
                                     Path = new PropertyPath("IsChecked"),
                                     Source = scheduleCheckBox,
                                     Mode = BindingMode.OneWay
                                 };

            // The one-way binding enables the settings button only while the check box is checked.
            btn1.SetBinding(UIElement.IsEnabledProperty, btnBinding);

            byTimePanel.Children.Add(scheduleCheckBox);
            byTimePanel.Children.Add(btn1);

            rundGpanel.Children.Add(byTimePanel);

            var countTextBlock = new TextBlock
            {
                Text = ScenarioControl.RunInterval,
                Margin = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                Style = StyleDictionary.BodyTextTextBlockStyle
            };
            var intervalTextBlock = new TextBlock
            {
                Text = ScenarioControl.RunIntervalSeconds,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Style = StyleDictionary.MainTextBlockStyle
            };
            // Shows whole seconds by integer division, so 2500 ms is shown as "2".
            var input = new TextBox
            {
                Text = (scenarioAction.RepeatIntervalMs / 1000).ToString(),
                VerticalAlignment = VerticalAlignment.Center,
                Style = StyleDictionary.TextBoxStyle,
                Height = StyleDictionary.ConfiguratorComponentsHeight,
                Margin = new Thickness(5, 0, 0, 0),
                Width = 60
            };

            // Unparsable text leaves the interval unchanged. An entry of 0 stores 1 ms and any
            // other number its value times 1000, so "5" gives 5000 ms; a product of 0 falls back
            // to 5000 ms.
            input.TextChanged += (s, e)
                => {
                       int intervalValue;
                       bool parseResult = int.TryParse(input.Text, out intervalValue);

                       if (parseResult)
                       {
                           if (intervalValue == 0)
                           {
                               scenarioAction.RepeatIntervalMs = 1;
                           }
                           else
                           {
                               scenarioAction.RepeatIntervalMs = intervalValue * 1000;
                           }

                           if (scenarioAction.RepeatIntervalMs == 0)
                           {
                               scenarioAction.RepeatIntervalMs = 5000;
                           }
                       }
                   };

            var repPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0) };
            repPanel.Children.Add(countTextBlock);
            repPanel.Children.Add(input);
            repPanel.Children.Add(intervalTextBlock);

            rundGpanel.Children.Add(repPanel);

            StackPanelActions.Children.Add(rundGpanel);
        }

        /// <summary>
        /// Returns a padded StackPanel holding an optional separator and a bold title; callers
        /// append their content after these, so with useSeparator false the title is child 0 and
        /// the first added child sits at index 1.
        /// </summary>
        private StackPanel CreateGroupContainer(string text, bool useSeparator = true)
        {
            var groupContainer = new StackPanel { Margin = new Thickness(20, 15, 10, 5) };
            var textBlock = new TextBlock
            {
                Style = StyleDictionary.BodyTextTextBlockStyle,
                FontWeight = FontWeights.Bold,
                Text = text,
                Margin = new Thickness(0, 0, 0, 10)
            };

            var separator = new Separator
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = StyleDictionary.LightBrush
            };

            if (useSeparator)
            {
                groupContainer.Children.Add(separator);
            }

            groupContainer.Children.Add(textBlock);

            return groupContainer;
        }

        /// <summary>
        /// Adds the selector of channels the action runs on, with three entries in fixed order:
        /// current channel (index 0), all channels (1) and a custom list (2). The SelectionChanged
        /// handler switches on these indices and rewrites sa.ChannelIdList and sa.UseBroadcast; the
        /// custom entry adds a checkable channel tree to inBoxPanel, which RemoveTree takes out
        /// again.
        /// </summary>
        private void AddRunOnCamerasGroupBox(ScenarioAction sa, SecChannel secChannel, CommonConfig config)
        {
            // Run on cameras
            var inBoxPanel = this.CreateGroupContainer(ScenarioControl.RunInChannels, false);

            var chselector = new ComboBox
            {
                Style = StyleDictionary.ComboboxStyle,
                Margin = new Thickness(0, 5, 10, 5),
                Width = 300,
                Height = StyleDictionary.ConfiguratorComponentsHeight,
            };

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var textPanel = new StackPanel();
            var hintRuninChannels = new TextBlock
            {
                Text = ScenarioControl.ActionForCameras,
                Style = StyleDictionary.HintTextBlockStyle
            };

            textPanel.Children.Add(hintRuninChannels);
            textPanel.Children.Add(panel);
            // inBoxPanel now holds the title at index 0 and textPanel at index 1, so a channel
            // tree added later lands at index 2, where RemoveTree looks for it.
            inBoxPanel.Children.Add(textPanel);

            // Reads secChannel.Id here and in the handler, so this group needs a non-null
            // secChannel.
            var textBlockInCurrentChannel = new TextBlock
            {
                Text = secChannel.Id == Guid.Empty
                           ? ScenarioControl.InCurrentChannel
                           : $"{secChannel.Name} {ScenarioControl.InCurrentChannel}",
                Style = StyleDictionary.MainTextBlockStyle
            };
            int inCurrentChannelIndex = chselector.Items.Add(textBlockInCurrentChannel);
            // These initial selections are made before SelectionChanged is subscribed, so they
            // only mirror the model and write nothing back.
            chselector.SelectedIndex = 0;

            if (sa.ChannelIdList.Count == 1 && sa.ChannelIdList[0] == secChannel.Id)
            {
                chselector.SelectedIndex = inCurrentChannelIndex;
            }

            var textBlockInAllChannels = new TextBlock
            {
                Text = ScenarioControl.InAllChannels,
                Style = StyleDictionary.MainTextBlockStyle
            };
            int inAllChannelIndex = chselector.Items.Add(textBlockInAllChannels);
            // Broadcast is applied after the current-channel test, so it takes precedence in the
            // initial selection.
            if (sa.UseBroadcast)
            {
                chselector.SelectedIndex = inAllChannelIndex;
            }

            // Дополнительный список
            var textBlockInCustomsChannels = new TextBlock
            {
                Text = ScenarioControl.InCustomChannels,
                Style = StyleDictionary.MainTextBlockStyle
            };
            int inCustomChannelIndex = chselector.Items.Add(textBlockInCustomsChannels);

            var helpButton = new HelpButton
            {
                HelpText = ScenarioControl.OnlyChannelsAttachedToThisServerHelpNoteText,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed
            };

            panel.Children.Add(chselector);
            panel.Children.Add(helpButton);

            SecServer ownerServer = config.GetServerByChannel(sa.OwnerChannelId);
            // Without a known owner server, ownerServerId is Guid.Empty and the custom tree allows
            // channels of every server.
            Guid ownerServerId = ownerServer?.Id ?? Guid.Empty;
            int serversCount = config.ServersCount;

            // At this point SelectedIndex can only be 0 or 1, so the help note appears here only
            // for broadcast with more than one server; the custom case shows it from the handler.
            if ((chselector.SelectedIndex > 0) && (serversCount > 1))
            {
                // Not only desabled and current camera selected
                helpButton.Visibility = Visibility.Visible;
            }

            chselector.SelectionChanged += (snd, args)
                => {
                       switch (chselector.SelectedIndex)
                       {
                           // Current channel: the list becomes exactly secChannel.Id and broadcast
                           // is turned off.
                           case 0:
                               sa.ChannelIdList.Clear();
                               sa.ChannelIdList.Add(secChannel.Id);
                               sa.UseBroadcast = false;
                               RemoveTree(inBoxPanel);
                               if (serversCount > 1)
                               {
                                   helpButton.Visibility = Visibility.Collapsed;
                               }

                               break;

                           // All channels: the list is emptied and broadcast alone selects the
                           // channels.
                           case 1:
                               sa.ChannelIdList.Clear();
                               sa.UseBroadcast = true;
                               RemoveTree(inBoxPanel);
                               if (serversCount > 1)
                               {
                                   helpButton.Visibility = Visibility.Visible;
                               }

                               break;

                           // Custom: the existing ChannelIdList is kept and shown as checks in a
                           // newly built tree.
                           default:
                               sa.UseBroadcast = false;

                               var tree = new ExtendedTree
                                              {
                                                  Height = 300,
                                                  VerticalAlignment = VerticalAlignment.Top,
                                                  HorizontalAlignment = HorizontalAlignment.Stretch,
                                                  Margin = new Thickness(0, 0, 5, 5)
                                              };

                               var idsAllowedToSelect = new List<Guid>();

                               // A channel can be checked only if it has an owner server that
                               // matches the action's, or the action has no known server; with
                               // servers A and B and an action owned by a channel on A, only A's
                               // channels are selectable.
                               foreach (SecChannel secChannelFromConfig in config.ChannelsConfig.SecChannels)
                               {
                                   var secChannelFromConfigOwnerServerId = config.GetServerByChannel(secChannelFromConfig.Id)?.Id;

                                   if (secChannelFromConfigOwnerServerId != null)
                                   {
                                       if (ownerServerId == secChannelFromConfigOwnerServerId.Value || ownerServerId == Guid.Empty)
                                       {
                                           idsAllowedToSelect.Add(secChannelFromConfig.Id);
                                       }
                                   }
                               }

                               var treeViewBuilder = new CheckableChannelTreeBuilder();
                               treeViewBuilder.BuildChannelsTree(tree, config.ChannelsConfig.RootSecObject, idsAllowedToSelect, true);
                               // Marks the channels already in ChannelIdList before subscribing,
                               // so these initial marks do not pass through the handler.
                               treeViewBuilder.SetCheckedChannelsByGuid(sa.ChannelIdList);

                               treeViewBuilder.CheckedStateChanged += model =>
                               {
                                   // Only channel nodes change the list; other nodes are ignored,
                                   // and an indeterminate IsChecked (null) matches neither branch
                                   // below.
                                   if (model.TreeItemType != TreeItemType.Channel)
                                   {
                                       return;
                                   }

                                   var channelId = model.Description.Id;
                                   var channelIsSelected = sa.ChannelIdList.Contains(channelId);

                                   // The Contains test keeps each channel at most once in the
                                   // list.
                                   if (model.IsChecked == true && !channelIsSelected)
                                   {
                                       // add to selected channels
                                       sa.ChannelIdList.Add(channelId);
                                   }
                                   else if (model.IsChecked == false && channelIsSelected)
                                   {
                                       // remove from selected channels
                                       sa.ChannelIdList.Remove(channelId);
                                   }
                               };

                               inBoxPanel.Children.Add(tree);
                               if (serversCount > 1)
                               {
                                   helpButton.Visibility = Visibility.Visible;
                               }

                               break;
                       }
                   };

            // Custom is chosen after the handler is attached, so the default branch runs and
            // builds the tree at once; a list of two channels, or of one channel other than the
            // current one, opens with the tree shown. An empty list without broadcast stays on
            // index 0 and the list is not touched.
            if (!sa.UseBroadcast)
            {
                if ((sa.ChannelIdList.Count > 1)
                    || ((sa.ChannelIdList.Count == 1) && (sa.ChannelIdList[0] != secChannel.Id)))
                {
                    chselector.SelectedIndex = inCustomChannelIndex;
                }
            }

            this.StackPanelActions.Children.Add(inBoxPanel);
        }

        /// <summary>
        /// Removes the tree only if it sits at index 2, after the title and textPanel; with two or
        /// fewer children there is no tree to remove.
        /// </summary>
        private static void RemoveTree(StackPanel inBoxPanel)
        {
            if (inBoxPanel.Children.Count > 2)
            {
                var tree = inBoxPanel.Children[2] as ExtendedTree;
                if (tree != null)
                {
                    inBoxPanel.Children.Remove(tree);
                }
            }
        }

        /// <summary>
        /// Возвращает <see cref="ComboBoxItem"/> для заполнения <see cref="ComboBox"/>
        /// из значения перечисления <see cref="ScenarioConditionComparison"/>
        /// </summary>
        /// <param name="scenarioConditionComparison">
        /// Перечисление <see cref="ScenarioConditionComparison"/>
        /// </param>
        /// <param name="eventFieldDescription">
        /// Описание свойства события
        /// </param>
        /// <returns>
        /// <see cref="ComboBoxItem"/> для заполнения <see cref="ComboBox"/>,
        /// либо <c>null</c>, если меняемого свойство не допускает выбора 
        /// переданного оператора сравнения.
        /// </returns>
        private ComboBoxItem GetComboBoxItemForScenarioComparison(
            ScenarioConditionComparison scenarioConditionComparison,
            EventFieldDescription eventFieldDescription)
        {
            var isStringOrChar = eventFieldDescription.Type == ArchiveDbDataType.String
                       || eventFieldDescription.Type == ArchiveDbDataType.Char;
            var hasEnum = eventFieldDescription.EnumDescription != null;
            var hasBool = eventFieldDescription.Type == ArchiveDbDataType.Bool;
            var isVideoarchiveZone = eventFieldDescription.Type == ArchiveDbDataType.VideoAnalystZone;
            // Anything that is not text, bool, enum or zone counts as a number, and only numbers
            // get the ordering comparisons; an Int field is offered every comparison except Like,
            // while a Bool field gets only Equal and NotEqual.
            var hasNumber = !isStringOrChar && !hasBool && !hasEnum && !isVideoarchiveZone;
            var isStringOrCharOrBaseArrayType = isStringOrChar;

            switch (scenarioConditionComparison)
            {
                case ScenarioConditionComparison.Less:
                    if (hasNumber)
                    {
                        return new ComboBoxItem { Content = ScenarioControl.ComparisonSmaller };
                    }

                    break;

                case ScenarioConditionComparison.LessOrEqual:
                    if (hasNumber)
                    {
                        return new ComboBoxItem { Content = ScenarioControl.ComparisonSmallerOrEqual };
                    }

                    break;

                // Equal and NotEqual are offered for every field type.
                case ScenarioConditionComparison.Equal:
                    return new ComboBoxItem { Content = ScenarioControl.ComparisonEqual };

                case ScenarioConditionComparison.MoreOrEqual:
                    if (hasNumber)
                    {
                        return new ComboBoxItem { Content = ScenarioControl.ComparsionBiggerOrEqual };
                    }

                    break;

                case ScenarioConditionComparison.More:
                    if (hasNumber)
                    {
                        return new ComboBoxItem { Content = ScenarioControl.ComparisonBigger };
                    }

                    break;

                case ScenarioConditionComparison.NotEqual:
                    return new ComboBoxItem { Content = ScenarioControl.ComparisonNotEqual };

                // Like is offered only for String and Char fields.
                case ScenarioConditionComparison.Like:
                    if (isStringOrCharOrBaseArrayType)
                    {
                        return new ComboBoxItem { Content = ScenarioControl.ComparisonLike };
                    }

                    break;
            }

            // Comparisons not handled above, or not allowed for this type, yield null and are
            // skipped by the caller.
            return null;
        }

        /// <summary>
        /// Fills a combo box with the given objects and puts it in place of the panel's only
        /// editor, so the panel keeps exactly one child; the caller sets the selection and handlers
        /// afterwards.
        /// </summary>
        private ComboBox ConstructComboBox(StackPanel valueSelectorPanel, IEnumerable<object> objectsForInsertingInComboBox)
        {
            var valueBox =
                new ComboBox
                    {
                        Width = 200,
                        Margin = new Thickness(0, 2, 0, 0),
                        Style = StyleDictionary.ComboboxStyle,
                        Height = 36
                    };

            foreach (object option in objectsForInsertingInComboBox)
            {
                valueBox.Items.Add(option);
            }

            valueSelectorPanel.Children.RemoveAt(0);
            valueSelectorPanel.Children.Add(valueBox);
            return valueBox;
        }

        /// <summary>
        /// Adds an empty condition to the model first and then its row; the condition gets the
        /// field's default Value once the user picks an attribute in that row.
        /// </summary>
        private void AddCondition_OnClick(object sender, RoutedEventArgs e)
        {
            if (_vm == null)
            {
                return;
            }

            var sCondition = new ScenarioCondition();

            _vm.ScenarioAction.Conditions.Add(sCondition);

            this.AddCondition(_vm.EventId, _vm.ScenarioAction, sCondition, _vm.CommonConfig);
            this.UpdateConditionsHeader(_vm.ScenarioAction);
        }
    }
}
