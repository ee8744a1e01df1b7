/*
 * Attached boolean properties that start a Storyboard when their value changes: OpenAnimation
 * starts it when set to true, and CloseAnimation starts it when set to false. Each Get/Set pair
 * reads or writes the value on the target object, while the change callbacks do the starting and
 * throw when the target is not a Storyboard. Because both defaults are false, the close animation
 * can only play after its property was true first.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;
namespace EvviNo.IntelligentHub.App.WinUI.DependencyObjects
{
    /// <summary>
    /// Determines whether Open and Close Storyboard animations are played
    /// </summary>
    public class OpenCloseAnimation : DependencyObject
    {
        #region Public (and XAML-Exposed) Fields
        // Using a DependencyProperty as the backing store for CloseAnimation.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CloseAnimationProperty =
            DependencyProperty.RegisterAttached("CloseAnimation",
                typeof(bool),
                typeof(OpenCloseAnimation),
                new PropertyMetadata(false, OpenCloseAnimation.CloseAnimationPropertyChangedCallback));

        // Using a DependencyProperty as the backing store for OpenAnimation.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OpenAnimationProperty =
            DependencyProperty.RegisterAttached("OpenAnimation",
                typeof(bool),
                typeof(OpenCloseAnimation),
                new PropertyMetadata(false, OpenCloseAnimation.OpenAnimationPropertyChangedCallback));
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the registered default of false on any object where the value was never set.
        /// </summary>
        public static bool GetCloseAnimation(DependencyObject obj)
        {
            return (bool)obj.GetValue(CloseAnimationProperty);
        }

        public static bool GetOpenAnimation(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenAnimationProperty);
        }

        public static void SetCloseAnimation(DependencyObject obj, bool value)
        {
            obj.SetValue(CloseAnimationProperty, value);
        }

        public static void SetOpenAnimation(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenAnimationProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs only on a real change of the value, never for the false default itself, so the
        /// close animation starts only on a move from true to false.
        /// </summary>
        private static void CloseAnimationPropertyChangedCallback(
            DependencyObject s,
            DependencyPropertyChangedEventArgs e)
        {
            // The check runs only at change time, so setting the property on a non-Storyboard
            // throws only if the value actually differs from the current one.
            if (s is not Storyboard sb)
            {
                throw new InvalidOperationException(
                    "This attached property only supports Storyboards.");
            }

            // Example: a binding going false to true does nothing here; the next true to false
            // starts sb.
            if (!(bool)e.NewValue)
                sb.Begin();
        }

        private static void OpenAnimationPropertyChangedCallback(
            DependencyObject s,
            DependencyPropertyChangedEventArgs e)
        {
            // Same target rule as the close callback.
            if (s is not Storyboard sb)
            {
                throw new InvalidOperationException(
                    "This attached property only supports Storyboards.");
            }

            // Starts on a change from false to true; setting true again while already true fires
            // no change, so the storyboard is not replayed.
            if ((bool)e.NewValue)
                sb.Begin();
        }

        #endregion

    }
}
