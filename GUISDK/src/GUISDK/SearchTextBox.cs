using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GUISDK
{
    /// <summary>
    /// A search box over a list: a moment after the text stops changing it raises <see cref="TextChangedDelayed"/>,
    /// whose handler fills <see cref="SearchListContent"/>; while that holds results they are shown in place of
    /// the list given to <see cref="SetControlForResults"/>, and a click on one raises <see cref="SearchItemClicked"/>.
    /// </summary>
    public class SearchTextBox : UserControl
    {
        private readonly TextBox _textBox = new TextBox();
        private readonly ListBox _results = new ListBox { DisplayMemberPath = "Name", Visibility = Visibility.Collapsed };
        private readonly DispatcherTimer _delay = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        private UIElement _controlForResults;

        public SearchTextBox()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(_textBox, Dock.Top);
            panel.Children.Add(_textBox);
            panel.Children.Add(_results);
            Content = panel;

            _results.ItemsSource = SearchListContent;
            SearchListContent.CollectionChanged += (s, e) => ShowResults(SearchListContent.Count > 0);
            _results.MouseLeftButtonUp += OnResultClicked;
            _textBox.TextChanged += (s, e) =>
            {
                _delay.Stop();
                _delay.Start();
            };
            _delay.Tick += (s, e) =>
            {
                _delay.Stop();
                TextChangedDelayed?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler TextChangedDelayed;

        public event Action<TreeViewModel> SearchItemClicked;

        public string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        /// <summary>The results of the search.</summary>
        public ObservableRangeCollection<TreeViewModel> SearchListContent { get; } = new ObservableRangeCollection<TreeViewModel>();

        /// <summary>The list that the results stand in for while there are any.</summary>
        public void SetControlForResults(UIElement control)
        {
            _controlForResults = control;
            ShowResults(SearchListContent.Count > 0);
        }

        /// <summary>Empties the text and the results.</summary>
        public void Clear()
        {
            _delay.Stop();
            _textBox.Text = string.Empty;
            _delay.Stop();
            SearchListContent.Clear();
        }

        private void ShowResults(bool show)
        {
            _results.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (_controlForResults != null)
                _controlForResults.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnResultClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = _results.SelectedItem as TreeViewModel;
            if (item != null)
                SearchItemClicked?.Invoke(item);
        }
    }
}
