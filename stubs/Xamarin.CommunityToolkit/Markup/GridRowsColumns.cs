// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    /// <summary>
    /// Short forms for Grid definitions, used with <c>using static</c>:
    /// <c>RowDefinitions = Rows.Define(GridLength.Star, GridLength.Auto)</c>.
    /// </summary>
    public static class GridRowsColumns
    {
        /// <summary>Row definitions.</summary>
        public static class Rows
        {
            /// <summary>One row of each given height, in order.</summary>
            public static RowDefinitionCollection Define(params GridLength[] heights)
            {
                var rows = new RowDefinitionCollection();
                foreach (GridLength height in heights)
                    rows.Add(new RowDefinition { Height = height });
                return rows;
            }
        }
    }
}
