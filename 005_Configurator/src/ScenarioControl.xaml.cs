/*
 * Edits the actions a channel runs when an event fires. For each action it also edits the
 * conditions on event fields, the target channels, the run limits and any settings of its own.
 * Initialize fills the event list from the plugin event descriptions and the action picker from
 * the given descriptions. Selecting an event rebuilds lbActionsList from EventHandlers, a map the
 * caller owns that every handler here edits in place. AddAction builds one tree per ScenarioAction
 * and AddCondition builds one row per ScenarioCondition, and their lambdas write each edit
 * straight back into those objects. ChannelId, EventHandlers and CommonCfg are read without null
 * checks, so they must be set before an event is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.GUI;
using Gardalor.Scenario;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving;
using Gardalor.Action_;
using ScenarioControlStrings = Localization.Strings.Configurator.ScenarioControl;
using ChannelSettingsEditorStrings = Localization.Strings.Configurator.ChannelSettingsEditor;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for ScenarioControl.xaml
    /// </summary>
    public partial class ScenarioControl : UserControl
    {
        /// <summary>
        /// Backing field of CommonCfg, read directly by AddCondition and AddAction to look up
        /// channels, servers and video analyst zones.
        /// </summary>
        private CommonConfig _cmnConf;

        public ScenarioControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Channel whose scenario is being edited. Guid.Empty picks the security-object error text
        /// in AddCondition and the plain "current channel" caption in AddAction. bAddAction_Click
        /// makes it the owner and first target of every new action.
        /// </summary>
        public Guid ChannelId { get; set; }

        /// <summary>
        /// Maps an event GUID to the actions run for that event, in order. For the selected event,
        /// the list order must match the order of the ScrollViewers in lbActionsList: the move and
        /// delete buttons locate an action by its UI position and edit this list at the same index.
        /// </summary>
        public Dictionary<Guid, List<ScenarioAction>> EventHandlers { get; set; }

        /// <summary>
        /// Same object as _cmnConf; code in this class uses either name.
        /// </summary>
        public CommonConfig CommonCfg
        {
            get { return _cmnConf; }
            set { _cmnConf = value; }
        }

        /// <summary>
        /// Items are only appended, never cleared, so a second call would list every event and
        /// action twice. Call once, after EventHandlers and CommonCfg are set.
        /// </summary>
        public void Initialize(IEnumerable<ActionDescription> actions)
        {
            // Events with no GUI name, or flagged NotUseInScenarios, never show up in the list and
            // so can never get actions here.
            foreach (EventDescription ed in PluginManager.Instance.EventDescriptions.Values)
            {
                if (!String.IsNullOrEmpty(ed.GUIName) && !ed.NotUseInScenarios)
                {
                    // The Tag holds the event GUID, which lbEvents_SelectionChanged,
                    // bAddAction_Click and SwapActions read back from the selected item.
                    var lbi = new ListBoxItem { Content = ed.GUIName, Margin = new Thickness(0, 0, 4, 0), Tag = ed.GUID };
                    lbEvents.Items.Add(lbi);
                }
            }

            foreach (ActionDescription d in actions)
            {
                // The Tag holds the action's Type, which bAddAction_Click passes to
                // Activator.CreateInstance.
                var cbi = new ListBoxItem { Content = d.GUIName, Tag = d.ActionType };
                cbActionsBox.Items.Add(cbi);
            }
            // Preselects the first action type so the add button works without the user first
            // choosing one.
            cbActionsBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Clearing the selection raises lbEvents_SelectionChanged with no added items, which
        /// leaves both action panels hidden.
        /// </summary>
        public void ResetSelection()
        {
            lbEvents.SelectedIndex = -1;
        }

        /// <summary>
        /// Rebuilds the right-hand side for the newly selected event: either the warning panel or
        /// the list of its actions, one tree per action built by AddAction.
        /// </summary>
        private void lbEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both panels are hidden first, so an empty selection (for example from
            // ResetSelection) returns with nothing shown.
            gActionsWarningPanel.Visibility = Visibility.Hidden;
            gActionsPanel.Visibility = Visibility.Hidden;

            if (e.AddedItems.Count == 0)
            {
                return;
            } 

            gActionsPanel.Visibility = Visibility.Visible;
            Guid gEventId = (Guid)((e.AddedItems[0] as ListBoxItem).Tag);

            // Removes the trees of the previous event; AddAction only appends, so without this the
            // old event's actions would remain listed.
            lbActionsList.Items.Clear();

            // These two event ids get no action editor unless MotionStartEndEventEnabled is set on
            // the current channel. The warning panel is shown instead. When ChannelId does not
            // resolve to a channel, the action editor is shown.
            if (new[] { new Guid("EB0BB455-B85F-4AC4-851F-F30A11797579"), new Guid("E4B1F78D-35D6-4092-9FD8-72E66DE82E01") }.Contains(gEventId) && CommonCfg.ChannelsConfig.GetChannel(ChannelId)?.MotionStartEndEventEnabled == false)
            {
                gActionsPanel.Visibility = Visibility.Hidden;
                gActionsWarningPanel.Visibility = Visibility.Visible;
                return;
            }

            // An event with no entry yet shows an empty list; bAddAction_Click creates the entry
            // when the first action is added.
            List<ScenarioAction> scenarioActions;
            if (EventHandlers.TryGetValue(gEventId, out scenarioActions))
            {
                // Only the first action (i == 0) is created selected, so its root item starts
                // selected and its delete and move buttons are the ones shown.
                int i = 0;
                foreach (ScenarioAction sAction in scenarioActions)
                {
                    // The display name comes from ServerActionTypes, keyed by the GUID of the
                    // action's runtime type; a type missing from that map makes the indexer throw.
                    AddAction(gEventId,
                              PluginManager.Instance.ServerActionTypes[sAction.Action.GetType().GUID].GUIName,
                              sAction,
                              i == 0);
                    ++i;
                }
            }
        }

        /// <summary>
        /// Builds one condition row under parentConditionItem with three columns (event field,
        /// comparison, value) plus a delete button. Field indices below 4 are never offered. Fields
        /// are also skipped when they have no GUI name, when they are image or date-time fields, or
        /// when they are video analyst object lists whose owner channel is missing or has no zones
        /// for the field's analyst GUID.
        /// </summary>
        private void AddCondition(TreeViewItem parentConditionItem, Guid eventId, ScenarioAction sAction, ScenarioCondition sCondition)
        {
            TreeViewItem newConditionSettingsItem = new TreeViewItem { Margin = new Thickness(0, 0, 0, 4), Focusable = false };
            WrapPanel newConditionSettingsPanel = new WrapPanel();

            StackPanel lblEventAttrPanel = new StackPanel();
            TextBlock attrEventNameTextBox = new TextBlock { Text = ScenarioControlStrings.EventAttribute };
            TextBlock attrComparisonTextBox = new TextBlock { Text = ScenarioControlStrings.Comparison };
            ComboBox comboFieldsBox = new ComboBox { Margin = new Thickness(0, 2, 0, 0) };
            // Combo position of the stored field; it stays -1 when the field in
            // sCondition.FieldOrderNum is not among those offered.
            int selectedItemNum = -1;
            for (int i = 4; i < PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Count; i++)
            {
                EventFieldDescription field = PluginManager.Instance.EventDescriptions[eventId].FieldsDescription[i];
                ArchiveDbDataType fieldType = field.Type;
                string fieldName = field.GUIName;
                if (!string.IsNullOrEmpty(fieldName) &&
                    fieldType != ArchiveDbDataType.Image &&
                    fieldType != ArchiveDbDataType.DateTime &&
                    !(fieldType == ArchiveDbDataType.VideoAnalystObjectsList &&
                    (field.GuidDescriptionForVideoAnalystGuid == Guid.Empty ||
                     _cmnConf.ChannelsConfig.GetChannel(sAction.OwnerChannelId) == null || 
                     !_cmnConf.GetVideoAnalystZones(sAction.OwnerChannelId, field.GuidDescriptionForVideoAnalystGuid).Any())
                    ))
                {
                    // The Tag holds the field index i, not the combo position. For example, if
                    // fields 4 and 6 are offered and FieldOrderNum is 6, then j is 1 and
                    // selectedItemNum becomes 1.
                    int j = comboFieldsBox.Items.Add(new ComboBoxItem { Content = fieldName, Tag = i });
                    if (i == sCondition.FieldOrderNum)
                    {
                        selectedItemNum = j;
                    }
                }
            }

            // When no field qualifies, a red message is shown instead of an editor. Items.Clear
            // removes every row already under the parent, so only this message remains there.
            if (comboFieldsBox.Items.Count == 0)
            {
                // A non-empty ChannelId selects the channel wording of the message, otherwise the
                // security-object wording.
                var errMsgForAddCondition = (ChannelId != Guid.Empty)
                                               ? ScenarioControlStrings.ErrorWhenAddConditionForChannel
                                               : ScenarioControlStrings.ErrorWhenAddConditionForSecObject;
                var lblNoAvailableConditions = new TextBlock
                    {
                        Margin = new Thickness(0, 2, 0, 0),
                        Text = errMsgForAddCondition,
                        Foreground = Brushes.Red
                    };
                lblEventAttrPanel.Children.Add(lblNoAvailableConditions);
                newConditionSettingsPanel.Children.Add(lblEventAttrPanel);
                newConditionSettingsItem.Header = newConditionSettingsPanel;
                parentConditionItem.Items.Clear();
                parentConditionItem.Items.Add(newConditionSettingsItem);
                parentConditionItem.IsExpanded = true;
                return;
            }

            ComboBox comboCompareBox = new ComboBox();

            var compareTypeSaPanel = new StackPanel();
            // подбираем контрол для задания значения параметра
            StackPanel valueSelectorPanel = new StackPanel();
            // valueSelectorPanel always holds exactly one child at index 0, and the field handler
            // swaps it for the editor matching the field's type. This TextBox is only the
            // placeholder shown until a field is selected.
            var valueTextBox = new TextBox { Width = 80, Margin = new Thickness(0, 2, 0, 0) };
            valueSelectorPanel.Children.Add(valueTextBox);

            // Runs when the user picks a field and also when the last line of AddCondition sets
            // SelectedIndex. An empty RemovedItems means a first selection, so the stored value is
            // loaded into the editor. A non-empty RemovedItems means the user switched fields, so
            // the editor starts blank.
            comboFieldsBox.SelectionChanged += (s, a) =>
            {
                if (a.AddedItems == null || a.AddedItems.Count == 0)
                {
                    return;
                }
                    
                // выбранный пользователем параметр события
                var eventFieldNumber = (int) ((ComboBoxItem) a.AddedItems[0]).Tag;
                // eventFieldNumber is the field index from the Tag, so it indexes
                // FieldsDescription directly.
                var eventDescription = PluginManager.Instance.EventDescriptions[eventId];
                var fieldDescription = eventDescription.FieldsDescription[eventFieldNumber];
                ArchiveDbDataType fieldType = fieldDescription.Type;

                #region выбор соответствующего типу значения контрола для задания значения параметра

                // A new condition, or one switched to another field, takes the field's default
                // value, so the editors below have something to show.
                if (sCondition.Value == null || (a.RemovedItems != null && a.RemovedItems.Count > 0))
                {
                    sCondition.Value = fieldDescription.DefaultValue;
                }

                bool isEnum = eventDescription.FieldsDescription[eventFieldNumber].EnumDescription != null;
                bool isBool = fieldType == ArchiveDbDataType.Bool;

                // ConstructComboBox always builds a new combo, so no handlers from an earlier
                // field stay on it. An existing condition's zone is found by comparing each zone
                // Id with the stored value, cast to Guid.
                if (fieldType == ArchiveDbDataType.VideoAnalystObjectsList)
                {
                    var zones = _cmnConf.GetVideoAnalystZones(sAction.OwnerChannelId, fieldDescription.GuidDescriptionForVideoAnalystGuid);

                    var valueBox = ConstructComboBox(valueSelectorPanel, zones);

                    if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                    {
                        foreach (var item in valueBox.Items)
                        {
                            var zone = item as VideoAnalystZone;
                            if (zone != null && zone.Id == (Guid)sCondition.Value)
                            {
                                valueBox.SelectedValue = item;
                            }
                        }
                    }
                    else
                    {
                        valueBox.SelectedIndex = -1;
                    }

                    // Stores only the zone Id. A selection that is not a VideoAnalystZone leaves
                    // the previous value in place.
                    valueBox.SelectionChanged += (snd, args) =>
                    {
                        var zone = valueBox.SelectedValue as VideoAnalystZone;
                        if (zone != null)
                        {
                            sCondition.Value = zone.Id;
                        }
                    };
                }
                else if (isEnum)
                {
                    // Enum values are listed with localized names; the condition stores the
                    // IntValue, and on load the stored value is cast to int to find the matching
                    // item.
                    var enumItemList = EnumDescriptionUtils.GetEnumDescriptionsListFromType(
                        eventDescription.FieldsDescription[eventFieldNumber].EnumDescription,
                        PluginManager.Instance.GetLocalizationManager());

                    var valueBox = ConstructComboBox(valueSelectorPanel, enumItemList);
                    if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                    {
                        foreach (EnumDescriptionWithIntValue item in valueBox.Items)
                        {
                            if (item.IntValue == (int)sCondition.Value)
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
                        var enumItem = valueBox.SelectedValue as EnumDescriptionWithIntValue;
                        if (enumItem != null)
                        {
                            sCondition.Value = enumItem.IntValue;
                        }
                    };
                }
                // для булевских выбираем ComboBox
                else if (isBool)
                {
                    // Index 0 of this combo is No and index 1 is Yes. A ComboBox already in the
                    // panel is reused instead of creating a new one.
                    ComboBox valueBox;
                    if (!(valueSelectorPanel.Children[0] is ComboBox))
                    {
                        valueBox = new ComboBox { Width = 80, Margin = new Thickness(0, 2, 0, 0) };
                        valueBox.Items.Add(ScenarioControlStrings.NoValue);
                        valueBox.Items.Add(ScenarioControlStrings.YesValue);
                        valueSelectorPanel.Children.RemoveAt(0);
                        valueSelectorPanel.Children.Add(valueBox);
                    }
                    else
                    {
                        valueBox = valueSelectorPanel.Children[0] as ComboBox;
                    }

                    if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                    {
                        // A stored true selects index 1 and false selects index 0, so the stored
                        // value must be a bool for this cast.
                        bool cond = (bool)sCondition.Value;
                        valueBox.SelectedIndex = cond ? 1 : 0;
                    }
                    else
                    {
                        valueBox.SelectedIndex = -1;
                    }

                    // Writes true when index 1 is selected and false when index 0 is selected.
                    valueBox.SelectionChanged += (snd, args) =>
                    {
                        sCondition.Value = (valueBox.SelectedIndex != 0);
                    };
                }
                else
                {
                    // Integer and decimal fields share one TextBox editor; the branches below
                    // differ only in how the stored value is shown and how the text is parsed
                    // back.
                    var txtBoxType =
                        fieldType == ArchiveDbDataType.BigInt
                        || fieldType == ArchiveDbDataType.Decimal
                        || fieldType == ArchiveDbDataType.Int;

                    var textPartType = fieldType == ArchiveDbDataType.NChar || fieldType == ArchiveDbDataType.NVarChar;

                    // для строковых, числовых выбираем TextBox
                    if (txtBoxType || textPartType)
                    {
                        TextBox valueBox;

                        // TextBox
                        if (!(valueSelectorPanel.Children[0] is TextBox))
                        {
                            valueBox = new TextBox { Width = 80, Margin = new Thickness(0, 2, 0, 0) };
                            valueSelectorPanel.Children.RemoveAt(0);
                            valueSelectorPanel.Children.Add(valueBox);
                        }
                        else
                        {
                            valueBox = valueSelectorPanel.Children[0] as TextBox;
                        }

                        // Each branch sets Text before attaching its TextChanged handler, so
                        // loading a stored value does not write it back.
                        if (fieldType == ArchiveDbDataType.NChar)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                            {
                                valueBox.Text = sCondition.Value as string;
                            }
                            else
                            {
                                valueBox.Text = String.Empty;
                            }

                            valueBox.TextChanged +=
                                (snd, args) => { sCondition.Value = valueBox.Text; };
                        }
                        else if (fieldType == ArchiveDbDataType.NVarChar)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                            {
                                // A stored NVarChar value may be a string or a char array; the
                                // array form is turned into a string for display.
                                valueBox.Text = sCondition.Value as string ?? new String(sCondition.Value as char[]);
                            }
                            else
                            {
                                valueBox.Text = String.Empty;
                            }

                            valueBox.TextChanged +=
                                (snd, args) => { sCondition.Value = valueBox.Text; };
                        }
                        else if (fieldType == ArchiveDbDataType.Int)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = String.Empty;
                            }

                            valueBox.TextChanged +=
                                (snd, args) =>
                                {
                                    int parsedValue;
                                    // Text that does not parse, such as an empty box or "12a",
                                    // leaves the last valid value in the condition.
                                    if (Int32.TryParse(valueBox.Text, out parsedValue))
                                    {
                                        sCondition.Value = parsedValue;
                                    }
                                };
                        }
                        else if (fieldType == ArchiveDbDataType.BigInt)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = String.Empty;
                            }

                            valueBox.TextChanged +=
                                (snd, args) =>
                                {
                                    Int64 parsedValue;
                                    if (Int64.TryParse(valueBox.Text, out parsedValue))
                                    {
                                        sCondition.Value = parsedValue;
                                    }
                                };
                        }
                        else if (fieldType == ArchiveDbDataType.Decimal)
                        {
                            if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                            {
                                valueBox.Text = sCondition.Value.ToString();
                            }
                            else
                            {
                                valueBox.Text = String.Empty;
                            }

                            valueBox.TextChanged +=
                                (snd, args) =>
                                {
                                    double parsedValue;
                                    // Decimal fields are parsed as double and stored as a double.
                                    if (Double.TryParse(valueBox.Text, out parsedValue))
                                    {
                                        sCondition.Value = parsedValue;
                                    }
                                };
                        }
                    }
                    else if (fieldType == ArchiveDbDataType.DateTime)
                    {
                        // The condition stores its time in UTC and the picker shows local time; a
                        // new or switched field starts at the current UTC time.
                        DateTimePicker dtPicker;
                        if (!(valueSelectorPanel.Children[0] is DateTimePicker))
                        {
                            // DateTimePicker
                            dtPicker = new DateTimePicker
                            {
                                Margin = new Thickness(0, 2, 0, 0),
                                BorderThickness = new Thickness(1),
                                BorderBrush = SystemColors.ControlDarkBrush,
                            };
                            valueSelectorPanel.Children.RemoveAt(0);
                            valueSelectorPanel.Children.Add(dtPicker);
                        }
                        else
                        {
                            dtPicker = valueSelectorPanel.Children[0] as DateTimePicker;
                        }

                        if ((a.RemovedItems == null || a.RemovedItems.Count == 0) && (sCondition.Value != null))
                        {
                            dtPicker.Value = ((DateTime)sCondition.Value).ToLocalTime();
                        }
                        else
                        {
                            dtPicker.Value = DateTime.UtcNow;
                        }

                        // Converts the picked time back to UTC; Value.Value expects the picker
                        // never to report a null value.
                        dtPicker.ValueChanged +=
                            (snd, args) => { sCondition.Value = dtPicker.Value.Value.ToUniversalTime(); };
                    }
                }
                #endregion

                #region установка доступных вариантов для ComboBox со способом сравнения
                // Fields that allow only exact matches hide the comparison column and force Equal,
                // whatever was stored before.
                if (!fieldDescription.OnlyExactEqualityComparer)
                {
                    comboCompareBox.Visibility = Visibility.Visible;
                    attrComparisonTextBox.Visibility = Visibility.Visible;
                }
                else
                {
                    comboCompareBox.Visibility = Visibility.Hidden;
                    attrComparisonTextBox.Visibility = Visibility.Hidden;
                    sCondition.Comparison = ScenarioConditionComparison.Equal;
                }

                // The list is rebuilt for each field because the allowed comparisons depend on the
                // field's type. For example, a Bool field gets only Equal and NotEqual, at
                // positions 0 and 1.
                comboCompareBox.Items.Clear();
                // заполняем ComboBox для выбора типа сравнения значения
                foreach (ScenarioConditionComparison condition in Enum.GetValues(typeof(ScenarioConditionComparison)))
                {
                    // A null result means the comparison does not apply to this field type, so it
                    // is left out.
                    ComboBoxItem cbi = GetComboBoxItemForScenarioComparison(condition, fieldDescription);
                    if (cbi == null)
                    {
                        continue;
                    }
                    cbi.Tag = condition;
                    int itemIndex = comboCompareBox.Items.Add(cbi);
                    // Selects the stored comparison. If that comparison was filtered out for the
                    // new field, nothing is selected and sCondition.Comparison keeps its old
                    // value.
                    if (sCondition.Comparison == condition)
                    {
                        comboCompareBox.SelectedIndex = itemIndex;
                    }
                }

                #endregion

                // The field number is stored last, after the value and comparison for that field
                // have been set.
                sCondition.FieldOrderNum = eventFieldNumber;
            };

            // Setting SelectedIndex inside the field handler also fires this handler, which then
            // writes back the same comparison.
            comboCompareBox.SelectionChanged += (s, a) =>
            {
                if (a.AddedItems == null || a.AddedItems.Count == 0)
                {
                    return;
                }

                sCondition.Comparison =
                    (ScenarioConditionComparison)(a.AddedItems[0] as ComboBoxItem).Tag;
            };

            // Layout of the row: field label and combo, then comparison label and combo, then
            // value label and editor, then the delete button.
            lblEventAttrPanel.Children.Add(attrEventNameTextBox);
            lblEventAttrPanel.Children.Add(comboFieldsBox);
            newConditionSettingsPanel.Children.Add(lblEventAttrPanel);

            lblEventAttrPanel.Margin = new Thickness(8, 0, 8, 0);
            comboCompareBox.Margin = new Thickness(0, 2, 0, 0);

            compareTypeSaPanel.Children.Add(attrComparisonTextBox);
            compareTypeSaPanel.Children.Add(comboCompareBox);
            newConditionSettingsPanel.Children.Add(compareTypeSaPanel);

            // The variable is reused for the value column; the field column built above is already
            // attached to the row.
            lblEventAttrPanel = new StackPanel { Margin = new Thickness(8, 0, 0, 0) };
            attrEventNameTextBox = new TextBlock { Text = ScenarioControlStrings.Value };
            lblEventAttrPanel.Children.Add(attrEventNameTextBox);
            lblEventAttrPanel.Children.Add(valueSelectorPanel);

            //Внешняя обертка для параметра установки значения параметра события
            newConditionSettingsPanel.Children.Add(lblEventAttrPanel);

            //Панель добавления/удаления условия
            var removeConditionButton = new Button();
            var imgDelete = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.ico")) };
            removeConditionButton.Width = 20;
            removeConditionButton.Height = 20;
            removeConditionButton.Margin = new Thickness(4, 16, 4, 0);
            removeConditionButton.ToolTip = ScenarioControlStrings.DeleteConditionHint;
            removeConditionButton.Content = imgDelete;
            // Removes the condition from both the model and the tree, so nothing else needs
            // updating.
            removeConditionButton.Click += (s, a) =>
            {
                sAction.Conditions.Remove(sCondition);
                parentConditionItem.Items.Remove(newConditionSettingsItem);
            };
            newConditionSettingsPanel.Children.Add(removeConditionButton);

            newConditionSettingsItem.Header = newConditionSettingsPanel;
            parentConditionItem.Items.Add(newConditionSettingsItem);
            parentConditionItem.IsExpanded = true;

            // Set last so the field handler finds every control already in place. A value of -1
            // raises no selection change, so a condition whose stored field is not offered keeps
            // its data until the user picks a field.
            comboFieldsBox.SelectedIndex = selectedItemNum;
        }

        /// <summary>
        /// Fills a new combo with the given objects and swaps it into the single child slot of
        /// valueSelectorPanel. The panel must already hold a child, or RemoveAt(0) throws.
        /// </summary>
        private static ComboBox ConstructComboBox(StackPanel valueSelectorPanel, IEnumerable<object> objectsForInsertingInComboBox)
        {
            var valueBox = new ComboBox
            {
                MaxWidth = 150,
                Margin = new Thickness(0, 2, 0, 0)
            };
            foreach (var objectForInsertingInComboBox in objectsForInsertingInComboBox)
            {
                valueBox.Items.Add(objectForInsertingInComboBox);
            }
            valueSelectorPanel.Children.RemoveAt(0);
            valueSelectorPanel.Children.Add(valueBox);
            return valueBox;
        }

        /// <summary>
        /// Returns the list item for one comparison, or null when that comparison does not apply to
        /// the field. Equal and NotEqual apply to every field. The ordered comparisons apply only
        /// to numeric fields, which here means any field that is not a string, bool, enum or video
        /// analyst list. Like applies only to NChar and NVarChar.
        /// </summary>
        private ComboBoxItem GetComboBoxItemForScenarioComparison(ScenarioConditionComparison scenarioConditionComparison, EventFieldDescription eventFieldDescription)
        {
            var isStr = eventFieldDescription.Type == ArchiveDbDataType.NChar || eventFieldDescription.Type == ArchiveDbDataType.NVarChar;
            var isEnum = eventFieldDescription.EnumDescription != null;
            var isBool = eventFieldDescription.Type == ArchiveDbDataType.Bool;
            var isVector = eventFieldDescription.Type == ArchiveDbDataType.VideoAnalystObjectsList;
            // For example, an Int field passes none of the other tests, so it is numeric and gets
            // all comparisons except Like. An NVarChar field gets Equal, NotEqual and Like.
            var isNum = !isStr && !isBool && !isEnum && !isVector;

            var isPartial = isStr;

            switch (scenarioConditionComparison)
            {
                case ScenarioConditionComparison.Smaller:
                    if (isNum)
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonSmaller };
                    break;

                case ScenarioConditionComparison.SmallerOrEqual:
                    if (isNum)
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonSmallerOrEqual };
                    break;

                case ScenarioConditionComparison.Equal:
                    return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonEqual };

                case ScenarioConditionComparison.BiggerOrEqual:
                    if (isNum)
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparsionBiggerOrEqual };
                    break;

                case ScenarioConditionComparison.Bigger:
                    if (isNum)
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonBigger };
                    break;

                case ScenarioConditionComparison.NotEqual:
                    {
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonNotEqual };
                    }

                case ScenarioConditionComparison.Like:
                    if (isPartial)
                        return new ComboBoxItem { Content = ScenarioControlStrings.ComparisonLike };
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds the UI for one action and appends it to lbActionsList: a ScrollViewer holding a
        /// TreeView with one root item. The root header is a WrapPanel holding the name label,
        /// delete, move-up and move-down buttons, in that order, and the selection handler depends
        /// on those positions. Under the root go an optional Conditions node and a settings node
        /// holding the channel selector, the run limits and any settings GUI of the action itself.
        /// The caller must keep the EventHandlers list in the same order.
        /// </summary>
        private void AddAction(Guid eventId, string actionName, ScenarioAction sa, bool isSelected)
        {
            // The action is given a host built for ChannelId before its settings GUI is requested
            // further down.
            sa.Action.Initialize(ActionHostFactory.Create(ChannelId)); 

            var treeScrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                MaxHeight = 400
            };

            TreeView treeView = new TreeView
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0)
            };

            // Only one action at a time shows its buttons. Selecting anything in one tree
            // deselects the roots and children of every other tree and hides their buttons. This
            // tree's buttons are shown only when its root item, not a child, is the selected one.
            treeView.SelectedItemChanged += (snd, a) =>
            {
                if (a.NewValue == null)
                {
                    return;
                }

                //сворачиваем все параметры у всех элементов кроме текущего
                foreach (ScrollViewer sv in lbActionsList.Items)
                {
                    if (sv.Content as TreeView == snd) 
                        continue;

                    var tviRoot = (sv.Content as TreeView).Items[0] as TreeViewItem;
                    tviRoot.IsSelected = false;
                    var parentHeaderPanel = tviRoot.Header as WrapPanel;
                    parentHeaderPanel.Children[1].Visibility = Visibility.Hidden;
                    parentHeaderPanel.Children[2].Visibility = Visibility.Hidden;
                    parentHeaderPanel.Children[3].Visibility = Visibility.Hidden;
                    foreach (TreeViewItem tvi in tviRoot.Items)
                        tvi.IsSelected = false;
                }

                var tree = (TreeView)snd;

                var parentTreeViewItemActionHeader = (tree.Items[0] as TreeViewItem).Header as WrapPanel;
                var elements = parentTreeViewItemActionHeader.Children;

                if (!(tree.Items[0] as TreeViewItem).IsSelected)
                {
                    elements[1].Visibility = Visibility.Hidden; //Delete
                    elements[2].Visibility = Visibility.Hidden; //Move up
                    elements[3].Visibility = Visibility.Hidden; //Move down

                }
                else
                {
                    elements[1].Visibility = Visibility.Visible; //Delete
                    elements[2].Visibility = Visibility.Visible; //Move up
                    elements[3].Visibility = Visibility.Visible; //Move down
                }
            };

            // isSelected is true for the first action of a loaded event and for a newly added
            // action.
            var tviEventActionRoot = new TreeViewItem
            {
                IsSelected = isSelected
            };

            var tviEventActionHeader = new WrapPanel();
            var actionNameLabel = new Label { Content = actionName };
            tviEventActionHeader.Children.Add(actionNameLabel);

            var deleteAction = new Button { Visibility = Visibility.Hidden };
            var imgActionDelete = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.ico")) };
            deleteAction.Width = 20;
            deleteAction.Height = 20;
            deleteAction.Margin = new Thickness(4, 0, 0, 0);
            deleteAction.ToolTip = ScenarioControlStrings.DeleteActionHint;
            deleteAction.Content = imgActionDelete;
            // Deleting removes the action from the event's list and its tree from lbActionsList,
            // keeping the two lists in the same order.
            deleteAction.Click += (sn, arg) =>
            {
                List<ScenarioAction> osas;
                if (EventHandlers.TryGetValue(eventId, out osas))
                {
                    osas.Remove(sa);
                }
                lbActionsList.Items.Remove(treeScrollViewer);
            };
            tviEventActionHeader.Children.Add(deleteAction);

            var moveUp = new Button { Visibility = Visibility.Hidden };
            var imgActionMoveUp = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/Arr1_up.jpg")) };
            moveUp.Width = 20;
            moveUp.Height = 20;
            moveUp.Margin = new Thickness(4, 0, 0, 0);
            moveUp.ToolTip = ScenarioControlStrings.MoveUp;
            moveUp.Content = imgActionMoveUp;
            // The index is the tree's current position in lbActionsList, so it stays correct after
            // earlier moves or deletes. The first item cannot move up.
            moveUp.Click += (sn, arg) =>
            {
                int i = lbActionsList.Items.IndexOf(treeScrollViewer);
                if (i == 0)
                    return;
                SwapActions(i, i - 1);
            };
            tviEventActionHeader.Children.Add(moveUp);

            var moveDown = new Button { Visibility = Visibility.Hidden };
            var imgActionMoveDown = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/Arr1_down.jpg")) };
            moveDown.Width = 20;
            moveDown.Height = 20;
            moveDown.Margin = new Thickness(4, 0, 0, 0);
            moveDown.ToolTip = ScenarioControlStrings.MoveDown;
            moveDown.Content = imgActionMoveDown;
            // The last item cannot move down; SwapActions moves the model entry and the tree
            // together.
            moveDown.Click += (sn, arg) =>
            {
                int i = lbActionsList.Items.IndexOf(treeScrollViewer);
                if (i == (lbActionsList.Items.Count - 1))
                    return;
                SwapActions(i, i + 1);
            };
            tviEventActionHeader.Children.Add(moveDown);

            tviEventActionRoot.Header = tviEventActionHeader;

            TreeViewItem tviSettings;

            // Push actions get a settings header that also has a help button; all other actions
            // get a plain label.
            if (sa.Action is MobilePushServiceAction)
            {
                tviSettings = CreatePushActionTreeViewItem();
            }
            else
            {
                tviSettings = CreateCommonTreeViewItem();
            }

            //добавляем условия 4 и выше по условию
            if (PluginManager.Instance.EventDescriptions[eventId].FieldsDescription.Count > 4)
            {
                // A Conditions node is added only when some field at index 4 or above has a GUI
                // name and is not an image. This test is looser than the filter in AddCondition,
                // which also drops date-time fields and lists without zones, so AddCondition may
                // still show its no-fields message.
                var hasEventFieldDescriptionsWithConditions = false;

                int counter = 0;
                foreach (var fieldDescriptions in PluginManager.Instance
                                                                   .EventDescriptions[eventId].FieldsDescription.Values)
                {
                    // counter counts every field in enumeration order, including the first four,
                    // so counter++ >= 4 skips exactly those four.
                    if ((counter++ >= 4) && !string.IsNullOrEmpty(fieldDescriptions.GUIName) &&
                        fieldDescriptions.Type != ArchiveDbDataType.Image)
                    {
                        hasEventFieldDescriptionsWithConditions = true;
                        break;
                    }
                }

                if (hasEventFieldDescriptionsWithConditions)
                {
                    var conditionItem = new TreeViewItem();
                    var conditionHeaderPanel = new WrapPanel();
                    var lblHeaderCondition = new Label { Content = ScenarioControlStrings.Conditions };

                    var addConditionButton = new Button();
                    var imgConditionAdd = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/add.ico")) };
                    addConditionButton.Width = 20;
                    addConditionButton.Height = 20;
                    addConditionButton.Margin = new Thickness(2);
                    addConditionButton.ToolTip = ScenarioControlStrings.AddConditionHint;
                    addConditionButton.Content = imgConditionAdd;
                    // The new condition is added to the action's model before its row is built;
                    // removing the row later removes it from the model again.
                    addConditionButton.Click += (snd, args) =>
                    {
                        var newSCond = new ScenarioCondition();
                        sa.Conditions.Add(newSCond);
                        AddCondition(conditionItem, eventId, sa, newSCond);
                    };

                    conditionHeaderPanel.Children.Add(lblHeaderCondition);
                    conditionHeaderPanel.Children.Add(addConditionButton);
                    conditionItem.Header = conditionHeaderPanel;
                    tviEventActionRoot.Items.Add(conditionItem);

                    // Builds a row for every condition the action already holds.
                    foreach (ScenarioCondition sCondition in sa.Conditions)
                    {
                        AddCondition(conditionItem, eventId, sa, sCondition);
                    }
                }
            }

            // Only actions that depend on a channel get the channel selector. Item 0 is the
            // current channel only, item 1 is every channel (broadcast), and item 2 is a chosen
            // set of channels edited in a check tree.
            if (!sa.Action.IsChannelIndependent)
            {
                var newTreeViewItemCamSelector = new TreeViewItem { Focusable = false };

                var groupBox = new GroupBox { Header = ScenarioControlStrings.RunInChannels };
                StackPanel inBoxPanel = new StackPanel();
                ComboBox channelSelector = new ComboBox();
                channelSelector.Margin = new Thickness(5);

                StackPanel channelSelectorPanel = new StackPanel();
                channelSelectorPanel.Orientation = Orientation.Horizontal;

                inBoxPanel.Children.Add(channelSelectorPanel);

                // With a non-empty ChannelId, the channel must exist in ChannelsConfig, because
                // its Name is read without a null check.
                TextBlock curChNameTextBlock = new TextBlock
                {
                    Text = ChannelId == Guid.Empty
                               ? ScenarioControlStrings.InCurrentChannel
                               : (_cmnConf.ChannelsConfig.GetChannel(ChannelId).Name + " " + ScenarioControlStrings.InCurrentChannel)
                };
                int newItemIndex = channelSelector.Items.Add(curChNameTextBlock);
                // Item 0 starts selected only when the sole target is ChannelId.
                if (sa.ChannelIdList.Count == 1 && sa.ChannelIdList[0] == ChannelId)
                {
                    channelSelector.SelectedIndex = newItemIndex;
                }

                curChNameTextBlock = new TextBlock { Text = ScenarioControlStrings.InAllChannels };
                newItemIndex = channelSelector.Items.Add(curChNameTextBlock);
                // Broadcast wins over item 0: when UseBroadcast is set, item 1 is selected.
                if (sa.UseBroadcast)
                {
                    channelSelector.SelectedIndex = newItemIndex;
                }

                curChNameTextBlock = new TextBlock { Text = ScenarioControlStrings.InCustomChannels };
                newItemIndex = channelSelector.Items.Add(curChNameTextBlock);

                HelpButtonControl help = new HelpButtonControl()
                {
                    ToolTipText = ScenarioControlStrings.OnlyChannelsAttachedToThisServerHelpNoteText,
                    ToolTipCaption = ScenarioControlStrings.OnlyChannelsAttachedToThisServerHelpNoteTitle,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Visibility = System.Windows.Visibility.Hidden
                };

                channelSelectorPanel.Children.Add(channelSelector);
                channelSelectorPanel.Children.Add(help);

                // Custom targets are limited to channels on the same server as the owner channel.
                // If the owner channel has no server, the id is Guid.Empty, and every channel then
                // fails the server checks below.
                var currentServer = _cmnConf.GetServerByChannel(sa.OwnerChannelId);
                Guid ownerServerId = currentServer != null ? currentServer.Id : Guid.Empty;

                int serversCount = _cmnConf.ServersCount;

                // At this point only items 0 or 1 can be selected, so an index above 0 means
                // broadcast. The help note about this server's channels is shown only when more
                // than one server exists.
                if (channelSelector.SelectedIndex > 0 && serversCount > 1)
                {
                    help.Visibility = System.Windows.Visibility.Visible;
                }

                // Rewrites the action's targets whenever the choice changes. When the custom tree
                // is present it is the second child of inBoxPanel, so choices 0 and 1 remove it.
                channelSelector.SelectionChanged += (snd, args) =>
                {
                    int selectedItemIndex = channelSelector.SelectedIndex;
                    switch (selectedItemIndex)
                    {
                        case 0: // tolko eta kamera
                            // Choice 0 targets exactly ChannelId and turns broadcast off.
                            sa.ChannelIdList.Clear();
                            sa.ChannelIdList.Add(ChannelId);
                            sa.UseBroadcast = false;
                            if (inBoxPanel.Children.Count != 1)
                            {
                                inBoxPanel.Children.RemoveAt(1);
                            }
                            if (serversCount > 1)
                            {
                                help.Visibility = System.Windows.Visibility.Hidden;
                            }           
                            break;

                        case 1: // vse kameri
                            // Choice 1 empties the list and relies on UseBroadcast alone.
                            sa.ChannelIdList.Clear();
                            sa.UseBroadcast = true;
                            if (inBoxPanel.Children.Count != 1)
                            {
                                inBoxPanel.Children.RemoveAt(1);
                            }
                            if (serversCount > 1)
                            {
                                help.Visibility = System.Windows.Visibility.Visible;
                            }
                            break;

                        default:
                            // The custom choice keeps the existing ChannelIdList and builds a new
                            // check tree each time it is selected. The tree is initialized with
                            // one predicate that accepts every channel and one that reports
                            // whether a channel is already in ChannelIdList.
                            sa.UseBroadcast = false;

                            // pole otobrazheniya dereva s checkbox-ami
                            ChannelCheckTree cct = new ChannelCheckTree()
                            {
                                MaxHeight = 140,
                            };

                            // kopiruem parametri kamer v novoe pole
                            cct.Initialize(_cmnConf.ChannelsConfig, (g) => true,
                                                                     (g) => sa.ChannelIdList.IndexOf(g) != -1,
                                                                     ChannelId);

                            cct.Margin = new Thickness(5, 0, 5, 5);
                            // podpisivaemsya na sobitie ot triggerov s viborom kamer v scenarie
                            cct.ChannelStateChanged += new ChannelCheckTree.ChannelStateChangedEventHandler(
                                                                            
                                (s, e) =>
                                {                                 
                                    // Adds or removes a channel only when its state changes, so
                                    // the list never gains duplicates.
                                    bool isCheckedInCfg = 
                                                sa.ChannelIdList.Contains(e.ChannelId);                                   

                                    if (e.IsChecked && !isCheckedInCfg)
                                    {
                                        sa.ChannelIdList.Add(e.ChannelId);
                                    }
                                    else if (!e.IsChecked & isCheckedInCfg)
                                    {
                                        sa.ChannelIdList.Remove(e.ChannelId);
                                    }
                                });

                            // naznachenie ogranicheniy zapuska
                            // nastroiki dlya kamer otnonyashihsya k odnomu serveru
                            cct.SetEnabledState((guid) =>
                            {
                                // Only channels on the owner's server are enabled in the tree;
                                // channels with no server are disabled.
                                var sec = _cmnConf.GetServerByChannel(guid);
                                Guid g = sec?.Id ?? Guid.Empty;
                                return sec != null && g == ownerServerId;
                            });

                            // ustanovka flagov pri inicializacii
                            cct.RefreshAllCheckBoxes
                            (guid => 
                            {
                                // A channel starts checked only when it is in ChannelIdList and on
                                // the owner's server, so listed channels of other servers show as
                                // unchecked.
                                var sec = _cmnConf.GetServerByChannel(guid);
                                Guid g = sec?.Id ?? Guid.Empty;
                                return sa.ChannelIdList.Contains(guid) && sec != null && g == ownerServerId;                              
                            });

                            // dodanie polya otobrazheniya
                            inBoxPanel.Children.Add(cct);

                            if (serversCount > 1)
                            {
                                help.Visibility = System.Windows.Visibility.Visible;
                            }
                            break;
                    }
                };

                // Selects the custom item (newItemIndex is 2 here) whenever broadcast is off and
                // the list is not exactly [ChannelId], which also builds the check tree at once.
                // For example, [A, B] or an empty list selects item 2, while [ChannelId] keeps
                // item 0.
                if (!sa.UseBroadcast)
                {
                    if (sa.ChannelIdList.Count == 1)
                    {
                        if (sa.ChannelIdList.Count != 1 || sa.ChannelIdList[0] != ChannelId)
                        {
                            channelSelector.SelectedIndex = newItemIndex;
                        }
                    }
                    else
                    {
                        channelSelector.SelectedIndex = newItemIndex;
                    }
                }

                groupBox.Content = inBoxPanel;
                newTreeViewItemCamSelector.Header = groupBox;
                tviSettings.Items.Add(newTreeViewItemCamSelector);
            }

            // Pause actions get no run-limit settings, and their repeat interval is forced to 0.
            if (sa.Action is PauseAction)
            {
                sa.RepeatIntervalMs = 0;
            }
            else
            {
                var newTreeViewItemRunSetting = new TreeViewItem { Focusable = false };

                var groupBox = new GroupBox { Header = ScenarioControlStrings.RunLimits };
                StackPanel runSettingsPanel = new StackPanel();
                runSettingsPanel.Margin = new Thickness(4);

                var checkBox = new CheckBox();
                checkBox.Margin = new Thickness(2);
                checkBox.Content = ScenarioControlStrings.LimitRunByTime;

                // IsChecked is set before the handlers are attached, so loading an existing
                // schedule neither clears nor replaces it.
                checkBox.IsChecked = (sa.Restrictions.Schedule != null);
                checkBox.Unchecked += (s, a) => { sa.Restrictions.Schedule = null; };
                // Checking the box builds a default week in which every day is split into
                // selector.Cnt equal slots, all selected. If Cnt were 24, slot j = 3 would run
                // from minute 180 to minute 240 after the StandartDay start.
                checkBox.Checked += (s, a) =>
                {
                    var intervals = DayIntervals.StandartDay;
                    var selector = new DayActiveIntervalSelector();

                    // Создаем новый интервал выполнения
                    var newWeekIntervals = new WeekIntervals { IsAllDaysOfWeekEqual = false };
                    // Runs once per day of the week, i = 0 through 6.
                    for (int i = 0; i < 7; i++)
                    {
                        for (int j = 0, cnt = selector.Cnt; j < cnt; j++)
                        {
                            newWeekIntervals.GetDay(i)
                                            .AddInterval
                                                (
                                                    intervals.AddMinutes(1440.0 * j / cnt),
                                                    intervals.AddMinutes(1440.0 * (j + 1) / cnt),
                                                    SelectedStatus.Selected
                                                );
                        }
                    }

                    sa.Restrictions.Schedule = newWeekIntervals;
                };

                var adjust = new TextBlock();
                adjust.Margin = new Thickness(6, 0, 6, 0);
                adjust.Text = ScenarioControlStrings.AdjustSchedule;

                // Кнопка редактирования интервалов
                var btnBeditInterval = new Button();
                btnBeditInterval.Margin = new Thickness(5, 2, 5, 2);
                btnBeditInterval.HorizontalAlignment = HorizontalAlignment.Left;
                btnBeditInterval.Content = adjust;

                // Opens the schedule editor in a modal dialog, loaded with the current schedule.
                // The result replaces the schedule only when the dialog returns true; cancelling
                // keeps the old schedule.
                btnBeditInterval.Click += (s, a) =>
                {
                    using (var ed = new ScenarioSchedule())
                    {
                        try
                        {
                            // Makes the editor 80 units narrower than the primary screen; any
                            // exception here is only logged, and the dialog still opens.
                            if (SystemParameters.PrimaryScreenWidth - 80 > 0)
                            {
                                ed.Width = SystemParameters.PrimaryScreenWidth - 80;
                            }
                        }
                        catch (Exception e)
                        {
                            e.WarnEx("doiodsdf");
                        }

                        ed.Initialize(sa.Restrictions.Schedule);

                        var templ = new SelectActionTemplate { Title = actionName };
                        templ.SubTitle = ScenarioControlStrings.RunLimitationBySchedule;
                        templ.TemplateContent = ed;

                        var dlg = new DialogWindow(this, actionName, templ) { Background = GUIcommon.McGray, MinWidth = 640, MinHeight = 260 };
                        bool? ret = dlg.ShowDialog();
                        if (ret ?? false)
                        {
                            sa.Restrictions.Schedule = ed.ResultSheduleWeekIntervals;
                        }
                    }
                };

                // A one-way binding enables the edit button only while the schedule checkbox is
                // checked.
                Binding b = new Binding
                {
                    Path = new PropertyPath("IsChecked"),
                    Source = checkBox,
                    Mode = BindingMode.OneWay
                };

                btnBeditInterval.SetBinding(IsEnabledProperty, b);

                runSettingsPanel.Children.Add(checkBox);
                runSettingsPanel.Children.Add(btnBeditInterval);

                var startExecuteLabel = new Label { Content = ScenarioControlStrings.RunInterval, Margin = new Thickness(0, 3, 3, 5) };
                var endExecuteLabel = new Label { Content = ScenarioControlStrings.RunIntervalSeconds, Margin = new Thickness(3, 3, 3, 5) };
                // The interval is shown in whole seconds by integer division, so 1500 ms shows as
                // "1" and 1 ms shows as "0".
                var input = new TextBox
                {
                    Text = (sa.RepeatIntervalMs / 1000).ToString(),
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 24
                };
                // Text that does not parse leaves the interval unchanged. "0" stores 1 ms, and any
                // other number n stores n * 1000 ms, so "5" stores 5000.
                input.TextChanged += (s, e) =>
                {
                    int interval;
                    if (Int32.TryParse(input.Text, out interval))
                    {
                        if (interval == 0)
                        {
                            sa.RepeatIntervalMs = 1;
                        }
                        else
                        {
                            sa.RepeatIntervalMs = interval * 1000;
                            if (sa.RepeatIntervalMs == 0)
                            {
                                sa.RepeatIntervalMs = 5000;
                            }
                        }
                    } 
                };
                input.Width = 40;
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Children.Add(startExecuteLabel);
                sp.Children.Add(input);
                sp.Children.Add(endExecuteLabel);
                runSettingsPanel.Children.Add(sp);

                groupBox.Content = runSettingsPanel;
                newTreeViewItemRunSetting.Header = groupBox;
                tviSettings.Items.Add(newTreeViewItemRunSetting);
            }

            // Actions with their own settings control get an extra group; a null result means the
            // action has none.
            var gui = ConfiguratorMain.ActionSettingsGuiControlProvider.GetGuiControlForAction(sa.Action);
            if (gui != null)
            {
                var newTreeViewItemGui = new TreeViewItem { Focusable = false };
                var groupBox = new GroupBox { Header = ScenarioControlStrings.SpecialSettings, Content = gui };
                newTreeViewItemGui.Header = groupBox;
                tviSettings.Items.Add(newTreeViewItemGui);
            }

            // The settings node is added after the optional Conditions node, so conditions, when
            // present, always come first under the root.
            tviEventActionRoot.Items.Add(tviSettings);

            treeView.Items.Add(tviEventActionRoot);
            treeScrollViewer.Content = treeView;
            lbActionsList.Items.Add(treeScrollViewer);
        }

        /// <summary>
        /// Settings header for push actions: the common label plus a help button with push-specific
        /// hint texts.
        /// </summary>
        private TreeViewItem CreatePushActionTreeViewItem()
        {
            TreeViewItem newTreeViewItemGui = new TreeViewItem();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            HelpButtonControl helpButtonControl = new HelpButtonControl
            {
                Margin = new Thickness(0,5,0,0),
                ToolTipCaption = ChannelSettingsEditorStrings.MobilePushScenarioActionHintCaption,
                ToolTipText = ChannelSettingsEditorStrings.MobilePushScenarioActionHintText
            };
            var lbl = new Label { Content = ScenarioControlStrings.ActionSettings };
            panel.Children.Add(lbl);
            panel.Children.Add(helpButtonControl);
            newTreeViewItemGui.Header = panel;
            return newTreeViewItemGui;
        }

        /// <summary>
        /// Settings header used for every action except push actions.
        /// </summary>
        private TreeViewItem CreateCommonTreeViewItem()
        {
            TreeViewItem newTreeViewItemGui = new TreeViewItem();
            var lbl = new Label { Content = ScenarioControlStrings.ActionSettings };
            newTreeViewItemGui.Header = lbl;
            return newTreeViewItemGui;
        }

        /// <summary>
        /// Creates an action of the chosen type for the selected event, builds its tree already
        /// selected, and appends it to that event's list in EventHandlers, creating the list for
        /// the event's first action. The list entry is added after AddAction, so the two stay at
        /// the same position.
        /// </summary>
        private void bAddAction_Click(object sender, RoutedEventArgs e)
        {
            if (cbActionsBox.SelectedIndex == -1)
            {
                return;
            }

            // The Tag set in Initialize holds the action's Type.
            Type aType = (cbActionsBox.SelectedValue as ListBoxItem).Tag as Type;
            ScenarioAction sa = new ScenarioAction();

            try
            {
                // Any exception while creating or setting up the action is logged and the click
                // adds nothing.
                sa.Action = System.Activator.CreateInstance(aType) as IAction;

                ActionDependencyInjector.InjectDependencies(
                        sa.Action as InternalAction);

                // Recording actions are marked as started by a scenario. Camera output actions
                // start with a 1 ms repeat interval and push actions with 60000 ms.
                if (sa.Action is EnableRecAction)
                {
                    ((EnableRecAction)sa.Action).Initiator = RecordInitiatorTypes.ScenarioAction;
                }
                else if (sa.Action is DisableRecAction)
                {
                    ((DisableRecAction)sa.Action).Initiator = RecordInitiatorTypes.ScenarioAction;
                }
                else if (sa.Action is SetCameraOutputAction)
                {
                    sa.RepeatIntervalMs = 1;
                }
                else if (sa.Action is MobilePushServiceAction)
                {
                    sa.RepeatIntervalMs = 60000;
                }

                // A new action is owned by ChannelId and starts with that channel as its only
                // target, which the channel selector shows as item 0.
                sa.OwnerChannelId = ChannelId;
                sa.ChannelIdList.Add(ChannelId);
            }
            catch (Exception ex)
            {
                ex.WarnEx(string.Empty);
                return;
            }

            // The target event is read from the current selection in lbEvents.
            var eId = (Guid)((lbEvents.SelectedValue as ListBoxItem).Tag);

            AddAction(eId,
                      (cbActionsBox.SelectedValue as ListBoxItem).Content as string,
                      sa,
                      true);

            List<ScenarioAction> osa;
            if (!EventHandlers.TryGetValue(eId, out osa))
            {
                osa = new List<ScenarioAction>();
                EventHandlers.Add(eId, osa);
            }
            osa.Add(sa);
        }

        /// <summary>
        /// Swaps two actions of the selected event in EventHandlers and moves the matching tree in
        /// lbActionsList. Swapping the list entries and moving a single UI element give the same
        /// order only because both callers pass adjacent indices. For example, with from = 2 and to
        /// = 1, entries 1 and 2 swap, and the tree at 2 is removed and inserted at 1.
        /// </summary>
        private void SwapActions(int from, int to)
        {
            List<ScenarioAction> osa;
            Guid gEventId = (Guid)((lbEvents.SelectedValue as ListBoxItem).Tag);
            if (EventHandlers.TryGetValue(gEventId, out osa))
            {
                ScenarioAction a = osa[to];
                osa[to] = osa[from];
                osa[from] = a;
            }

            // The UI move runs even when the event has no list, so the two stay aligned only while
            // EventHandlers holds the list for the selected event.
            object movedItem = lbActionsList.Items[from];

            lbActionsList.Items.RemoveAt(from);
            lbActionsList.Items.Insert(to, movedItem);
        }
    }
}
