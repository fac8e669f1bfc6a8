/*
 * A trigger action that, when its trigger fires, builds a new DialogBox from its own bindable
 * property values and shows it modally. Each property is a dependency property, so XAML can set or
 * bind it. Invoke copies the current values onto the dialog at the moment of firing.
 */
using ControlLibrary.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace ControlLibrary.Behaviors
{
    /// <summary>
    /// When the action is attached without an explicit trigger, these defaults choose the event:
    /// Click for ButtonBase elements, MouseLeftButtonDown for any other UIElement.
    /// </summary>
    [DefaultTrigger(typeof(UIElement), typeof(System.Windows.Interactivity.EventTrigger), "MouseLeftButtonDown")]
    [DefaultTrigger(typeof(ButtonBase), typeof(System.Windows.Interactivity.EventTrigger), "Click")]
    public class ShowDialog : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(IconType), typeof(ShowDialog), new FrameworkPropertyMetadata(IconType.Warning));
        public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register("MainContent", typeof(object), typeof(ShowDialog));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ShowDialog));
        /// <summary>
        /// The metadata default is one collection object shared by every ShowDialog. The
        /// constructor replaces it per instance.
        /// </summary>
        public static readonly DependencyProperty FooterContentProperty = DependencyProperty.Register("FooterContent", typeof(ObservableCollection<UIElement>), typeof(ShowDialog), new FrameworkPropertyMetadata(new ObservableCollection<UIElement>()));
        /// <summary>
        /// Width and Height have no metadata default, so unset they read as 0, and Invoke passes
        /// that value on unchanged.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(ShowDialog));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(ShowDialog));
        /// <summary>
        /// Defaults to true here, while Torritix_MessageBox sets the same dialog option to false.
        /// </summary>
        public static readonly DependencyProperty EnableDoNotShowThisAgainProperty = DependencyProperty.Register("EnableDoNotShowThisAgain", typeof(bool), typeof(ShowDialog), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(ShowDialog), new FrameworkPropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.Register("SizeToContent", typeof(SizeToContent), typeof(ShowDialog), new FrameworkPropertyMetadata(SizeToContent.Manual));

        public ShowDialog()
        {
            // Without this, every instance would add its footer elements to the shared default
            // collection from the metadata, and one action's buttons would appear in another
            // action's dialog.
            FooterContent = new ObservableCollection<UIElement>();
        }

        public IconType IconType
        {
            get { return (IconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        public object MainContent
        {
            get { return GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ObservableCollection<UIElement> FooterContent
        {
            get { return (ObservableCollection<UIElement>)GetValue(FooterContentProperty); }
            set { SetValue(FooterContentProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public bool EnableDoNotShowThisAgain
        {
            get { return (bool)GetValue(EnableDoNotShowThisAgainProperty); }
            set { SetValue(EnableDoNotShowThisAgainProperty, value); }
        }

        public VerticalAlignment VerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        public SizeToContent SizeToContent
        {
            get { return (SizeToContent)GetValue(SizeToContentProperty); }
            set { SetValue(SizeToContentProperty, value); }
        }

        /// <summary>
        /// The trigger parameter is ignored. A fresh DialogBox is built on every firing, so two
        /// clicks show two separate dialogs one after the other.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            // A null Title becomes an empty string. Every other value, including the FooterContent
            // collection reference, is handed over as it is.
            var dialogBox = new DialogBox
                                {
                                    Title = Title ?? string.Empty,
                                    Content = MainContent,
                                    IconType = IconType,
                                    FooterContent = FooterContent,
                                    Width = Width,
                                    Height = Height,
                                    SizeToContent = SizeToContent,
                                    EnableDoNotShowThisAgain = EnableDoNotShowThisAgain,
                                    VerticalContentAlignment = VerticalContentAlignment
                                };
            // Modal: the triggering event handler does not return until the dialog closes. No
            // Owner is set here, unlike Torritix_MessageBox.
            dialogBox.ShowDialog();
        }
    }
}
