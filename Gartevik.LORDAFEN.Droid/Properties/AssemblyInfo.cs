using Gartevik.Controls;
using Gartevik.LORDAFEN.Droid.CustomRenderers;
using Xamarin.Forms;

// The renderers of the app's own controls, created by the platform for each such control it shows.
[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
[assembly: ExportRenderer(typeof(CustomDatePicker), typeof(CustomDatePickerRenderer))]
