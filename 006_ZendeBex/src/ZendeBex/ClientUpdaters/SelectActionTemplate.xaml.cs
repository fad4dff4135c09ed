/*
 * Shows a title, an optional subtitle and one hosted content element. Title and SubTitle are
 * dependency properties, so bindings and XAML can set them. Listeners added in the constructor
 * copy each new value into the lTitle and lSubTitle text blocks. Content goes into, and is read
 * from, the svContent panel's children.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ZendeBex.ClientUpdaters
{    
    public partial class SelectActionTemplate : UserControl    
    {
        /// <summary>
        /// The default is an empty string and the registration has no change callback, so only the
        /// constructor's descriptor listener pushes values to the UI.
        /// </summary>
        public static DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(string),
                typeof(SelectActionTemplate),
                new PropertyMetadata(string.Empty));

        public static DependencyProperty SubTitleProperty =
            DependencyProperty.Register(
                "SubTitle",
                typeof(string),
                typeof(SelectActionTemplate),
                new PropertyMetadata(string.Empty));

        public SelectActionTemplate()
        {
            InitializeComponent();

            // Listeners are added per instance after InitializeComponent, because they write to
            // lTitle and lSubTitle, which exist only once the markup is loaded.
            DependencyPropertyDescriptor
                .FromProperty(TitleProperty, typeof(SelectActionTemplate))
                .AddValueChanged(this, OnTitleChanged);

            DependencyPropertyDescriptor
                .FromProperty(SubTitleProperty, typeof(SelectActionTemplate))
                .AddValueChanged(this, OnSubTitleChanged);
        }

        private void OnTitleChanged(object sender, System.EventArgs e)
        {
            lTitle.Text = (string)GetValue(TitleProperty);            
        }

        private void OnSubTitleChanged(object sender, System.EventArgs e)
        {
            // Goes through the SubTitle setter, so a null or empty value collapses the label
            // instead of showing a blank line.
            SubTitle = (string)GetValue(SubTitleProperty);             
        }

        public string Title
        {
            get
            {                
                return lTitle.Text;
            }
            set
            {               
                lTitle.Text = value;
            }
        }

        public string SubTitle
        {
            get
            {                
                return lSubTitle.Text;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    lSubTitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lSubTitle.Text = value;
                    lSubTitle.Visibility = Visibility.Visible;
                }                
            }
        }

        public FrameworkElement TemplateContent
        {
            get
            {
                // Returns only the first child, but the setter appends, so call ClearContent
                // before assigning new content if the getter should return it; after two
                // assignments without clearing, the getter still yields the first element.
                if (svContent.Children.Count == 0)
                    return null;
                return (svContent.Children[0] as FrameworkElement);
            }
            set
            {
                svContent.Children.Add(value);                
            }
        }

        public void ClearContent()
        {
            svContent.Children.Clear();
        }
    }
}
