// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Attached properties that let a layout show another set of views for a state, e.g. a
    /// loading indicator while its data loads:
    /// <c>xct:StateLayout.CurrentState="{Binding MainState}"</c> with
    /// <c>&lt;xct:StateLayout.StateViews&gt;&lt;xct:StateView StateKey="Loading"&gt;...</c>.
    /// While CurrentState is None the layout shows its own children; otherwise its children are
    /// taken out (bindings intact) and the StateView of that state is shown in their place.
    /// </summary>
    public static class StateLayout
    {
        #region Attached Properties

        /// <summary>The state the layout shows (attached).</summary>
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None,
            propertyChanged: (bindable, oldValue, newValue) => Update(bindable));

        /// <summary>The views for each state (attached; a list made for each layout).</summary>
        public static readonly BindableProperty StateViewsProperty = BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>), typeof(StateLayout), null,
            defaultValueCreator: CreateStateViews);

        /// <summary>The layout's own children while a StateView stands in for them.</summary>
        private static readonly BindableProperty HiddenChildrenProperty = BindableProperty.CreateAttached("HiddenChildren", typeof(List<View>), typeof(StateLayout), null);

        /// <summary>The StateView the layout shows now.</summary>
        private static readonly BindableProperty ShownStateViewProperty = BindableProperty.CreateAttached("ShownStateView", typeof(StateView), typeof(StateLayout), null);

        #endregion

        #region Public Methods

        /// <summary>Gets the state the layout shows.</summary>
        public static LayoutState GetCurrentState(BindableObject bindable)
        {
            return (LayoutState)bindable.GetValue(CurrentStateProperty);
        }

        /// <summary>Sets the state the layout shows.</summary>
        public static void SetCurrentState(BindableObject bindable, LayoutState value)
        {
            bindable.SetValue(CurrentStateProperty, value);
        }

        /// <summary>Gets the views for each state of the layout.</summary>
        public static IList<StateView> GetStateViews(BindableObject bindable)
        {
            return (IList<StateView>)bindable.GetValue(StateViewsProperty);
        }

        /// <summary>Sets the views for each state of the layout.</summary>
        public static void SetStateViews(BindableObject bindable, IList<StateView> value)
        {
            bindable.SetValue(StateViewsProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the list of state views of a layout; views added later (XAML fills the list after
        /// the attributes are set) are taken into account at once.
        /// </summary>
        private static object CreateStateViews(BindableObject bindable)
        {
            var stateViews = new ObservableCollection<StateView>();
            stateViews.CollectionChanged += (sender, e) => Update(bindable);
            return stateViews;
        }

        /// <summary>
        /// Shows the StateView of the current state, or the layout's own children for None or a
        /// state that has no StateView.
        /// </summary>
        private static void Update(BindableObject bindable)
        {
            if (!(bindable is Layout<View> layout))
                return;

            LayoutState state = GetCurrentState(layout);
            StateView stateView = state == LayoutState.None
                ? null
                : GetStateViews(layout).FirstOrDefault(view => view.StateKey == state);

            var shown = (StateView)layout.GetValue(ShownStateViewProperty);
            if (shown == stateView)
                return;

            // Back to the layout's own children first.
            if (shown != null)
            {
                layout.Children.Remove(shown);
                foreach (View child in (List<View>)layout.GetValue(HiddenChildrenProperty))
                    layout.Children.Add(child);

                layout.ClearValue(HiddenChildrenProperty);
                layout.ClearValue(ShownStateViewProperty);
            }

            if (stateView == null)
                return;

            // Then the state's view in their place, over all rows and columns of a Grid.
            var children = layout.Children.ToList();
            layout.Children.Clear();
            layout.SetValue(HiddenChildrenProperty, children);

            if (layout is Grid grid)
            {
                Grid.SetRowSpan(stateView, System.Math.Max(1, grid.RowDefinitions.Count));
                Grid.SetColumnSpan(stateView, System.Math.Max(1, grid.ColumnDefinitions.Count));
            }

            layout.Children.Add(stateView);
            layout.SetValue(ShownStateViewProperty, stateView);
        }

        #endregion
    }
}
