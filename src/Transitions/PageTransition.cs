/*
 * Swaps the displayed page and animates the new one in over 300 ms. ShowPage moves the current
 * page into PreviousPage, sets Content to the new page, then picks animations from TransitionType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Octane.Transitions {
    /// <summary>
    /// Shows one page at a time and brings each new page in as TransitionType says.
    /// </summary>
    public class PageTransition : ContentControl {
        private static readonly Duration AnimationDuration = new Duration(TimeSpan.FromMilliseconds(300));

        public TransitionType TransitionType { get; set; }

        public ContentControl CurrentPage { get; private set; }

        public ContentControl PreviousPage { get; private set; }

        public void ShowPage(ContentControl page) {
            PreviousPage = CurrentPage;
            CurrentPage = page;
            Content = page;

            // Every value except Slide fades, and every value except Fade slides, so a third value
            // would both fade and slide.
            if (TransitionType != TransitionType.Slide) {
                page.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, AnimationDuration));
            }
            if (TransitionType != TransitionType.Fade) {
                var slide = new TranslateTransform();
                page.RenderTransform = slide;
                // The page starts one container width to the right and moves to 0. At ActualWidth
                // 600, X runs from 600 to 0.
                slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(ActualWidth, 0, AnimationDuration));
            }
        }
    }
}
