/*
 * A Button that carries an extra ImageSource dependency property for its template to show. It
 * looks up a default style keyed to its own type.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace ControlLibrary.Controls
{
    /// <summary>
    /// .NET Type that derives from .NET Button Class
    /// </summary>
    public class ActionButton : Button
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the first instance, to register ImageSource and point the default
        /// style lookup at ActionButton.
        /// </summary>
        static ActionButton()
        {
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ActionButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionButton), new FrameworkPropertyMetadata(typeof(ActionButton)));
        }
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Readonly, but assigned in the static constructor rather than in an initializer.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty;
        [Category("Common Properties"),
        Description("ActionButtons hold images, set the image path here."),
        EditorBrowsable(EditorBrowsableState.Always)]
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        #endregion Public Properties
    }
}
